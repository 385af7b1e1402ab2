// The support tool's scene, a build of its own (DialogRefund): the panel of a player's progress as its scene
// file lays it out (the paths the tool looks up), each control wired to the tool's handler as the scene's
// inspector wires it. Support sets a player's progress and sends it to the game's server for the player's id.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	static partial class Scenes
	{
		// The scene of the support tool's build.
		public const string SUPPORT_TOOL_SCENE = "Refund";

		// The upgrades' sliders by name, with their handlers.
		static readonly string[] REFUND_UPGRADES = { "UpgradeShield", "UpgradeSingleShot", "UpgradeDoubleShot", "UpgradeMagnet", "UpgradeMissiles", "UpgradeEShield", "UpgradeLaser", "UpgradeMBomb" };

		static void SupportTool()
		{
			GameObject go = Kit.Root("DialogRefund");
			DialogRefund coTool = go.AddComponent<DialogRefund>();
			Action<Slider>[] vUpgradeChanged = { coTool.EvUpgradeShieldChanged, coTool.EvUpgradeSShotChanged, coTool.EvUpgradeDShotChanged, coTool.EvUpgradeMagnetChanged,
				coTool.EvUpgradeMissileChanged, coTool.EvUpgradeEShieldChanged, coTool.EvUpgradeLaserChanged, coTool.EvUpgradeMBombChanged };
			for (int i = 0; i < REFUND_UPGRADES.Length; i++)
			{
				Slider coSlider = At(go, "PanelSettings/Upgrades/" + REFUND_UPGRADES[i]).AddComponent<Slider>();
				At(coSlider.gameObject, "Value").AddComponent<Text>();
				Action<Slider> coChanged = vUpgradeChanged[i];
				coSlider.onValueChanged.AddListener(fValue => coChanged(coSlider));
			}
			At(go, "PanelSettings/Stars/NumStars").AddComponent<Text>();
			Click(go, "PanelSettings/Stars/BtnPlus5000Stars", coTool.EvBtnPlus5000StarsPressed);
			Click(go, "PanelSettings/Stars/BtnZeroStars", coTool.EvBtnZeroStarsPressed);
			At(Click(go, "PanelSettings/Cards/BtnSelectedCard", coTool.EvBtnSelectedCardPressed).gameObject, "Text").AddComponent<Text>();
			Click(go, "PanelSettings/Cards/BtnPlusCard", coTool.EvBtnPlusCard);
			Click(go, "PanelSettings/Cards/BtnMinusCard", coTool.EvBtnMinusCard);
			At(go, "PanelSettings/Heroku/InputField").AddComponent<InputField>().onEndEdit.AddListener(strText => coTool.EvInputFieldChanged());
			At(go, "PanelSettings/Heroku/Status").AddComponent<Text>();
			Click(go, "PanelSettings/Heroku/BtnSend", coTool.EvBtnSendPressed);

			// The stages as the tool's "Init Stages" finds them, each with its status button and missions' buttons.
			coTool._Stages = new GameObject[GlobalGameData.TOTAL_NUM_STAGES];
			for (int i = 0; i < coTool._Stages.Length; i++)
			{
				coTool._Stages[i] = RefundStage(go, "PanelSettings/Stage" + (i + 1) + "Status", i + 1, new Action<int>[] { coTool.EvBtnStageStatusPressed, coTool.EvBtnNonePressed,
					coTool.EvBtnNormalPressed, coTool.EvBtnHardPressed, coTool.EvBtnInsinePressed, coTool.EvBtnNightmarePressed, coTool.EvBtnAllPressed });
			}
			coTool._BonusStages = new GameObject[] { RefundStage(go, "PanelSettings/BonusStage1Status", 1, new Action<int>[] { coTool.EvBtnBonusStageStatusPressed, coTool.EvBtnBonusNonePressed,
				coTool.EvBtnBonusNormalPressed, coTool.EvBtnBonusHardPressed, coTool.EvBtnBonusInsinePressed, coTool.EvBtnBonusNightmarePressed, coTool.EvBtnBonusAllPressed }) };

			// The missions' panel: a toggle a mission with its text beside it, hidden until a difficulty is chosen.
			DialogRefundMissions coMissions = At(go, "PanelMissions").AddComponent<DialogRefundMissions>();
			coMissions._MissionsStatus = new Toggle[4];
			for (int i = 0; i < coMissions._MissionsStatus.Length; i++)
			{
				coMissions._MissionsStatus[i] = At(coMissions.gameObject, "Mission" + (i + 1) + "/Toggle").AddComponent<Toggle>();
				At(coMissions.gameObject, "Mission" + (i + 1) + "/Text").AddComponent<Text>();
			}
			Click(coMissions.gameObject, "BtnOk", coMissions.EvBtnOkPressed);
			Click(coMissions.gameObject, "BtnCancel", coMissions.EvBtnCancelPressed);
			coMissions.gameObject.SetActive(false);
			coTool._PanelMissions = coMissions;

			// Each card with the most a player may hold (TCard's default).
			Array vCards = Enum.GetValues(typeof(DialogRefund.ECards));
			coTool._AllCards = new DialogRefund.CardData[vCards.Length];
			for (int i = 0; i < vCards.Length; i++)
			{
				coTool._AllCards[i]._Card = (DialogRefund.ECards)vCards.GetValue(i);
				coTool._AllCards[i]._MaxNumber = 2;
			}
		}

		// A stage's row: its status button with its label, its missions' text and the missions' buttons
		// (none, a difficulty's panel each, all).
		static GameObject RefundStage(GameObject goTool, string strPath, int nStage, Action<int>[] vPressed)
		{
			GameObject go = At(goTool, strPath);
			At(Click(go, "BtnRoots/StageStatus", () => vPressed[0](nStage)).gameObject, "Label").AddComponent<Text>();
			At(go, "BtnRoots/MissionsStatus").AddComponent<Text>();
			string[] vButtons = { "BtnNone", "BtnNormal", "BtnHard", "BtnInsane", "BtnNightmare", "BtnAll" };
			for (int i = 0; i < vButtons.Length; i++)
			{
				Action<int> coPressed = vPressed[i + 1];
				Click(go, "BtnRoots/" + vButtons[i], () => coPressed(nStage));
			}
			return go;
		}

		// A button at that path whose click calls the handler.
		static Button Click(GameObject goRoot, string strPath, UnityEngine.Events.UnityAction coPressed)
		{
			Button coButton = At(goRoot, strPath).AddComponent<Button>();
			coButton.onClick.AddListener(coPressed);
			return coButton;
		}

		// The object at that path under the root (made with the objects above it when missing).
		static GameObject At(GameObject goRoot, string strPath)
		{
			Transform t = goRoot.transform;
			foreach (string strName in strPath.Split('/'))
			{
				Transform tChild = t.Find(strName);
				t = tChild != null ? tChild : Kit.Child(t.gameObject, strName).transform;
			}
			return t.gameObject;
		}
	}
}
