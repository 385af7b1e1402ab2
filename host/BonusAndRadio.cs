// The parts of the stage scenes for the bonus stage (its time bomb and endless loop) and for the radio
// messages of the story characters, as the scene files hold them.
using UnityEngine;

namespace Host
{
	static partial class Scenes
	{
		// Length of a terrain tile of the bonus stage along the flight: the loop is longer than the 20 behind the
		// camera at which the looper brings a wave round, so that it comes round ahead.
		const float BONUS_TILE = 10f;

		// A bonus stage: a stage whose camera turns over a looping terrain, the waves under their looper
		// and the time bomb; its units all destroyed end it, the bomb going off ends the ship.
		static void BonusStage(string strName)
		{
			StageParts coParts = StageScene(strName, true);
			coParts.Stage._BonusStage = true;
			coParts.Stage._Endless = true;
			coParts.Camera.Speed = 2f;

			// The terrain: two tiles to fly in over, then three that go round while the stage lasts.
			GameObject goTerrain = Kit.Root("Terrain");
			MapLooper coMap = goTerrain.AddComponent<MapLooper>();
			coMap._CameraTransform = coParts.Camera.transform;
			coMap._LevelTiles = Tiles(goTerrain, "Tile", 2, 0f);
			coMap._BossTiles = Tiles(goTerrain, "LoopTile", 3, 2 * BONUS_TILE);
			coMap._FinalTiles = new Transform[0];
			coMap._ViewDistance = 1.5f * BONUS_TILE;
			coMap._UpdateInterval = 0.5f;
			coMap._BossTileTranslation = new Vector3(0f, 0f, BONUS_TILE);

			// The waves, each of two units, under the looper that brings them round again; they spawn well ahead of
			// the ship (they fly slower than the scroll).
			WaveLooper coLooper = coParts.Waves.AddComponent<WaveLooper>();
			coLooper._Map = coMap;
			coLooper._CameraPivot = coParts.Camera._Pivot;
			// A unit: its body and trigger on the enemy layer, where the ship's shots reach it.
			GameObject goUnit = Kit.Prefab("BonusUnit");
			goUnit.layer = GameSettings.EnemyLayer;
			goUnit.AddComponent<Rigidbody>();
			goUnit.AddComponent<SphereCollider>().isTrigger = true;
			Enemy coUnit = goUnit.AddComponent<Enemy>();
			coUnit.health = 10f;
			coUnit.points = 100;
			coUnit.Speed = 1f;
			for (int i = 0; i < 2; i++)
			{
				GameObject goWave = Kit.Child(coParts.Waves, "Wave" + i);
				goWave.transform.position = new Vector3(i * 2f - 1f, 0f, 10f + i * 2f);
				Wave coWave = goWave.AddComponent<Wave>();
				coWave.EnemyPrefab = goUnit;
				coWave.Trajectory = new TextAsset("0 0 0\n0 0 4\n4 0 4\n4 0 0\n0 0 0\n");
				coWave.trajectoryWrapMode = Trajektoria.eTrajectoryWrapMode.Loop;
				coWave.EnemiesNo = 2;
				coWave.SpawnTime = 0.2f;
				coWave.SpawnDistance = 10f;
				coWave.PrzyklejonaDoEkranu = false;
			}

			// The bomb: its ticking, the alarm of its last seconds and the blast that reaches the ship.
			GameObject goBomb = Kit.Root("TimeBomb");
			AudioSource coTick = goBomb.AddComponent<AudioSource>();
			coTick.playOnAwake = false;
			coTick.clip = Song("TimeBombTick", 0.2f);
			TimeBomb coBomb = goBomb.AddComponent<TimeBomb>();
			coBomb._AlarmSequence = Kit.Child(goBomb, "AlarmSequence");
			Kit.Part<AudioSource>(coBomb._AlarmSequence, "Alarm").clip = Song("TimeBombAlarm", 2f);
			coBomb._AlarmSequence.SetActive(false);
			coBomb._DetonationSequence = Kit.Child(goBomb, "DetonationSequence");
			ConstantLaserDamage coBlast = Kit.Part<ConstantLaserDamage>(coBomb._DetonationSequence, "Blast");
			coBlast._Damage = 100000f;
			coBlast._EnergyShieldPenetration = 1f;
			// The blast's trigger reaches the whole stage, the ship with it.
			SphereCollider coReach = coBlast.gameObject.AddComponent<SphereCollider>();
			coReach.radius = 1000f;
			coReach.isTrigger = true;
			coBomb._DetonationSequence.SetActive(false);
		}

		static Transform[] Tiles(GameObject goTerrain, string strName, int nCount, float fStartZ)
		{
			Transform[] vTiles = new Transform[nCount];
			for (int i = 0; i < nCount; i++)
			{
				vTiles[i] = Kit.Child(goTerrain, strName + i).transform;
				vTiles[i].localPosition = new Vector3(0f, 0f, fStartZ + i * BONUS_TILE);
			}
			return vTiles;
		}

		// The radio: the girl's and the boss's faces with their texts, the messages of the stage, and the
		// trigger that starts a message as the camera reaches its distance.
		static void Radio(StageParts coParts)
		{
			GameObject goRadio = Kit.Child(coParts.GUI, "RadioAvatarManager");
			goRadio.AddComponent<AudioSource>().playOnAwake = false;
			RadioAvatarManager coRadio = goRadio.AddComponent<RadioAvatarManager>();
			coRadio._ReferenceCamera = TSingleton<GUICamera>.singleton._GUICamera;
			coRadio._AnimationPivot = Kit.Part<Animation>(goRadio, "AnimationPivot");
			foreach (string strPerson in new[] { "GIRL", "BOSS" })
			{
				foreach (string strClip in new[] { "RadioAvatarShow_", "RadioAvatarHide_" })
				{
					coRadio._AnimationPivot[strClip + strPerson].clip = Kit.Clip(strClip + strPerson);
				}
			}
			coRadio._FaceRenderer = Kit.Part<MeshRenderer>(coRadio._AnimationPivot.gameObject, "Face");
			coRadio._TextMeshes = new TextMesh[]
			{
				Kit.Part<TextMesh>(coRadio._AnimationPivot.gameObject, "TextGirl"),
				Kit.Part<TextMesh>(coRadio._AnimationPivot.gameObject, "TextBoss")
			};
			coRadio._InterruptAudio = Kit.Part<AudioSource>(goRadio, "InterruptAudio");
			coRadio._InterruptAudio.playOnAwake = false;
			coRadio._InterruptAudio.clip = Song("RadioInterrupt", 0.5f);
			coRadio._CharacterFillInterval = 0.03f;
			coRadio._Avatars = new RadioAvatarData[]
			{
				RadioMessage(goRadio, RadioAvatarData.ERadioPerson.GIRL, "ID_RADIO_GIRL_01"),
				RadioMessage(goRadio, RadioAvatarData.ERadioPerson.BOSS, "ID_RADIO_BOSS_01")
			};
			Kit.Leaves(coRadio, goRadio);

			// The stage's messages: the girl as the flight begins, the boss a little further on.
			RadioAvatarTrigger coTrigger = Kit.Root("RadioAvatarTrigger").AddComponent<RadioAvatarTrigger>();
			coTrigger._IntroAvatar = new RadioAvatarTrigger.AvatarTriggerData();
			coTrigger._GameOverAvatar = new RadioAvatarTrigger.AvatarTriggerData();
			coTrigger._CommonAvatars = new RadioAvatarTrigger.AvatarTriggerData[] { RadioCue(0, 1f), RadioCue(1, 3f) };
		}

		// A message: who speaks, the words' text id, on screen for three seconds.
		static RadioAvatarData RadioMessage(GameObject goRadio, RadioAvatarData.ERadioPerson ePerson, string strTextID)
		{
			RadioAvatarData coMessage = Kit.Part<RadioAvatarData>(goRadio, strTextID);
			coMessage._Person = ePerson;
			coMessage._SaveID = strTextID;
			coMessage._ShowOnce = true;
			RadioAvatarData.SpeechData coSpeech = new RadioAvatarData.SpeechData();
			coSpeech._TextID = strTextID;
			coSpeech._Time = 3f;
			coMessage._SpeechData = new RadioAvatarData.SpeechData[] { coSpeech };
			return coMessage;
		}

		static RadioAvatarTrigger.AvatarTriggerData RadioCue(int nAvatar, float fDistance)
		{
			RadioAvatarTrigger.AvatarTriggerData coCue = new RadioAvatarTrigger.AvatarTriggerData();
			coCue._Name = "Radio" + nAvatar;
			coCue._AvatarIndex = nAvatar;
			coCue._TriggerDistance = fDistance;
			coCue._ActivateOnShow = new GameObject[0];
			coCue._ActivateOnHide = new GameObject[0];
			return coCue;
		}
	}
}
