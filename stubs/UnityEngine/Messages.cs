// Part of the Unity stand-in: finds a script's message methods by name, whatever their access, and calls them;
// a message that returns IEnumerator runs as a coroutine, and an exception is logged without stopping the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// Every method of that name with at most one parameter, the most derived first.
		static MethodInfo[] Candidates(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (!cache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
							&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				cache[key] = found;
			}
			return found;
		}

		internal static MethodInfo Find(Type type, string name, int argumentCount)
		{
			MethodInfo fallback = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == argumentCount)
				{
					return m;
				}
				fallback = fallback ?? m;
			}
			return fallback;
		}

		static MethodInfo Match(Type type, string name, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					none = none ?? m;
				}
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
				{
					return m;
				}
			}
			return none;
		}

		// Calls a message that the engine raises, if the script has it.
		internal static void Call(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m != null)
			{
				Invoke(target, m, m.GetParameters().Length == args.Length ? args : new object[0]);
			}
		}

		// SendMessage's dispatch: true when the script had a method of that name.
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Match(target.GetType(), name, value);
			if (m == null)
			{
				return false;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new[] { value ?? DefaultOf(ps[0].ParameterType) };
			Invoke(target, m, args);
			return true;
		}

		static object DefaultOf(Type t)
		{
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		static void Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try
			{
				IEnumerator routine = m.Invoke(target, args) as IEnumerator;
				if (routine != null && target.gameObject.activeInHierarchy)
				{
					Engine.StartCoroutine(target, routine, m.Name);
				}
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e);
			}
		}
	}
}
