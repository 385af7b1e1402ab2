/// <summary>
/// The game's quality levels, lowest first: Debris compares "&lt;= Low".
/// </summary>
public enum CustomQualityLevel
{
	VeryLow = 0,
	Low,
	Medium,
	High
}
