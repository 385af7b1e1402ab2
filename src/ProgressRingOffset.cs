/*
 * Maps a fill fraction to a horizontal texture offset that jumps over a dead zone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProgressRingOffset : MonoBehaviour
{
	public float 		_DeadZoneMin;
	public float 		_DeadZoneMax;
	public float 		_OffsetY;

	public Renderer[]	_Renderers;
	
	public void Fill( float fPercent )
	{
		float fUsableRange =  1f - (_DeadZoneMax - _DeadZoneMin);
		float fFilling = fPercent;
		
		fFilling *= fUsableRange;
		// E.g. dead zone 0.2 to 0.4: 0.5 scales to 0.4, passes 0.25, and becomes 0.6.
		if(fPercent > _DeadZoneMin/fUsableRange)
			fFilling += (_DeadZoneMax - _DeadZoneMin);

		for(int i=0; i<_Renderers.Length; i++)
			_Renderers[i].material.SetTextureOffset("_MainTex", new Vector2(-0.505f + (fFilling * 1.01f), _OffsetY));
	}
}
