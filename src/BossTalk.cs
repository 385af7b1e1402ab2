/*
 * Picks the boss dialogue line for the selected stage and difficulty, based on how often the stage
 * was played and whether the last attempt was won. Play count and status are stored through
 * PlayerPrefsWrapper under keys ending in the stage number. Game over and quitting count as a
 * failure, and completion as a win. Awake publishes the instance as singleton.
 */
using UnityEngine;

public class BossTalk : MonoBehaviour 
{
	public static BossTalk singleton;
	
	[System.Serializable]
	public class cTalkScenario
	{
		public string PierwszyRaz;
		public string DrugiRaz;
		
		public string[] KolejneRazyPoWygranej;
		public string[] KolejneRazyPoPrzegranej;
	}
	
	[System.Serializable]
	public class cTalkStage
	{
		public cTalkScenario Normal;
		public cTalkScenario Hard;
		public cTalkScenario Insane;
		public cTalkScenario Nightmare;
	}
	
	public cTalkStage[] Stages;
	
	public int StagePlayCount
	{
		get
		{
			return PlayerPrefsWrapper.GetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, 0);
		}
		
		set
		{
			PlayerPrefsWrapper.SetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, value);
		}
	}
	
	/// <summary>
	/// 1 after a win; 0 after a failure and also when the stage was never played.
	/// </summary>
	public int StageStatus
	{
		get
		{
			return PlayerPrefsWrapper.GetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, 0);
		}
		
		set
		{
			PlayerPrefsWrapper.SetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, value);
		}
	}
	
	void Awake()
	{
		singleton = this;
	}

	void OnEnable()
	{
		// Handlers are paired with OnDisable so a disabled component gets no results.
		Stage.EventGameOver += 			PlayerFails;
		Stage.EventQuitGame += 			PlayerFails;
		Stage.EventGameCompleted += 	PlayerWins;
	}
	
	void OnDisable()
	{
		Stage.EventGameOver -= 			PlayerFails;
		Stage.EventQuitGame -= 			PlayerFails;
		Stage.EventGameCompleted -= 	PlayerWins;
	}
	
	/// <summary>
	/// Stages is indexed directly by SelectedStage. An unmatched difficulty, or an empty array for
	/// the last result, returns string.Empty. Example: a play count of 3 with the last game won
	/// returns a random entry of KolejneRazyPoWygranej.
	/// </summary>
	public string GetText()
	{
		int stage = GameSettings.SelectedStage;
		cTalkScenario talk = null;
		
		if (GameSettings.SelectedDifficulty           == EGameDifficulty.Default)
			talk = Stages[stage].Normal;
		if (GameSettings.SelectedDifficulty           == EGameDifficulty.Hard)
			talk = Stages[stage].Hard;
		if (GameSettings.SelectedDifficulty           == EGameDifficulty.Insane)
			talk = Stages[stage].Insane;
		if (GameSettings.SelectedDifficulty           == EGameDifficulty.Nightmare)
			talk = Stages[stage].Nightmare;
		
		if (talk != null)
		{
			if (StagePlayCount == 0)
				return talk.PierwszyRaz;
			if (StagePlayCount == 1)
				return talk.DrugiRaz;
			if (StagePlayCount >= 1)
			{
				if (StageStatus == 1 && talk.KolejneRazyPoWygranej.Length > 0)
					return talk.KolejneRazyPoWygranej[Random.Range(0, talk.KolejneRazyPoWygranej.Length)];
				if (StageStatus == 0 && talk.KolejneRazyPoPrzegranej.Length > 0)
					return talk.KolejneRazyPoPrzegranej[Random.Range(0, talk.KolejneRazyPoPrzegranej.Length)];
			}
		}
		
		return string.Empty;
	}
	
	void PlayerFails()
	{
		StagePlayCount ++;
		StageStatus = 0;
	}
	
	void PlayerWins()
	{
		StagePlayCount ++;
		StageStatus = 1;
	}
}
