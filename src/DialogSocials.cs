/*
 * Runs a social-login dialog that shows login buttons, reward panels and a formatted high score.
 * Show hides the button of each service already logged in, sets the reward panels through
 * UpdateText and decides whether the score panel appears. Init must run before Hide or ResetPos,
 * because it records the parent and local position they restore. UpdateText also reruns when the
 * first-Facebook-login event fires; Awake subscribes to it and OnDestroy unsubscribes.
 */
using UnityEngine;

public class DialogSocials:MonoBehaviour
{
	public GameObject _Root;


	public TButton _BtnFacebook;
	public TButton _BtnGooglePlus;

	public TextMesh _TxtYourScore;

	public int _NumStarsForLogInToFB = 250;

	public GameObject _CashForLogInTournament;
	public GameObject _CashForLogInNoTournament;
	public GameObject _NoCashNoTournament;
	public GameObject _NoCashTournament;
	public GameObject _Score;



	Vector3 m_vInitPos = Vector3.zero;
	Transform m_COParent;
	bool m_bShowStageHiScore = true;

	public bool ShowStageHiScore
	{
		get
		{
			return m_bShowStageHiScore;
		}
		set
		{
			m_bShowStageHiScore = value;
		}
	}


	void Awake()
	{
		IDFacebookWrapper.EventLoggedForTheFirstTime += EvLoggedtoFacebookFirstTime;
	}

	void OnDestroy()
	{
		IDFacebookWrapper.EventLoggedForTheFirstTime -= EvLoggedtoFacebookFirstTime;
	}

	public void Init()
	{
		m_vInitPos = transform.localPosition;
		m_COParent = transform.parent;
	}

	public void Show()
	{
		_BtnFacebook.Visible = !TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn;
		_BtnGooglePlus.Visible = !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn;
		_Root.SetActive(true);

		UpdateText();
		// The score panel is hidden only when either service is logged in and at least one app
		// friend is counted, live or cached.
		if((TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn || TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn) && 
		   (TSingleton<FriendsManager>.singleton.NumAllAppFriends >= 1 || TSingleton<FriendsManager>.singleton.NumCachedSortedAllAppFriends >= 1))
		{
			if(_Score != null)
			{
				_Score.SetActive(false);
			}
		}
		else
		{
			if(m_bShowStageHiScore)
			{
				// Reads the stage's secure stored best, keyed by the short stage name plus "_HiS",
				// defaulting to 0.
				_TxtYourScore.text = GetFormatedScore(PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortSelectedStageName + "_HiS", 0));
			}
			else
			{
				_TxtYourScore.text = GetFormatedScore(GlobalGameData.GlobalHiScore);
			}
			
			if(_Score != null)
			{
				_Score.SetActive(true);
			}
		}
	}

	string GetFormatedScore(int nScore)
	{
		// Pads to nine digits, then spaces off groups of three, e.g. 12345 becomes "000012345",
		// then "000 012345", then "000 012 345".
		string sScore = nScore.ToString("D9");
		sScore = sScore.Insert(3," ");
		sScore = sScore.Insert(7," ");
		return sScore;
	}

	public void Hide()
	{
		ResetPos();
		_Root.SetActive(false);
	}

	void EvLoggedtoFacebookFirstTime()
	{
		UpdateText();
	}

	void UpdateText()
	{
		// Exactly one of the four panels ends up active: a cash panel before any Facebook login, a
		// no-cash one after, chosen by platform login.
		if(!TSingleton<IDFacebookWrapper>.singleton.HasLoggedToFB)
		{
			_CashForLogInNoTournament.SetActive(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
			_CashForLogInTournament.SetActive(!TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
			_NoCashNoTournament.SetActive(false);
			_NoCashTournament.SetActive(false);
		}
		else
		{
			_CashForLogInTournament.SetActive(false);
			_CashForLogInNoTournament.SetActive(false);
			_NoCashNoTournament.SetActive(TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
			_NoCashTournament.SetActive(!TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn);
		}
	}

	public void ResetPos()
	{
		transform.parent = m_COParent;
		transform.localPosition = m_vInitPos;
	}
}
