using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty world with its own data and home folders.
public abstract class EngineTest : IDisposable
{
	protected readonly string Folder;

	protected EngineTest()
	{
		Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		Environment.SetEnvironmentVariable("HOME", Folder);
		Engine.DataDirectory = Path.Combine(Folder, "data");
		Engine.Reset();
		// The game keeps its list of saves across levels: it is read again from the new home.
		SaveUtil.UpdateCache();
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
}
