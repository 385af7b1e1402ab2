/*
 * Draws a button near the bottom of the screen that clears the saved show-once flags for the
 * avatars.
 */
using UnityEngine;

public class ResetAvatarIDs : MonoBehaviour 
{	
	void OnGUI()
	{
		GUILayout.Space(Screen.height - 64);
		
		if(GUILayout.Button("Reset IDs", GUILayout.Width(128), GUILayout.Height(64)))
		{
			RadioAvatarManager.singleton.ClearIDs();
		}
	}
}
