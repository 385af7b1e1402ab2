/*
 * The notice of a new game version in the store, or of this version's news, with the text the game's
 * server sent (SystemVersion). Opened by name from the stage selector and the social board. Once shown,
 * the versions are marked as shown through SystemVersion, so the notice comes once for them.
 */
using UnityEngine;

public class DialogNewVersion : TDialog
{
	[Header("DialogNewVersion")]
	public TextMesh _TextNews;

	public override void ShowDialog()
	{
		base.ShowDialog();

		SystemVersion coVersion = TSingleton<SystemVersion>.singleton;
		if (_TextNews != null)
			_TextNews.text = coVersion.DownloadedNewsVersionData;

		if (coVersion.ShowDialogNewGameVersion)
			coVersion.SetDidShowGameVersion(coVersion.DownloadedGameVersion);
		if (coVersion.ShowDialogNewNewsVersion)
			coVersion.SetDidShowNewsVersion(coVersion.DownloadedNewsVersion);
		coVersion.ShowDialogNewGameVersion = false;
		coVersion.ShowDialogNewNewsVersion = false;
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnOk":
				HideDialog();
				break;
		}
	}

	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();
		HideDialog();
	}
}
