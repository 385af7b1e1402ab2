// J20 cards: a card dropped in a stage, shown after it, its permanent effect and the luck that makes up for
// games without one; the plane of a rewarded video only for a finished video (J24); the shop's sale price
// and the ads' readiness by each network's own id.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CardsTests
{
	// Stage 3 passed (cards drop from then on); only the card of that id may drop.
	static void OnlyCard(string strCardID)
	{
		PlayerPrefsWrapper.SetInt("Stage3Status", (int)StageData.EStageStatus.COMPLETED);
		foreach (TCard coCard in CardsManager.singleton._AllCards)
		{
			coCard._ProbNormal = coCard._CardID == strCardID ? 1f : 0f;
		}
	}

	[Fact]
	public void J20_CardDroppedInAStageIsShownAfterItAndGivesItsHangarSpace()
	{
		Stage coStage = StageJobsTests.PlayStage(1, () => OnlyCard("CCard1"), null);
		int nMax = Hangar.singleton.MaxNumPlanesInHangar;

		// The stage's card wave, shot down, leaves a card where its last unit fell; the ship flies into it.
		Assert.True(GameRun.Until(() => CardsManager.singleton.IsCardCollected, 900));
		// One card a stage: another card wave's end leaves none.
		BonusManager.singleton.putBonus(eBonusType.Card, Player.singleton.Position + new Vector3(0f, 0f, 3f));
		Assert.Null(UnityEngine.Object.FindObjectOfType<BonusCard>());
		// Not counted before the stage ends.
		Assert.Equal(0, CardsManager.singleton.GetNumCollectedCards("CCard1"));

		// The stage's end: the new card is shown (the collect button waits for it), then counted with its effect.
		DialogGamePanel coPanel = UnityEngine.Object.FindObjectOfType<DialogGamePanel>();
		for (int i = 0; i < 1500 && !coPanel._BtnNext.Visible; i++)
		{
			GameRun.Frames(1);
		}
		Assert.True(coStage.isGameCompleted());
		GameRun.Frames(10);
		Assert.False(coPanel._BtnNext.Enabled);
		GameRun.Frames(120);
		Assert.True(coPanel._BtnNext.Enabled);
		CollectedCardRotator coShown = UnityEngine.Object.FindObjectOfType<CollectedCardRotator>();
		Assert.NotNull(coShown);
		Assert.Equal("01", coShown._Number.text);
		Assert.Equal("ID_CCARD1 (ENGLISH)", coShown._Label.text);
		Assert.Equal(1, CardsManager.singleton.GetNumCollectedCards("CCard1"));
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("CCard1", 0));
		Assert.Equal(nMax + 1, Hangar.singleton.MaxNumPlanesInHangar);
		// A touch on the card shown turns it over; the collect button stays.
		Tap(coShown._Camera.WorldToScreenPoint(coShown._Collider.transform.position));
		GameRun.Frames(30);
		Assert.Equal(180f, coShown._RotatedObject.localRotation.eulerAngles.z, 0);
		Assert.True(coPanel._BtnNext.Visible);

		// In another game, the ship shot down with the card: the card drops again where the ship was.
		coStage = StageJobsTests.PlayStage(1, () => OnlyCard("CCard2"), null);
		Assert.True(GameRun.Until(() => CardsManager.singleton.IsCardCollected, 900));
		coStage.Lifes = 2;
		Player.singleton.TakeDamage(100000f, Player.singleton.Position);
		GameRun.Frames(5);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<BonusCard>());
	}

	// A game from the cards' point of view: it starts (the start button), then ends by game over or by the end
	// reached, as the stage tells it.
	static void Game(string strEnd)
	{
		GameRun.Raise(typeof(DialogSelectStage), "EventBtnStartStagePressed");
		GameRun.Raise(typeof(Stage), strEnd);
	}

	// The luck counters as the game keeps them across runs (written when it quits).
	static void AssertLuck(int nGamesWithoutCard, float fBoxLuck, float fBadLuck)
	{
		Application.Quit();
		Assert.Equal(nGamesWithoutCard, PlayerPrefsWrapper.GetIntSecure("NGWC"));
		Assert.Equal(fBoxLuck, PlayerPrefsWrapper.GetFloatSecure("ELFGWC"), 4);
		Assert.Equal(fBadLuck, PlayerPrefsWrapper.GetFloatSecure("ELFBL"), 4);
	}

	// The luck compensation: a pick that finds no card raises the luck of the next; each game without a
	// card (once stage 3 is passed) raises the chance of a drop; after the most games without one a card
	// is sure, and a card resets the luck.
	[Fact]
	public void Rule_LuckMakesUpForGamesWithoutACard()
	{
		using (GameRun run = new GameRun())
		{
			run.Selector();
			GameRun.Frames(5);
			CardsManager coCards = CardsManager.singleton;

			// Stage 3 not passed: no card, and games are not counted.
			Game("EventGameOver");
			Assert.False(coCards.CheckIfCanSpawnCard(1f));
			AssertLuck(0, 0f, 0f);

			// Only a card that almost never drops; a card is sure after three games without one.
			OnlyCard("CCard1");
			coCards._AllCards[0]._ProbNormal = 1e-7f;
			coCards._MaxNumGamesWithoutCard = 3;
			GameRun.Raise(typeof(DialogSelectStage), "EventBtnStartStagePressed");
			Assert.False(coCards.CreateRandomCard(EGameDifficulty.Default));
			GameRun.Raise(typeof(Stage), "EventGameOver");
			AssertLuck(1, 0.005f, 0.1f);
			Game("EventGameCompleted");
			Game("EventGameOver");
			AssertLuck(3, 0.015f, 0.1f);

			GameRun.Raise(typeof(DialogSelectStage), "EventBtnStartStagePressed");
			Assert.True(coCards.CheckIfCanSpawnCard(0f));
			Assert.True(coCards.CreateRandomCard(EGameDifficulty.Default));
			// One card a game; the game that gave one is not counted.
			Assert.False(coCards.CheckIfCanSpawnCard(1f));
			GameRun.Raise(typeof(Stage), "EventGameOver");
			AssertLuck(0, 0f, 0f);
		}
	}

	// J20: the album opened from the selector shows the cards the player owns (kept from earlier games), each
	// with its count and description; a card not owned shows only its number.
	[Fact]
	public void J20_AlbumShowsTheCardsOwned()
	{
		using (GameRun run = new GameRun())
		{
			SaveGame.ShowTutorial = (int)TutorialMode.Normal;
			PlayerPrefsWrapper.SetIntSecure("CCard1", 1);
			PlayerPrefsWrapper.SetIntSecure("CCard5", 2);
			DialogSelectStage coSelect = run.Selector();
			GameRun.Frames(5);
			Assert.True(coSelect._BtnBestiary.Visible);
			Assert.DoesNotContain("No Localized String ID", OnlineJobsTests.LogOf(() =>
			{
				Buttons.Press(coSelect, "BtnBestiary");
				Assert.True(GameRun.Until(() => Application.loadedLevelName == "Bestiary_16_9", 600));
				GameRun.Frames(5);
			}));

			BestiaryCard[] vCards = UnityEngine.Object.FindObjectsOfType<BestiaryCard>();
			Assert.Equal(24, vCards.Length);
			BestiaryCard coFirst = Array.Find(vCards, c => c._Number.text == "01");
			BestiaryCard coFifth = Array.Find(vCards, c => c._Number.text == "05");
			BestiaryCard coSecond = Array.Find(vCards, c => c._Number.text == "02");
			Assert.True(coFirst._Card.enabled);
			Assert.Equal("01", coFirst._CardsNo.text);
			Assert.Equal("ID_CCARD1 (ENGLISH)", coFirst._Label.text);
			Assert.True(coFifth._Card.enabled);
			Assert.Equal("02", coFifth._CardsNo.text);
			Assert.True(coFifth._BackgroundMulti1.enabled);
			Assert.False(coSecond._Card.enabled);

			// A tap on the fifth card zooms to it, another turns it over; the back button zooms out, then leaves for the map.
			BestiaryLandscape coAlbum = UnityEngine.Object.FindObjectOfType<BestiaryLandscape>();
			Tap(coAlbum.Cam.WorldToScreenPoint(coFifth.transform.position));
			Assert.Equal(coFifth.transform.position.x, coAlbum.Cam.transform.position.x, 1);
			Assert.Equal(coFifth.transform.position.y, coAlbum.Cam.transform.position.y, 1);
			Tap(coAlbum.Cam.WorldToScreenPoint(coFifth.transform.position));
			Assert.True(coFifth._Rewers.activeSelf);
			Vector3 vBack = coAlbum.FrontCam.WorldToScreenPoint(coAlbum._BackButton.transform.position);
			Tap(vBack);
			Assert.Equal(coAlbum._OrthoSize0, coAlbum.Cam.orthographicSize, 1);
			Tap(vBack);
			run.Selector();
		}
	}

	// J20: a pinch beside the cards zooms nowhere; in the album zoomed on a card, a finger drags the column
	// half-way to the next card and a second finger joins to pinch the view out; letting go leaves the album
	// zoomed out, and a tap zooms to a card again.
	[Fact]
	public void J20_AlbumPinchAfterDraggingBetweenCards()
	{
		using (GameRun run = new GameRun())
		{
			SaveGame.ShowTutorial = (int)TutorialMode.Normal;
			PlayerPrefsWrapper.SetIntSecure("CCard5", 1);
			DialogSelectStage coSelect = run.Selector();
			GameRun.Frames(5);
			Buttons.Press(coSelect, "BtnBestiary");
			Assert.True(GameRun.Until(() => Application.loadedLevelName == "Bestiary_16_9", 600));
			GameRun.Frames(5);
			BestiaryLandscape coAlbum = UnityEngine.Object.FindObjectOfType<BestiaryLandscape>();
			BestiaryCard coFifth = Array.Find(UnityEngine.Object.FindObjectsOfType<BestiaryCard>(), c => c._Number.text == "05");

			// Two fingers spread apart beside the cards, over none: the album stays zoomed out where it was.
			Vector3 vHome = coAlbum.Cam.transform.position;
			float fLeft = UnityEngine.Object.FindObjectsOfType<BestiaryCard>().Min(c => c.transform.position.x);
			Vector3 vBeside = coAlbum.Cam.WorldToScreenPoint(new Vector3(fLeft - 4f, coFifth.transform.position.y, 0f));
			Vector2 vLeft = new Vector2(vBeside.x - Screen.width * 0.05f, vBeside.y), vRight = new Vector2(vBeside.x + Screen.width * 0.05f, vBeside.y);
			Input.SetTouches(new Touch(0, vLeft, TouchPhase.Began), new Touch(1, vRight, TouchPhase.Began));
			GameRun.Frames(1);
			for (int i = 0; i < 4; i++)
			{
				vLeft.x -= Screen.width * 0.05f;
				vRight.x += Screen.width * 0.05f;
				Input.SetTouches(new Touch(0, vLeft, TouchPhase.Moved), new Touch(1, vRight, TouchPhase.Moved));
				GameRun.Frames(1);
			}
			LetGo(vLeft, vRight);
			Assert.Equal(coAlbum._OrthoSize0, coAlbum.Cam.orthographicSize, 1);
			Assert.Equal(vHome, coAlbum.Cam.transform.position);

			Tap(coAlbum.Cam.WorldToScreenPoint(coFifth.transform.position));
			Assert.Equal(coFifth.transform.position.y, coAlbum.Cam.transform.position.y, 1);

			// The drag: half the distance between two cards, held until the camera has followed.
			Vector2 vFinger = new Vector2(Screen.width * 0.5f, Screen.height * 0.3f);
			Input.SetTouches(new Touch(0, vFinger, TouchPhase.Began));
			GameRun.Frames(1);
			float fStep = Screen.width * 0.05f;
			for (int i = 0; i < 40 && Mathf.Abs(coAlbum.Cam.transform.position.y - coFifth.transform.position.y) < coAlbum.DistanceYZoom2 * 0.5f; i++)
			{
				vFinger.y += fStep;
				Input.SetTouches(new Touch(0, vFinger, TouchPhase.Moved));
				GameRun.Frames(3);
			}
			Assert.True(Mathf.Abs(coAlbum.Cam.transform.position.y - coFifth.transform.position.y) >= coAlbum.DistanceYZoom2 * 0.5f, "between two cards");
			// The second finger, then the two close in and let go.
			Vector2 vSecond = vFinger + new Vector2(Screen.width * 0.2f, 0f);
			Input.SetTouches(new Touch(0, vFinger, TouchPhase.Stationary), new Touch(1, vSecond, TouchPhase.Began));
			GameRun.Frames(1);
			vSecond.x -= Screen.width * 0.05f;
			Input.SetTouches(new Touch(0, vFinger, TouchPhase.Stationary), new Touch(1, vSecond, TouchPhase.Moved));
			GameRun.Frames(1);
			LetGo(vFinger, vSecond);

			Assert.Equal(coAlbum._OrthoSize0, coAlbum.Cam.orthographicSize, 1);
			Tap(coAlbum.Cam.WorldToScreenPoint(coFifth.transform.position));
			Assert.Equal(coFifth.transform.position.x, coAlbum.Cam.transform.position.x, 1);
			Assert.Equal(coFifth.transform.position.y, coAlbum.Cam.transform.position.y, 1);
		}
	}

	// Two fingers lifted from those points of the screen.
	static void LetGo(Vector2 vFirst, Vector2 vSecond)
	{
		Input.SetTouches(new Touch(0, vFirst, TouchPhase.Ended), new Touch(1, vSecond, TouchPhase.Ended));
		GameRun.Frames(1);
		Input.SetTouches();
		GameRun.Frames(30);
	}

	// A finger's quick tap at that point of the screen.
	static void Tap(Vector3 vScreen)
	{
		Input.SetTouches(new Touch(0, new Vector2(vScreen.x, vScreen.y), TouchPhase.Began));
		GameRun.Frames(1);
		Input.SetTouches(new Touch(0, new Vector2(vScreen.x, vScreen.y), TouchPhase.Ended));
		GameRun.Frames(1);
		Input.SetTouches();
		GameRun.Frames(30);
	}

	// In a sale the struck-through price is twice the price shown, for the level the slot shows
	// (its points and the extra ones), whether the player can pay it or not.
	[Fact]
	public void J08_SalePriceBeforeTheSaleIsTwiceThePriceShown()
	{
		using (Play run = new Play())
		{
			DialogSelectStage coSelect = run.Selector();
			SaveGame.UpgradeLevelLaserEnergy = 0;
			SaveGame.CurrentNumCollectedStars = 1000;
			Promocje.singleton.DiscountAll = true;
			Buttons.Press(coSelect, "BtnSHOP");
			DialogUpgradeShop coShop = (DialogUpgradeShop)TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShop");
			Assert.True(GameRun.Until(() => coShop.Visible));
			ShopSlot coLaser = Array.Find(coShop._Slots, s => s._UpgradeName == "Laser");

			coLaser.AddExtraPoint(1000);
			int nShown = coLaser.GetUpgradePrice(1);
			Assert.NotEqual(coLaser.GetUpgradePrice(0), nShown);
			Assert.Equal(nShown.ToString(), coLaser._TextPriceOn.text);
			Assert.Equal((nShown * 2).ToString(), coLaser._PriceBeforeSale.text);

			// Too few stars: the same prices, the button off.
			coLaser.UpdateSlot(0);
			Assert.False(coLaser._BtnPlus.Enabled);
			Assert.Equal(nShown.ToString(), coLaser._TextPriceOn.text);
			Assert.Equal((nShown * 2).ToString(), coLaser._PriceBeforeSale.text);
		}
	}

	// A network whose ad is ready under one ad id alone (a network keeps an ad for each of its ids).
	class OneIdNetwork : IDAdsAdapter
	{
		public string m_strReadyID;

		public override bool IsInterstitialReady(string location = "")
		{
			return location == m_strReadyID;
		}
	}

	// A placement that picks its network at random, all the weight on the first.
	const string TWO_NETWORKS_CONFIG = "{\"Locations\":[" +
		"{\"Name\":\"TwoNetworks\",\"RefreshTime\":0,\"Banner\":false,\"ManualInit\":false,\"RandomAdapter\":true,\"AdsLimit\":0,\"HoursToRestoreAds\":0," +
		"\"Adapters\":[{\"Name\":\"Chartboost\",\"Id\":\"first\",\"Prio\":1},{\"Name\":\"AdMob\",\"Id\":\"second\",\"Prio\":0}]}],\"AdsVersion\":3}";

	// The first network picked has no ad; the next one is asked with its own ad id, and its ad
	// is shown there.
	[Fact]
	public void J24_AdOfTheNextNetworkFoundByItsOwnId()
	{
		using (GameRun run = new GameRun(true, d => d.SetFile(GameServer.Server.AdsConfigFilePath, TWO_NETWORKS_CONFIG)))
		{
			Assert.True(GameRun.Until(() => PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0) == 3));
		}
		using (GameRun run = new GameRun(false))
		{
			run.Selector();
			IDAdsManager.AdsEnabled = true;
			IDAdsManager.AdsLocation coPlacement = Array.Find(IDAdsManager.singleton._AdsLocations, l => l._LocationName == "TwoNetworks");
			OneIdNetwork coFirst = new GameObject("First").AddComponent<OneIdNetwork>();
			OneIdNetwork coSecond = new GameObject("Second").AddComponent<OneIdNetwork>();
			coSecond.m_strReadyID = "second";
			coPlacement._Adapters[0].Adapter = coFirst;
			coPlacement._Adapters[1].Adapter = coSecond;
			coPlacement._ActiveInterstitialAdapter = null;

			Assert.True(IDAdsManager.IsAdvertAvailable("TwoNetworks"));
			Assert.Same(coSecond, coPlacement._ActiveInterstitialAdapter);
			Assert.Equal("second", coPlacement._ActiveInterstitialAdID);
		}
	}
}
