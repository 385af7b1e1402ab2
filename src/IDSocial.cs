/*
 * Exposes the platform login state, alias, identifier and avatar by forwarding each call to the
 * IDGameCenterWrapper singleton; the static field holds the most recently awakened instance.
 */
using UnityEngine;
using Prime31;

public class IDSocial : MonoBehaviour {

	public static IDSocial singleton;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		singleton = this;
	}

	public bool isLoggedIn() {
		return TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn;
	}
	
	public string Alias() {
		return TSingleton<IDGameCenterWrapper>.singleton.PlayerAlias; 
	}
	
	public string ID() {
		return TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier; 
	}
	
	public Texture2D Avatar() {
		return TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar(ID()); 
	}
}
