/*
 * Destroys its object on wake when the selected quality setting turns vignette rendering off.
 */
using UnityEngine;

public class OverlayFX : MonoBehaviour
{
	void Awake()
	{
		if( QualityManager._Selected != null && QualityManager._Selected._RenderVignette == false )
		{
			Destroy( gameObject );
		}
	}
}
