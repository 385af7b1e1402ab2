/*
 * On Start, spawns _Prefab at this object's pose, or at the prefab's own pose for each override
 * that is off, and parents the copy here. The gizmo draws a small sphere, a forward line and an
 * axis marker so the spawn point shows in the scene view.
 */
using System;
using UnityEngine;

public class InstantiateOnStart : MonoBehaviour
{
	public GameObject _Prefab;

	public bool _OverrideLocalScale;

	public bool _OverridePosition = true;

	public bool _OverrideRotation = true;

	private void Start()
	{
		GameObject go = UnityEngine.Object.Instantiate(this._Prefab, (!this._OverridePosition) ? this._Prefab.transform.position : base.transform.position, (!this._OverrideRotation) ? this._Prefab.transform.rotation : base.transform.rotation) as GameObject;
		Transform transform = go.transform;

		// The scale is reset while the copy is still unparented. Assigning the parent next keeps
		// its world pose and scale.
		if (this._OverrideLocalScale)
		{
			transform.localScale = Vector3.one;
		}
		transform.parent = base.transform;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(base.transform.position, 0.125f);
		// The marker sits 0.5 units ahead: blue along z, green along y, red along x.
		Gizmos.DrawLine(base.transform.position, base.transform.TransformPoint(0f, 0f, 0.5f));
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(base.transform.TransformPoint(0f, 0f, 0.5f), base.transform.TransformPoint(0f, 0f, 0.625f));
		Gizmos.color = Color.green;
		Gizmos.DrawLine(base.transform.TransformPoint(0f, 0f, 0.5f), base.transform.TransformPoint(0f, 0.125f, 0.5f));
		Gizmos.color = Color.red;
		Gizmos.DrawLine(base.transform.TransformPoint(0f, 0f, 0.5f), base.transform.TransformPoint(0.125f, 0f, 0.5f));
	}
}
