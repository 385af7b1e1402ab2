/*
 * Trigger that deals 1000 damage to a live Enemy on an EnvObj or Lantern collider's rigidbody and
 * raises EventDestroyedEnvObj.
 */
using UnityEngine;
using System;

public class BulletFallingWreck : MonoBehaviour
{
	public static event Action<Enemy> EventDestroyedEnvObj;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("EnvObj") || other.gameObject.CompareTag("Lantern"))
		{
			Enemy e = other.attachedRigidbody.GetComponent<Enemy>();

			if (e != null && !e.IsDestroyed)
			{
				e.TakeDamage(1000, e.Position);
				if (EventDestroyedEnvObj != null)
					EventDestroyedEnvObj(e);
			}
		}
	}
}
