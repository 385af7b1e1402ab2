// Helpers of the tests: a clean engine with its own data folder, and a restart of the game.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	// A new run on an empty data folder.
	public static string NewRun()
	{
		// The objects of the run before go first, saving (as they go) into their own data folder.
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart();
		return EngineLoop.PersistentDataPath;
	}

	// The game quits and starts again on the same data, as a new process: objects gone, prefs read from disk,
	// every static of the game as the program starts it (fields back to their defaults, static initializers
	// run again, so no handler is left on a static event), the stand-ins' settings back to their defaults.
	public static void Restart()
	{
		EngineLoop.Reset();
		foreach (Type t in typeof(SaveGame).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters)
				continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			RunStaticConstructor(t);
		}
		PluginSettings.Reset();
		Host.Kit.Reset();
	}

	// Runs the type's static constructor again (reflection's Invoke leaves one already run alone).
	public static unsafe void RunStaticConstructor(Type t)
	{
		if (t.TypeInitializer != null)
			((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
	}
}
