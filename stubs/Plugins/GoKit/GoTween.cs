// Stands in for GoKit's tweens: AbstractGoTween, GoTween (a timed change of a target's
// properties, eased, with a completion handler) and GoTweenFlow (tweens placed on a timeline).
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
	internal bool m_bAutoRemove = true;
	internal bool m_bDone;

	// Whether Go drops the tween once it has completed.
	public bool autoRemoveOnComplete
	{
		set { m_bAutoRemove = value; }
	}

	// Moves the tween on by the time; true once it has completed.
	internal abstract bool Step(float deltaTime);
}

public class GoTween : AbstractGoTween
{
	readonly object m_Target;
	readonly float m_fDuration;
	readonly GoTweenConfig m_Config;
	Action<AbstractGoTween> m_OnComplete;
	float m_fElapsed;
	bool m_bStarted;

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete)
	{
		m_Target = target;
		m_fDuration = duration;
		m_Config = config;
		m_OnComplete = onComplete ?? config.m_OnComplete;
	}

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
	}

	internal override bool Step(float deltaTime)
	{
		return SetTime(m_fElapsed + deltaTime);
	}

	// Puts the tween at the time from its start; the start values are read on the first call.
	internal bool SetTime(float time)
	{
		if (m_bDone)
			return true;
		// A destroyed engine object ends the tween without its handler.
		UnityEngine.Object unityTarget = m_Target as UnityEngine.Object;
		if (m_Target == null || (object)unityTarget != null && unityTarget == null)
		{
			m_bDone = true;
			return true;
		}
		if (!m_bStarted)
		{
			m_bStarted = true;
			foreach (GoTweenConfig.TweenProperty p in m_Config.m_vProperties)
				p.Begin(m_Target);
		}
		m_fElapsed = time;
		float t = m_fDuration > 0f ? Math.Min(time / m_fDuration, 1f) : 1f;
		float eased = GoTweenConfig.Ease(m_Config.m_eEase, t);
		foreach (GoTweenConfig.TweenProperty p in m_Config.m_vProperties)
			p.Apply(eased);
		if (t < 1f)
			return false;
		m_bDone = true;
		if (m_OnComplete != null)
			m_OnComplete(this);
		return true;
	}
}

public class GoTweenFlow : AbstractGoTween
{
	class Item
	{
		public float m_fStart;
		public GoTween m_Tween;
	}

	readonly List<Item> m_vItems = new List<Item>();
	float m_fElapsed;

	// Places the tween to start at the time from the flow's start.
	public GoTweenFlow insert(float startTime, GoTween tween)
	{
		int i = m_vItems.FindIndex(x => x.m_fStart > startTime);
		m_vItems.Insert(i < 0 ? m_vItems.Count : i, new Item { m_fStart = startTime, m_Tween = tween });
		return this;
	}

	public void play()
	{
		Go.Add(this);
	}

	internal override bool Step(float deltaTime)
	{
		if (m_bDone)
			return true;
		m_fElapsed += deltaTime;
		bool allDone = true;
		foreach (Item item in m_vItems.ToArray())
		{
			if (m_fElapsed >= item.m_fStart)
				item.m_Tween.SetTime(m_fElapsed - item.m_fStart);
			if (!item.m_Tween.m_bDone)
				allDone = false;
		}
		m_bDone = allDone;
		return allDone;
	}
}
