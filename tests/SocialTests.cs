/*
 * Exercises login, scores, leaderboard, invites and sharing through Play.Command, reading FB's
 * static lists and FacebookInfo. Friend puts score records into FB.Scores before login so that
 * login and the board can read them. Several tests switch straight to GameOver and run 2 s so that
 * the end screen's buttons are up before the board or share commands are sent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The social network, through the example's scenes and commands.</summary>
public class SocialTests
{
    /// <summary>
    /// Adds a user with a score to FB.Scores, where later logins and leaderboard queries find it.
    /// </summary>
    static void Friend(string id, string name, long score)
    {
        FB.Scores.Add(new FB.ScoreRecord { UserId = id, UserName = name, Score = score });
    }

    [Fact]
    public void LoginReadsTheUserStoresTheFlagAndShowsThePicture()
    {
        MainScene s = Host.Launch();
        Friend("1", "Jo Player", 6);
        Assert.True(FB.IsInitialized);
        Assert.True(s.loginButton.activeSelf);
        Play.Command("login Jo Player");
        // After the login command, the flag, the name and the id of the record added for that name
        // are stored.
        Assert.True(FacebookInfo.logged);
        Assert.Equal("Jo Player", FacebookInfo.userName);
        Assert.Equal("1", FacebookInfo.fbId);
        Assert.True(FacebookInfo.IsUserAuthed());
        Assert.False(FacebookInfo.HasPublishAction());
        Assert.False(s.loginButton.activeSelf);
        Assert.Equal(128, s.ui.fbProfilePic.sprite.texture.width);
        Assert.Equal(UnityEngine.UI.Image.Type.Filled, s.ui.fbProfilePic.type);
        // The shown best, 6, comes from the FB score record, since nothing local was stored.
        Assert.Equal("6", s.ui.localHighScore.text);

        // A later launch with the stored flag logs in without the button.
        FB.Reset();
        FB.PlayerId = "1";
        FB.PlayerName = "Jo Player";
        s = Host.Relaunch();
        Assert.False(s.loginButton.activeSelf);
        Assert.True(FacebookInfo.logged);
    }

    [Fact]
    public void ACancelledLoginLeavesTheButton()
    {
        MainScene s = Host.Launch();
        // Calling the login directly with no user supplied leaves nobody logged in after a frame,
        // and the button stays.
        s.facebook.CallFBLogin();
        Engine.Step();
        Assert.False(FB.IsLoggedIn || FacebookInfo.logged || FacebookInfo.IsUserAuthed());
        Assert.True(s.loginButton.activeSelf);
    }

    [Fact]
    public void TheHigherOfTheLocalAndOnlineBestWins()
    {
        MainScene s = Host.Launch();
        PlayerPrefs.SetInt("localHighScore", 5);
        Friend("1", "Jo", 3);
        Play.Command("login Jo");
        // A local best of 5 beats the online 3, so login raises the online score to 5.
        Assert.Equal(5, FB.Scores.Single(r => r.UserId == "1").Score);

        FB.Scores.Single(r => r.UserId == "1").Score = 9;
        // Raising the online score to 9 and updating with 0 copies 9 into PlayerPrefs and the UI,
        // with no record text.
        s.facebook.UpdateScore(0);
        Assert.Equal(9, PlayerPrefs.GetInt("localHighScore"));
        Assert.Equal("9", s.ui.localHighScore.text);
        Assert.Equal("", s.ui.newRecordText.text);

        // A score of 12 beats both stored values, so it is saved locally and online and shown as a
        // new record.
        s.facebook.UpdateScore(12);
        Assert.Equal(12, PlayerPrefs.GetInt("localHighScore"));
        Assert.Equal("New Record!", s.ui.newRecordText.text);
        Assert.Equal(12, FB.Scores.Single(r => r.UserId == "1").Score);

        // A shorter run later in the session keeps that best.
        Play.Command("start");
        Host.StepUntil(() => s.state.gState == GameState.GameOver);
        Assert.InRange(s.level.score, 1, 11);
        Assert.Equal(12, PlayerPrefs.GetInt("localHighScore"));
    }

    [Fact]
    public void TheBoardShowsTheTopThreeFriendsWithPictures()
    {
        MainScene s = Host.Launch();
        Friend("11", "Alexandrina Smith", 12);
        Friend("12", "Bob Jones", 9);
        Friend("13", "Cy", 4);
        Friend("14", "Dee", 2);
        Play.Command("login Jo");
        s.state.switchState(GameState.GameOver);
        Engine.Run(2);
        Play.Command("board");
        string[] names = Enumerable.Range(0, 3).Select(i => s.ui.friendNames.transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text).ToArray();
        // Only the top three of the four friends are listed. A long first word is cut to nine
        // letters plus "..", as in "Alexandrina" to "Alexandri..". Otherwise only the first word
        // is shown, as in "Bob Jones" to "Bob".
        Assert.Equal(new[] { "Alexandri..", "Bob", "Cy" }, names);
        Assert.Equal("9", s.ui.friendScores.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(32, s.ui.friendPictures.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
        Assert.True(s.ui.inviteButton.activeSelf);
        // While the board is open, the invite button replaces the login tip and restart is hidden;
        // close brings restart back.
        Assert.False(s.ui.loginTip.activeSelf || s.restartButton.activeSelf);
        Play.Command("close");
        Assert.False(s.ui.leaderBoard.activeSelf);
        Assert.True(s.restartButton.activeSelf);
    }

    [Fact]
    public void WithoutLoginTheBoardShowsTheLoginTip()
    {
        MainScene s = Host.Launch();
        Friend("11", "Bob", 9);
        s.state.switchState(GameState.GameOver);
        Play.Command("board");
        Assert.True(s.ui.loginTip.activeSelf);
        Assert.False(s.ui.inviteButton.activeSelf);
        // Without login, the board shows the tip and leaves the name slots empty.
        Assert.Equal("", s.ui.friendNames.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void InviteSendsTheAppRequest()
    {
        Host.Launch();
        Play.Command("invite");
        var request = FB.Requests.Single();
        Assert.Equal("It's Jell-oll time!", request.title);
        Assert.StartsWith("Have you tried", request.message);
        // One request is recorded, with its title, message and the two filters in this order.
        Assert.Equal(new object[] { "app_non_users", "app_users" }, request.filters);
    }

    [Fact]
    public void ShareTakesAScreenshotAndPostsItWithTheMessage()
    {
        MainScene s = Host.Launch();
        Play.Command("login Jo");
        s.state.switchState(GameState.GameOver);
        Engine.Run(2);
        Play.Command("share");
        Assert.True(s.ui.shareScoreDialog.activeSelf);
        Assert.False(s.restartButton.activeSelf);
        // No round was played, so the step count in the message is 0.
        Assert.Equal("I made it to 0 steps! My jelly rock n' rolls!", s.ui.sharePlaceholder.text);
        Assert.Equal(225f, s.ui.screenshotImage.rectTransform.sizeDelta.x, 3);
        // The screenshot matches the screen's width and is shown 225 wide. Opening share grants
        // the publish permission.
        Assert.Equal(Screen.width, s.ui.screenshotImage.sprite.texture.width);
        Assert.True(FacebookInfo.HasPublishAction());
        Play.Command("post Look at this!");
        var photo = FB.Photos.Single();
        Assert.Equal("Look at this!", photo.message);
        // The posted photo carries the typed message, and its first four bytes are checked.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, photo.image.Take(4));
        Assert.Equal("Shared successfully to your timeline.", s.ui.shareResult.GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(s.ui.shareScoreDialog.activeSelf);
    }

    [Fact]
    public void ShareFailsWithoutLoginAndCancelReturnsToTheEndScreen()
    {
        MainScene s = Host.Launch();
        s.state.switchState(GameState.GameOver);
        Engine.Run(2);
        Play.Command("share");
        Play.Command("cancel");
        Assert.False(s.ui.shareScoreDialog.activeSelf);
        Assert.True(s.restartButton.activeSelf && s.shareButton.activeSelf);
        // After cancel, the end screen buttons return. The later post without login records no
        // photo and shows the failure popup.
        Engine.Run(11);
        Play.Command("share");
        Play.Command("post hi");
        Assert.Empty(FB.Photos);
        Assert.True(s.ui.popMsg.activeSelf);
        Assert.Equal("Failed to share :(", s.ui.shareResult.GetComponent<UnityEngine.UI.Text>().text);
    }
}
