/*
 * Reports a finished game's score to a score server and shows the world ranking it returns. It
 * then hands the same score to FacebookManager for the Facebook score sync and the friend
 * leaderboard. The request is a GET built from BaseUrl, with name, Facebook id and version as
 * query values, plus the access token when logged in. On a network error it retries up to two more
 * times.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using UnityEngine.UI;
using System;

public class NetworkManager : MonoBehaviour {

    /// <summary>
    /// The score is appended directly after "score=". The scene points it at its score server.
    /// </summary>
    public string BaseUrl = "https://scores.example/spacejelly?score=";
    /// <summary>
    /// Attempts left for one report. ReportScore resets it to 3 and each attempt decrements it, so
    /// at most three requests go out.
    /// </summary>
    private int retryTimes = 3;

    public Text serverText;

    public int localScore;

    public void ReportScore(int score)
    {
        string userName = FacebookInfo.userName;
        string fbId = FacebookInfo.fbId;
        string accessToken = null;
        if (FB.IsLoggedIn)
        {
            accessToken = FB.AccessToken;
        }

        string request = BaseUrl + score + "&name=" + EscapeQueryValue(userName) + "&fbID=" + EscapeQueryValue(fbId) + "&ver=" + Constant.VER + (accessToken != null ? "&accessToken=" + EscapeQueryValue(accessToken) : string.Empty);
        // The values are already escaped, so this only changes spaces in BaseUrl or the version.
        request = request.Replace(" ", "%20");
        retryTimes = 3;
        StartCoroutine(FetchResultFromServer(request));

        // Also update to facebook
        FacebookManager.Instance.UpdateScore(score);

        // Get top 3 score
        FacebookManager.Instance.GetFriendsScore();
    }

    private static string EscapeQueryValue(string value)
    {
        return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
    }

    /// <summary>
    /// Compares against the stored best, which may have changed since localScore was read in Start.
    /// </summary>
    public void HighestLocalScore(int score)
    {
        if (PlayerPrefs.GetInt ("localHighScore") < score) {
            PlayerPrefs.SetInt ("localHighScore", score);
        }
    }

    private IEnumerator FetchResultFromServer(string request)
    {
        UIManager.Instance.SetServerResult("Calculating your world ranking...");
        int tokenIndex = request.IndexOf("&accessToken=");
        // Logs the URL cut off before the access token.
        Debug.Log(tokenIndex < 0 ? request : request.Substring(0, tokenIndex));
        retryTimes--;
        WWW www = new WWW (request);
        yield return www;
        serverText.text = string.Empty;
        if (string.IsNullOrEmpty(www.error))
        {
            string result = www.text;

            // The reply is best score, beaten fraction and best player's name joined by
            // underscores. For example, "500_0.734_X" gives max 500, ratio 73 and name X, with the
            // fraction parsed invariantly and truncated.
            string[] results = result.Split(new string[]{"_"}, StringSplitOptions.None);
            int max = int.Parse(results[0]);
            int ratio = (int) (float.Parse(results[1], System.Globalization.CultureInfo.InvariantCulture) * 100);

            string name = results[2];

            serverText.text = "Highest Score : " + name + " " + max;
            // Championship
            UIManager.Instance.SetChampionNameScore(name, max);

            UIManager.Instance.SetServerResult("You defeated " + ratio + "% people around the world!");
            // A ratio of 100, e.g. from a fraction of 1.0, triggers the UI's global high score
            // reaction.
            if(ratio == 100)
            {
                UIManager.Instance.OnGlobalHighScore();
            }
        }
        else if(retryTimes > 0)
        {
            // The retry runs as a new coroutine and clears the text again when its reply arrives.
            // Meanwhile this run still appends the local best below.
            StartCoroutine(FetchResultFromServer(request));
        }

        serverText.text += "\nYour highest score: " + PlayerPrefs.GetInt ("localHighScore");
    }

    void Start () {
        // Read once at start. Nothing in this class updates it later.
        localScore = PlayerPrefs.GetInt ("localHighScore");

    }

    void Update () {

    }
}
