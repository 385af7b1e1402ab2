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
		foreach (Type t in staticClasses)
			RunStaticConstructor(t);
	}

	// Runs the type's static constructor again (reflection's Invoke leaves one already run alone).
	public static unsafe void RunStaticConstructor(Type t)
	{
		if (t.TypeInitializer != null)
			((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
	}
}
