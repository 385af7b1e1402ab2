// Stands in for GoKit's GoTweenConfig and GoEaseType: which properties of the target a tween
// changes, to which end value, with which ease and completion handler.
// Properties are found by reflection on the target (a GameObject or component falls back to
// its transform); materialColor sets a colour of the target's renderer material.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only three of GoKit's ease types; GoKit has many more, such as the sine and elastic eases.
/// </summary>
public enum GoEaseType
{
	Linear,
	QuadOut,
	CubicInOut
}

/// <summary>
/// Only five property tweens are offered; GoKit's config also has others, such as scale and
/// localPosition.
/// </summary>
public class GoTweenConfig
{
	internal readonly List<TweenProperty> m_vProperties = new List<TweenProperty>();
	internal GoEaseType m_eEase = GoEaseType.Linear;
	internal Action<AbstractGoTween> m_OnComplete;

	public GoTweenConfig position(Vector3 endValue, bool isRelative)
	{
		m_vProperties.Add(new VectorProperty("position", endValue, isRelative));
		return this;
	}

	public GoTweenConfig rotation(Quaternion endValue, bool isRelative)
	{
		m_vProperties.Add(new QuaternionProperty("rotation", endValue, isRelative));
		return this;
	}

	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative)
	{
		m_vProperties.Add(new QuaternionProperty("localRotation", endValue, isRelative));
		return this;
	}

	public GoTweenConfig materialColor(Color endValue, string colorName, bool isRelative)
	{
		m_vProperties.Add(new MaterialColorProperty(colorName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative)
	{
		m_vProperties.Add(new FloatProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		m_eEase = easeType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
		return this;
	}

	// Maps linear progress 0..1 to eased progress 0..1.
	internal static float Ease(GoEaseType ease, float t)
	{
		switch (ease)
		{
			case GoEaseType.QuadOut:
				return 1f - (1f - t) * (1f - t);
			case GoEaseType.CubicInOut:
				if (t < 0.5f)
					return 4f * t * t * t;
				float u = 2f - 2f * t;
				return 1f - u * u * u * 0.5f;
			default:
				return t;
		}
	}

	// One property of the target: Begin reads its start value, Apply sets the eased value.
	internal abstract class TweenProperty
	{
		protected readonly string m_strName;
		protected readonly bool m_bRelative;
		protected object m_Owner;
		protected PropertyInfo m_Property;

		protected TweenProperty(string name, bool isRelative)
		{
			m_strName = name;
			m_bRelative = isRelative;
		}

		public virtual void Begin(object target)
		{
			m_Owner = target;
			m_Property = Find(target.GetType(), m_strName);
			if (m_Property == null)
			{
				// A GameObject or a component without the property: its transform.
				GameObject go = target as GameObject;
				Component c = target as Component;
				Transform tr = go != null ? go.transform : c != null ? c.transform : null;
				if (tr != null)
				{
					m_Owner = tr;
					m_Property = Find(typeof(Transform), m_strName);
				}
			}
			if (m_Property == null)
				throw new MissingMemberException("GoTween: " + target.GetType().Name + " has no property " + m_strName);
		}

		public abstract void Apply(float t);

		protected object Get() { return m_Property.GetValue(m_Owner); }

		protected void Set(object value) { m_Property.SetValue(m_Owner, value); }

		static PropertyInfo Find(Type type, string name)
		{
			PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return p != null && p.CanRead && p.CanWrite ? p : null;
		}
	}

	class VectorProperty : TweenProperty
	{
		readonly Vector3 m_vEnd;
		Vector3 m_vFrom, m_vTo;

		public VectorProperty(string name, Vector3 end, bool isRelative) : base(name, isRelative) { m_vEnd = end; }

		public override void Begin(object target)
		{
			base.Begin(target);
			m_vFrom = (Vector3)Get();
			m_vTo = m_bRelative ? m_vFrom + m_vEnd : m_vEnd;
		}

		public override void Apply(float t)
		{
			Set(m_vFrom + (m_vTo - m_vFrom) * t);
		}
	}

	class QuaternionProperty : TweenProperty
	{
		readonly Quaternion m_qEnd;
		Quaternion m_qFrom, m_qTo;

		public QuaternionProperty(string name, Quaternion end, bool isRelative) : base(name, isRelative) { m_qEnd = end; }

		public override void Begin(object target)
		{
			base.Begin(target);
			m_qFrom = (Quaternion)Get();
			m_qTo = m_bRelative ? m_qFrom * m_qEnd : m_qEnd;
		}

		public override void Apply(float t)
		{
			Set(Quaternion.Slerp(m_qFrom, m_qTo, t));
		}
	}

	class FloatProperty : TweenProperty
	{
		readonly float m_fEnd;
		float m_fFrom, m_fTo;

		public FloatProperty(string name, float end, bool isRelative) : base(name, isRelative) { m_fEnd = end; }

		public override void Begin(object target)
		{
			base.Begin(target);
			m_fFrom = (float)Get();
			m_fTo = m_bRelative ? m_fFrom + m_fEnd : m_fEnd;
		}

		public override void Apply(float t)
		{
			Set(m_fFrom + (m_fTo - m_fFrom) * t);
		}
	}

	// A colour of the material of the target's renderer (or of the target, if it is a material).
	class MaterialColorProperty : TweenProperty
	{
		readonly Color m_cEnd;
		Material m_Material;
		Color m_cFrom, m_cTo;

		public MaterialColorProperty(string colorName, Color end, bool isRelative) : base(colorName, isRelative) { m_cEnd = end; }

		public override void Begin(object target)
		{
			m_Material = target as Material;
			if (m_Material == null)
			{
				GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
				Renderer r = go != null ? go.GetComponent<Renderer>() : null;
				if (r == null)
					throw new InvalidOperationException("GoTween: materialColor needs a Renderer on " + target);
				m_Material = r.material;
			}
			m_cFrom = m_Material.GetColor(m_strName);
			m_cTo = m_bRelative ? new Color(m_cFrom.r + m_cEnd.r, m_cFrom.g + m_cEnd.g, m_cFrom.b + m_cEnd.b, m_cFrom.a + m_cEnd.a) : m_cEnd;
		}

		public override void Apply(float t)
		{
			Color c = new Color(m_cFrom.r + (m_cTo.r - m_cFrom.r) * t, m_cFrom.g + (m_cTo.g - m_cFrom.g) * t,
				m_cFrom.b + (m_cTo.b - m_cFrom.b) * t, m_cFrom.a + (m_cTo.a - m_cFrom.a) * t);
			m_Material.SetColor(m_strName, c);
		}
	}
}
