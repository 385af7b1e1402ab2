// Stands in for GoKit's Go: the tween manager. It keeps a hidden object whose Update advances
// the running tweens with the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	static readonly List<AbstractGoTween> s_vTweens = new List<AbstractGoTween>();
	static GoRunner s_Runner;

	// Starts a tween of the target's properties named in the config.
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config, null);
		Add(tween);
		return tween;
	}

	// Stops the tween without calling its completion handler.
	public static void removeTween(AbstractGoTween tween)
	{
		s_vTweens.Remove(tween);
	}

	internal static void Add(AbstractGoTween tween)
	{
		// A runner destroyed by a reset of the engine takes its stale tweens with it.
		if (s_Runner == null)
		{
			s_vTweens.Clear();
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<GoRunner>();
		}
		if (!s_vTweens.Contains(tween))
			s_vTweens.Add(tween);
	}

	internal static void Advance(float deltaTime)
	{
		foreach (AbstractGoTween tween in s_vTweens.ToArray())
		{
			if (!s_vTweens.Contains(tween))
				continue;
			if (!tween.Step(deltaTime))
				continue;
			if (tween.m_bAutoRemove)
				s_vTweens.Remove(tween);
		}
	}
}

// The hidden component that ticks the tweens once a frame.
class GoRunner : MonoBehaviour
{
	void Update()
	{
		Go.Advance(Time.deltaTime);
	}
}
