using UnityEngine;

public class AnimateLinearFog : MonoBehaviour
{
	public bool  _Fog;
	public Color _FogColor;
	public float _FogStart       = 0.0f;
	public float _FogEnd	     = 0.0f;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		RenderSettings.fog = _Fog;
		RenderSettings.fogColor = _FogColor;
		RenderSettings.fogStartDistance = _FogStart;
		RenderSettings.fogEndDistance = _FogEnd;
	
	}
}
