// Shared by the plugin stand-ins: runs their answers on the next frame, as a service answers
// later than the call. A hidden object that survives scene loads does the work.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class PluginFrame
{
	static PluginFrameRunner s_Runner;

	// Runs the action on the next frame of the engine loop.
	public static void Post(Action action)
	{
		if (s_Runner == null)
		{
			GameObject go = new GameObject("PluginAnswers");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<PluginFrameRunner>();
		}
		s_Runner.m_vPending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	// Drops the answers not yet given.
	public static void Clear()
	{
		if (s_Runner != null)
			s_Runner.m_vPending.Clear();
	}
}

internal class PluginFrameRunner : MonoBehaviour
{
	internal readonly List<KeyValuePair<int, Action>> m_vPending = new List<KeyValuePair<int, Action>>();

	void Update()
	{
		// Only what was posted on an earlier frame; answers posted now wait for the next one.
		List<KeyValuePair<int, Action>> vDue = m_vPending.FindAll(p => p.Key < Time.frameCount);
		m_vPending.RemoveAll(p => p.Key < Time.frameCount);
		foreach (KeyValuePair<int, Action> p in vDue)
			p.Value();
	}
}
