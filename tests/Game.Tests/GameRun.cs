// A run of the game as the host starts it (its scenes, the game-server stand-in), for the tests of
// plugins, dialogs, gameplay and services.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

class GameRun : IDisposable
{
	public readonly GameServer.Server Server = new GameServer.Server();

	// A new run on an empty data folder (bNewData false: a restart on the same data), from that scene.
	public GameRun(bool bNewData = true, Action<GameServer.Store> coServerData = null, string strScene = Host.Scenes.FIRST_SCENE)
	{
		Server.Start();
		if (coServerData != null)
			coServerData(Server.Data);
		Restart(bNewData, strScene);
	}

	// The game starts again as a new process, against the same server (up or down as the test left it): on the
	// same data, or (bNewData) on an empty data folder, as on another device.
	public void Restart(bool bNewData = false, string strScene = Host.Scenes.FIRST_SCENE)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (bNewData)
			TestGame.NewRun();
		else
			TestGame.Restart();
		SaveGame.IsIntroPlayed = true;
		EngineLoop.AddressMap.Clear();
		foreach (string strHost in Host.Program.SERVER_HOSTS)
			EngineLoop.AddressMap[strHost] = Server.BaseAddress;
		EngineLoop.SceneBuilder = Host.Scenes.Build;
		Application.LoadLevel(strScene);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineLoop.Step();
			Host.Kit.Tick();
		}
	}

	// Frames until the condition holds (at most nMax).
	public static bool Until(Func<bool> bDone, int nMax = 3000)
	{
		for (int i = 0; i < nMax; i++)
		{
			if (bDone())
				return true;
			Frames(1);
		}
		return bDone();
	}

	// The map's GO was pressed: its news, then the picked stage's own scene, whose news' Next fades over to the
	// equipment dialog (returned once it shows).
	public static DialogEquipShip ToEquipment()
	{
		DialogNews coNews = null;
		Assert.True(Until(() => (coNews = UnityEngine.Object.FindObjectOfType<DialogNews>()) != null && coNews.Visible && coNews._BtnNext.activeSelf, 900), "the picked stage's scene, its news");
		Frames(5);
		Buttons.Press(coNews, "BtnNext");
		DialogEquipShip coEquip = UnityEngine.Object.FindObjectOfType<DialogEquipShip>();
		Assert.True(Until(() => coEquip.Visible && !FadeScreen.singleton.Visible, 600), "equipment");
		return coEquip;
	}

	// The stage selector is up.
	public DialogSelectStage Selector()
	{
		DialogSelectStage coSelect = null;
		Assert.True(Until(() => (coSelect = UnityEngine.Object.FindObjectOfType<DialogSelectStage>()) != null && coSelect.Visible));
		return coSelect;
	}

	// Raises a plugin's static event as the plugin would (the test plays the service's part).
	public static void Raise(Type tOwner, string strEvent, params object[] vArgs)
	{
		FieldInfo coField = tOwner.GetField(strEvent, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		Delegate coHandlers = (Delegate)coField.GetValue(null);
		if (coHandlers != null)
			coHandlers.DynamicInvoke(vArgs);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		EngineLoop.SceneBuilder = null;
		EngineLoop.AddressMap.Clear();
		Server.Stop();
	}
}

// A run of the game from the host's first scene, past the tutorial (the selector's normal mode).
sealed class Play : GameRun
{
	public Play(bool bNewData = true, Action<GameServer.Store> coServerData = null) : base(bNewData, coServerData)
	{
		SaveGame.ShowTutorial = (int)TutorialMode.Normal;
	}

	// The stage selector is up, after the scene's first frames (its objects' Start hides its dialogs).
	public new DialogSelectStage Selector()
	{
		DialogSelectStage coSelect = base.Selector();
		Frames(5);
		return coSelect;
	}
}
