using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty world with its own data and home folders, and with the game's static state as a
// new run of the program has it.
public abstract class EngineTest : IDisposable
{
	// Each static field of the game's classes, with the value it has when the program starts.
	static List<KeyValuePair<FieldInfo, object>> startingStatics;

	protected readonly string Folder;

	protected EngineTest()
	{
		Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		Environment.SetEnvironmentVariable("HOME", Folder);
		Engine.DataDirectory = Path.Combine(Folder, "data");
		Engine.Reset();
		RestoreStatics();
	}

	public void Dispose()
	{
		Engine.Reset();
		try
		{
			Directory.Delete(Folder, true);
		}
		catch (IOException)
		{
		}
	}

	// Frames until the background work that the condition waits for is done, for at most ten seconds.
	protected static bool Wait(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < 10000)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
		return done();
	}

	static void RestoreStatics()
	{
		if (startingStatics == null)
		{
			startingStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(Splash).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral)
					{
						startingStatics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> start in startingStatics)
		{
			object value = Copy(start.Value);
			if (!start.Key.IsInitOnly)
			{
				start.Key.SetValue(null, value);
				continue;
			}
			// A read-only collection keeps its instance and gets its starting contents back.
			IList list = start.Key.GetValue(null) as IList;
			IDictionary map = start.Key.GetValue(null) as IDictionary;
			if (list != null)
			{
				list.Clear();
				foreach (object item in (IList)value)
				{
					list.Add(item);
				}
			}
			else if (map != null)
			{
				map.Clear();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					map.Add(entry.Key, entry.Value);
				}
			}
		}
	}

	// A copy that later changes to the original don't reach: arrays, collections and plain objects are copied, while
	// engine objects, delegates, strings and values stay as they are.
	static object Copy(object value)
	{
		if (value == null || value is string || value is UnityEngine.Object || value is Delegate || value.GetType().IsValueType
			|| value is Type)
		{
			return value;
		}
		Array array = value as Array;
		if (array != null)
		{
			Array copy = (Array)array.Clone();
			for (int i = 0; i < copy.Length; i++)
			{
				copy.SetValue(Copy(array.GetValue(i)), i);
			}
			return copy;
		}
		if (value is IEnumerable)
		{
			return Activator.CreateInstance(value.GetType(), value);
		}
		object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
		foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			f.SetValue(clone, Copy(f.GetValue(value)));
		}
		return clone;
	}
}
