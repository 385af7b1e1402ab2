using UnityEngine;

public class PlatformGameObject : MonoBehaviour 
{
	public GameObject _iOS;
	public GameObject _Android;
	public GameObject _Standalone;

	void Awake()
	{
#if !UNITY_ANDROID
		if(_iOS!=null)
		{
			_iOS.SetActive(false);
		}
		if(_Android!=null)
		{
			_Android.SetActive(false);
		}
		if(_Standalone!=null)
		{
			_Standalone.SetActive(true);
		}
#else
		if(_iOS!=null)
		{
			_iOS.SetActive(false);
		}
		if(_Android!=null)
		{
			_Android.SetActive(true);
		}
		if(_Standalone!=null)
		{
			_Standalone.SetActive(false);
		}
#endif
	}
}
