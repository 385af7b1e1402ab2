using UnityEngine;

/// <summary>
/// Dialog prefab example for TDialog3d class.
/// </summary>
public class TStagesMover : TDialogComponent
{
	public virtual void SetFocus( Vector3 vLocalPos )
	{
	}

	public virtual void MoveTo( Vector3 vLocalPos )
	{
	}

	/// <summary>
	/// Get a moving axis value out of Vector3.
	/// </summary>
	/// <returns>
	/// Alway a X axis value.
	/// </returns>
	/// <param name='vValue'>
	/// V value.
	/// </param>
	protected virtual float GetChangingValue( ref Vector3 vValue )
	{
		return vValue.x;
	}
	/// <summary>
	/// Set a moving axis value in Vector3.
	/// </summary>
	/// <param name='vValue'>
	/// V value.
	/// </param>
	/// <param name='fValue'>
	/// F value.
	/// </param>
	protected virtual void SetChangingValue( ref Vector3 vValue, float fValue )
	{
		vValue.x = fValue;
	}
	/// <summary>
	/// Clear all vector axis values exept ChangingVlaue.
	/// </summary>
	/// <param name='vValue'>
	/// V value.
	/// </param>
	protected virtual void ClearNotChangingValue( ref Vector3 vValue )
	{
		vValue.y = 0;
		vValue.z = 0;
	}
}
