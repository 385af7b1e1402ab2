/*
 * At start, plays one sound prefab through the shared SfxManager unless autoplay is off.
 */
using UnityEngine;

public class PlayManagedSound : MonoBehaviour
{
	public GameObject _SfxPrefab;

	public bool _Autoplay = true;

	private void Start()
	{
		if (_Autoplay)
		{
			TSingleton<SfxManager>.singleton.Play(_SfxPrefab);
		}
	}
}
