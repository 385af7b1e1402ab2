// EnemyCannon: a ground cannon; its turret turns toward the nearer player's ship.
using UnityEngine;

public class EnemyCannon : Enemy
{
	public Transform _Turret;					// null: the cannon does not turn
	public float _TurnSpeed = 90.0f;			// degrees a second

	public override void Update()
	{
		base.Update();

		if (_Turret == null || IsDestroyed)
		{
			return;
		}

		Player target = GetTarget();
		if (target == null)
		{
			return;
		}

		Vector3 vDir = target.Position - _Turret.position;
		vDir.y = 0.0f;
		if (vDir.sqrMagnitude < 0.0001f)
		{
			return;
		}

		// Turn by at most _TurnSpeed degrees this frame.
		Vector3 vForward = _Turret.forward;
		vForward.y = 0.0f;
		float fAngle = Vector3.Angle(vForward, vDir);
		float t = fAngle > 0.001f ? Mathf.Clamp01(_TurnSpeed * Time.deltaTime / fAngle) : 1.0f;
		_Turret.rotation = Quaternion.Slerp(_Turret.rotation, Quaternion.LookRotation(vDir), t);
	}

	private Player GetTarget()
	{
		Player first = Player.singleton;
		Player second = Player.secondPlayer;
		if (first == null || first.IsDestroyed)
		{
			return (second != null && !second.IsDestroyed) ? second : null;
		}
		if (second == null || second.IsDestroyed)
		{
			return first;
		}
		Vector3 vPos = _Turret.position;
		return (first.Position - vPos).sqrMagnitude <= (second.Position - vPos).sqrMagnitude ? first : second;
	}
}
