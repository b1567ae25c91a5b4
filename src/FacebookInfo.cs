using UnityEngine;

/// <summary>
/// What the game knows of the player's social network session; static, so it lasts across scene
/// loads. The auth flag is kept in PlayerPrefs, so later launches skip the login button.
/// </summary>
public static class FacebookInfo
{
    public static bool logged = false;
    public static string fbId;
    public static string userName;

    // Read permissions asked at login.
    public const string DEFAULT_PERMISSIONS = "public_profile,user_friends";
    public const string PUBLISH_ACTIONS = "publish_actions";

    // Keys and values of a Graph permission record.
    public const string DATA = "data";
    public const string PERMISSION = "permission";
    public const string STATUS = "status";
    public const string PERM_GRANTED = "granted";

    private const string USER_AUTHED = "fbUserAuthed";
    private static bool publishAction = false;
    private static Texture profilePicture;

    public static bool IsUserAuthed()
    {
        return PlayerPrefs.GetInt(USER_AUTHED) == 1;
    }

    public static void SetUserAuth()
    {
        PlayerPrefs.SetInt(USER_AUTHED, 1);
    }

    public static bool HasPublishAction()
    {
        return publishAction;
    }

    public static void SetPublishAction()
    {
        publishAction = true;
    }

    public static bool HasFBProfilePicture()
    {
        return profilePicture != null;
    }

    public static void SetFBProfilePicture(Texture texture)
    {
        profilePicture = texture;
        UIManager.Instance.SetFBProfilePicture(texture as Texture2D);
    }
}
