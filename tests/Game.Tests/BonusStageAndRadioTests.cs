// The jobs of a stage (J17, J19): the bonus stage with its time bomb and endless loop, and the
// radio messages of the story characters; stages reached as the player reaches them, the test plays the
// physics part.
using System;
using UnityEngine;
using Xunit;

public class BonusStageAndRadioTests
{
	// The bonus stage as the player reaches it: the player picks bonus stage 1 (opened earlier) on the
	// SelectStage scene's map; GO and the news take the player into its own scene, whose news leads on to the
	// equipment dialog. coTune sets the bomb's inspector values before the start.
	static Stage PlayBonusStage(Action<TimeBomb> coTune)
	{
		TDialog coEquip = StageJobsTests.ToEquipment(OpenBonusStage, null, "btnstage_b1");
		Assert.True(GameSettings.IsSelectedBonusStage);
		Assert.Equal("Stage_Bonus1", Application.loadedLevelName);
		TimeBomb coBomb = UnityEngine.Object.FindObjectOfType<TimeBomb>();
		Assert.NotNull(coBomb);
		if (coTune != null)
		{
			coTune(coBomb);
		}
		Buttons.Press(coEquip, "BtnClose");
		Assert.True(GameRun.Until(() => Stage.singleton.isStarted(), 300));
		return Stage.singleton;
	}

	// The selector of the scene just loaded: its start button, the news, the stage's own scene and its news,
	// then the equipment dialog's close button starts the stage.
	static void StartFromTheSelector()
	{
		DialogSelectStage coSelect = null;
		Assert.True(GameRun.Until(() => (coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>()) != null && coSelect.Visible, 600));
		GameRun.Frames(60);
		Buttons.Press(coSelect, coSelect._BtnStartStage);
		TDialog coEquip = GameRun.ToEquipment();
		GameRun.Frames(30);
		Buttons.Press(coEquip, coEquip.GetDialogComponent("BtnClose"));
		Assert.True(GameRun.Until(() => Stage.singleton.isStarted(), 300));
	}

	// Bonus stage 1 opened earlier.
	static void OpenBonusStage()
	{
		PlayerPrefsWrapper.SetInt(GameSettings.GetStageStatusPrefix(GameSettings.EStageType.BONUS) + "1Status", 1);
	}

	// The bomb set to go off after six seconds, its alarm at three.
	static void ShortFuse(TimeBomb coBomb)
	{
		coBomb._DetonationTime = 6f;
		coBomb._AlarmTime = 3f;
		coBomb._MusicFadeOutTime = 4f;
	}

	[Fact]
	public void J17_TimeBombCountsDownSoundsItsAlarmAndItsBlastEndsTheStage()
	{
		Stage coStage = PlayBonusStage(ShortFuse);
		TimeBomb coBomb = UnityEngine.Object.FindObjectOfType<TimeBomb>();
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Assert.Equal("00:06", coPanel._TimeBombCounter.text);

		// The ship flown in: the bomb's bar shows, seconds have gone, no alarm yet.
		Assert.True(GameRun.Until(() => Player.singleton.IsFlying, 300));
		Assert.True(coPanel._TimeBombBar.activeSelf);
		Assert.InRange(Seconds(coPanel), 3, 5);
		Assert.False(coBomb._AlarmSequence.activeSelf);
		Assert.Equal(coBomb._FontColor, coPanel._TimeBombCounter.color);

		// The last three seconds: the alarm goes and the counter turns red.
		Assert.True(GameRun.Until(() => coBomb._AlarmSequence.activeSelf, 90));
		Assert.InRange(Seconds(coPanel), 0, 3);
		Assert.Equal(coBomb._AlarmFontColor, coPanel._TimeBombCounter.color);
		Assert.False(coBomb._DetonationSequence.activeSelf);

		// Run out: the bomb goes off, its blast destroys the ship, the last life: game over.
		Assert.True(GameRun.Until(() => coBomb._DetonationSequence.activeSelf, 120));
		Assert.Equal("00:00", coPanel._TimeBombCounter.text);
		Assert.True(GameRun.Until(() => coStage.isGameOver(), 30));
		Assert.Equal(0, coStage.Lifes);
		Assert.False(Player.singleton.gameObject.activeSelf);
	}

	// A bomb set a little over a minute: as it passes the minute the counter shows 01:00, then 00:59, never 00:60.
	[Fact]
	public void J17_TimeBombCounterPassesTheMinuteWithoutSixtySeconds()
	{
		PlayBonusStage(coBomb => { ShortFuse(coBomb); coBomb._DetonationTime = 60.2f; });
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		bool bSeen59 = false;
		for (int i = 0; i < 60; i++)
		{
			GameRun.Frames(1);
			Assert.InRange(Seconds(coPanel), 0, 59);
			bSeen59 |= coPanel._TimeBombCounter.text == "00:59";
		}
		Assert.True(bSeen59, coPanel._TimeBombCounter.text);
	}

	// The seconds the bomb's counter shows.
	static int Seconds(DialogGamePanel coPanel)
	{
		return int.Parse(coPanel._TimeBombCounter.text.Substring(3));
	}

	[Fact]
	public void J17_BombWithoutAnAlarmSequenceStillTurnsRedAndGoesOff()
	{
		int nAlarms = 0;
		Action coAlarm = () => nAlarms++;
		TimeBomb.EventAlarmActivated += coAlarm;
		try
		{
			Stage coStage = PlayBonusStage(coBomb => { ShortFuse(coBomb); coBomb._AlarmSequence = null; });
			DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
			TimeBomb coTimeBomb = UnityEngine.Object.FindObjectOfType<TimeBomb>();
			Assert.True(GameRun.Until(() => coPanel._TimeBombCounter.color.Equals(coTimeBomb._AlarmFontColor), 240));
			Assert.True(GameRun.Until(() => coStage.isGameOver(), 150));
			Assert.True(coTimeBomb._DetonationSequence.activeSelf);
			Assert.Equal(0, nAlarms);
		}
		finally
		{
			TimeBomb.EventAlarmActivated -= coAlarm;
		}
	}

	// The units of the stage's waves that are in play.
	static Enemy[] Units()
	{
		return (Enemy[])UnityEngine.Object.FindObjectsOfType(typeof(Enemy));
	}

	// The player keeps the ship's guns under the nearest unit ahead.
	static void SteerAtTheNearestUnit(bool bFirst)
	{
		Enemy coNear = null;
		foreach (Enemy coUnit in Units())
		{
			if (coUnit.transform.position.z > Player.singleton.Position.z + 1.2f && (coNear == null || coUnit.transform.position.z < coNear.transform.position.z))
				coNear = coUnit;
		}
		if (coNear != null)
		{
			Vector3 vTouch = GameCamera.singleton._MainCamera.WorldToScreenPoint(new Vector3(coNear.transform.position.x, Player.singleton.Position.y, Player.singleton.Position.z));
			Input.SetTouches(new Touch(1, new Vector2(vTouch.x, vTouch.y), bFirst ? TouchPhase.Began : TouchPhase.Moved));
		}
	}

	[Fact]
	public void J17_AllUnitsShotDownBeforeTheBlastCompleteTheStageAndStopTheBomb()
	{
		Stage coStage = PlayBonusStage(null);
		TimeBomb coBomb = UnityEngine.Object.FindObjectOfType<TimeBomb>();
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Assert.True(GameRun.Until(() => Units().Length == coStage._Stats_UnitsTotal, 90));
		Assert.Equal(4, coStage._Stats_UnitsTotal);
		// The ship's fire shoots them down one after the other as the player steers at them.
		for (int i = 0; i < 900 && !coStage.isGameCompleted(); i++)
		{
			SteerAtTheNearestUnit(i == 0);
			GameRun.Frames(1);
		}
		Assert.True(coStage.isGameCompleted(), "shot down " + coStage._Stats_UnitsDestroyed);
		string strLeft = coPanel._TimeBombCounter.text;

		// The bomb's time passes: it stays still and never goes off; the ship keeps its life.
		GameRun.Frames(240);
		Assert.Equal(strLeft, coPanel._TimeBombCounter.text);
		Assert.False(coBomb._DetonationSequence.activeSelf);
		Assert.False(coStage.isGameOver());
		Assert.Equal(1, coStage.Lifes);
		Assert.True(Player.singleton.gameObject.activeSelf);
	}

	[Fact]
	public void J17_EndlessLoopBringsTheWavesRoundAgainAndEachLapHardensTheStage()
	{
		Stage coStage = PlayBonusStage(null);
		Wave coWave = GameObject.Find("Wave0").GetComponent<Wave>();
		float fWaveZ = coWave.transform.position.z;
		float fLoop = UnityEngine.Object.FindObjectOfType<MapLooper>().GetEndlessStageLength();
		float fDurability = coStage._DurabilityMultiplierNormal;
		int nLaps = 0;
		Action coLap = () => nLaps++;
		Stage.EventEndlessLap += coLap;
		try
		{
			Assert.True(GameRun.Until(() => coWave.GetComponentInChildren<Enemy>() != null, 90));
			Enemy coFirstPass = coWave.GetComponentInChildren<Enemy>();
			Assert.True(GameRun.Until(() => nLaps > 0, 600));
			Assert.Equal(fDurability + 1f, coStage._DurabilityMultiplierNormal);

			// The wave left far behind the camera comes round ahead again, its units gone, and spawns anew.
			Assert.True(GameRun.Until(() => coWave.transform.position.z > fWaveZ, 600));
			Assert.Equal(fWaveZ + fLoop, coWave.transform.position.z, 3);
			GameRun.Frames(1);
			Assert.False(coFirstPass);
			Assert.True(GameRun.Until(() => coWave.GetComponentInChildren<Enemy>() != null, 300));
			// Well ahead of the ship, as on the first pass, where its guns reach them before they reach it.
			Assert.True(coWave.GetComponentInChildren<Enemy>().transform.position.z > Player.singleton.Position.z + 5f, "ahead of the ship " + (coWave.GetComponentInChildren<Enemy>().transform.position.z - Player.singleton.Position.z));
		}
		finally
		{
			Stage.EventEndlessLap -= coLap;
		}
	}

	// The words of a message as the text table holds them.
	static string Words(string strTextID)
	{
		return LocalizationManager.singleton.GetText(strTextID);
	}

	static string Face(RadioAvatarManager coRadio)
	{
		return coRadio._FaceRenderer.material.GetTexture("_MainTex").name;
	}

	[Fact]
	public void J19_RadioMessagesAtTheirDistancesShowTheFaceAndWordsOneAfterTheOtherThenGoAway()
	{
		// The stage's first message is reached as the ship flies in: the girl, her face and her words
		// written out a letter at a time; set up in slow motion, the stage slows down while she speaks.
		StageJobsTests.PlayStage(1, null, null, () => RadioAvatarManager.singleton._Avatars[0]._SlowMode = true);
		RadioAvatarManager coRadio = RadioAvatarManager.singleton;
		TextMesh coGirlText = coRadio._TextMeshes[(int)RadioAvatarData.ERadioPerson.GIRL];
		TextMesh coBossText = coRadio._TextMeshes[(int)RadioAvatarData.ERadioPerson.BOSS];
		Assert.True(coRadio.IsShowing);
		Assert.True(coRadio._FaceRenderer.enabled);
		Assert.StartsWith("Girl_", Face(coRadio));
		Assert.True(Time.timeScale < 0.2f);

		// A tap (a finger drives the mouse, as on a device) lets the stage run on while she still speaks.
		HudWeaponsAndPauseTests.LiftFinger();
		Assert.True(GameRun.Until(() => Time.timeScale > 0.95f, 60));
		Assert.True(coRadio.IsShowing);
		Assert.StartsWith("Girl_", Face(coRadio));
		Assert.True(GameRun.Until(() => coGirlText.text.Length > 0, 60));
		Assert.StartsWith(coGirlText.text, Words("ID_RADIO_GIRL_01"));
		Assert.True(GameRun.Until(() => coGirlText.text == Words("ID_RADIO_GIRL_01"), 120));

		// The boss's message, reached while she spoke, waits until hers is over, then follows.
		Assert.Equal("", coBossText.text);
		Assert.True(GameRun.Until(() => coBossText.text == Words("ID_RADIO_BOSS_01"), 240));
		Assert.StartsWith("Bad_", Face(coRadio));

		// Over: the radio goes away, and nothing more comes (each trigger fired once).
		Assert.True(GameRun.Until(() => !coRadio.IsShowing, 240));
		Assert.False(coRadio._FaceRenderer.enabled);
		GameRun.Frames(150);
		Assert.False(coRadio.IsShowing);
	}

	[Fact]
	public void J19_AMessageShownOnceIsNotShownAgainWhenTheStageIsPlayedAgain()
	{
		StageJobsTests.PlayStage(1);
		RadioAvatarManager coRadio = RadioAvatarManager.singleton;
		Assert.True(GameRun.Until(() => !coRadio.IsShowing, 600));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ID_RADIO_GIRL_01" + GameSettings.SelectedDifficulty, 0));

		// The pause dialog's restart: the same stage again, the camera passes the same distances.
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		Buttons.Press(coPanel, coPanel._BtnPause);
		TDialog coPause = TSingleton<DialogManager>.singleton.GetDialog("DialogQuitGame");
		Assert.True(GameRun.Until(() => coPause.Visible, 300));
		Buttons.Press(coPause, coPause.GetDialogComponent("BtnRestart"));
		RadioAvatarManager coAgain = null;
		Assert.True(GameRun.Until(() => (coAgain = RadioAvatarManager.singleton) != coRadio && coAgain != null, 600));
		StartFromTheSelector();
		coAgain = RadioAvatarManager.singleton;
		float fCamera = GameCamera.CameraPosition.z;
		GameRun.Frames(90);
		Assert.True(GameCamera.CameraPosition.z > fCamera + 1f);
		Assert.False(coAgain.IsShowing);
		Assert.Equal("", coAgain._TextMeshes[0].text);
	}

	[Fact]
	public void J19_AMessageWithoutItsTextIdSaysSoAndStillGoesAway()
	{
		// The girl's message set up without words in the scene.
		StageJobsTests.PlayStage(1, null, null, () => RadioAvatarManager.singleton._Avatars[0]._SpeechData[0]._TextID = "");
		RadioAvatarManager coRadio = RadioAvatarManager.singleton;
		Assert.True(GameRun.Until(() => coRadio._TextMeshes[0].text == "<MISSING LOCALIZATION ID>", 120));
		Assert.True(GameRun.Until(() => !coRadio.IsShowing, 300));
	}

	[Fact]
	public void J19_GameOverWhileAMessageShowsBreaksItOffAndDropsTheNext()
	{
		Stage coStage = StageJobsTests.PlayStage(1);
		RadioAvatarManager coRadio = RadioAvatarManager.singleton;
		Assert.True(coRadio.IsShowing);
		coStage.Lifes = 1;
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		GameRun.Frames(1);
		Assert.True(coStage.isGameOver());
		Assert.True(coRadio._InterruptAudio.isPlaying);
		Assert.True(GameRun.Until(() => !coRadio.IsShowing, 60));
		GameRun.Frames(150);
		Assert.False(coRadio.IsShowing);
		Assert.Equal("", coRadio._TextMeshes[(int)RadioAvatarData.ERadioPerson.BOSS].text);
	}
}
