// Stand-in for the Unity engine's messages and coroutines: methods found by name (private and inherited too),
// SendMessage, and coroutines with their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The methods of that name, most derived first.
		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Cache.TryGetValue((type, name), out found))
				return found;
			List<MethodInfo> v = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(FLAGS))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						v.Add(m);
			found = v.ToArray();
			s_Cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name).Length > 0; }

		// Calls the method by name; a single parameter takes the value. Returns what it returns.
		internal static object Call(Component c, string name, object value = null, bool report = false)
		{
			MethodInfo[] v = Find(c.GetType(), name);
			MethodInfo m = null;
			foreach (MethodInfo cand in v)
			{
				ParameterInfo[] ps = cand.GetParameters();
				if (ps.Length == 0 && value == null || ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					m = cand;
					break;
				}
			}
			if (m == null && v.Length > 0)
				m = Array.Find(v, cand => cand.GetParameters().Length == 0);
			if (m == null)
			{
				if (report)
					Debug.LogError("Method " + name + " not found on " + c.GetType().Name);
				return null;
			}
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.GetComponents(typeof(MonoBehaviour)))
				if (!c.m_bDestroyed && Has(c, name))
				{
					received = true;
					Call(c, name, value);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_bDone;

		public bool isDone { get { return m_bDone; } }

		/// <summary>
		/// Progress here jumps straight from 0 to 1 when m_bDone is set, whereas Unity reports the
		/// values in between while an operation loads.
		/// </summary>
		public float progress { get { return m_bDone ? 1f : 0f; } }

		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_strMethod;
		readonly Stack<IEnumerator> m_vStack = new Stack<IEnumerator>();
		object m_Wait;
		float m_fWakeTime;
		int m_nFrame = -1;
		internal bool m_bDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			m_Owner = owner;
			m_Root = routine;
			m_strMethod = method;
			m_vStack.Push(routine);
		}

		internal void Stop()
		{
			m_bDone = true;
			m_Owner.m_vCoroutines.Remove(this);
		}

		// True when the coroutine may run again at this point of the frame.
		internal bool IsReady(bool endOfFrame)
		{
			if (m_bDone)
				return false;
			if (m_Wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || m_nFrame == Time.frameCount)
				return false;
			if (m_Wait is WaitForSeconds)
				return Time.time >= m_fWakeTime;
			if (m_Wait is Coroutine)
				return ((Coroutine)m_Wait).m_bDone;
			if (m_Wait is AsyncOperation)
				return ((AsyncOperation)m_Wait).isDone;
			if (m_Wait is WWW)
				return ((WWW)m_Wait).isDone;
			return true;
		}

		internal void Resume()
		{
			m_Wait = null;
			m_nFrame = Time.frameCount;
			while (!m_bDone)
			{
				IEnumerator top = m_vStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					m_vStack.Pop();
					if (m_vStack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					m_vStack.Push((IEnumerator)y);
					continue;
				}
				m_Wait = y;
				if (y is WaitForSeconds)
					m_fWakeTime = Time.time + ((WaitForSeconds)y).m_fSeconds;
				return;
			}
		}
	}
}
