/// <summary>
/// Tutorial step of the stage selector, saved as the int "ShowTutorial": 0 once the tutorial is
/// over (also what the cloud and the sync pop-up set when the shield is upgraded), 2 after the
/// intro and after a reset (SaveGame). HangarWaiting (set by the stage's summary once the stars buy an
/// upgrade) shows only the upgrade shop button, with the press-here effect on it.
/// </summary>
public enum TutorialMode
{
	Normal = 0,
	HangarWaiting = 1,
	TutorialUpgShop = 2
}
