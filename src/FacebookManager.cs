/*
 * Wraps the Facebook SDK for the game: it initialises and logs in, reads the user's name and
 * publish permission, keeps the best score in PlayerPrefs under "localHighScore" in step with the
 * score stored on Facebook, loads profile pictures, sends app invites and posts a screenshot with
 * a message. FB.API results arrive in callbacks that write into the static FacebookInfo and push
 * results to UIManager.Instance. Coroutines poll FB.IsInitialized, FB.IsLoggedIn or the publish
 * flag every 0.2 seconds for up to 5 seconds, so a slow network just ends the wait. Sharing takes
 * two calls: CallShareScore captures the screen, then SubmitShareScore uploads it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;

public class FacebookManager : MonoBehaviour {

    private string INVITATION_MSG = "Have you tried JellyRoll yet? This game is so fun! Join me, Let's roll!";
    private string INVITATION_TITLE = "It's Jell-oll time!";
    /// <summary>
    /// Parsed as JSON in InviteFriends into the list passed as the request's filters.
    /// </summary>
    private string INVITABLE_FRIENDS = @"[""app_non_users"", ""app_users""]";

    /// <summary>
    /// -1 means no login has been tried yet, which lets the first CallFBLogin through.
    /// </summary>
    private float lastCallLoginTime = -1;
    private readonly float LOGIN_INTERVAL = 2;
    /// <summary>
    /// With a 5 second timeout polled every 0.2 seconds, each wait loop yields about 25 times
    /// before giving up.
    /// </summary>
    private readonly float NET_TIME_OUT = 5;
    private readonly float NET_CHECK_INTERVAL = 0.2f;

    /// <summary>
    /// Caps how many friend score records are handed to the UI.
    /// </summary>
    private readonly int MAX_NUM_FRIEND_SCORES = 3;

    private string APP_NAME = "Rolling Jelly";

    private string MY_PROFILE_URI = "/me/picture?width=128&height=128";
    /// <summary>
    /// Appended after "/" and a user id in parseScores to request a friend's small picture.
    /// </summary>
    private string FRIEND_PROFILE_URI = "/picture?width=32&height=32";

    private delegate void LoadPictureCallback(Texture texture, string id);

    public GameObject fbBotton;

    // For sharing score
    private bool takingScreen = false;
    /// <summary>
    /// Replaced in TakeScreenshot and read by SubmitShareScore, so a capture must have run before
    /// submitting.
    /// </summary>
    private Texture2D screenshot;

    private static FacebookManager instance;
    public static FacebookManager Instance { get { return instance; } set { instance = value; } }

    public void CallShareScore() 
    {
        StartCoroutine (TakeScreenshot ());
    }

    public void SubmitShareScore()
    {
        // Sends the PNG and the message typed in the UI as a multipart form to me/photos. When
        // logged out, the UI is told the share failed and no request is made.
        byte[] scoreData = screenshot.EncodeToPNG();
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", scoreData, "screenshot.png");
        wwwForm.AddField ("message", UIManager.Instance.GetInputMessage ());
        if(FB.IsLoggedIn)
        {
            FB.API ("me/photos", HttpMethod.POST, ShareScoreCallback, wwwForm);
        }
        else
        {
            UIManager.Instance.ShowShareResult(false);
        }
    }
    #region Login / Logout
    public void CallFBInit()
    {
        FB.Init (OnInitComplete, OnHideUnity, null);
    }

    public void CallFBLogin()
    {
        // Check last time try login
        if (lastCallLoginTime < 0 || Time.time - lastCallLoginTime > LOGIN_INTERVAL) {
            lastCallLoginTime = Time.time;
            FB.Login (FacebookInfo.DEFAULT_PERMISSIONS, LoginCallback);
        }
    }

    public void GetFriendsScore()
    {
        if (FB.IsLoggedIn) {
            // OnGetFriendsScore handles the reply. Nothing happens when logged out.
            FB.API ("/" + FB.AppId + "/scores", HttpMethod.GET, OnGetFriendsScore);
        }     
    }

    public void UpdateScore(int score)
    {
        // A missing key reads as 0, so any positive score becomes the first local best.
        int localScore = PlayerPrefs.GetInt ("localHighScore");

        if (localScore < score) {
            SetLocalScore (score);
        }

        if (FB.IsLoggedIn) {
            // OnGetMyScore then reconciles the Facebook score with the local best.
            FB.API ("/me/scores", HttpMethod.GET, OnGetMyScore);
        }
    }

    public void InviteFriends() {
        List<object> filters = null;
        if (!string.IsNullOrEmpty(INVITABLE_FRIENDS)) {
            try {
                // A parse failure is rethrown as a generic exception. A value that isn't a JSON
                // list leaves filters null.
                filters = Json.Deserialize(INVITABLE_FRIENDS) as List<object>;
            } catch {
                throw new Exception("JSON Parse error");
            }
        }
        FB.AppRequest(INVITATION_MSG, null, filters, null, null, "{}", INVITATION_TITLE, null);
    }
    #endregion

    #region UnityMethod
    void Awake()
    {
        if (instance != null && instance != this) {
            Destroy (gameObject);
        } else {
            instance = this;
        }
    }

    void Start()
    {
        // If an earlier login already completed, the button stays hidden. Otherwise the button
        // shows only when neither the SDK nor FacebookInfo reports a login, and a stored auth
        // triggers a silent login instead.
        if (!FacebookInfo.logged)
        {
            if (!FB.IsInitialized) 
            {
                CallFBInit();
            }

            if (!FB.IsLoggedIn && !FacebookInfo.IsUserAuthed ())
            {
                fbBotton.SetActive(true);
            }
            else
            {
                StartCoroutine (QuickLogin ());
            }
        } else {
            fbBotton.SetActive (false);
        }
    }

    void Update()
    {
    }
    #endregion

    private IEnumerator QuickLogin()
    {
        // Gives the init started in Start up to 5 seconds. If it still hasn't finished, no login
        // is tried.
        float waitTime = 0;
        while(!FB.IsInitialized && waitTime < NET_TIME_OUT)
        {
            waitTime += NET_CHECK_INTERVAL;
            yield return new WaitForSeconds(NET_CHECK_INTERVAL);
        }

        if (FB.IsInitialized)
        {
            CallFBLogin();
        }
    }
    
    protected void Callback(FBResult result)
    {
        string cbResponse;
        // Only logs, reporting the first non-empty field among error, text and texture.
        if (!String.IsNullOrEmpty(result.Error))
        {
            cbResponse = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            cbResponse = "Success Response:\n" + result.Text;
        }
        else if (result.Texture != null)
        {
            cbResponse = "Success Response: texture\n";
        }
        else
        {
            cbResponse = "Empty Response\n";
        }
        Debug.Log(cbResponse);
    }

    private void CallFBActivateApp()
    {
        // Notify the server that the app has been activated through a Facebook ad
        FB.ActivateApp();
        // Logs a locally built result rather than one returned by the SDK.
        Callback( new FBResult("Jelly Roll Activated.", null));
    }

    #region FB Method
    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    private void CheckLogin()
    {
        if (!FB.IsInitialized) {
            CallFBInit ();
        }
    }

    private void LoginCallback(FBResult result)
    {
        string cbResponse;
        if (result.Error != null)
        {
            cbResponse = "Error Response:\n" + result.Error;
        }
        else if (!FB.IsLoggedIn)
        {
            cbResponse = ("Login cancelled by Player");
        }
        else
        {
            // Marking the user as authed makes later Start calls take the QuickLogin path. The
            // four requests below are independent, and their callbacks may arrive in any order.
            // This branch also runs again when TakeScreenshot asks for publish permission.
            if (!FacebookInfo.IsUserAuthed ()) {
                FacebookInfo.SetUserAuth ();
            }

            cbResponse = "Login was successful!";
            // Get basic me data
            FB.API( "/me?fields=id,name,friends.limit(100).fields(name,id)", HttpMethod.GET, APICallback);

            // Get permission to check publish persmission
            FB.API( "/me/permissions", HttpMethod.GET, PermissionCheckCallBack);

            // A score of 0 never beats a stored best, so this only starts the Facebook score sync.
            UpdateScore(0);

            if (!FacebookInfo.HasFBProfilePicture ()) {
                LoadFBProfilePicture(MY_PROFILE_URI, OnLoadPicture, String.Empty);
            }
        }
    }

    private void PermissionCheckCallBack(FBResult result)
    {
        if(result.Error != null)
        {
            return;
        }

        // Each entry in data holds a permission and a status. Only the entry for
        // FacebookInfo.PUBLISH_ACTIONS with status FacebookInfo.PERM_GRANTED sets the publish flag
        // that TakeScreenshot polls.
        Dictionary<string, object> resultDict = Json.Deserialize(result.Text) as Dictionary<string, object>;
        if (resultDict.ContainsKey (FacebookInfo.DATA))
        {
            List<object> permList = (List<object>) resultDict[FacebookInfo.DATA];
            foreach (Dictionary<string,object> perm in permList)
            {
                foreach (string permKey in perm.Keys) {
                    Debug.Log(permKey + "   " + perm[permKey].ToString());
                }
                
                if (perm.ContainsKey (FacebookInfo.PERMISSION) && perm [FacebookInfo.PERMISSION].ToString () == FacebookInfo.PUBLISH_ACTIONS) {
                    if(perm.ContainsKey (FacebookInfo.STATUS) && perm [FacebookInfo.STATUS].ToString () == FacebookInfo.PERM_GRANTED) {
                        FacebookInfo.SetPublishAction ();
                    }
                }
            }
        }
    }

    private void LoadFBProfilePicture(string uri, LoadPictureCallback callback, string id)
    {
        // Errors are dropped silently, so the callback runs only with a fetched texture, and id
        // passes through unchanged.
        FB.API (uri, HttpMethod.GET, delegate(FBResult result) {
            if (result.Error != null)
            {
                return;
            }
            callback(result.Texture, id);
        });
    }

    private void OnLoadPicture(Texture texture, string id)
    {
        // An empty id means the user's own picture, which is stored in FacebookInfo only once. Any
        // other id is a friend's picture handed to the UI.
        if (id == String.Empty)
        {
            if (!FacebookInfo.HasFBProfilePicture())
            {
                FacebookInfo.SetFBProfilePicture (texture);
            }
        }
        else
        {
            UIManager.Instance.SetFriendPicture(id, texture);
        }
    }

    private void APICallback(FBResult result)
    {
        if (result.Error != null)
        {
            return;
        }

        Dictionary<string, object> resultDict = Json.Deserialize (result.Text) as Dictionary<string, object>;
        // Only a reply that carries a name marks the session logged in and hides the login button.
        // fbId comes from the SDK, not from the reply.
        if (resultDict.ContainsKey ("name")) { 
            FacebookInfo.fbId = FB.UserId;
            FacebookInfo.userName = resultDict ["name"].ToString ();
            FacebookInfo.logged = true;
            fbBotton.SetActive(false);
        }
    }
    #endregion

    #region ShareScore
    private IEnumerator TakeScreenshot()
    {
        // Wait till the last possible moment before screen rendering to hide the UI
        if (!takingScreen) 
        {
            // Hide ui first
            UIManager.Instance.HideEndButtons();
            takingScreen = true;
            // Waiting until end of frame lets the frame render without the end buttons before
            // ReadPixels copies it.
            yield return new WaitForEndOfFrame();

            // Cache width and height
            int width = Screen.width;
            int height = Screen.height;

            // Create a texture the size of the Screen
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // The previous capture is destroyed to free its texture before it is replaced.
            if (screenshot != null) { Destroy(screenshot); }
            screenshot = tex;
            UIManager.Instance.ShowEndButtons();
            UIManager.Instance.SetScreenshot(screenshot);
            UIManager.Instance.ShowShareScoreDialog();

            // Do FB share after hide share button
            if (!FB.IsInitialized)
            {
                CallFBInit();
                float waitTime = 0;
                while(!FB.IsInitialized && waitTime < NET_TIME_OUT)
                {
                    waitTime += NET_CHECK_INTERVAL;
                    yield return new WaitForSeconds(NET_CHECK_INTERVAL);
                }
            }

            if (FB.IsInitialized)
            {
                if (!FB.IsLoggedIn)
                {
                    CallFBLogin();
                    float waitTime = 0;
                    while(!FB.IsLoggedIn && waitTime < NET_TIME_OUT)
                    {
                        waitTime += NET_CHECK_INTERVAL;
                        yield return new WaitForSeconds(NET_CHECK_INTERVAL);
                    }
                }

                if (!FacebookInfo.HasPublishAction())
                {
                    // Asks for publish permission through a second login. LoginCallback reruns its
                    // requests, and PermissionCheckCallBack sets the flag polled here.
                    FB.Login(FacebookInfo.PUBLISH_ACTIONS, LoginCallback);
                    float waitTime = 0;
                    while(!FacebookInfo.HasPublishAction() && waitTime < NET_TIME_OUT)
                    {
                        waitTime += NET_CHECK_INTERVAL;
                        yield return new WaitForSeconds(NET_CHECK_INTERVAL);
                    }
                }
            }
            
            // Reached after every wait ends, whether by success or timeout, which allows a new
            // capture.
            takingScreen = false;
        }
    }

    void ShareScoreCallback(FBResult result)
    {
        string cbResponse;
        // Only an error counts as failure, so an empty reply is still reported to the UI as a
        // successful share.
        bool success = true;
        if (!String.IsNullOrEmpty(result.Error))
        {
            cbResponse = "Error Response:\n" + result.Error;
            success = false;
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            cbResponse = "Success Response:\n" + result.Text;
        }
        else if (result.Texture != null)
        {
            cbResponse = "Success Response: texture\n";
        }
        else
        {
            cbResponse = "Empty Response\n";
        }
        UIManager.Instance.ShowShareResult(success);
        Debug.Log(cbResponse);
    }
    #endregion

    #region Get Friend Score
    private void OnGetFriendsScore(FBResult result)
    {   
        if (!String.IsNullOrEmpty (result.Error))
        {
            Debug.Log("Get score error.");
        }
        else
        {
            // Take keeps the first three matching records in the order the reply lists them.
            IEnumerable<Dictionary<string, string>> scoreList = parseScores(result).Take(MAX_NUM_FRIEND_SCORES);
            UIManager.Instance.SetFriendNameScore(scoreList);
        }
    }

    private List<Dictionary<string, string>> parseScores(FBResult result)
    {
        List<Dictionary<string, string>> returnResult = new List<Dictionary<string, string>> ();

        // Walks every record and keeps only those whose application name equals APP_NAME, turning
        // each into score, username and id strings.
        var scoreresult = Json.Deserialize (result.Text) as Dictionary<string, object>;
        var datalist = (List<object>)scoreresult ["data"];
        foreach (Dictionary<string, object> record in datalist) {
            if(((Dictionary<string, object>)record["application"])["name"].Equals(APP_NAME))
            {
                var scoreDict = new Dictionary<string, string>();
                scoreDict["score"] = record["score"].ToString();
                scoreDict["username"] = ((Dictionary<string, object>)record["user"])["name"].ToString();
                string id = ((Dictionary<string, object>)record["user"])["id"].ToString();
                scoreDict["id"] = id;

                // Requests the user's own picture once for each matching record. OnLoadPicture
                // stores it only if none is stored yet.
                LoadFBProfilePicture(MY_PROFILE_URI, OnLoadPicture, String.Empty);

                returnResult.Add(scoreDict);
                // A friend's picture is fetched only when the UI has not cached one for that user
                // id.
                if(!UIManager.Instance.CachedFriendPicture(id))
                {
                    LoadFBProfilePicture("/"+id+FRIEND_PROFILE_URI, OnLoadPicture, id);
                }
            }
        }
        return returnResult;
    }
    #endregion

    #region Score Handling
    private void OnGetMyScore(FBResult result)
    {
        // Facebook 120 and local 90 make 120 the local best, without the local-record reaction.
        // Facebook 90 and local 120, or an equal pair, post the local best to Facebook.
        if (String.IsNullOrEmpty (result.Error))
        {
            var scoreresult = Json.Deserialize (result.Text) as Dictionary<string, object>;
            var datalist = scoreresult ["data"];
            int fbScore = GetJellyRollScore(result);
            Debug.Log(result.Text);
            Debug.Log("Got score from fb: " + fbScore);

            int localScore = PlayerPrefs.GetInt ("localHighScore");
            if (fbScore > localScore) {
                UpdateLocalScore (fbScore);
            } else {
                SetFbScore (localScore);
            }
        }
    }

    /// <summary>
    /// Returns 0 when there are no records or none for this app.
    /// </summary>
    private int GetJellyRollScore(FBResult result)
    {
        // The first record in data whose application name equals APP_NAME supplies the score.
        Dictionary<string, object> resultDict = Json.Deserialize (result.Text) as Dictionary<string, object>;
        var datalist = (resultDict == null) ? null : (List<object>)resultDict ["data"];
        if (datalist == null || datalist.Count < 1) {
            return 0;
        }

        foreach (Dictionary<string, object> record in datalist) {
            var dict = record ["application"] as Dictionary<string, object>;
            if (dict ["name"].Equals(APP_NAME))
            {
                // Convert.ToInt32 accepts whichever numeric type the JSON parser produced.
                return Convert.ToInt32(record["score"]);
            }
        }
        return 0;
    }

    private void SetLocalScore(int score)
    {
        // Adds the UI's local high score reaction. UpdateScore uses this path only when the player
        // beats the stored best.
        UpdateLocalScore (score);

        // Show local pride
        UIManager.Instance.OnLocalHighScore ();
    }

    private void UpdateLocalScore(int score)
    {
        // Writes without comparing, so callers decide whether the score is higher.
        PlayerPrefs.SetInt ("localHighScore", score);
        UIManager.Instance.ShowLocalHighScore (score);
    }

    private void SetFbScore(int score)
    {   
        Debug.Log("Updating fb score to: " + score);
        Dictionary<string, string> formData = new Dictionary<string, string>();
        // Sent as the form field score, and the reply is only logged.
        formData["score"] = score.ToString();
        FB.API ("/me/scores", HttpMethod.POST, delegate(FBResult r) {
            Debug.Log("Result: " + r.Text);
        }, formData);
    }
    #endregion
}
