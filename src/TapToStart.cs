/*
 * Blinks a fade dialog without end: when showing finishes it is hidden, and when hiding finishes
 * it is shown again.
 */
using UnityEngine;

public class TapToStart : MonoBehaviour 
{
	public DialogFadeInOut _Fade;

	void Start()
	{
		_Fade._EvEndShowing += EvEndShowing;
		_Fade._EvEndHiding += EvEndHiding;
	}
	public void OnDestroy()
	{
		_Fade._EvEndShowing -= EvEndShowing;
		_Fade._EvEndHiding -= EvEndHiding;
	}

	void EvEndShowing()
	{
		_Fade.Visible = false;
	}
	void EvEndHiding()
	{
		_Fade.Visible = true;
	}
}
