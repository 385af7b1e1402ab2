/*
 * Loads the TitleScreen scene only after both the splash has ended and the DownloadObb transfer
 * has completed, whichever comes second. Each handler sets its own flag and then checks the other.
 * EvEndShowing is called directly from Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class Loader : MonoBehaviour 
{
	public DialogFadeInOut _FadeSplash;
	
	bool m_bInitialized = false;
	bool m_bObbTransferCompleted = false;
	
	void Awake()
	{
		DownloadObb.EventObbTransferCompleted+=EvObbTransferCompleted;
	}
	
	void Start () 
	{
		EvEndShowing();
	}

	void OnDestroy()
	{
		DownloadObb.EventObbTransferCompleted-=EvObbTransferCompleted;
	}
	
	IEnumerator ShowSplash()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		_FadeSplash.Visible = true;
	}
	
    void EvEndShowing()
	{
		_FadeSplash._EvEndShowing-=EvEndShowing;
		m_bInitialized = true;
		if(m_bObbTransferCompleted)
		{
			LoadTitleScreen();
		}
	}
	
	void LoadTitleScreen()
	{
		Application.LoadLevel("TitleScreen");
	}
	
	void EvObbTransferCompleted()
	{
		DownloadObb.EventObbTransferCompleted-=EvObbTransferCompleted;
		m_bObbTransferCompleted = true;
		if(m_bInitialized)
		{
			LoadTitleScreen();
		}
	}
}
