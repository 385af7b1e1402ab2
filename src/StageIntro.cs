/*
 * Runs a stage as the game's intro: it follows the Intro object's events, hiding the player ship
 * while the intro starts, switching the stage state to Game when the flight ends, and showing the
 * ship and then starting play five seconds after the fly-in. Point collection and point clearing
 * do nothing here, and a game over always counts as both an intro launch and an intro finish.
 */
using UnityEngine;

public class StageIntro : Stage
{
	public static event System.Action EventIntroGameOver;
	
	public new static event System.Action EventBackToMainMenu;

    protected override string PlayerShipPrefabName
    {
        get { return "PlayerShips/PlayerShip4"; }
    }
	
	protected override void Awake()
	{
		base.Awake();
		
		// Powiązanie z Intro
		Intro.EventIntroStarted       += EvIntroStarted;
		Intro.EventIntroFlightFinished += EvIntroFlightFinished;
        Intro.EventIntroFlyInto       += EvIntroFlyInto;
		
		// Ustawiamy wartosci dla wszystkich porno poinsow na 0:
		Intro.EventIntroFlightFinished += ResetPornoPoints;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Intro.EventIntroStarted -= EvIntroStarted;
        Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
        Intro.EventIntroFlyInto -= EvIntroFlyInto;

        Intro.EventIntroFlightFinished -= ResetPornoPoints;
    }
	
	public override void AddPornoPoints(int new_points)
	{
		// Dopoki jest uruchomiony intro - nie zbieramy porno poinsow
	}
	
	public override void ResetPornoPoints(bool bPlaySfx=false)
	{
		// Dopoki jest uruchomiony intro nie czyscimy:
	}
	
	public override void EvGameOver()
	{
		// Ustawiamy wartosci dla wszystkich porno poinsow na 0:
		ResetPornoPoints();
		
		if (EventGameOver != null)
			EventGameOver();
		
		stage_state = eStageState.GameOver;

        // Zawsze w intro liczy sie jako zaliczony:
        GameStatistics.IntroLaunched();
		GameStatistics.IntroFinished();
		
		if (EventIntroGameOver != null)
			EventIntroGameOver();
	}

    private void EvIntroStarted()
    {
        Player.singleton.gameObject.SetActive(false);

        GameStatistics.IntroLaunched();
    }
	
	private void EvIntroFlightFinished()
	{
		stage_state = eStageState.Game;
	}

    private void EvIntroFlyInto()
    {
        Player.singleton.gameObject.SetActive(true);
        // Invoke finds the method by its name string, so renaming DelayedStartGame without
        // changing this string stops the game from ever starting.
        Invoke("DelayedStartGame", 5.0f);
    }

    private void DelayedStartGame()
    {
        // Wlaczamy gre:
        if (EventStartGame != null)
            EventStartGame();
    }

	private void FinishIntro()
	{
		if (!IDGameCenterWrapper.singleton.PlatformWasCancelPressed)
			IDGameCenterWrapper.singleton.PlatformLogIn();

		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);

		GameSettings.SelectedStage = 1;

        LevelLoadingScreen.singleton.Visible = true;
	}

	
}
