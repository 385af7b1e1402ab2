/*
 * Button whose IsActive simply mirrors its GameObject's own active flag.
 */
using UnityEngine;

public class PowerUpButton : TButton 
{
	// PROPERTIES
	public override bool IsActive{ get{ return gameObject.activeSelf; } }
}
