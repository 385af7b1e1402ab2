/// <summary>
/// Difficulty of a stage. The values are saved ("Difficulty", "&lt;stage&gt;_SelDif&lt;n&gt;",
/// mission keys "MIS_..._&lt;n&gt;"), index [4] arrays and come from the difficulty page index 0..3.
/// Easy is the other name of Default; Default is declared first so that ToString() gives
/// "Default", the name RadioAvatarManager's saved keys use.
/// </summary>
public enum EGameDifficulty
{
	Default = 0,
	Easy = Default,
	Hard = 1,
	Insane = 2,
	Nightmare = 3
}
