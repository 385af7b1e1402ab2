/*
 * A help dialog that hides itself on Start and gives gamepad focus to its back button. The back
 * button and the Escape key both make the FadeScreen visible. Only when the fade reports that it
 * has finished showing does the handler hide this dialog, turn the fade off and open
 * DialogOptions.
 */
using UnityEngine;


public class DialogHelp : TDialog {

	//------------------------------------------------------------------------
	// from TDialog
	//------------------------------------------------------------------------
	protected override void			Start					()
	{
		base.Start();
		HideDialog();

		GamePadSetFocus( GetDialogComponent("BtnBack") );
	}

	//------------------------------------------------------------------------
	protected override void			ButtonPressed					(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{		
		string	dialogComponentName = coDialogComponent.name;
		switch( dialogComponentName )
		{
		case "BtnBack": EvBtnBackPressed ();				break;
		}
	}
	
	//------------------------------------------------------------------------
	private void EvBtnBackPressed()
	{
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	//------------------------------------------------------------------------
	public void EvFadeScreenEndShowing()
	{
		// Unsubscribing first stops this handler from running again on a later fade started by
		// some other dialog.
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		HideDialog();
		TSingleton<FadeScreen>.singleton.Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
	}

	//------------------------------------------------------------------------
	public override void			EvKeyESCPressed					()						
	{
		EvBtnBackPressed();
	}

} 
