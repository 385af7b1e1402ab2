/*
 * Holds an inspector-set shift flag and translate multiplier, and has no logic.
 */
using UnityEngine;

public class AlignDialogHeader : MonoBehaviour {
	public bool _ShiftDown;
	public float _TranslateMultiplier = 1.0f;

}
