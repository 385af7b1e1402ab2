/*
 * Plays random sounds with random volume and pitch at random intervals until the time budget is
 * spent.
 */
using System;
using UnityEngine;

public class PlayRandomSounds : MonoBehaviour
{
	public GameObject[] _SfxPrefabs;

	public float _TotalTime;

	public float _MinInterval = 0.5f;

	public float _MaxInterval = 1f;

	public float _MinVolume = 1f;

	public float _MaxVolume = 1f;

	public float _MinPitch = 1f;

	public float _MaxPitch = 1f;

	public bool _Autoplay = true;

	private void Start()
	{
		if (_Autoplay && _TotalTime > 0f)
		{
			PlayRandomSound();
		}
	}

	private void PlayRandomSound()
	{
		// The integer Range excludes its upper bound, so every index is valid.
		TSingleton<SfxManager>.singleton.Play(_SfxPrefabs[UnityEngine.Random.Range(0, _SfxPrefabs.Length)], UnityEngine.Random.Range(_MinVolume, _MaxVolume), UnityEngine.Random.Range(_MinPitch, _MaxPitch));
		if (_TotalTime > 0f)
		{
			float interval = UnityEngine.Random.Range(_MinInterval, _MaxInterval);
			Invoke("PlayRandomSound", interval);
			// The budget drops only after the next call is scheduled, so a budget of 1 with 0.75
			// intervals plays three times.
			_TotalTime -= interval;
		}
	}
}
