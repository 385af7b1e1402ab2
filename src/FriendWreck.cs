// FriendWreck: the wreck of a friend's ship lying on the map; flying over it (within _CollectRadius,
// on the ground plane) rescues the friend once.
using System;
using UnityEngine;

public class FriendWreck : MonoBehaviour
{
	public static event Action EventCollected;

	public float _CollectRadius = 2.0f;
	public GameObject _CollectFxPrefab;

	private bool m_bCollected;

	void Update()
	{
		if (m_bCollected || GameCamera.singleton == null)
		{
			return;
		}

		if (IsInRange(Player.singleton) || IsInRange(Player.secondPlayer))
		{
			Collect();
		}
	}

	private bool IsInRange(Player player)
	{
		if (player == null || player.IsDestroyed)
		{
			return false;
		}

		Vector3 vDelta = GameCamera.singleton.GetMainPlanePosition(transform.position) - player.Position;
		vDelta.y = 0.0f;
		return vDelta.sqrMagnitude <= _CollectRadius * _CollectRadius;
	}

	private void Collect()
	{
		m_bCollected = true;

		if (_CollectFxPrefab != null)
		{
			Instantiate(_CollectFxPrefab, transform.position, Quaternion.identity);
		}

		if (EventCollected != null)
		{
			EventCollected();
		}

		Destroy(gameObject);
	}
}
