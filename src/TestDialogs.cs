/*
 * Debug overlay that shows whether the sign-in root object is active on its own and in the
 * hierarchy, with a button that toggles it.
 */
using UnityEngine;

public class TestDialogs : MonoBehaviour
{
    public GameObject _RootSignInToFB;

	void OnGUI()
    {
        GUI.Label(new Rect(0.0f, 0.0f, 400.0f, 50.0f), "Login -> " + _RootSignInToFB.activeSelf + " -> " + _RootSignInToFB.activeInHierarchy);

        if (GUI.Button(new Rect(0.0f, 60.0f, 100.0f, 50.0f), "Enabled = " + _RootSignInToFB.activeSelf))
        {
            _RootSignInToFB.SetActive(!_RootSignInToFB.activeSelf);
        }
    }
}
