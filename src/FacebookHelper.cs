using Facebook.Unity.Example;

/// <summary>
/// Facebook sign-in for cloud saves.
/// </summary>
public class FacebookHelper : Singleton<FacebookHelper> {

	public string userId;

	public void Init(VoidDelegate onInitialized) {
		userId = FacebookSignIn.UserId;
		onInitialized();
	}

	public bool IsLoggedIn() {
		return !string.IsNullOrEmpty(userId);
	}
}
