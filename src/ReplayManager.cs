/*
 * Holds replay recording settings and relays recording outcomes to static events. Each private Ev
 * handler fires its matching event and drops any error text. RecordingEnabled and UseMicrophone
 * only store flags, while the availability and status properties report false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Prime31;

public class ReplayManager : MonoBehaviour
{
	public		static event	Action<bool>	EventRecordingStarted;
	public		static event	Action			EventRecordingStopped;

	public		static event	Action			EventRecordingFailedToStart;
	public		static event	Action			EventRecordingFailedToStop;

	//--------------------------------------------------
	// Start
	private bool 			m_bRecord						= false;
	public  bool 			RecordingAvailable				{ get { return false; }}
	public	bool  			IsCurrentlyRecording 			{ get { return false; }}
	private bool			m_bUseMicrophone				= false;
	public	bool 			IsMicrophoneEnabled 			{ get { return false; }}

	public	bool			RecordingEnabled				{ get { return m_bRecord; } set { m_bRecord = value; }}
	public  bool 			UseMicrophone 					{ get { return m_bUseMicrophone; } set { m_bUseMicrophone = value; } }

	//--------------------------------------------------
	// Start
	private void EvRecordingFailedToStart(string strError)
	{
		// Listeners learn only that starting failed, not why.
		EventRecordingFailedToStart.fire();
	}


	//--------------------------------------------------
	// Stop
	private void EvRecordingFailedToStop(string strError)
	{
		EventRecordingFailedToStop.fire();
	}

	
	private void EvRecordingStarted()
	{
		// Passes the current UseMicrophone setting, telling listeners whether the microphone is
		// recorded as well.
		EventRecordingStarted.fire(m_bUseMicrophone); // Pass bool argument (camera / microphone)
	}


	private void EvRecordingStopped()
	{
		EventRecordingStopped.fire();
	}


	private void EvPreviewControllerFinished(List<string> vActivities)
	{
		if(vActivities != null)
		{
			foreach (string activity in vActivities)
			{
			}
		}
	}


	//--------------------------------------------------
	[Conditional("ENABLE_LOGS")]
	protected void Log(string msg)
	{
		UnityEngine.Debug.Log("<" + GetType() + ">: " + msg);
	}
}
