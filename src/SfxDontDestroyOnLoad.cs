/*
 * Keeps this object across scene loads and destroys it one second after the assigned clip's length
 * has passed.
 */
using UnityEngine;
using System.Collections;

public class SfxDontDestroyOnLoad : MonoBehaviour
{
	public AudioSource _AuiodSource;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		StartCoroutine(DestroySfx());
	}

	IEnumerator DestroySfx()
	{
		yield return new WaitForSeconds(_AuiodSource.clip.length + 1);
		
		Destroy(gameObject);
	}
}
