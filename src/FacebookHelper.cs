using UnityEngine;
using Facebook.Unity.Example;

/// <summary>
/// Facebook sign-in for cloud saves. A player who signs in is flagged (HasFB) so that the next start logs
/// in through Facebook.
/// </summary>
public class FacebookHelper : Singleton<FacebookHelper> {

	public string userId;

	public void Init(VoidDelegate onInitialized) {
		userId = FacebookSignIn.UserId;
		if (IsLoggedIn())
			PlayerPrefs.SetString("HasFB", "true");
		onInitialized();
	}

	public bool IsLoggedIn() {
		return !string.IsNullOrEmpty(userId);
	}
}
