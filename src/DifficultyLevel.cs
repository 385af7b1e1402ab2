/// <summary>
/// Per-difficulty multipliers for damage, score, stars and scrolling, defaulting to 1.
/// </summary>
[System.Serializable]
public class DifficultyLevel
{
    public float damageMultiplier = 1f;
    public float scoreMultiplier = 1f;
    public float starsMultiplier = 1f;
    public float scrollMultiplier = 1f;
}
