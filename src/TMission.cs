/*
 * Base for missions. StartMission loads completion from the persistent store under the given key,
 * subclasses set m_bCompleted as the stage plays out, and EndMission writes a completion back and
 * raises EventMissionCompleted.
 */
using UnityEngine;

public class TMission : MonoBehaviour
{
    public static event System.Action<TMission> EventMissionCompleted;

    public string       _TextDescriptionID;
	public Material     _MaterialIconMissionCompleted;
	
	protected bool 		m_bCompleted;
    public bool         Completed       { get { return m_bCompleted;  } }

    protected bool      m_bJustCompleted;
    public bool         JustCompleted   { get { return m_bJustCompleted; } set { m_bJustCompleted = value; } }

	private string		m_strMissionID;
	
    // text for label
    public virtual string Description   { get { return TSingleton<LocalizationManager>.singleton.GetText(_TextDescriptionID); } }

	public virtual void StartMission(string strMissionID)
	{
		m_strMissionID = strMissionID;
        // Any stored value above 0 counts as done, so a mission passed earlier starts completed.
        m_bCompleted = PlayerPrefsWrapper.GetInt(m_strMissionID,0) > 0;
        m_bJustCompleted = false;
	}
	public virtual void EndMission()
	{
	    // Nothing is stored for a failed mission, so an earlier completion is not overwritten.
	    if(m_bCompleted)
		{
			PlayerPrefsWrapper.SetInt(m_strMissionID,2);
            // Set, and the event raised, on every call made while completed, including for
            // missions that were already completed at start.
            m_bJustCompleted = true;
            if(EventMissionCompleted!=null)
                EventMissionCompleted(this);
		}
    }
    
    public virtual void ForceCompleted()
    {
        m_bCompleted = true;
		EndMission();
    }
}
