/*
 * Drives the game's interface from one component that other code reaches through the static
 * Instance, set in Awake and cleared in OnDestroy. The end screen, the share dialog and the
 * leaderboard are switched by turning GameObjects on and off: opening the dialog or the
 * leaderboard hides the end screen, and closing either shows it again. For friend rankings,
 * SetFriendNameScore fills the rows and records each friend id in row order, and SetFriendPicture
 * caches sprites by id. ShowLeaderBoard then matches that order against the cache to place
 * pictures. Both collections are static, so they outlive any one instance; Start clears only the
 * ranking.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {
    public GameObject startButton;
    public GameObject restartButton;
    public GameObject shareButton;
    public GameObject shareBtnText;
    public GameObject shareResult;
    public GameObject fbButton;
    public GameObject logo;
    public GameObject serverTextBox;
    public GameObject leaderButton;
    public GameObject leaderBoard;
    public GameObject inviteButton;
    public GameObject tutorialText;
    public GameObject loginTip;
    public GameObject popMsg;
    public GameObject shareScoreDialog;
    public Image screenshotImage;
    public InputField inputMsg;
    public Button submitButton;
    public Image fbProfilePic;
    public Text scoreText;
    public Text serverResultText;
    public Text championName;
    public Text championScore;
    public Text percentageInfo;
    public Text newRecordText;
    public Text sharePlaceholder;
    public Text localHighScore;
    public GameObject friendNames;
    public GameObject friendScores;
    public GameObject friendPictures;

    private static UIManager instance = null;
    private string SHARE_SUCCESS = "Shared successfully to your timeline.";
    private string SHARE_FAIL = "Failed to share :(";
    /// <summary>
    /// Longer names are cut to nine characters plus "..", so a 20-character name becomes 11
    /// characters and a 12-character name is kept whole.
    /// </summary>
    private int MAX_NAME_LENGTH = 12;
    /// <summary>
    /// Keyed by friend id. The first sprite stored for an id is kept, and this class never clears
    /// the cache.
    /// </summary>
    private static Dictionary<string, Sprite> friendProfilePictures = new Dictionary<string, Sprite>();
    /// <summary>
    /// Friend ids in the order their rows were filled, so index i matches row child i. Each
    /// SetFriendNameScore call appends to it; only Start clears it.
    /// </summary>
    private static List<string> friendRanking = new List<string>();

    public static UIManager Instance {
        get { 
            return instance;
        }
        set {
            instance = value;
        }
    }

    public void ShowShareScoreDialog() {
        inputMsg.text = string.Empty;
        sharePlaceholder.text = "I made it to " + scoreText.text + " steps! My jelly rock n' rolls!";
        submitButton.interactable = true;
        shareScoreDialog.SetActive(true);
        HideEndScreen();
    }

    public void CancelShareScoreDialog() {
        shareScoreDialog.SetActive(false);
        ShowEndScreen();
    }

    public void SetScreenshot(Texture2D screenshot) {
        Rect rec = new Rect(0, 0, screenshot.width, screenshot.height);

        Sprite spr = Sprite.Create(screenshot, rec, new Vector2(0.5f, 0.5f));

        // Adjust the current screenshot image size to be square with aspect ratio of the screenshot taken
        float height = screenshotImage.rectTransform.rect.height;
        // The float cast avoids integer division: on a 1920 by 1080 screen with height 300,
        // 1920/1080 as ints is 1, while as floats the width is about 533.
        float width = (float)Screen.width / Screen.height * height;

        screenshotImage.rectTransform.sizeDelta = new Vector2(width, height);
        screenshotImage.sprite = spr;
    }

    public string GetInputMessage() {
        return inputMsg.text;
    }

    public void ShowStartScreen() {
    }

    public void HideStartScreen() {
    }

    /// <summary>
    /// Turns on the same objects HideEndScreen turns off, but keeps shareResult hidden; only
    /// ShowShareResult reveals it.
    /// </summary>
    public void ShowEndScreen() {
        serverTextBox.SetActive(true);
        restartButton.SetActive(true);
        shareButton.SetActive(true);
        shareResult.SetActive(false);
        leaderButton.SetActive(true);
        percentageInfo.gameObject.SetActive(true);
        newRecordText.gameObject.SetActive(true);
    }

    public void HideEndScreen() {
        serverTextBox.SetActive(false);
        restartButton.SetActive(false);
        shareButton.SetActive(false);
        shareResult.SetActive(false);
        leaderButton.SetActive(false);
        percentageInfo.gameObject.SetActive(false);
        newRecordText.gameObject.SetActive(false);
    }

    public void HideShareButton() {
        shareButton.SetActive(false);
    }

    /// <summary>
    /// Closes the dialog and keeps restart and share hidden while showing the message. It does not
    /// call ShowEndScreen, so other end-screen items stay as the last Hide call left them.
    /// </summary>
    public void ShowShareResult(bool success) {
        string msg = SHARE_FAIL;
        if (success) {
            msg = SHARE_SUCCESS;
        }
        shareResult.GetComponent<Text>().text = msg;
        shareScoreDialog.SetActive(false);
        restartButton.SetActive(false);
        shareButton.SetActive(false);
        popMsg.SetActive(true);
        shareResult.SetActive(true);
    }

    /// <summary>
    /// Touches only the three buttons and leaves the texts and server box as they are.
    /// </summary>
    public void HideEndButtons() {
        restartButton.SetActive(false);
        shareButton.SetActive(false);
        leaderButton.SetActive(false);
    }

    public void ShowEndButtons() {
        restartButton.SetActive(true);
        shareButton.SetActive(true);
        leaderButton.SetActive(true);
    }

    /// <summary>
    /// A null texture leaves the current picture in place.
    /// </summary>
    public void SetFBProfilePicture(Texture2D texture) {
        if(texture == null) {
            return;
        }
        Rect rec = new Rect(0, 0, texture.width, texture.height);
        Sprite spr = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
        
        fbProfilePic.sprite = spr;
        fbProfilePic.type = Image.Type.Filled;
    }

    /// <summary>
    /// Pictures are applied before the board appears. The invite button is shown exactly when
    /// FB.IsLoggedIn is true, and the login tip exactly when it is false.
    /// </summary>
    public void ShowLeaderBoard() {
        ShowFriendPicture();
        inviteButton.SetActive(FB.IsLoggedIn);
        leaderBoard.SetActive(true);
        HideEndScreen();
        loginTip.SetActive(!FB.IsLoggedIn);
    }

    public void HideLeaderBoard() {
        leaderBoard.SetActive(false);
        ShowEndScreen();
    }

    public void SetChampionNameScore(string name, int score) {
        if(name.Length > MAX_NAME_LENGTH) {
            name = name.Substring(0, MAX_NAME_LENGTH - 3);
            name += "..";
        }

        championName.text = name;
        championScore.text = score.ToString();
    }

    /// <summary>
    /// Each item must hold "username", "score" and "id", since a missing key makes the dictionary
    /// indexer throw.
    /// </summary>
    public void SetFriendNameScore(IEnumerable<Dictionary<string, string>> nameScores) {
        int i = 0;
        foreach (Dictionary<string, string> item in nameScores) {
            Debug.Log(item["username"] + ", " + item["score"]);
            string name = item["username"];
            if(name.Length > MAX_NAME_LENGTH) {
                name = name.Substring(0, MAX_NAME_LENGTH - 3);
                name += "..";
            }
            // This runs after truncation, so "Abcde Fghijklm" becomes "Abcde Fgh.." and then
            // "Abcde"; the ".." survives only if the first space lies past the ninth character.
            name = name.Split(' ')[0];
            // set the name and the scores
            if(i < friendNames.transform.childCount && i < friendScores.transform.childCount) {
                friendNames.transform.GetChild(i).GetComponent<Text>().text = name;
                friendScores.transform.GetChild(i).GetComponent<Text>().text = item["score"];
                // The id is recorded only for a filled row; items beyond either container's child
                // count are skipped, which keeps ranking and rows aligned.
                friendRanking.Add(item["id"]);
            }
            i++;
        }
    }

    /// <summary>
    /// The counter advances even for ids with no cached sprite, so picture i stays with row i.
    /// Slots without a sprite keep their old image, and filled ones are set white so the sprite
    /// shows untinted.
    /// </summary>
    public void ShowFriendPicture() {
        int counter = 0;
        foreach (string id in friendRanking) {
            Sprite profilePicture = GetFriendPicture(id);
            if(profilePicture != null) {
                Image image = friendPictures.transform.GetChild(counter).GetComponent<Image>();
                image.sprite = profilePicture;
                image.color = Color.white;
            }
            counter++;
        }
    }

    public void SetServerResult(string msg) {
        // update server reply percentage greater than other users
        percentageInfo.text = msg;
    }

    public void OnLocalHighScore() {
        // update high score
        newRecordText.text = "New Record!";
    }

    /// <summary>
    /// This writes the same text as OnLocalHighScore, so whichever runs last sets what is shown.
    /// </summary>
    public void OnGlobalHighScore() {
        newRecordText.text = "New World Record!";
    }

    public void ShowLocalHighScore(int score) {
        localHighScore.text = score.ToString();
    }

    public void StartTutorial() {
        tutorialText.SetActive(true);
    }

    public void HideTutorial() {
        tutorialText.SetActive(false);
    }    

    /// <summary>
    /// The sprite takes a fixed 32 by 32 region from the texture's origin, not the whole texture.
    /// For an id already cached, the new sprite is built but not stored.
    /// </summary>
    public void SetFriendPicture(string id, Texture texture) {
        Rect rec = new Rect(0, 0, 32, 32);
        Sprite spr = Sprite.Create(texture as Texture2D, rec, new Vector2(0.5f, 0.5f));
        if(!friendProfilePictures.ContainsKey(id)) {
            friendProfilePictures.Add(id, spr);
        }
    }

    public bool CachedFriendPicture(string id) {
        return friendProfilePictures.ContainsKey(id);
    }

    public void ShowServerResult() {
        percentageInfo.gameObject.SetActive(true);
    }

    private void Awake() {
        // A second manager destroys its own object and leaves the instance as it is.
        if (null != instance && instance != this) {
            Destroy (gameObject);
            return;
        }

        instance = this;
    }

    private void OnDestroy() {
        // The check stops a destroyed duplicate from clearing the instance that stayed alive.
        if (instance == this) { instance = null; }
    }

    void Start () {
        HideEndScreen();
        // PlayerPrefs.GetInt returns 0 when the key has never been saved.
        ShowLocalHighScore(PlayerPrefs.GetInt("localHighScore"));
        // Only the ranking is reset; cached pictures persist across scene reloads because the
        // dictionary is static.
        friendRanking.Clear();
    }
    
    void Update () {
    }

    /// <summary>
    /// Returns null for ids not cached, which ShowFriendPicture treats as leaving the slot
    /// unchanged.
    /// </summary>
    private Sprite GetFriendPicture(string id) {
        if(friendProfilePictures.ContainsKey(id)) {
            return friendProfilePictures[id];
        }
        return null;
    }
}
