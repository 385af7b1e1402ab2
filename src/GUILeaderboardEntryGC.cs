/*
 * Leaderboard row built on GUIFriend that slides a score element and fades in a delete button when
 * swiped left, and reverses both animations when swiped right.
 */
using UnityEngine;

public class GUILeaderboardEntryGC : GUIFriend {

	[Header("Animation")]
	public ObjectMoveFromTo _AnimMoveScore;
	public ObjectFadeInOut _AnimFadeBtn;

	public TButtonSFR _BtnDelete;


	public sealed override void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, bool bIsPlaying, string strPlayerID) {
		base.InitForGC(nIndex, strName, nScore, nBgrColorIndex, bIsPlaying, strPlayerID);
		// SetVisible snaps to the hidden pose with no animation, so a freshly filled row starts
		// with the button closed.
		_AnimMoveScore.SetVisible(false);
		_AnimFadeBtn.SetVisible(false);
	}

	public sealed override void EvSwipeLeft() {
		_AnimMoveScore.Visible = true;
		_AnimFadeBtn.Visible = true;
	}

	public sealed override void EvSwipeRight() {
		_AnimMoveScore.Visible = false;
		_AnimFadeBtn.Visible = false;
	}

	public override void InitEmpty() {
		base.InitEmpty();
		_AnimMoveScore.gameObject.SetActive(false);
	}

}
