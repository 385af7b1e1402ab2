using System;
using UnityEngine;

/// <summary>
/// A plain dialog button: the base component's touch handling (hit test on its collider, action on
/// touch down, up or click) with the dialogs' default touch sound, for buttons that have no sounds
/// of their own.
/// </summary>
public class GenericButton : TDialogComponent
{
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bTaken = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		if (bTaken && TSingleton<DialogManager>.IsSingletonCreated)
		{
			TSingleton<DialogManager>.singleton.PlayDefaultSfxOnTouchDown();
		}
		return bTaken;
	}
}
