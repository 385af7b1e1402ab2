/*
 * Assigns one of the configured paths, chosen at random, to the rider when the object starts.
 */
using UnityEngine;

public class RandomPathRider : MonoBehaviour 
{
	
	public IDT_RNSRider _Rider;
	
	public IDT_RNS[] _Paths;
	
	void Start () 
	{
		_Rider._Spline = _Paths[Random.Range(0, _Paths.Length)];
	}
}
