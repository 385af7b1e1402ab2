// The player's touch on a dialog's button, as the dialog receives it: the button must be one the scene
// gave the dialog (in its _Components, under the name its ButtonPressed knows), shown with its dialog; the
// dialog's own ButtonPressed gets it. A button the dialog does not hold or does not show fails the test;
// none is ever made.
using System.Reflection;
using Xunit;

static class Buttons
{
	public static void Press(TDialog coDialog, string strButton)
	{
		TDialogComponent coButton = coDialog.GetDialogComponent(strButton);
		Assert.True(coButton != null, coDialog.name + " holds no button " + strButton);
		Press(coDialog, coButton);
	}

	public static void Press(TDialog coDialog, TDialogComponent coButton)
	{
		Assert.True(coButton != null && System.Array.IndexOf(coDialog._Components, coButton) >= 0, coDialog.name + " does not hold that button");
		Assert.True(coDialog.Visible && coButton.gameObject.activeInHierarchy && coButton.Visible, coButton.name + " of " + coDialog.name + " is not shown");
		typeof(TDialog).GetMethod("ButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(coDialog, new object[] { coButton, 0, null });
	}
}
