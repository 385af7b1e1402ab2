/*
 * The intro of the stage map. Each time the stage selector is shown it waits until the screen
 * fade has cleared, then plays its steps one after the other: the stages unlocked since the last
 * visit, the details of the selected stage, a medal just won, the medal rows, the difficulty
 * button and at last the navigation buttons. While it plays, _BtnCaptureInputFromStages lies
 * over the stage buttons and takes their touches; the selector also raises it while the start
 * button is held.
 */
using System.Collections;
using UnityEngine;

public class DialogSelectStageAnimation : MonoBehaviour
{
	public DialogSelectStage	_DialogSelectStage;
	public TDialogComponent		_BtnCaptureInputFromStages;

	[Header("Times (s)")]
	public float				_DelayStart = 0.3f;
	public float				_DelayStageJustUnlocked = 1.0f;
	public float				_DelayStageDetails = 0.5f;
	public float				_DelayMedalJustCompleted = 1.5f;
	public float				_DelayMedals = 0.3f;
	public float				_DelayBtnDifficulty = 1.0f;

	void Awake()
	{
		if (_DialogSelectStage == null)
			_DialogSelectStage = GetComponentInParent<DialogSelectStage>();

		DialogSelectStage.EventDialogBecomeVisible += EvDialogSelectStageBecomeVisible;
	}

	void OnDestroy()
	{
		DialogSelectStage.EventDialogBecomeVisible -= EvDialogSelectStageBecomeVisible;
	}

	void EvDialogSelectStageBecomeVisible()
	{
		if (_DialogSelectStage == null || !isActiveAndEnabled)
			return;

		StopAllCoroutines();
		StartCoroutine(PlayIntro());
	}

	IEnumerator PlayIntro()
	{
		if (_BtnCaptureInputFromStages)
			_BtnCaptureInputFromStages.Visible = true;

		// The selector fills its stages after the event; the intro starts once the fade is gone.
		yield return null;
		while (TSingleton<FadeScreen>.IsSingletonCreated && TSingleton<FadeScreen>.singleton.Visible)
			yield return null;

		yield return Wait(_DelayStart);

		if (_DialogSelectStage.IsStageJustUnlocked())
		{
			_DialogSelectStage.ShowStageJustUnlocked();
			yield return Wait(_DelayStageJustUnlocked);
		}

		_DialogSelectStage.AnimationShowStageDetails();
		yield return Wait(_DelayStageDetails);

		if (_DialogSelectStage.AnimationShowMedalJustCompleted())
			yield return Wait(_DelayMedalJustCompleted);

		_DialogSelectStage.AnimationComletedMedals();
		yield return Wait(_DelayMedals);

		if (_DialogSelectStage.AnimationShowBtnDifficulty(true))
			yield return Wait(_DelayBtnDifficulty);

		_DialogSelectStage.AnimationShowNavigationButtons();

		if (_BtnCaptureInputFromStages)
			_BtnCaptureInputFromStages.Visible = false;
	}

	// On unscaled time, as the dialogs' fades.
	IEnumerator Wait(float fSeconds)
	{
		float fTime = 0.0f;
		while (fTime < fSeconds)
		{
			fTime += Time.unscaledDeltaTime;
			yield return null;
		}
	}
}
