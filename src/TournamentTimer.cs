/*
 * Shows tournament progress on a ring by shifting its texture offset, refreshed once per second
 * and whenever the tournament status changes. Init stores the stage data, shows the ring only for
 * unlocked stages and mirrors it horizontally while the tournament is active.
 */
using UnityEngine;

public class TournamentTimer : MonoBehaviour 
{
	public GameObject _ProgressRoot;
	public Renderer _ProgressRing;

	TournamentStageData m_TournamentData;

	public bool Visible { get { return _ProgressRoot.activeSelf; } set { _ProgressRoot.SetActive(value); } }

	void Awake()
	{
		InvokeRepeating("UpdateIt", 0.1f, 1f);
		Tournament.EventTournamentStatusChanged += EvTournamentStageChanged;
	}
	void OnDestroy()
	{
		Tournament.EventTournamentStatusChanged -= EvTournamentStageChanged;
	}
	
	void UpdateIt()
	{
		if( !TSingleton<Tournament>.IsSingletonCreated || m_TournamentData == null ) return;

		float fcurTournamentSec = (float) TSingleton<Tournament>.singleton.getTimeSpan().TotalSeconds	;
		float fMaxTournamentSec = (float) TSingleton<Tournament>.singleton.getTotalTimeSpan().TotalSeconds	;
		// Progress is elapsed over total seconds, with the total floored at 1 so it never divides
		// by zero; 300 of 1200 s gives 0.25, an offset of -0.25 when active and 0.25 otherwise.
		float fProgress = fcurTournamentSec / Mathf.Max( 1, fMaxTournamentSec )	;

		if( m_TournamentData.IsTournamentActive )
		{
			_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( -0.5f + fProgress, 0) );
		}
		else
		{
			_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( 0.5f - fProgress, 0) );
		}
	}

	public void Init( TournamentStageData cStageData )
    {
		m_TournamentData = cStageData;
		_ProgressRoot.SetActive( cStageData.Unlocked );	
		if(cStageData.Unlocked)
		{
			float fProgress = 0;
			
			if( cStageData.IsTournamentActive )
			{
				_ProgressRoot.transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				_ProgressRoot.transform.localScale = Vector3.one;
			}
			
            // The ring is reset to zero progress, then StartTimer applies the current value at
            // once.
            _ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( -0.5f + fProgress, 0) );
			
			StartTimer();
        }	
	}
	public void StartTimer()
	{
		UpdateIt();
	}
	public void StopTimer()
	{
	}
	public void SetProgress( float fProgress )
	{
  		_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( -0.5f + fProgress, 0) );
	}
	
	void EvTournamentStageChanged()
	{
		if( m_TournamentData != null )
		{
			// The active flag is refreshed before Init so the mirroring and offset direction
			// follow the new status.
			m_TournamentData.UpdateIsTournamentActive();
			Init( m_TournamentData );
		}
	}
}
