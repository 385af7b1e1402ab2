// Helpers of the tests: a clean engine with its own data folder, and a restart of the game.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	// A new run on an empty data folder.
	public static string NewRun()
	{
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		return EngineLoop.PersistentDataPath;
	}

	// The game quits and starts again on the same data: objects gone, prefs read from disk, static state loaded anew.
	public static void Restart(params Type[] staticClasses)
	{
		EngineLoop.Reset();
		// Reflection does not run a type initializer twice; its code is called directly.
		foreach (Type t in staticClasses)
			unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
	}
}
