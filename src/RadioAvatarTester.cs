/*
 * Provides a debug on-screen panel for trying out the portrait manager. Holding Space forces the
 * time scale to 0.1. A grid lists each avatar with its speech text IDs and shows the one clicked,
 * and three buttons switch the selected difficulty.
 */
using UnityEngine;

public class RadioAvatarTester : MonoBehaviour 
{	
	private RadioAvatarManager m_RAM;	
	
	void Start () 
	{
		m_RAM = RadioAvatarManager.singleton;
	}
	
	void Update () 
	{
		if(Input.GetKey(KeyCode.Space))
			Time.timeScale = 0.1f;
		else
		{
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
		}
	}
	
	void OnGUI()
	{
		GUILayout.Space(Screen.height / 3);
		
		// main selector
		string[] grid_contents = new string[m_RAM._Avatars.Length];
		for(int i = 0; i < m_RAM._Avatars.Length; i++)
		{
			// The entry starts as null, and concatenating onto null yields just the appended text.
			grid_contents[i] += m_RAM._Avatars[i].gameObject.name + "\n";
			for(int j = 0; j < m_RAM._Avatars[i]._SpeechData.Length; j++)
			{
				grid_contents[i] += j + " " + m_RAM._Avatars[i]._SpeechData[j]._TextID;
				
				if(j < m_RAM._Avatars[i]._SpeechData.Length - 1)
					grid_contents[i] += "\n";
			}
		}
		GUILayout.Label("AVATARS:");
		// Passing -1 as the selection means the result is -1 unless a cell was clicked this frame.
		int result = GUILayout.SelectionGrid(-1, grid_contents, 5, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height / 3));
		if(result != -1)
			m_RAM.ShowAvatar(result, null, null);
		// -- main selector
		
		// admina
		GUILayout.Space(32f);
		GUILayout.Label(LocalizationManager.singleton.SelectedLanguage.ToString());
		GUILayout.Space(32f);
		// The button index is cast directly to EGameDifficulty, so the button order must match the
		// enum values.
		int result2 = GUILayout.SelectionGrid(-1, new string[] {"Normal", "Hard", "Insane"}, 3, GUILayout.Width(Screen.width / 3), GUILayout.Height(Screen.height / 20));
		if(result2 != -1)
			GameSettings.SelectedDifficulty = (EGameDifficulty)result2;
		
		GUILayout.Label(GameSettings.SelectedDifficulty.ToString());
		// -- admina
	}
}
