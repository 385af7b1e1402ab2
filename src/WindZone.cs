/*
 * On Awake, applies a preset wind at this position, then disables itself; Custom and None do
 * nothing.
 */
using UnityEngine;

public class WindZone : MonoBehaviour
{
	public WindManager.eWindType	_Type = WindManager.eWindType.Custom;
	
	private void Awake()
	{
		if ( _Type != WindManager.eWindType.Custom && _Type != WindManager.eWindType.None )
		{
			WindManager.singleton.ApplyWind( transform.position, _Type );
			this.enabled = false;
		}
	}
}
