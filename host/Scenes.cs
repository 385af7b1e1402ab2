// The scenes of the build, as the engine would load them from the scene files: each method makes one
// scene's root objects with the game's own classes and sets the inspector fields the code reads.
// The game's code does the rest.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		// The first scene of the build.
		public const string FIRST_SCENE = "Loader";

		// Address of the ads placements file on the game-server stand-in (an inspector value of IDAdsManager).
		const string ADS_CONFIG_URL = "http://server.example/ads/config_android.json";

		// Builds the scene of that name, then wakes its objects.
		public static void Build(string strScene)
		{
			Kit.ClearCues();
			string strName = strScene.EndsWith("_16_9") ? strScene.Substring(0, strScene.Length - "_16_9".Length) : strScene;
			if (strName == "Loader")
			{
				Loader();
			}
			else if (strName == "TitleScreen")
			{
				TitleScreen();
			}
			else if (strName == "SelectStage")
			{
				SelectStage();
			}
			else if (strName == "MainMenu")
			{
				MainMenu();
			}
			else if (strName == "Stage_0")
			{
				Intro();
			}
			else if (strName == "Bestiary")
			{
				Album();
			}
			else if (strName == SUPPORT_TOOL_SCENE)
			{
				SupportTool();
			}
			else if (strName.StartsWith("Stage_Bonus"))
			{
				BonusStage(strName);
			}
			else if (strName.StartsWith("Stage_"))
			{
				NormalStage(StageScene(strName, true));
			}
			else
			{
				Debug.LogWarning("Host: no objects for scene " + strScene);
			}
			Kit.Wake();
		}

		// The first scene: the loader with its splash, and the managers that stay for the whole game.
		static void Loader()
		{
			Prefabs.Make();

			GameObject goLoader = Kit.Root("Loader");
			Loader coLoader = goLoader.AddComponent<Loader>();
			coLoader._FadeSplash = FadeDialog(goLoader, "Splash");

			GameObject goSystem = Kit.Root("System");
			Kit.Part<ScreenManager>(goSystem, "ScreenManager").gameObject.AddComponent<Camera>();
			Quality(goSystem);
			Localization(goSystem);
			Kit.Part<GlobalGameData>(goSystem, "GlobalGameData");
			Kit.Part<SystemManager>(goSystem, "SystemManager");

			FadeScreen coFade = Kit.Part<FadeScreen>(goSystem, "FadeScreen");
			coFade._Renderer = Kit.Part<MeshRenderer>(coFade.gameObject, "Quad");

			GUICamera coGUICamera = Kit.Part<GUICamera>(goSystem, "GUICamera");
			coGUICamera._GUICamera = coGUICamera.gameObject.AddComponent<Camera>();
			coGUICamera._GUICamera.orthographic = true;	// a flat view: a finger's drag over a dialog is measured in its plane
			coGUICamera.transform.position = new Vector3(0f, 0f, -10f);	// in front of the dialogs
			coGUICamera.gameObject.AddComponent<AudioListener>();
			coGUICamera._Vignette = Kit.Child(coGUICamera.gameObject, "Vignette");

			LevelLoading(goSystem);
			Music(goSystem);

			SfxManager coSfx = Kit.Part<SfxManager>(goSystem, "SfxManager");
			Kit.Leaves(coSfx, coSfx.gameObject);
			// The sounds of the end of a stage, each a prefab with its player.
			coSfx._SfxGameOver = SfxPrefab("SfxGameOver");
			coSfx._SfxGameCompleted = SfxPrefab("SfxGameCompleted");
			coSfx._SfxPrefabs = new SfxManager.SfxData[] { new SfxManager.SfxData(), new SfxManager.SfxData(), new SfxManager.SfxData() };
			coSfx._SfxPrefabs[0]._PrefabSfx = coSfx._SfxGameOver;
			coSfx._SfxPrefabs[1]._PrefabSfx = coSfx._SfxGameCompleted;
			// The star's sound, which the stars' prefab plays when collected.
			s_goSfxStar = SfxPrefab("SfxStar");
			coSfx._SfxPrefabs[2]._PrefabSfx = s_goSfxStar;

			IDAdsManager coAds = Kit.Part<IDAdsManager>(goSystem, "IDAdsManager");
			coAds._AdsConfigURL_Android = ADS_CONFIG_URL;
			coAds._OfflineAds = Kit.Child(coAds.gameObject, "OfflineAds");
			coAds._OfflineAds.SetActive(false);

			Kit.Part<NetConfig>(goSystem, "NetConfig");
			// Kept from the start (its Awake keeps it), so the first log-in fetches the friends' statistics.
			Kit.Part<HerokuStatistics>(goSystem, "HerokuStatistics");
			// The platform player for the statistics and the tournament boards (its Awake keeps it).
			Kit.Part<IDSocial>(goSystem, "IDSocial");
			Kit.Part<SystemVersion>(goSystem, "SystemVersion");
			Kit.Part<SimpleConfigManager>(goSystem, "SimpleConfigManager");
			// The plane's extra production time an upgrade level adds, at the start of each band of upgrades
			// (GlobalGameData._MaxUpgradeVal levels) up to the highest level an item reaches.
			Kit.Part<Hangar>(goSystem, "Hangar")._UpgradeExtraTimeProduction = new int[] { 60, 90, 120, 150, 180, 210 };
			Upgrades(goSystem);
			CardsOf(goSystem);
			Missions(goSystem);
			Kit.Part<AchievementsManager>(goSystem, "AchievementsManager");
			Kit.Part<QuestsManager>(goSystem, "QuestsManager");
			Kit.Part<AvatarsManager>(goSystem, "AvatarsManager");
			Kit.Part<PhoneMask>(goSystem, "PhoneMask");
			Kit.Part<CoroutineManager>(goSystem, "CoroutineManager");
			Kit.Part<AudioManager>(goSystem, "AudioManager");
			Kit.Part<FXManager>(goSystem, "FXManager");
			Kit.Part<GiftsManager>(goSystem, "GiftsManager");
			Kit.Part<Tournament>(goSystem, "Tournament");
			Kit.Part<Promocje>(goSystem, "Promocje");
		}

		// The cards' manager: the cards and their icons, the icon that flies to the HUD when one is picked up,
		// its sound, and the showcase of the new card after the stage.
		static void CardsOf(GameObject goSystem)
		{
			CardsManager coCards = Kit.Part<CardsManager>(goSystem, "CardsManager");
			coCards._AllCards = Prefabs.Cards;
			coCards._CardIconss = new Sprite[Prefabs.Cards.Length];
			for (int i = 0; i < coCards._CardIconss.Length; i++)
			{
				coCards._CardIconss[i] = Kit.Asset<Sprite>("CardIcon" + (i + 1));
				coCards._CardIconss[i].texture = Kit.Asset<Texture2D>("CardIcons");
				coCards._CardIconss[i].textureRect = new Rect(0f, 0f, 1f, 1f);
			}
			coCards._PrefabMovingCollectedCard = Kit.Prefab("MovingCollectedCard");
			coCards._PrefabSfxCollecedCard = SfxPrefab("SfxCollectedCard");

			// The showcase: its own camera, and the card that turns over (its faces on the turning part) at a touch.
			GameObject goShow = Kit.Prefab("ShowingCollectedCard");
			CollectedCardIntro coIntro = goShow.AddComponent<CollectedCardIntro>();
			coIntro._Camera = Kit.Part<Camera>(goShow, "Camera");
			coIntro._MovingObject = Kit.Child(goShow, "Card").transform;
			CollectedCardRotator coRotator = Kit.Part<CollectedCardRotator>(coIntro._MovingObject.gameObject, "Rotator");
			coRotator.gameObject.AddComponent<AudioSource>();
			GameObject goTurn = Kit.Child(coRotator.gameObject, "RotatedObject");
			coRotator._RotatedObject = goTurn.transform;
			coRotator._Card = Kit.Part<MeshRenderer>(goTurn, "Face").gameObject;
			coRotator._Frame = Kit.Part<MeshRenderer>(goTurn, "Frame").gameObject;
			coRotator._Rewers = Kit.Part<MeshRenderer>(goTurn, "Rewers").gameObject;
			coRotator._Icon = Kit.Part<MeshRenderer>(goTurn, "Icon").gameObject;
			coRotator._Label = LocalizedText(goTurn, "Label");
			coRotator._Trails = new Renderer[] { Kit.Part<MeshRenderer>(coRotator.gameObject, "Trail") };
			coRotator._Camera = coIntro._Camera;
			Kit.Leaves(coRotator, coRotator.gameObject);
			coCards._PrefabShowingCollectedCard = goShow;
		}

		// The card album: a place for each card (a card owned shows its face), its cameras, arrows, back button and fade.
		static void Album()
		{
			GameObject goAlbum = Kit.Root("Bestiary");
			BestiaryLandscape coAlbum = goAlbum.AddComponent<BestiaryLandscape>();
			coAlbum.DistanceXZoom0 = 2f;
			coAlbum.DistanceYZoom0 = 3f;
			coAlbum.DistanceYZoom2 = 8f;
			coAlbum._UpArrow = Kit.Part<MeshRenderer>(goAlbum, "UpArrow").gameObject;
			coAlbum._DownArrow = Kit.Part<MeshRenderer>(goAlbum, "DownArrow").gameObject;
			coAlbum._Fader = Kit.Part<MeshRenderer>(goAlbum, "Fader").gameObject;
			coAlbum._BackButton = Kit.Part<BoxCollider>(goAlbum, "BackButton").gameObject;
			coAlbum._SelectorPrefab = Kit.Prefab("BestiarySelector");
			coAlbum._SelectorPrefab.AddComponent<BestiarySelector>();

			GameObject goCard = Kit.Prefab("EmptyCardZoom0");
			BestiaryCard coCard = goCard.AddComponent<BestiaryCard>();
			coCard._Label = LocalizedText(goCard, "Label");
			Kit.Leaves(coCard, goCard);
			coAlbum.EmptyCardZoom0 = goCard;
			Kit.Parts(coAlbum, goAlbum, 1, 0);
			// Its cameras look flat at the cards from in front (a touch lands on the card under it); the back button in a corner.
			coAlbum.Cam.orthographic = coAlbum.FrontCam.orthographic = true;
			coAlbum.Cam.orthographicSize = coAlbum.FrontCam.orthographicSize = coAlbum._OrthoSize0;
			coAlbum.Cam.transform.position = coAlbum.FrontCam.transform.position = new Vector3(0f, 0f, -10f);
			coAlbum._BackButton.transform.position = new Vector3(-15f, 8f, 0f);
		}

		// The title: splash, "tap to start" and the loading icon.
		static void TitleScreen()
		{
			GameObject goTitle = Kit.Root("TitleScreen");
			TitleScreen coTitle = goTitle.AddComponent<TitleScreen>();
			coTitle._FadeSplash = FadeDialog(goTitle, "Splash");
			coTitle._TapToStart = FadeDialog(goTitle, "TapToStart");
			coTitle._TapToStart._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			coTitle._LoadingIcon = Kit.Part<DialogScaleInOut>(goTitle, "LoadingIcon");
			coTitle._LoadingIcon._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		}

		// The main menu (the selector's back button): the start menu and the options with their dialogs.
		static void MainMenu()
		{
			GameObject goGUI = DialogRoot();
			DialogStartMenu coStart = Dialog<DialogStartMenu>(goGUI, "DialogStartMenu");
			Kit.Parts(coStart, coStart.gameObject, 3, 4);
			HoldButtons(coStart);
			LocalizedText(coStart.gameObject, "M_014");
			HiddenDialogs(goGUI, OPTION_DIALOGS, Options);
			foreach (TDialog coDialog in goGUI.GetComponentsInChildren<TDialog>(true))
			{
				Apart(coDialog._Components);
			}
		}

		// Buttons apart on the screen, in columns of seven from its top left, fColumns apart (a touch finds the one
		// under it); sliders keep the rows their knobs slide along.
		static void Apart(TDialogComponent[] vButtons, float fColumns = 3f)
		{
			int n = 0;
			foreach (TDialogComponent coButton in vButtons)
			{
				if (!(coButton is TSlider))
				{
					coButton.transform.position = new Vector3(-6f + fColumns * (n / 7), 4f - 1.2f * (n % 7), 0f);
					n++;
				}
			}
		}

		// The options' two volume sliders, and a button a language in the language dialog.
		static void Options(TDialog coDialog)
		{
			if (coDialog is DialogOptions)
			{
				DialogOptions coOptions = (DialogOptions)coDialog;
				coOptions._SliderSfx = Slider(coOptions.gameObject, "SliderSfx", 4f);
				coOptions._SliderMusic = Slider(coOptions.gameObject, "SliderMusic", 2.8f);
			}
			else if (coDialog is DialogLanguage)
			{
				DialogLanguage coLanguage = (DialogLanguage)coDialog;
				// The languages' names drawn, the chosen one marked.
				coLanguage._TextNotSelected = Color.white;
				coLanguage._TextSelected = Color.yellow;
				Array vLanguages = Enum.GetValues(typeof(LocalizationManager.ELanguageID));
				coLanguage._Languages = new DialogLanguage.LanguageData[vLanguages.Length - 1];
				for (int i = 1; i < vLanguages.Length; i++)
				{
					DialogLanguage.LanguageData coEntry = new DialogLanguage.LanguageData();
					coEntry._Language = (LocalizationManager.ELanguageID)vLanguages.GetValue(i);
					coEntry._Button = Kit.Part<TextMesh>(coLanguage.gameObject, "Btn" + coEntry._Language);
					ButtonOn(coEntry._Button.gameObject);
					coLanguage._Languages[i - 1] = coEntry;
				}
			}
		}

		// A slider on its row, right of the buttons: its knob (with the collider a finger drags) slides 10 along it.
		static SliderHorizontal Slider(GameObject goParent, string strName, float fY)
		{
			GameObject goRow = Kit.Child(goParent, strName + "Row");
			goRow.transform.localPosition = new Vector3(-2f, fY, 0f);
			SliderHorizontal coSlider = Kit.Part<SliderHorizontal>(goRow, strName);
			coSlider._Collider = coSlider.gameObject.AddComponent<BoxCollider>();
			return coSlider;
		}

		static readonly KeyValuePair<string, Type>[] OPTION_DIALOGS =
		{
			new KeyValuePair<string, Type>("DialogOptions", typeof(DialogOptions)),
			new KeyValuePair<string, Type>("DialogLanguage", typeof(DialogLanguage)),
			new KeyValuePair<string, Type>("DialogHelp", typeof(DialogHelp)),
			new KeyValuePair<string, Type>("DialogCredits", typeof(DialogCredits))
		};

		// The scene's dialog manager, with the input that feeds it; the dialogs go under it.
		// The stage's pick-ups: one prefab a kind, each with its bonus class and a collider.
		// The star's sound in the SfxManager (built with the start's objects).
		static GameObject s_goSfxStar;

		static void BonusManagerOf(GameObject goManagers)
		{
			BonusManager coBonuses = Kit.Part<BonusManager>(goManagers, "BonusManager");
			coBonuses.WeaponMissilePrefab = BonusPrefab<BonusMissile>("BonusMissile", eBonusType.WeaponMissile);
			coBonuses.WeaponLaserPrefab = BonusPrefab<BonusLaser>("BonusLaser", eBonusType.WeaponLaser);
			coBonuses.WeaponMegaBombPrefab = BonusPrefab<BonusMegaBomb>("BonusMegaBomb", eBonusType.MegaBomb);
			coBonuses.ShieldPrefab = BonusPrefab<BonusShield>("BonusShield", eBonusType.Shield);
			coBonuses.ShieldPrefab.GetComponent<BonusShield>().Shields = 5;	// of the ship's 11; its points at full shield
			coBonuses.ShieldPrefab.GetComponent<BonusShield>()._Points = 100;
			coBonuses.LifePrefab = BonusPrefab<BonusLife>("BonusLife", eBonusType.Shield);
			coBonuses.MagnetPrefab = BonusPrefab<BonusMagnet>("BonusMagnet", eBonusType.Magnet);
			coBonuses.EnergyShieldPrefab = BonusPrefab<BonusEnergyShield>("BonusEnergyShield", eBonusType.EnergyShield);
			coBonuses.WeaponSingleShootPrefab = BonusPrefab<BonusSingleShot>("BonusSingleShot", eBonusType.WeaponSingleShoot);
			coBonuses.WeaponDoubleShotPrefab = BonusPrefab<BonusSingleShot>("BonusDoubleShot", eBonusType.WeaponDoubleShoot);
			coBonuses.StarPrefab = StarPrefab("BonusStar", eBonusType.Star, 10);
			coBonuses.Star2Prefab = StarPrefab("BonusStar2", eBonusType.Star2x, 50);	// a bag of five stars, their points
			coBonuses.StarNoPointsPrefab = StarPrefab("BonusStarNoPoints", eBonusType.Star, 0);
			coBonuses.Star2NoPointsPrefab = StarPrefab("BonusStar2NoPoints", eBonusType.Star2x, 0);
			coBonuses.Card = BonusPrefab<BonusCard>("BonusCard", eBonusType.Card);
			coBonuses.PointsPopupPrefab = Kit.Prefab("PointsPopup");
			coBonuses._BonusMarkerPrefab = Kit.Prefab("BonusMarker");	// on the unit that carries a pick-up
		}

		static GameObject BonusPrefab<T>(string strName, eBonusType eType) where T : Bonus
		{
			GameObject go = Kit.Prefab(strName);
			go.AddComponent<SphereCollider>().isTrigger = true;
			go.AddComponent<T>().Type = eType;
			return go;
		}

		// A star pick-up (one star or a bag of five) with its points and the star's collect sound.
		static GameObject StarPrefab(string strName, eBonusType eType, int nPoints)
		{
			GameObject go = BonusPrefab<BonusStar>(strName, eType);
			go.GetComponent<BonusStar>()._PrefabSfxOnCollected = s_goSfxStar;
			go.GetComponent<BonusStar>().Points = nPoints;
			return go;
		}

		static GameObject DialogRoot()
		{
			GameObject goGUI = Kit.Root("GUI");
			DialogManager coDialogs = goGUI.AddComponent<DialogManager>();
			coDialogs._DefaultAudioSource = goGUI.AddComponent<AudioSource>();
			Kit.Leaves(coDialogs, goGUI);
			GameInput coInput = goGUI.AddComponent<GameInput>();
			coInput._DialogManager = coDialogs;
			coInput._GamePadeSensitivity = Kit.Linear();
			return goGUI;
		}

		// The selector: a stage scene (the first stage's) whose selector shows first.
		static void SelectStage()
		{
			NormalStage(StageScene("SelectStage", true));
		}

		// The first-run intro: stage 0 with its intro stage, the intro's timeline and the intro ship.
		static void Intro()
		{
			StageParts coStage = StageScene("Stage_0", false);
			GameObject goIntro = Kit.Root("Intro");
			Intro coIntro = goIntro.AddComponent<Intro>();
			coIntro._FadeAnimator = coStage.Stage.gameObject.AddComponent<Animator>();
			coIntro._Activate = Kit.Child(goIntro, "Activate");
			coIntro._Activate.SetActive(false);
			goIntro.AddComponent<Animator>();

			// The boss's laser that ends the intro flight: a beam over the ship's way, which the intro's clip
			// switches on at 20 s; it touches the ship until it is down.
			GameObject goLaser = Kit.Child(coStage.Camera._Pivot.gameObject, "BossLaser");
			ConstantLaserDamage coLaser = goLaser.AddComponent<ConstantLaserDamage>();
			coLaser._Damage = 2000f;
			BoxCollider coBeam = goLaser.AddComponent<BoxCollider>();
			coBeam.size = new Vector3(40f, 20f, 40f);
			coBeam.isTrigger = true;
			goLaser.SetActive(false);

			// The intro's clips: their events start the flight, bring the ship in and end the flight; the
			// fade-out clip's event ends the intro.
			Kit.At(1f, null, () => goIntro.SendMessage("onIntroStarted"));
			Kit.At(4f, null, () => goIntro.SendMessage("onIntroFlyInto"));
			Kit.At(8f, null, () => goIntro.SendMessage("onIntroFinished"));
			Kit.At(20f, null, () => goLaser.SetActive(true));
			Kit.At(0f, () => coIntro._Activate.activeSelf, () => Kit.At(2f, null, () => coStage.Stage.SendMessage("FinishIntro")));
		}

		// What a stage scene holds, for the scenes that add to it.
		class StageParts
		{
			public Stage Stage;
			public GameCamera Camera;
			public GameObject GUI;
			public GameObject Waves;
		}

		// A stage: the stage with its camera rig and waves, the game panel and (but in the intro) the selector,
		// under the scene's dialog manager.
		static StageParts StageScene(string strName, bool bSelector)
		{
			StageParts coParts = new StageParts();
			coParts.Camera = GameCameraRig();

			GameObject goStage = Kit.Root("Stage");
			coParts.Stage = strName == "Stage_0" ? goStage.AddComponent<StageIntro>() : goStage.AddComponent<Stage>();
			coParts.Stage._GameCamera = coParts.Camera.transform;
			Kit.Leaves(coParts.Stage, goStage);
			// The combo's popups, one a level.
			coParts.Stage.PornoPopups = new GameObject[10];
			for (int i = 0; i < coParts.Stage.PornoPopups.Length; i++)
			{
				coParts.Stage.PornoPopups[i] = Kit.Prefab("ComboPopup" + (i + 1));
			}
			coParts.Stage.LevelEnder = null;	// the intro and bonus stages have no end to fly to

			coParts.Waves = Kit.Root("Wave");

			// The stage's own managers: camera effects, bullet pools, music, wind.
			GameObject goManagers = Kit.Root("StageManagers");
			CameraFX coFX = Kit.Part<CameraFX>(goManagers, "CameraFX");
			Array vShakes = Enum.GetValues(typeof(CameraFX.ShakeType));
			coFX.shakeDefinitions = new CameraFX.CameraFX_ShakeDef[vShakes.Length];
			for (int i = 0; i < vShakes.Length; i++)
			{
				coFX.shakeDefinitions[i] = new CameraFX.CameraFX_ShakeDef();
				coFX.shakeDefinitions[i].type = (CameraFX.ShakeType)vShakes.GetValue(i);
				coFX.shakeDefinitions[i].time = 0.2f * i;
				coFX.shakeDefinitions[i].amplitude = 0.1f * i;
				coFX.shakeDefinitions[i].speed = 30f;
			}
			Kit.Part<PoolManager>(goManagers, "PoolManager");
			BonusManagerOf(goManagers);

			// The stage's music: its song, the boss's song and two players; it starts with the game.
			MusicManager coMusic = Kit.Part<MusicManager>(goManagers, "MusicManager");
			coMusic._FadeInOutCurve = Kit.Linear();
			coMusic._FadeInOnAwake = false;
			coMusic._Songs = new AudioClip[] { Song("StageSong", 180f), Song("BossSong", 120f) };
			Kit.Part<AudioSource>(coMusic.gameObject, "Slot0");
			Kit.Part<AudioSource>(coMusic.gameObject, "Slot1");
			WindManager coWind = Kit.Part<WindManager>(goManagers, "WindManager");
			Kit.Leaves(coWind, coWind.gameObject);

			coParts.GUI = DialogRoot();
			// The card shown after the stage: its showing clip's event lets the player turn it over.
			Kit.At(0f, () => UnityEngine.Object.FindObjectOfType<CollectedCardRotator>() != null,
				() => Kit.At(0.5f, null, () => UnityEngine.Object.FindObjectOfType<CollectedCardRotator>().SendMessage("EvAnimationShowingCompleted")));

			GamePanel(coParts.GUI);
			HiddenDialogs(coParts.GUI, STAGE_DIALOGS);
			Apart(coParts.GUI.GetComponentInChildren<DialogQuitStage>(true)._Components);
			if (bSelector)
			{
				Selector(coParts.GUI);
				Radio(coParts);
			}
			return coParts;
		}

		// The game camera with its main, bullets and fonts cameras.
		static GameCamera GameCameraRig()
		{
			GameObject goRig = Kit.Root("GameCamera");
			GameCamera coCamera = goRig.AddComponent<GameCamera>();
			coCamera._Pivot = Kit.Child(goRig, "Pivot").transform;
			coCamera._MainCamera = Kit.Part<Camera>(coCamera._Pivot.gameObject, "MainCamera");
			coCamera._MainCamera.tag = "MainCamera";
			coCamera._MainCamera.gameObject.AddComponent<AudioListener>();
			coCamera._MainCamera.transform.localPosition = new Vector3(0f, 14f, -3f);
			coCamera._MainCamera.transform.localRotation = Quaternion.Euler(70f, 0f, 0f);
			coCamera._BulletsCamera = Kit.Part<Camera>(coCamera._MainCamera.gameObject, "BulletsCamera");
			coCamera._CubeFontsCamera = Kit.Part<Camera>(coCamera._MainCamera.gameObject, "CubeFontsCamera");
			coCamera._ScrollSpeedChange = Kit.Linear();
			return coCamera;
		}

		// The panel shown while playing (score, power-up buttons, pause).
		static void GamePanel(GameObject goGUI)
		{
			DialogGamePanel coPanel = Dialog<DialogGamePanel>(goGUI, "DialogGamePanel");
			// Two sets of power-up buttons (one each side of the ship), filled by the panel's own "Init PowerUps Btns".
			coPanel._PowerUpBtnsSet = new DialogGamePanel.PowerUpBtnsSet[] { PowerUpButtons(coPanel, 0), PowerUpButtons(coPanel, 1) };
			coPanel.InitPowerUpBtnsSet();
			// The screenshot's flash and the slow motion's fade start hidden.
			coPanel._PhotoFlash = FadeDialog(coPanel.gameObject, "PhotoFlash");
			coPanel._PhotoFlash.gameObject.AddComponent<MeshRenderer>();
			coPanel._PhotoFlash._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			coPanel._FadePause = FadeDialog(coPanel.gameObject, "FadePause");
			coPanel._FadePause._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			Kit.Parts(coPanel, coPanel.gameObject, 3, 4);
			// The pause, screenshot and end-of-stage buttons by the names the panel's ButtonPressed knows them.
			coPanel._BtnPause.name = "BtnQuit";
			coPanel._BtnScreenshot.name = "BtnScreenShot";
			coPanel._BtnNext.name = "BtnCollect";
			coPanel._BtnNext._ComponentInOut = null;
			// The pause and screenshot buttons in the top corners, the collect button low: the middle of the screen is
			// the ship's and, after the stage, the card's shown there.
			coPanel._BtnPause.transform.localPosition = new Vector3(7.5f, 4f, 0f);
			coPanel._BtnScreenshot.transform.localPosition = new Vector3(-7.5f, 4f, 0f);
			coPanel._BtnNext.transform.localPosition = new Vector3(0f, -4f, 0f);
			coPanel._BtnNext.gameObject.SetActive(false);	// shown when the stage ends
			HoldButtons(coPanel);
		}

		// Charge slots a power-up button shows.
		const int POWER_UP_SLOTS = 5;

		// A set of power-up buttons under its root, by the names the panel's "Init PowerUps Btns" reads: each button
		// (circle, icon, charge slots) fades in and out with its slots, the ship's health beside them; hidden until
		// the slow motion shows them.
		static DialogGamePanel.PowerUpBtnsSet PowerUpButtons(DialogGamePanel coPanel, int nSet)
		{
			DialogGamePanel.PowerUpBtnsSet coSet = new DialogGamePanel.PowerUpBtnsSet();
			coSet._PowerUpBtnsRoot = Kit.Child(coPanel.gameObject, "PowerUpBtns" + nSet).transform;
			string[] vButtons = { "BtnLaser", "BtnMagaBomb", "BtnEnergyShield" };
			string[] vSlots = { "lbar_", "bbar_", "sbar_" };
			Vector3[] vPlaces = { new Vector3(0f, 2f, 0f), new Vector3(2f, 0f, 0f), new Vector3(-2f, 0f, 0f) };	// above, right and left of the ship
			DialogFadeInOut[] vFades = new DialogFadeInOut[vButtons.Length];
			for (int b = 0; b < vButtons.Length; b++)
			{
				TButton coButton = Kit.Part<TButton>(coSet._PowerUpBtnsRoot.gameObject, vButtons[b]);
				coButton.transform.localPosition = vPlaces[b];
				coButton._Collider = coButton.gameObject.AddComponent<BoxCollider>();
				Kit.Part<MeshRenderer>(coButton.gameObject, "Circle");
				Kit.Part<MeshRenderer>(coButton.gameObject, "Icon");
				GameObject goBar = Kit.Child(coButton.gameObject, "bar");
				vFades[b] = coButton.gameObject.AddComponent<DialogFadeInOut>();
				vFades[b]._Animation = Kit.Linear();
				vFades[b]._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
				vFades[b]._Renderers = new Renderer[POWER_UP_SLOTS];
				for (int i = 0; i < POWER_UP_SLOTS; i++)
				{
					vFades[b]._Renderers[i] = Kit.Part<MeshRenderer>(goBar, vSlots[b] + i);
				}
				coButton._ComponentInOut = vFades[b];
			}
			coSet._FadeLaser = vFades[0];
			coSet._FadeMegaBomb = vFades[1];
			coSet._FadeEnergyShield = vFades[2];
			DialogFadeInOut coInfo = FadeDialog(coSet._PowerUpBtnsRoot.gameObject, "ShipInfo");
			coInfo._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			Kit.Part<TextMesh>(coInfo.gameObject, "HealthPercent");
			return coSet;
		}

		// The stage selector with its stages and dialogs.
		static void Selector(GameObject goGUI)
		{
			DialogSelectStage coSelect = Dialog<DialogSelectStage>(goGUI, "DialogSelectStage");
			coSelect._Stages = new NormalStageData[GlobalGameData.TOTAL_NUM_STAGES];
			for (int i = 0; i < coSelect._Stages.Length; i++)
			{
				coSelect._Stages[i] = new NormalStageData();
				coSelect._Stages[i]._Root = Kit.Child(coSelect.gameObject, "Stage" + (i + 1)).transform;
				coSelect._Stages[i]._Root.localPosition = new Vector3(i * 2f, 0f, 0f);
			}
			coSelect._BonusStages = new BonusStageData[] { new BonusStageData() };
			coSelect._BonusStages[0]._Root = Kit.Child(coSelect.gameObject, "BonusStage1").transform;
			// The tournament stage: open to a player with at least one friend.
			coSelect._TournamentStages = new TournamentStageData[] { new TournamentStageData() };
			coSelect._TournamentStages[0]._Root = Kit.Child(coSelect.gameObject, "TournamentStage1").transform;
			coSelect._TournamentStages[0]._NumFriendsToUnlock = 2;
			coSelect._FxStageJustUnlocked = Kit.Prefab("FxStageJustUnlocked");
			coSelect._FxStageJustUnlocked.AddComponent<FxNoEmitDestroy>();
			coSelect._FxStageUnlocked = Kit.Prefab("FxStageUnlocked");
			coSelect._FxTutorialPressBtn = Kit.Prefab("FxTutorialPressBtn");
			coSelect._FxPressBtnAds = Kit.Prefab("FxPressBtnAds");
			coSelect.m_PollSectorText = LocalizedText(coSelect.gameObject, "PollSector");
			coSelect.m_PollToGoText = LocalizedText(coSelect.gameObject, "PollToGo");
			coSelect.m_PollPilotsText = LocalizedText(coSelect.gameObject, "PollPilots");
			coSelect.m_PollBar = Kit.Part<MeshRenderer>(coSelect.gameObject, "PollBar").gameObject;	// the poll's bar is drawn: its percent text sits by its bounds
			coSelect._NavigationButtons = FadeDialog(coSelect.gameObject, "NavigationButtons");	// its own part, not the dialog's fade
			coSelect._StageLocalizationID = "ID_STAGE";
			coSelect._BonusStageLocalizationID = "ID_BONUS_STAGE";
			coSelect._MaxNumPlanesID = "ID_MAX_NUM_PLANES";
			StageDetails(coSelect);
			// The stages' row drags on its own root.
			StagesMover coStagesMover = Kit.Part<StagesMover>(coSelect.gameObject, "StagesMover");
			coStagesMover._Root = Kit.Child(coStagesMover.gameObject, "Root").transform;
			coSelect._StagesMover = coStagesMover;
			Kit.Parts(coSelect, coSelect.gameObject, 3, 4);
			coSelect._GamePadStageSwitcher._StageButtons = new TDialogComponent[coSelect._Stages.Length];
			for (int i = 0; i < coSelect._Stages.Length; i++)
			{
				// Medals won so far that a stage asks for; stages 6 and 7 open by the community poll
				// (the stages DialogSelectStage.TryUnlockStages names) and hold its progress ring.
				NormalStageData coStage = coSelect._Stages[i];
				coStage._MedalsToUnlock = i * 2;
				// Its button by the name the dialog knows it, listed in order for the pad's stage switcher.
				coStage._Button.name = "btnstage_" + (i + 1);
				coSelect._GamePadStageSwitcher._StageButtons[i] = coStage._Button;
				if (i + 1 == POLL_STAGE_FIRST || i + 1 == POLL_STAGE_FIRST + 1)
				{
					coStage._NumVotesToUnlock = POLL_VOTES;
				}
				else
				{
					UnityEngine.Object.Destroy(coStage._ProgressRoot);
					coStage._ProgressRoot = null;
					coStage._MarkerProgress = null;
				}
			}
			coSelect._BonusStages[0]._MedalsToUnlock = 8;
			// The start and shop buttons by the names the dialog knows them; the start acts when the finger
			// lifts (the touch takes a plane, a touch that slides off hands it back).
			coSelect._BtnStartStage.name = "BtnGO";
			coSelect._BtnUpgradeShop.name = "BtnSHOP";
			coSelect._BtnStartStage._ReactionType = TDialogComponent.EReactionType.OnTouchUp;
			// The hangar's speed-up button, the video-for-a-plane offer and the buttons the tutorial's steps show and
			// hide: each shows and hides its own object (not the dialog's fade).
			foreach (TButton coButton in new TButton[] { coSelect._BtnSpeedUpHangar, coSelect._BtnOptions, coSelect._BtnBestiary, coSelect._BtnLeaderboards,
				coSelect._BtnStartStage, coSelect._BtnUpgradeShop, coSelect._BtnTournamentLeaderboards, coSelect._BtnShowAds })
			{
				coButton._ComponentInOut = null;
			}
			// The difficulty pages' next buttons pulse with their own animation; a medal just won plays its effect's sound.
			foreach (TDifficultyMover coMover in coSelect.GetComponentsInChildren<TDifficultyMover>(true))
			{
				coMover._FxMissionJustCompleted.AddComponent<AudioSource>();
				foreach (TDifficultyMover.PageData coPage in coMover._Pages)
				{
					if (coPage._BtnNextDifficulty != null && coPage._BtnNextDifficulty.GetComponent<Animation>() == null)
					{
						coPage._BtnNextDifficulty.gameObject.AddComponent<Animation>().clip = Kit.Clip("NextDifficulty");
					}
				}
			}
			// The buttons by the names the dialog knows them: the bonus and tournament stages', the boards', the
			// rewarded video's (with its panel's), the co-op start; the panels' buttons under their panels.
			coSelect._BonusStages[0]._Button.name = "btnstage_b1";
			coSelect._TournamentStages[0]._Button.name = "btnstage_tournament";
			coSelect._BtnLeaderboards.name = "BtnGameCenter";
			coSelect._BtnTournamentLeaderboards.name = "BtnGCTournaments";
			coSelect._BtnShowAds.name = "BtnAdsForShip";
			coSelect._BtnStartStageCoop.name = "BtnCoopGO";
			// The offer's disabled state (offline, no video) is the button that tells why, hidden while the offer
			// is enabled; the no-internet panel closes as the not-available one does.
			ButtonOn(coSelect._BtnShowAds._GameObjectDisabled).name = "BtnAdsForShipNA";
			coSelect._BtnShowAds._GameObjectDisabled.SetActive(false);
			// The ads offer's panels, each shown alone in the offer's dialog.
			foreach (GameObject goPanel in new[] { coSelect._FullScreenAdsWatch, coSelect._FullScreenAdsThanks, coSelect._FullScreenAdsNA, coSelect._FullScreenAdsNoInternet })
			{
				goPanel.transform.parent = coSelect._DialogFullScreenAds.transform;
			}
			Button(coSelect._FullScreenAdsWatch, "BtnAdsShow");
			Button(coSelect._FullScreenAdsWatch, "BtnAdsCancel");
			Button(coSelect._FullScreenAdsThanks, "BtnAdsThanks");
			Button(coSelect._FullScreenAdsNA, "BtnAdsNA");
			Button(coSelect._FullScreenAdsNoInternet, "BtnAdsNA");
			Button(coSelect._PopUpStageDetails._FadePoll.gameObject, "BtnPollVoteYES");	// on the details' poll, which the map shows
			Button(coSelect._DialogQuitGame.gameObject, "BtnQuitGameCancel");
			Button(coSelect._DialogQuitGame.gameObject, "BtnQuitGameOk");
			Button(coSelect._DialogCloudSync.gameObject, "BtnCloudSyncCancel");
			Button(coSelect._DialogCloudSync.gameObject, "BtnCloudSyncOk");
			Button(coSelect._DialogNightmareUnlocked.gameObject, "BtnNightmareUnlocked");
			// The map's panels wait hidden (inactive) until the map shows them.
			foreach (DialogInOut coPanel in new DialogInOut[] { coSelect._DialogAnimPoll, coSelect._DialogQuitGame, coSelect._DialogCloudSync, coSelect._DialogNightmareUnlocked, coSelect._DialogFullScreenAds })
			{
				coPanel.gameObject.SetActive(false);
			}
			Button(coSelect._PopUpStageDetails._PopUpTournament._Fade.gameObject, "BtnTournamentLogIn");
			Button(coSelect._PopUpStageDetails._PopUpTournament._Fade.gameObject, "BtnTournamentAddFriend");
			// The dialog's buttons, as its "Set Components" lists them in the scene.
			coSelect._Components = coSelect.GetComponentsInChildren<TDialogComponent>(true);
			// On the screen: the stages' buttons in a row along the foot of the map, under the catcher of their touches
			// while the intro plays (it shows and hides its own object); every other button on a spot of its own above
			// them (the offer's not-available button stays on the offer; the pad's switchers, last in the dialog's list,
			// stay in the middle).
			TDialogComponent coCatcher = coSelect._DialogSelectStageAnimation._BtnCaptureInputFromStages;
			coCatcher._ComponentInOut = null;
			coCatcher.transform.position = new Vector3(0f, -4.4f, 0f);
			((BoxCollider)coCatcher._Collider).size = new Vector3(18f, 1f, 1f);
			List<TDialogComponent> vStages = new List<TDialogComponent>(coSelect._GamePadStageSwitcher._StageButtons) { coSelect._BonusStages[0]._Button, coSelect._TournamentStages[0]._Button };
			for (int i = 0; i < vStages.Count; i++)
			{
				vStages[i].transform.position = new Vector3(-8f + 1.6f * i, -4.4f, 0f);
			}
			Apart(Array.FindAll(coSelect._Components, c => c._Collider != null && c != coCatcher && !vStages.Contains(c) && c.gameObject != coSelect._BtnShowAds._GameObjectDisabled
				&& !(c is GamePadStageSwitcher) && !(c is GamePadDifficultySwitcher)));

			DialogNews coNews = Dialog<DialogNews>(goGUI, "DialogNews");
			Kit.Parts(coNews, coNews.gameObject, 3, 4);
			coNews._NewsStageCompletedTextID = "ID_NEWS_STAGE_COMPLETED";
			HoldButtons(coNews);

			UpgradeShop(goGUI);
			HiddenDialogs(goGUI, MENU_DIALOGS);
			EquipShip(goGUI.GetComponentInChildren<DialogEquipShip>(true));
		}

		// The details pop-up: its stage name and score texts, and the difficulty pages side by side under the
		// mover's root (easy to nightmare), each with its fade, missions, next-difficulty button and its dot
		// "Dot_n" (with its root and on/off pair); the buttons that turn the pages.
		static void StageDetails(DialogSelectStage coSelect)
		{
			PopUpStageDetails coDetails = Kit.Part<PopUpStageDetails>(coSelect.gameObject, "PopUpStageDetails");
			coDetails._StageLocalizationID = "ID_STAGE";
			coDetails._BonusStageLocalizationID = "ID_BONUS_STAGE";
			DifficultyMoverHorizontal coMover = Kit.Part<DifficultyMoverHorizontal>(coDetails.gameObject, "DifficultyMover");
			coMover._Root = Kit.Child(coMover.gameObject, "Root").transform;
			coMover._Pages = new TDifficultyMover.PageData[(int)EGameDifficulty.Nightmare + 1];
			for (int i = 0; i < coMover._Pages.Length; i++)
			{
				TDifficultyMover.PageData coPage = new TDifficultyMover.PageData();
				coPage._Root = Kit.Child(coMover._Root.gameObject, "Page" + i).transform;
				coPage._Root.localPosition = new Vector3(i * 10f, 0f, 0f);
				coPage._Fade = FadeDialog(coPage._Root.gameObject, "Fade");
				coPage._BtnNextDifficulty = Kit.Child(coPage._Root.gameObject, "BtnNextDifficulty").transform;
				coPage._DotRoot = Kit.Child(coMover.gameObject, "DotRoot" + i).transform;
				coPage._BtnDotSelectPage = Button(coPage._DotRoot.gameObject, "Dot_" + (i + 1));
				coPage._DotOnOff = new GameObject[] { Kit.Child(coPage._DotRoot.gameObject, "On"), Kit.Child(coPage._DotRoot.gameObject, "Off") };
				coPage._MissionsDetails = new TDifficultyMover.MissionData[Prefabs.StageMissions[0]._Missions.Length];
				for (int m = 0; m < coPage._MissionsDetails.Length; m++)
				{
					coPage._MissionsDetails[m] = new TDifficultyMover.MissionData();
					coPage._MissionsDetails[m]._Description = Kit.Part<TextMesh>(coPage._Root.gameObject, "Mission" + m);
					coPage._MissionsDetails[m]._StatusIcon = Kit.Part<MeshRenderer>(coPage._Root.gameObject, "MissionIcon" + m);
				}
				coMover._Pages[i] = coPage;
			}
			Kit.Parts(coMover, coMover.gameObject, 2, 4);
			coMover._DotDist_for_2 = coMover._DotDist_for_3 = 1f;	// the dots a unit apart, on the screen
			coDetails._DifficultyMover = coMover;
			Button(coDetails.gameObject, "BtnDificulty_L");
			Button(coDetails.gameObject, "BtnDificulty_R");
			Kit.Parts(coDetails, coDetails.gameObject, 2, 4);
			coSelect._PopUpStageDetails = coDetails;
		}

		// The stages the community poll opens, and the votes each asks for.
		const int POLL_STAGE_FIRST = 6;
		const int POLL_VOTES = 500;

		// Upgrades in a level band (GlobalGameData._MaxUpgradeVal's default).
		const int UPGRADE_BAND = 10;

		// The ship's items in the upgrade shop, the names UpgradeManager and SaveGame know them by.
		static readonly string[] UPGRADES = { "Shield", "SingleShot", "DoubleShot", "Magnet", "Missile", "Laser", "EnergyShield", "MegaBomb" };

		// The upgrade shop: a slot for each item with its price list (stars to equip it, then per level band).
		static void UpgradeShop(GameObject goGUI)
		{
			DialogUpgradeShop coShop = Dialog<DialogUpgradeShop>(goGUI, "DialogUpgradeShop");
			coShop._DialogInOut._HideOnAction = DialogInOut.EHideType.ON_START;
			coShop._EquipTextID = "ID_EQUIP";
			coShop._UpgradeTextID = "ID_UPGRADE";
			coShop._FullTextID = "ID_FULL";
			coShop._Slots = new ShopSlot[UPGRADES.Length];
			for (int i = 0; i < UPGRADES.Length; i++)
			{
				ShopSlot coSlot = Kit.Part<ShopSlot>(coShop.gameObject, "Slot" + UPGRADES[i]);
				coSlot._UpgradeName = UPGRADES[i];
				coSlot._EquipmentPrice = coSlot.gameObject.AddComponent<ShipEqipmentPrice>();
				coSlot._EquipmentPrice._ActivationPrice = 100;
				coSlot._EquipmentPrice._LvlUpgradePrice = new int[] { 50, 150, 400, 1000, 2500 };
				// The level bar: a quad for each upgrade of a level band.
				coSlot._LvlUpgradeQuad = new Renderer[UPGRADE_BAND];
				for (int q = 0; q < UPGRADE_BAND; q++)
				{
					coSlot._LvlUpgradeQuad[q] = Kit.Part<MeshRenderer>(coSlot.gameObject, "Quad" + q);
				}
				Kit.Parts(coSlot, coSlot.gameObject, 2, 4);
				// A row a slot, its buttons side by side, right of the shop's own buttons.
				coSlot.transform.localPosition = new Vector3(-3f, 4f - 1.1f * i, 0f);
				coSlot._BtnPlusNow.transform.localPosition = new Vector3(1.5f, 0f, 0f);
				coSlot._BtnInfo.transform.localPosition = new Vector3(3f, 0f, 0f);
				coShop._Slots[i] = coSlot;
			}
			// The button that closes the shop (the dialog knows it by name).
			TButton coClose = Kit.Part<TButton>(coShop.gameObject, "BtnClose");
			coClose._Collider = coClose.gameObject.AddComponent<BoxCollider>();
			Kit.Parts(coClose, coClose.gameObject, 1, 4);
			coClose._ComponentInOut = null;
			coShop._Components = new TDialogComponent[] { coClose, Button(coShop.gameObject, "BtnIAP") };
			Apart(coShop._Components);
			coShop._TutorialDialogTimer = TutorialTimer(coShop.gameObject);
			Kit.Parts(coShop, coShop.gameObject, 3, 4);
			// The shop's stars count up to the stars a pack or a gift brought, with their sound.
			StarsCounterFromIAP coCounter = coShop._TextNumStars.gameObject.AddComponent<StarsCounterFromIAP>();
			coCounter._Text = coShop._TextNumStars;
			coCounter._Sfx = coCounter.gameObject.AddComponent<AudioSource>();
			coCounter._AnimCurve = Kit.Linear();
		}

		// The tutorial's countdown over the shop, hidden until the tutorial's shield is bought: its time and
		// ring, the first hint, the speed-up hint with its own button and the blinking touch hint over that
		// button, and the last hint (back).
		static TutorialDialogTimer TutorialTimer(GameObject goShop)
		{
			TutorialDialogTimer coTimer = Kit.Part<TutorialDialogTimer>(goShop, "TutorialDialogTimer");
			GameObject go = coTimer.gameObject;
			go.SetActive(false);
			coTimer._TextMesh = Kit.Part<TextMesh>(go, "Time");
			coTimer._ProgressRing = Kit.Part<MeshRenderer>(go, "ProgressRing");
			coTimer._Info1 = Kit.Child(go, "Info1");
			coTimer._Info2 = Kit.Child(go, "Info2");
			coTimer._Info3 = Kit.Child(go, "Info3");
			TButton coSpeedUp = Kit.Part<TButton>(coTimer._Info2, "BtnSpeedUp");
			coSpeedUp.transform.localPosition = new Vector3(2f, -1.5f, 0f);	// beside the shop's own buttons
			coSpeedUp._Collider = coSpeedUp.gameObject.AddComponent<BoxCollider>();
			Kit.Parts(coSpeedUp, coSpeedUp.gameObject, 1, 0);
			coTimer._SpeedUpBtn = coSpeedUp;
			TutorialTouchScreen coTouch = Kit.Part<TutorialTouchScreen>(coSpeedUp.gameObject, "BlinkBtnSpeedUp");
			coTouch.gameObject.AddComponent<MeshRenderer>();
			coTouch.gameObject.SetActive(false);
			coTimer._BlinkBtnSpeedUp = coTouch.gameObject;
			return coTimer;
		}

		// The equipment dialog's slots: their plus buttons by the names the dialog knows them, and a price
		// text under each price sign.
		static void EquipShip(DialogEquipShip coEquip)
		{
			EquipSlot(coEquip._LaserSlot, "plus_laser", new int[] { 10, 15, 20, 30, 40 });
			EquipSlot(coEquip._EnergyShieldSlot, "plus_energy_shield", new int[] { 10, 15, 20, 30, 40 });
			EquipSlot(coEquip._MegabombSlot, "plus_mega_bomb", new int[] { 20, 30, 50 });
			// The button that closes the dialog and starts the stage; the dialog's buttons.
			TButton coClose = Kit.Part<TButton>(coEquip.gameObject, "BtnClose");
			coClose._Collider = coClose.gameObject.AddComponent<BoxCollider>();
			Kit.Parts(coClose, coClose.gameObject, 1, 4);
			coClose._ComponentInOut = null;
			coEquip._Components = new TDialogComponent[] { coEquip._LaserSlot._BtnPlus, coEquip._EnergyShieldSlot._BtnPlus, coEquip._MegabombSlot._BtnPlus, coClose };
			Apart(coEquip._Components);
		}

		// A slot with the stars each further charge costs (one price a charge, GlobalGameData's maximum).
		static void EquipSlot(DialogEquipShip.EquipmentSlot coSlot, string strButton, int[] vPrices)
		{
			coSlot._BtnPlus.name = strButton;
			// The button shows and hides its own object (no fade of its own; not the dialog's).
			coSlot._BtnPlus._ComponentInOut = null;
			coSlot._Price._ActivationPrice = vPrices[0];
			coSlot._Price._LvlUpgradePrice = vPrices;
			coSlot._Price._InterpolateValues = false;
			Kit.Part<TextMesh>(coSlot._PriceActiveRoot, "Price");
			Kit.Part<TextMesh>(coSlot._PriceDisabledRoot, "Price");
			Kit.Dress(coSlot._PriceActiveRoot);
			Kit.Dress(coSlot._PriceDisabledRoot);
		}

		// Dialogs the code opens by name, hidden until then.
		static void HiddenDialogs(GameObject goGUI, KeyValuePair<string, Type>[] vDialogs, Action<TDialog> coParts = null)
		{
			foreach (KeyValuePair<string, Type> coEntry in vDialogs)
			{
				TDialog coDialog = Dialog(goGUI, coEntry.Key, coEntry.Value);
				// Dialogs that hide themselves in their own Awake or Start are left to do so (hidden first, their
				// Start would wait for the first showing and hide it).
				coDialog._DialogInOut._HideOnAction = Array.IndexOf(SELF_HIDING, coEntry.Value) >= 0 ? DialogInOut.EHideType.DONT_HIDE : DialogInOut.EHideType.ON_START;
				SlotPrefabs(coDialog);
				if (coParts != null)
				{
					coParts(coDialog);
				}
				if (coDialog is DialogQuitStage)
				{
					// The pause's title: the stage's name and number.
					((DialogQuitStage)coDialog)._StageLocalizationID = "ID_STAGE";
					((DialogQuitStage)coDialog)._BonusStageLocalizationID = "ID_BONUS_STAGE";
				}
				if (coDialog is DialogMobileIAP)
				{
					// The thanks panel inside the shop fades on its own (not with the shop).
					((DialogMobileIAP)coDialog)._PanelAdsThanks = FadeDialog(coDialog.gameObject, "PanelAdsThanks");
				}
				if (coDialog is DialogMobileTournamentGC)
				{
					// The ranking's three pages side by side, a screen's width apart, on the mover's root (which it moves to
					// bring the selected page to its middle); each page's rows in a column, four on the screen from its top.
					RankingMover coMover = Kit.Part<RankingMover>(coDialog.gameObject, "RankingMover");
					coMover._Root = Kit.Child(coMover.gameObject, "Root").transform;
					coMover._Pages = new RankingMover.PageData[3];
					for (int i = 0; i < coMover._Pages.Length; i++)
					{
						coMover._Pages[i] = new RankingMover.PageData();
						coMover._Pages[i]._Root = Kit.Child(coMover._Root.gameObject, "Page" + (i + 1)).transform;
						coMover._Pages[i]._Root.localPosition = new Vector3(18f * i, 0f, 0f);
						IDScrollableListVertical coList = Kit.Part<IDScrollableListVertical>(coMover._Pages[i]._Root.gameObject, "Scroll");
						coList._Height = 4f;
						coList._Collider = coList.GetComponent<BoxCollider>();
						coMover._Pages[i]._Scroll = coList;
					}
					Kit.Parts(coMover, coMover.gameObject, 2, 4);
					((DialogMobileTournamentGC)coDialog)._RankingMover = coMover;
				}
				Kit.Parts(coDialog, coDialog.gameObject, 3, 4);
				if (coDialog is DialogMobileIAP)
				{
					// Each buy button on its slot's buyable side (hidden once the product is owned); the stars pack's text,
					// which the dialog words (its font follows the language).
					DialogMobileIAP coIAP = (DialogMobileIAP)coDialog;
					Button(coIAP._SlotBuyStars._RootActive, "BtnBuyStars");
					Button(coIAP._Slot2X._RootActive, "BtnBuy2X");
					Button(coIAP._SlotAdsRemoval._RootActive, "BtnBuyAdsRemoval");
					Button(coIAP._SlotPlaneGenerator._RootActive, "BtnBuyPlaneGenerator");
					coIAP._PreciousCargoTextID = "ID_PRECIOUS_CARGO";
					coIAP._PreciousCargoText.UpdateTextOnLanguageChange = false;
				}
				if (coDialog is DialogMobileSelectAvatar)
				{
					AvatarParts((DialogMobileSelectAvatar)coDialog);
				}
				// The summary's counters count up along their curves to the stage's values.
				foreach (ScoreCounter coCounter in coDialog.GetComponentsInChildren<ScoreCounter>(true))
				{
					coCounter._Animation = coCounter._TimeLerp = coCounter._PitchAnimation = Kit.Linear();
				}
				if (coDialog is DialogMobileTournamentGC)
				{
					// The ranking's pages (world, region, friends) copy one scrolling row a player, a unit high.
					GameObject goRow = SlotPrefab(typeof(GUIFriend), "FriendSlotTournament");
					goRow.AddComponent<IDScrollableItem>()._Size = new Vector2(8f, 1f);
					foreach (RankingMover.PageData coPage in ((DialogMobileTournamentGC)coDialog)._RankingMover._Pages)
					{
						coPage._FriendPrefab = goRow;
					}
				}
				if (coDialog is DialogMobileTournamentGC)
				{
					// The ranking's dots, one a page, by the names the dialog knows them.
					RankingMover.PageData[] vPages = ((DialogMobileTournamentGC)coDialog)._RankingMover._Pages;
					for (int i = 0; i < vPages.Length; i++)
					{
						vPages[i]._BtnDotSelectPage.name = "Dot_" + (i + 1);
					}
					// Its boards' titles and names, each with its text id.
					DialogMobileTournamentGC coBoards = (DialogMobileTournamentGC)coDialog;
					foreach (LocalizationTextMesh coText in new[] { coBoards._TitleFriends, coBoards._NameFriends, coBoards._TitleWorld, coBoards._NameWorld, coBoards._TitleLocal, coBoards._NameLocal })
					{
						coText._TextID = "ID_" + coText.name.ToUpperInvariant();
					}
				}
				HoldButtons(coDialog);
				if (coDialog is DialogMobileIAP || coDialog is DialogMobileSelectAvatar)
				{
					// The in-app shop's and the avatar dialog's buttons apart (the avatars stand above them).
					Apart(Array.FindAll(coDialog._Components, c => !(c is ButtonMobileSelectAvatar)));
				}
				if (coDialog is DialogMobileGameCenter || coDialog is DialogMobileAddFriend || coDialog is DialogMobileStageFriendsToBeat || coDialog is DialogMobileTournamentGC || coDialog is DialogMobileRetrieveIDId)
				{
					// The social dialogs' buttons apart, in columns on both sides of the rows (8 wide in the middle); the lists,
					// their rows and the ranking's mover stay where the game puts them.
					Apart(Array.FindAll(coDialog._Components, c => !(c is IDScrollableList) && !(c is DialogCOScrollerOpt) && !(c is RankingMover) && c.GetComponent<IDScrollableItem>() == null), 12f);
				}
				if (coDialog is DialogMobileStageFriendsToBeat)
				{
					// Its list: four rows a unit high on the screen, from its top.
					DialogCOScrollerOpt coScroll = ((DialogMobileStageFriendsToBeat)coDialog)._Scroll;
					coScroll._ScrollHeight = 4f;
					coScroll._ItemExt = new Vector2(8f, 1f);
					coScroll._NumVisibleSlots = 4;
				}
				if (coDialog is DialogMobileAddFriend)
				{
					// Its list: rows a unit high, four on the screen from its top (the friend code's, the found friend's, the
					// suggested friends' title and rows, the Facebook log-in's).
					DialogMobileAddFriend coAdd = (DialogMobileAddFriend)coDialog;
					coAdd._Scroll._Height = 4f;
					foreach (IDScrollableItem coItem in new[] { coAdd._SIFirstElement, coAdd._SIAddSelectedFriend, coAdd._SIPeopleYouMayKnow, coAdd._SIInviteMoreFriends, coAdd._SIBtnFacebook, coAdd._ScrollSuggestedFriend.GetComponent<IDScrollableItem>() })
					{
						coItem._Size = new Vector2(8f, 1f);
					}
				}
			}
		}

		// The avatar buttons, by number, in a row: the four free ones and one more bought with stars; the confirm
		// panel's price and star texts hold their formats. The dialog shows and hides its whole object (it
		// leaves under the fade screen, so it has no fade of its own).
		static void AvatarParts(DialogMobileSelectAvatar coSelect)
		{
			UnityEngine.Object.DestroyImmediate(coSelect._DialogInOut);
			coSelect._DialogInOut = null;
			ButtonMobileSelectAvatarPurchase coBought = Kit.Part<ButtonMobileSelectAvatarPurchase>(coSelect.gameObject, "Avatars4");
			Kit.Parts(coBought, coBought.gameObject, 2, 4);
			coBought._Price = 500;
			List<ButtonMobileSelectAvatar> vAvatars = new List<ButtonMobileSelectAvatar>(coSelect._Avatars) { coBought };
			for (int i = 0; i < vAvatars.Count; i++)
			{
				vAvatars[i]._AvatarID = i;
				vAvatars[i].transform.localPosition = new Vector3((i - 2) * 2f, 2f, 0f);	// in a row above the dialog's buttons
			}
			coSelect._Avatars = vAvatars.ToArray();
			PanelPurchaseAvatarConfirm coPanel = coSelect._PanelConfirm;
			coPanel._PriceAvailable.text = coPanel._PriceNotAvailable.text = "{0}";
			coPanel._CurrentNumStars.text = "{0}";
		}

		// The dialog's buttons, as its scene lists them in _Components: for each name its ButtonPressed (or the
		// handler it hands to) knows, the button of that name under it (the object of that name made a button,
		// or a new one), standing in a column for the pad's up and down; then every other button under it,
		// those its fields hold by the names the dialog knows them (FIELD_BUTTONS).
		static void HoldButtons(TDialog coDialog)
		{
			foreach (TDialogComponent coPart in coDialog.GetComponentsInChildren<TDialogComponent>(true))
			{
				string strName;
				if (FIELD_BUTTONS.TryGetValue(coPart.name, out strName))
				{
					coPart.name = strName;
				}
			}
			string[] vNames = new string[0];
			for (Type t = coDialog.GetType(); t != typeof(TDialog) && !BUTTONS.TryGetValue(t, out vNames); t = t.BaseType)
			{
				vNames = new string[0];
			}
			List<TDialogComponent> vButtons = new List<TDialogComponent>();
			foreach (string strName in vNames)
			{
				Transform coPlace = Array.Find(coDialog.GetComponentsInChildren<Transform>(true), t => t.name == strName);
				TDialogComponent coButton = coPlace == null ? Button(coDialog.gameObject, strName) : coPlace.GetComponent<TDialogComponent>() ?? ButtonOn(coPlace.gameObject);
				coButton._PadData._OnPressedUp = vButtons.Count > 0 ? new[] { vButtons[vButtons.Count - 1] } : new TDialogComponent[0];
				coButton._PadData._OnPressedDown = new TDialogComponent[0];
				if (vButtons.Count > 0)
				{
					vButtons[vButtons.Count - 1]._PadData._OnPressedDown = new[] { coButton };
				}
				vButtons.Add(coButton);
			}
			foreach (TDialogComponent coPart in coDialog.GetComponentsInChildren<TDialogComponent>(true))
			{
				if (!vButtons.Contains(coPart))
				{
					vButtons.Add(coPart);
				}
			}
			coDialog._Components = vButtons.ToArray();
		}

		// The names each dialog's ButtonPressed (or the handler it hands to) knows, as its scene names its buttons
		// (the options' sliders first, above them in the pad's column).
		static readonly Dictionary<Type, string[]> BUTTONS = new Dictionary<Type, string[]>
		{
			{ typeof(DialogStartMenu), new[] { "BtnPlay", "BtnIntro", "BtnOptions" } },
			{ typeof(DialogOptions), new[] { "SliderSfx", "SliderMusic", "BtnControlType", "BtnLanguage", "BtnHelp", "BtnCredits", "BtnBack" } },
			{ typeof(DialogHelp), new[] { "BtnBack" } },
			{ typeof(DialogCredits), new[] { "BtnBack" } },
			{ typeof(DialogGifts), new[] { "BtnBack" } },
			{ typeof(DialogQuitStage), new[] { "BtnResume", "BtnRestart", "BtnMainMenu", "BtnQuit" } },
			{ typeof(DialogStageSummary), new[] { "BtnNext" } },
			{ typeof(DialogNewVersion), new[] { "BtnOk" } },
			{ typeof(DialogNews), new[] { "BtnNext" } },
			{ typeof(DialogMobileGameCenter), new[] { "BtnBack", "BtnNext", "BtnGameCenter", "BtnAchievements", "BtnQuests", "BtnSelectAvatar", "BtnInvite",
				"BtnLogInG+", "BtnLogOutG+", "BtnActivatePush", "BtnNotificationYes", "BtnNotificationNo" } },
			{ typeof(DialogMobileIAP), new[] { "BtnBack", "BtnBuyStars", "BtnBuy2X", "BtnBuyAdsRemoval", "BtnBuyPlaneGenerator", "BtnRestorePurchases",
				"BtnCollectGift", "BtnAdsThanksForStars" } },
			{ typeof(DialogMobileStageFriendsToBeat), new[] { "BtnNext", "BtnLogInG+" } },
			{ typeof(DialogMobileTournamentGC), new[] { "BtnBack", "Dot_1", "Dot_2", "Dot_3", "BtnGameCenter", "BtnLogInG+", "BtnLogOutG+",
				"BtnActivatePush", "BtnNotificationYes", "BtnNotificationNo" } },
			{ typeof(DialogMobileAddFriend), new[] { "BtnBack", "BtnCancel", "BtnAdd", "BtnAlias", "Btn_RefreshFiends", "Btn_Facebook", "Btn_Invite" } },
			{ typeof(DialogMobileSelectAvatar), new[] { "BtnSelect", "BtnCancel", "BtnShare_Android", "BtnYes", "BtnNo" } },
			{ typeof(DialogMobileRetrieveIDId), new[] { "BtnLogInToGC", "BtnCancel" } }
		};

		// Buttons that fields hold (named after the field), by the names the dialogs' ButtonPressed knows them.
		static readonly Dictionary<string, string> FIELD_BUTTONS = new Dictionary<string, string>
		{
			{ "BtnLogInGooglePlus", "BtnLogInG+" }, { "BtnLogOutGooglePlus", "BtnLogOutG+" },
			{ "BtnLogInToFB", "Btn_Facebook" }, { "BtnEnterPlayerID", "BtnAlias" }
		};

		// A button of that name under the object (its collider and parts), shown and hidden with its own object.
		static TButton Button(GameObject goParent, string strName)
		{
			return ButtonOn(Kit.Child(goParent, strName));
		}

		static TButton ButtonOn(GameObject go)
		{
			TButton coButton = go.AddComponent<TButton>();
			Kit.Parts(coButton, go, 1, 0);
			coButton._ComponentInOut = null;
			return coButton;
		}

		static readonly Type[] SELF_HIDING =
		{
			typeof(DialogMobileAddFriend), typeof(DialogMobileGameCenter), typeof(DialogMobileIAP), typeof(DialogMobileRetrieveIDId),
			typeof(DialogMobileSelectAvatar), typeof(DialogMobileTournamentGC), typeof(DialogNews), typeof(DialogOptions), typeof(DialogQuitStage),
			typeof(DialogStageSummary), typeof(DialogUpgradeShop), typeof(DialogLanguage), typeof(DialogEquipShip), typeof(DialogMobileStageFriendsToBeat),
			typeof(DialogHelp), typeof(DialogCredits)
		};

		// The prefabs of the rows the social dialogs copy for each friend.
		static void SlotPrefabs(TDialog coDialog)
		{
			if (coDialog is DialogMobileStageFriendsToBeat)
			{
				((DialogMobileStageFriendsToBeat)coDialog)._FriendPrefab = SlotPrefab(typeof(GUIFriend), "FriendSlot");
			}
			else if (coDialog is DialogMobileGameCenter)
			{
				// The board's rows scroll in a column; the invite row, a row's size after the friends' (its collider over
				// it alone), shows the player's id in its "IDId" text. A friend's row swiped aside slides its score away
				// from its delete button.
				DialogMobileGameCenter coBoard = (DialogMobileGameCenter)coDialog;
				IDScrollableListVertical coList = Kit.Part<IDScrollableListVertical>(coBoard.gameObject, "Scroll");
				coList._Height = 4f;
				coList._MinTotalScrollToDrag = 0.5f;
				coList._Collider = coList.GetComponent<BoxCollider>();
				((BoxCollider)coList._Collider).size = new Vector3(8f, 4f, 1f);
				coBoard._Scroll = coList;
				coBoard._FriendPrefab = SlotPrefab(typeof(GUILeaderboardEntryGC), "FriendSlotGC");
				coBoard._FriendPrefab.AddComponent<IDScrollableItem>()._Size = new Vector2(8f, 1f);
				GUILeaderboardEntryGC coRow = coBoard._FriendPrefab.GetComponent<GUILeaderboardEntryGC>();
				coRow._Collider.size = new Vector3(8f, 1f, 1f);
				coRow._AnimMoveScore._PositionTo = new Vector3(-2f, 0f, 0f);
				// Its sign-in switch below the rows: signed in, its knob a unit to the right.
				coBoard._AndroidSwitcherGPlus = Slider(coBoard.gameObject, "AndroidSwitcherGPlus", -4.2f);
				coBoard._AndroidSwitcherGPlus._MaxDeltaX = 1f;
				coBoard._PanelSocialAndroid = Kit.Part<PanelMobileSocialsAndroid>(coBoard.gameObject, "PanelSocialAndroid");
				Kit.Parts(coBoard._PanelSocialAndroid, coBoard._PanelSocialAndroid.gameObject, 2, 4);
				coBoard._PanelSocialAndroid._BtnInvite.gameObject.AddComponent<IDScrollableItem>()._Size = new Vector2(8f, 1f);
				((BoxCollider)coBoard._PanelSocialAndroid._BtnInvite._Collider).size = new Vector3(8f, 1f, 1f);
				Kit.Part<TextMesh>(coBoard._PanelSocialAndroid._BtnInvite.gameObject, "IDId");
			}
			else if (coDialog is DialogMobileAddFriend)
			{
				GameObject goSlot = SlotPrefab(typeof(SuggestedFriendScrollSlot), "SuggestedFriendSlot");
				goSlot.AddComponent<IDScrollableItem>();
				// The dialog tells a row's add button from its own by this name.
				goSlot.GetComponent<SuggestedFriendScrollSlot>()._BtnAdd.name = "Btn_Add";
				((DialogMobileAddFriend)coDialog)._ScrollSuggestedFriend = goSlot;
			}
		}

		static GameObject SlotPrefab(Type tSlot, string strName)
		{
			GameObject goSlot = Kit.Prefab(strName);
			Kit.Parts(goSlot.AddComponent(tSlot), goSlot, 2, 4);
			return goSlot;
		}

		// Names the code opens the dialogs by (DialogManager.ShowDialog / GetDialog), with their classes:
		// the dialogs of every stage (pause, summary, game over) and those of the selector.
		static readonly KeyValuePair<string, Type>[] STAGE_DIALOGS =
		{
			new KeyValuePair<string, Type>("DialogQuitGame", typeof(DialogQuitStage)),
			new KeyValuePair<string, Type>("DialogSummaryStage", typeof(DialogStageSummary)),
			new KeyValuePair<string, Type>("DialogGameOver", typeof(DialogGameOver))
		};

		static readonly KeyValuePair<string, Type>[] MENU_DIALOGS =
		{
			new KeyValuePair<string, Type>("DialogEquipShip", typeof(DialogEquipShip)),
			new KeyValuePair<string, Type>("DialogMobileGameCenter", typeof(DialogMobileGameCenter)),
			new KeyValuePair<string, Type>("DialogMobileIAP", typeof(DialogMobileIAP)),
			new KeyValuePair<string, Type>("DialogGifts", typeof(DialogGifts)),
			new KeyValuePair<string, Type>("DialogMobileStageFriendsToBeat", typeof(DialogMobileStageFriendsToBeat)),
			new KeyValuePair<string, Type>("DialogMobileTournamentFriendsToBeat", typeof(DialogMobileTournamentFriendsToBeat)),
			new KeyValuePair<string, Type>("DialogTournamentGC", typeof(DialogMobileTournamentGC)),
			new KeyValuePair<string, Type>("DialogMobileAddFriend", typeof(DialogMobileAddFriend)),
			new KeyValuePair<string, Type>("DialogMobileSelectAvatar", typeof(DialogMobileSelectAvatar)),
			new KeyValuePair<string, Type>("DialogMobileRetrieveIDId", typeof(DialogMobileRetrieveIDId)),
			new KeyValuePair<string, Type>("DialogNewVersion", typeof(DialogNewVersion))
		};

		// A dialog of the scene, under the dialog manager: it fades in and out with its whole object.
		static T Dialog<T>(GameObject goParent, string strName) where T : TDialog
		{
			return (T)Dialog(goParent, strName, typeof(T));
		}

		static TDialog Dialog(GameObject goParent, string strName, Type tDialog)
		{
			GameObject go = Kit.Child(goParent, strName);
			DialogFadeInOut coInOut = go.AddComponent<DialogFadeInOut>();
			coInOut._Animation = Kit.Linear();
			TDialog coDialog = (TDialog)go.AddComponent(tDialog);
			coDialog._DialogInOut = coInOut;
			return coDialog;
		}

		// A text whose words come from the localization table.
		static TextMesh LocalizedText(GameObject goParent, string strName)
		{
			TextMesh coText = Kit.Part<TextMesh>(goParent, strName);
			coText.gameObject.AddComponent<LocalizationTextMesh>()._TextID = "ID_" + strName.ToUpperInvariant();
			return coText;
		}

		// A dialog that fades in and out, with a text to fade.
		static DialogFadeInOut FadeDialog(GameObject goParent, string strName)
		{
			DialogFadeInOut coDialog = Kit.Part<DialogFadeInOut>(goParent, strName);
			coDialog._Animation = Kit.Linear();
			coDialog._TextRenderers = new TextMesh[] { Kit.Part<TextMesh>(coDialog.gameObject, "Text") };
			return coDialog;
		}

		// Quality levels of the inspector: one option a level, and the fallback materials for any device.
		static void Quality(GameObject goSystem)
		{
			QualityManager coQuality = Kit.Part<QualityManager>(goSystem, "QualityManager");
			Array vLevels = Enum.GetValues(typeof(CustomQualityLevel));
			coQuality._QualityOptions = new QualityOption[vLevels.Length];
			for (int i = 0; i < vLevels.Length; i++)
			{
				coQuality._QualityOptions[i] = new QualityOption();
				coQuality._QualityOptions[i]._QualityLevel = (CustomQualityLevel)vLevels.GetValue(i);
			}
			PlatformCustomMaterials coMaterials = new PlatformCustomMaterials();
			coMaterials._GraphicsDeviceName = "";
			coMaterials._WaterMaterial = Kit.Asset<Material>("Water");
			coQuality._AndroidCustomShaders = new PlatformCustomMaterials[] { coMaterials };
		}

		// The languages with their fonts; the text table itself is not part of the sources.
		static void Localization(GameObject goSystem)
		{
			LocalizationManager coLocalization = Kit.Part<LocalizationManager>(goSystem, "LocalizationManager");
			Array vLanguages = Enum.GetValues(typeof(LocalizationManager.ELanguageID));
			coLocalization._LanguagesData = new LocalizationManager.LanguageData[vLanguages.Length];
			for (int i = 0; i < vLanguages.Length; i++)
			{
				coLocalization._LanguagesData[i] = new LocalizationManager.LanguageData();
				coLocalization._LanguagesData[i]._LanguageID = (LocalizationManager.ELanguageID)vLanguages.GetValue(i);
				// Each language's font with its material (the font texture's).
				Font coFont = Kit.Asset<Font>("Font" + vLanguages.GetValue(i));
				coFont.material = Kit.NewMaterial(coFont.name);
				coLocalization._LanguagesData[i]._Font = coFont;
			}
			coLocalization._Text = TextTable(vLanguages);
		}

		// The ids the code and the scenes ask the text table for.
		static readonly string[] TEXT_IDS =
		{
			"ID_BONUS_STAGE", "ID_EQUIP", "ID_ERROR", "ID_FRIEND_INVITE_BODY", "ID_FRIEND_INVITE_TITLE", "ID_FULL", "ID_GM_082",
			"ID_IDSERVICE_FIND_FRIEND", "ID_IDSERVICE_YOUR_ID", "ID_INVITE_EMAIL_BODY", "ID_INVITE_EMAIL_BODY_A",
			"ID_INVITE_EMAIL_TITLE", "ID_LABEL", "ID_LOG_IN_TO_GC_POPUP", "ID_M_014", "ID_M_028", "ID_M_029", "ID_M_060", "ID_M_074",
			"ID_M_076", "ID_M_077", "ID_M_078", "ID_M_083", "ID_M_090", "ID_M_091", "ID_M_092", "ID_MAX_NUM_PLANES", "ID_NAMEFRIENDS", "ID_NAMELOCAL", "ID_NAMEWORLD", "ID_NEWS_STAGE_COMPLETED", "ID_PERM_CANCEL",
			"ID_PERM_OK", "ID_PERM_SSHOT_DESC", "ID_PERM_STORAGE_TITLE", "ID_PERM_SYSTEM", "ID_POLLPILOTS",
			"ID_POLLSECTOR", "ID_POLLTOGO", "ID_PRECIOUS_CARGO", "ID_PUSH_SCORE", "ID_RADIO_BOSS_01", "ID_RADIO_GIRL_01", "ID_SHOPGIFT_DESC_IAP", "ID_STAGE", "ID_STAGE_UNLOCKED",
			"ID_STATS_DEATHS_STAGE", "ID_STATS_DEATHS_STAGE2", "ID_STATS_HUMAN_RESCUED", "ID_STATS_STARS_COLLECTED",
			"ID_STATS_UNITS_DESTROYED", "ID_TITLEFRIENDS", "ID_TITLELOCAL", "ID_TITLEWORLD", "ID_UPGRADE", "MISSION_MissionCollectStarsPercent", "MISSION_MissionDestroyObjectsPercent",
			"MISSION_MissionSaveAllHumans", "MISSION_MissionTakeNoDamage"
		};

		// The ids whose words hold a value the code puts in (string.Format): the friend code of the invite, the poll's stage and counts,
		// the stars of the shop's pack, the stage of a friend's news and of the deaths statistic.
		static readonly string[] TEXT_FORMATS = { "ID_FRIEND_INVITE_BODY", "ID_POLLPILOTS", "ID_POLLSECTOR", "ID_POLLTOGO", "ID_PRECIOUS_CARGO",
			"ID_NEWS_STAGE_COMPLETED", "ID_STATS_DEATHS_STAGE" };

		// The text table: a heading row (id, then the languages), then a row an id with its words in each
		// language (the table's own words are not part of the sources: the id marked with its language,
		// and the place of the value the code puts in).
		static LocalizationManager.Row[] TextTable(Array vLanguages)
		{
			// The ids above and each card's description.
			List<string> vIds = new List<string>(TEXT_IDS);
			vIds.AddRange(Array.ConvertAll(Prefabs.Cards, c => c._DescriptionID));
			LocalizationManager.Row[] vRows = new LocalizationManager.Row[vIds.Count + 1];
			for (int r = 0; r < vRows.Length; r++)
			{
				vRows[r] = new LocalizationManager.Row();
				vRows[r]._Columns = new string[vLanguages.Length + 1];
				vRows[r]._Columns[0] = r == 0 ? "ID" : vIds[r - 1];
				for (int l = 0; l < vLanguages.Length; l++)
				{
					string strLanguage = vLanguages.GetValue(l).ToString();
					vRows[r]._Columns[l + 1] = r == 0 ? strLanguage : vIds[r - 1] + " (" + strLanguage + ")" + (Array.IndexOf(TEXT_FORMATS, vIds[r - 1]) >= 0 ? " {0}" : "");
				}
			}
			return vRows;
		}

		// The loading screen between scenes: its camera, background fade and icons.
		static void LevelLoading(GameObject goSystem)
		{
			LevelLoadingScreen coLoading = Kit.Part<LevelLoadingScreen>(goSystem, "LevelLoadingScreen");
			GameObject go = coLoading.gameObject;
			coLoading._LoadingCamera = Kit.Part<Camera>(go, "LoadingCamera");
			coLoading._LoadingCamera.enabled = false;
			coLoading._DialogStatistics = Kit.Child(go, "DialogStatistics");
			coLoading._DialogStatistics.SetActive(false);
			coLoading._LoadingStuff = Kit.Child(go, "LoadingStuff");
			coLoading._BgrFade = FadeDialog(go, "BgrFade");

			LoadingIcon coIcon = Kit.Part<LoadingIcon>(go, "LoadingIcon");
			coIcon._Icon = Kit.Part<MeshRenderer>(coIcon.gameObject, "Icon");
			coIcon._IconBkg = Kit.Part<MeshRenderer>(coIcon.gameObject, "IconBkg");
			coIcon.scaleAnim = Kit.Linear();
			coIcon.scaleAnimSpeed = 2f;
			coIcon.scaleDownSpeed = 2f;
			coLoading._LoadingIcon = coIcon;

			ResizeAnim coMenuIcon = Kit.Part<ResizeAnim>(go, "LoadingMenuIcon");
			coMenuIcon._ResizeAnimation = Kit.Linear();
			coMenuIcon._AnimationTime = 0.3f;
			coMenuIcon._MinSize = Vector3.zero;
			coMenuIcon._MaxSize = Vector3.one;
			coMenuIcon._PlayOnAwake = false;
			coLoading._LoadingMenuIcon = coMenuIcon;
		}

		// A sound prefab: a player with its clip, silent until played.
		static GameObject SfxPrefab(string strName)
		{
			GameObject go = Kit.Prefab(strName);
			AudioSource coSource = go.AddComponent<AudioSource>();
			coSource.playOnAwake = false;
			coSource.clip = Song(strName, 2f);
			return go;
		}

		// A song of the given length in seconds.
		static AudioClip Song(string strName, float fSeconds)
		{
			AudioClip coSong = Kit.Asset<AudioClip>(strName);
			coSong.length = fSeconds;
			return coSong;
		}

		// The menu music: a song and two players.
		static void Music(GameObject goSystem)
		{
			MainMenuMusicManager coMenuMusic = Kit.Part<MainMenuMusicManager>(goSystem, "MainMenuMusicManager");
			coMenuMusic._FadeInOutCurve = Kit.Linear();
			coMenuMusic._Songs = new AudioClip[] { Song("MenuSong", 150f) };
			Kit.Part<AudioSource>(coMenuMusic.gameObject, "Slot0");
			Kit.Part<AudioSource>(coMenuMusic.gameObject, "Slot1");

		}

		// Production times of the ship's upgrades (seconds to activate, then per level band).
		static void Upgrades(GameObject goSystem)
		{
			UpgradeManager coUpgrades = Kit.Part<UpgradeManager>(goSystem, "UpgradeManager");
			GameObject go = coUpgrades.gameObject;
			coUpgrades._ShieldProduction = UpgradeTime(go, "Shield");
			coUpgrades._SingleShotProduction = UpgradeTime(go, "SingleShot");
			coUpgrades._DoubleShotProduction = UpgradeTime(go, "DoubleShot");
			coUpgrades._MagnetProduction = UpgradeTime(go, "Magnet");
			coUpgrades._MissileProduction = UpgradeTime(go, "Missile");
			coUpgrades._LaserProduction = UpgradeTime(go, "Laser");
			coUpgrades._EnergyShieldProduction = UpgradeTime(go, "EnergyShield");
			coUpgrades._MegaBombProduction = UpgradeTime(go, "MegaBomb");
		}

		static ShipEqipmentTime UpgradeTime(GameObject goParent, string strName)
		{
			ShipEqipmentTime coTime = Kit.Part<ShipEqipmentTime>(goParent, strName);
			coTime._ActivationTime = 60;
			coTime._LvlUpgradeTime = new int[] { 60, 600, 1800, 3600, 7200 };
			return coTime;
		}

		static void Missions(GameObject goSystem)
		{
			MissionsManager coMissions = Kit.Part<MissionsManager>(goSystem, "MissionsManager");
			coMissions._GameMissions = Prefabs.StageMissions;
			coMissions._BonusMissions = Prefabs.BonusMissions;
		}
	}
}
