// Stands in for TouchKit: gesture recognizers (tap, pan, pinch) fed each frame from
// UnityEngine.Input.touches by a hidden component, raising their events.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TouchKit
{
	static readonly List<TKAbstractGestureRecognizer> s_vRecognizers = new List<TKAbstractGestureRecognizer>();
	static TouchKitRunner s_Runner;

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		// A runner destroyed by a reset of the engine takes its stale recognizers with it.
		if (s_Runner == null)
		{
			s_vRecognizers.Clear();
			GameObject go = new GameObject("TouchKit");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<TouchKitRunner>();
		}
		if (!s_vRecognizers.Contains(recognizer))
			s_vRecognizers.Add(recognizer);
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		recognizer.Reset();
		s_vRecognizers.Remove(recognizer);
	}

	internal static void Feed(Touch[] touches)
	{
		foreach (TKAbstractGestureRecognizer r in s_vRecognizers.ToArray())
			if (s_vRecognizers.Contains(r))
				r.Feed(touches);
	}
}

// The hidden component that reads the touches once a frame.
class TouchKitRunner : MonoBehaviour
{
	void Update()
	{
		TouchKit.Feed(Input.touches);
	}
}

public abstract class TKAbstractGestureRecognizer
{
	internal abstract void Feed(Touch[] touches);

	internal abstract void Reset();

	// The touch with the finger id among this frame's touches, or null.
	protected static Touch? Find(Touch[] touches, int fingerId)
	{
		foreach (Touch t in touches)
			if (t.fingerId == fingerId)
				return t;
		return null;
	}

	protected static float Distance(Vector2 a, Vector2 b)
	{
		float dx = a.x - b.x, dy = a.y - b.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	protected static bool IsUp(Touch t)
	{
		return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
	}
}

// One finger down and up again, quickly and without moving far (in screen pixels).
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKTapRecognizer> gestureRecognizedEvent;

	readonly float m_fMaxDuration;
	readonly float m_fMaxMovement;
	int m_nFinger = -1;
	float m_fStartTime;
	Vector2 m_vStart;
	Vector2 m_vLocation;

	public TKTapRecognizer(float maxDurationForTap, float maxDeltaMovement)
	{
		m_fMaxDuration = maxDurationForTap;
		m_fMaxMovement = maxDeltaMovement;
	}

	public Vector2 touchLocation() { return m_vLocation; }

	internal override void Reset() { m_nFinger = -1; }

	internal override void Feed(Touch[] touches)
	{
		if (m_nFinger < 0)
		{
			if (touches.Length == 1 && touches[0].phase == TouchPhase.Began)
			{
				m_nFinger = touches[0].fingerId;
				m_fStartTime = Time.time;
				m_vStart = touches[0].position;
			}
			return;
		}
		Touch? found = Find(touches, m_nFinger);
		if (found == null || touches.Length > 1)
		{
			Reset();
			return;
		}
		Touch t = found.Value;
		if (Distance(t.position, m_vStart) > m_fMaxMovement || Time.time - m_fStartTime > m_fMaxDuration || t.phase == TouchPhase.Canceled)
		{
			Reset();
			return;
		}
		if (t.phase == TouchPhase.Ended)
		{
			Reset();
			m_vLocation = t.position;
			if (gestureRecognizedEvent != null)
				gestureRecognizedEvent(this);
		}
	}
}

// One finger moving: recognized on each move, complete when the finger lifts.
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;

	// The movement since the last recognized event, in screen pixels.
	public Vector2 deltaTranslation;

	int m_nFinger = -1;
	bool m_bRecognized;
	Vector2 m_vLast;

	internal override void Reset()
	{
		m_nFinger = -1;
		m_bRecognized = false;
	}

	internal override void Feed(Touch[] touches)
	{
		if (m_nFinger < 0)
		{
			if (touches.Length == 1 && touches[0].phase == TouchPhase.Began)
			{
				m_nFinger = touches[0].fingerId;
				m_vLast = touches[0].position;
			}
			return;
		}
		Touch? found = Find(touches, m_nFinger);
		if (found == null || touches.Length > 1 || IsUp(found.Value))
		{
			bool recognized = m_bRecognized;
			Reset();
			if (recognized && gestureCompleteEvent != null)
				gestureCompleteEvent(this);
			return;
		}
		Vector2 pos = found.Value.position;
		if (pos.x == m_vLast.x && pos.y == m_vLast.y)
			return;
		deltaTranslation = new Vector2(pos.x - m_vLast.x, pos.y - m_vLast.y);
		m_vLast = pos;
		m_bRecognized = true;
		if (gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}
}

// Two fingers moving apart or together: recognized on each change of their distance,
// complete when one lifts.
public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKPinchRecognizer> gestureRecognizedEvent;
	public event Action<TKPinchRecognizer> gestureCompleteEvent;

	// The change of the fingers' distance since the last event, relative to their first distance.
	public float deltaScale;

	int m_nFinger0 = -1, m_nFinger1 = -1;
	bool m_bRecognized;
	float m_fFirstDistance, m_fLastDistance;
	Vector2 m_vLocation;

	// The point between the two fingers.
	public Vector2 touchLocation() { return m_vLocation; }

	internal override void Reset()
	{
		m_nFinger0 = m_nFinger1 = -1;
		m_bRecognized = false;
	}

	internal override void Feed(Touch[] touches)
	{
		if (m_nFinger0 < 0)
		{
			if (touches.Length == 2 && !IsUp(touches[0]) && !IsUp(touches[1]))
			{
				m_nFinger0 = touches[0].fingerId;
				m_nFinger1 = touches[1].fingerId;
				m_fFirstDistance = m_fLastDistance = Mathf.Max(Distance(touches[0].position, touches[1].position), 1f);
			}
			return;
		}
		Touch? a = Find(touches, m_nFinger0), b = Find(touches, m_nFinger1);
		if (a == null || b == null || IsUp(a.Value) || IsUp(b.Value))
		{
			bool recognized = m_bRecognized;
			Reset();
			if (recognized && gestureCompleteEvent != null)
				gestureCompleteEvent(this);
			return;
		}
		float distance = Distance(a.Value.position, b.Value.position);
		if (distance == m_fLastDistance)
			return;
		deltaScale = (distance - m_fLastDistance) / m_fFirstDistance;
		m_fLastDistance = distance;
		m_vLocation = new Vector2((a.Value.position.x + b.Value.position.x) * 0.5f, (a.Value.position.y + b.Value.position.y) * 0.5f);
		m_bRecognized = true;
		if (gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}
}
