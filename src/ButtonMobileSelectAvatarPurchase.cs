using UnityEngine;

// An avatar bought with stars; once bought it stays unlocked in the prefs
public class ButtonMobileSelectAvatarPurchase : ButtonMobileSelectAvatar {
	public int _Price;

	public override EUnlockType UnlockType {
		get { return EUnlockType.PURCHASE; }
	}

	public override int UnlockValue {
		get { return _Price; }
	}

	public override bool IsUnlocked {
		get { return PlayerPrefsWrapper.GetIntSecure("AvatarUnlocked" + _AvatarID, 0) != 0; }
		set { PlayerPrefsWrapper.SetIntSecure("AvatarUnlocked" + _AvatarID, value ? 1 : 0); }
	}

	public override bool CanUnlock {
		get { return SaveGame.CurrentNumCollectedStars >= _Price; }
	}
}
