// Stands in for the standard-asset MotionBlur image effect: it holds its amount and draws nothing.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount;
}
