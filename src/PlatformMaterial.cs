using UnityEngine;

public class PlatformMaterial : MonoBehaviour 
{
	public Material _iOS;
	public Material _Android;
	public Material _Amazon;

	void Awake()
	{
#if UNITY_IOS
		renderer.material=_iOS;
#elif UNITY_ANDROID
		renderer.material=_Android;
#else
		renderer.material=_iOS;
#endif
	}
}
