/*
 * Defines a collectible card: per-difficulty probabilities, per-stage availability flags and a cap
 * on how many times it can be collected. The collected count is read through PlayerPrefsWrapper
 * under _CardID. Only normal stages can offer a card, and only when the stage flag is set and the
 * difficulty's probability is above zero. Subclasses override availability, EvCollectedCard and
 * GetValue, and images load from Resources under Bestiary.
 */
using UnityEngine;
using System;

public class TCard : MonoBehaviour
{
    [System.Serializable]
    public class Availability
    {
        public bool _Normal = true;
        public bool _Hard = true;
        public bool _Insine = true;
        public bool _Nightmare = true;
    }

    [Header("Data")]
    public string _CardID;
    public int _CardNumber;
    public int _MaxNumber = 2;
    public string _TextureResourcePath;
    public int _TextureOffset;
    public int _IconID = 0;
    public bool _Gold = false;

    [Header("Localization")]
    public string _DescriptionID;

    /// <summary>
    /// Each probability lies between 0 and 1; zero also makes the card unavailable at that
    /// difficulty.
    /// </summary>
    [Range(0, 1), Header("Probability")]
    public float _ProbNormal;

    [Range(0, 1)]
    public float _ProbHard;

    [Range(0, 1)]
    public float _ProbInsine;

    [Range(0, 1)]
    public float _ProbNightmare;

    [Header("Availability")]
    public Availability[] _StageAvailable;

    public bool IsMaxNumber
    {
        get
        {
            // Missing keys count as 0, so with _MaxNumber 2 the cap is reached once the stored
            // count reaches 2.
            int recv = PlayerPrefsWrapper.GetIntSecure(_CardID, 0);
            return (recv >= _MaxNumber);
        }
    }

    public virtual bool IsAvailableAtStage(GameSettings.EStageType eStageType, EGameDifficulty eDifficulty, int nStageNr)
    {
        switch (eStageType)
        {
            case GameSettings.EStageType.NORMAL:

                return IsAvailableAtNormalStage(nStageNr, eDifficulty) && (GetProbability(eDifficulty) > 0.0f);

            case GameSettings.EStageType.TOURNAMENT:
                return false;

            case GameSettings.EStageType.BONUS:
                return false;

            default:
                return false;
        }
    }

    private bool IsAvailableAtNormalStage(int nStageNr, EGameDifficulty eDifficulty)
    {
        if (nStageNr > 0 && nStageNr <= _StageAvailable.Length) //NorStage count starts from index 1
        {
            switch (eDifficulty)
            {
                case EGameDifficulty.Default:
                    // Example: stage 3 reads entry 2; stage 0 or a stage past the array's end
                    // returns false. An unlisted difficulty logs and returns true.
                    return _StageAvailable[nStageNr - 1]._Normal;

                case EGameDifficulty.Hard:
                    return _StageAvailable[nStageNr - 1]._Hard;

                case EGameDifficulty.Insane:
                    return _StageAvailable[nStageNr - 1]._Insine;

                case EGameDifficulty.Nightmare:
                    return _StageAvailable[nStageNr - 1]._Nightmare;

                default:
                    Debug.Log(this.GetType().ToString() + " -> IsAvailableAtNormalStage -> Not Implemented -> " + eDifficulty);
                    return true;
            }
        }

        return false;
    }

    public float GetProbability(EGameDifficulty eDifficulty)
    {
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return _ProbNormal;

            case EGameDifficulty.Hard:
                return _ProbHard;

            case EGameDifficulty.Insane:
                return _ProbInsine;

            case EGameDifficulty.Nightmare:
                return _ProbNightmare;

            default:
                // Unlisted difficulties get 0, which makes the card unavailable at normal stages.
                return 0.0f;
        }
    }

    /// <summary>
    /// True when the given value is at least the difficulty's probability, e.g. 0.8 against
    /// _ProbHard 0.7; unlisted difficulties return false.
    /// </summary>
    public bool DidFoundCard(EGameDifficulty eDifficulty, float fProbability)
    {
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                return (fProbability >= _ProbNormal);

            case EGameDifficulty.Hard:
                return (fProbability >= _ProbHard);

            case EGameDifficulty.Insane:
                return (fProbability >= _ProbInsine);

            case EGameDifficulty.Nightmare:
                return (fProbability >= _ProbNightmare);

            default:
                return false;
        }
    }

    public virtual void EvCollectedCard()
    {
    }

    public virtual float GetValue()
    {
        return 0.0f;
    }

    public Sprite LoadSprite()
    {
        // Loads every sprite in the resource, such as a sliced sheet, and returns the one named
        // _CardID, or null if none matches.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Bestiary/" + _TextureResourcePath) as Sprite[];

        for (int i = 0; i != sprites.Length; i++)
        {
            if (sprites[i].name == _CardID)
                return sprites[i];
        }

        return null;
    }

    public Texture2D LoadTexture()
    {
        Texture2D tex = Resources.Load<Texture2D>("Bestiary/" + _TextureResourcePath);
        return tex;
    }

}
