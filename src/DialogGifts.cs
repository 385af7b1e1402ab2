/*
 * A dialog that shows the player's collected star count next to price, title and description text
 * meshes. Button presses are routed by the pressed component's GameObject name, and only a
 * component named BtnBack does anything: it closes the dialog. The missing-resources handler
 * refreshes the star count from SaveGame before it asks DialogManager to open this dialog, so the
 * number is current when the dialog appears.
 */
using UnityEngine;

public class DialogGifts : TDialog
{
	//----------------------------------------------
	[Header("Dialog More Coins")]
	public TextMesh _TextCurrentNumStars;
	public TextMesh _TextPrice;
	public TextMesh _TextDescription;
	public TextMesh _TextTitle;
	public string _Description_LocalizationID;

	//----------------------------------------------
	public static event System.Action<string> EventPurchaseIAP;

	//------------------------------------------------------------------------
	// overrides
	//------------------------------------------------------------------------
	public override void			ShowDialog							()
	{
		base.ShowDialog			();
	}

	//------------------------------------------------------------------------
	public override void			Awake								()
	{
		base.Awake				();
	}

	//------------------------------------------------------------------------
	public override void			OnDestroy							()
	{
		base.OnDestroy			();
	}

	//------------------------------------------------------------------------
	protected override void			ButtonPressed					(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Matching is on the GameObject name, so renaming BtnBack in the scene leaves that button
		// doing nothing.
		switch( coDialogComponent.name )
		{
			case "BtnBack":
				EvBtnBackPressed     	();
				break;
		}
	}

	//------------------------------------------------------------------------
	// Events
	//------------------------------------------------------------------------
	private void					EvBtnBackPressed					()
	{
		HideDialog					();
	}

	//------------------------------------------------------------------------
	private void 					EvMissingResources					(int nNumMissingStars)
	{
		_TextCurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
		// The dialog is identified to DialogManager by this object's own name, so the lookup
		// follows whatever the GameObject is called.
		TSingleton<DialogManager>.singleton.ShowDialog( this.name );
	}

	//------------------------------------------------------------------------
	private void					EvStarsPackPurchased				(string strStarPackID)
	{
		HideDialog			();
	}
	
}
