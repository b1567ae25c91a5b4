/*
 * Plays whole rounds through Host.Launch and Play.Command, advances game time with Engine.Step,
 * Engine.Run and Host.StepUntil, and then checks scene objects, UI text, sounds and PlayerPrefs.
 * Each test starts from Host.Launch, which resets the engine and the FB statics and starts a new
 * score server, so no test depends on another. Host.Relaunch is used to stand for a later launch:
 * PlayerPrefs and FB keep their contents, but FacebookInfo is cleared and a new score server is
 * started.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A round played through the example's scenes and commands.</summary>
public class RoundTests
{
    [Fact]
    public void StartHidesTheStartScreenShowsTheTutorialAndSetsTheSpeed()
    {
        MainScene s = Host.Launch();
        Assert.True(s.startButton.activeSelf && s.logo.activeSelf && s.loginButton.activeSelf);
        Play.Command("start");
        Assert.Equal(GameState.Play, s.state.gState);
        Assert.True(s.ui.tutorialText.activeSelf);
        // The speed set by start is 45 × 0.045 = 2.025, checked to four decimals.
        Assert.Equal(45f * 0.045f, s.player.ScaleSpeed, 4);
        // Right after the command the start button is still active; it is gone once 0.2 s of
        // frames have run, so hiding it needs frames to pass and does not happen inside the
        // command.
        Assert.True(s.startButton.activeSelf);
        Engine.Run(0.2f);
        Assert.False(s.startButton.activeSelf || s.logo.activeSelf || s.loginButton.activeSelf);
        // A second UIManager removes itself and leaves the scene's one in place.
        new GameObject("Copy").AddComponent<UIManager>();
        // The copy's manager acts on the next frame, and after that frame the scene's own manager
        // must still be the instance.
        Engine.Step();
        Assert.Same(s.ui, UIManager.Instance);

        // A stored best of 2 or more skips the tutorial.
        PlayerPrefs.SetInt("localHighScore", 2);
        // Relaunch keeps PlayerPrefs, so the new scene reads the stored best of 2.
        s = Host.Relaunch();
        Play.Command("start");
        Assert.False(s.ui.tutorialText.activeSelf);
    }

    [Fact]
    public void TheJellyRollsOverItsCornerAndStretchesWhileHeld()
    {
        MainScene s = Host.Launch();
        float pivotX = Host.Pivot(s).position.x;
        // With no start, a full second of frames must leave the pivot exactly where it was.
        Engine.Run(1);
        Assert.Equal(pivotX, Host.Pivot(s).position.x);
        Play.Command("start");
        Host.StepUntil(() => Host.Pivot(s).eulerAngles.z < 300);
        Host.StepUntil(() => Host.Pivot(s).position.x > pivotX);
        // A quarter turn: the pivot moves right by the side that came down, its turn starts over.
        Assert.Equal(pivotX + s.jelly.transform.localScale.y, Host.Pivot(s).position.x, 1);
        Assert.Equal(0f, Host.Pivot(s).eulerAngles.z, 3);
        Assert.True(s.player.stretchEyes.activeSelf && !s.player.normalEyes.activeSelf);

        Engine.SetMouseButton(0, true);
        Engine.Run(1);
        Vector3 wide = s.jelly.transform.localScale;
        // Holding button 0 for a second stretches the jelly to about twice its width and flattens
        // it below 0.75 high.
        Assert.InRange(wide.x, 1.85f, 2.15f);
        Assert.True(wide.y < 0.75f);
        Assert.True(s.player.normalEyes.activeSelf && !s.player.stretchEyes.activeSelf);
        // The eyes' y scale is divided by the jelly's width: a width of 2 gives 0.1.
        Assert.Equal(0.2f / wide.x, s.player.normalEyes.transform.localScale.y, 3);
        Engine.SetMouseButton(0, false);
        // After release, 1.5 s is enough to bring the shape back close to 1 by 1.
        Engine.Run(1.5f);
        Assert.True(s.jelly.transform.localScale.x < 1.15f && s.jelly.transform.localScale.y > 0.8f);
    }

    [Fact]
    public void LandingsScoreOncePerRoofAndAGapEndsTheRun()
    {
        MainScene s = Host.Launch();
        Transform[] blocks = Host.Blocks();
        // The second roof joins the first; the third is far off, behind a gap.
        blocks[1].localPosition = new Vector3(4.5f + blocks[1].localScale.x / 2, 0, 0);
        for (int i = 2; i < blocks.Length; i++) { blocks[i].localPosition = new Vector3(100 + 10 * i, 0, 0); }
        Play.Command("start");
        Host.StepUntil(() => s.ui.scoreText.text == "1");
        float first = Host.Pivot(s).position.x;
        // Turning again while still on the same roof must leave the score at 1, so a roof pays out
        // only once.
        Host.StepUntil(() => Host.Pivot(s).position.x > first);
        Assert.Equal("1", s.ui.scoreText.text);
        // The tutorial text stays up at a score of 1 and is gone by a score of 2.
        Assert.True(s.ui.tutorialText.activeSelf);
        Host.StepUntil(() => s.ui.scoreText.text == "2");
        Assert.False(s.ui.tutorialText.activeSelf);
        Host.StepUntil(() => s.state.gState == GameState.GameOver);
        Assert.Equal(s.gameOverSfx, s.jelly.GetComponent<AudioSource>().lastPlayed);
        // The run ends with the pivot past block 1's right edge, which puts it in the gap. The
        // score stays at 2.
        Assert.True(Host.Pivot(s).position.x > blocks[1].position.x + blocks[1].localScale.x / 2);
        Assert.Equal("2", s.ui.scoreText.text);
    }

    [Fact]
    public void RoofsAreLaidAheadRecycledAndTheLevelRises()
    {
        MainScene s = Host.Launch();
        Transform[] blocks = Host.Blocks();
        Assert.Equal(8, blocks.Length);
        for (int i = 1; i < blocks.Length; i++)
        {
            // The gap is block i's left edge minus block i−1's right edge. For example, centres 1
            // and 4.3 with widths 2 and 2.6 give 3.0 − 2.0 = 1.0.
            float gap = blocks[i].position.x - blocks[i].localScale.x / 2 - (blocks[i - 1].position.x + blocks[i - 1].localScale.x / 2);
            // Blocks laid past the first threshold take the next level's gaps and sizes.
            Assert.InRange(gap, 0.4f, blocks[i].position.x < 20 ? 0.8f : 1f);
            Assert.InRange(blocks[i].localScale.x, 2f, 4f);
        }
        Play.Command("start");
        // Moving the pivot to x 25 and running one frame is enough to raise the level to 1. The
        // speed becomes 52 × 0.045 = 2.34.
        Host.Pivot(s).position = new Vector3(25, 0, 0);
        Engine.Step();
        Assert.Equal(1, s.level.curLevel);
        Assert.Equal(52f * 0.045f, s.player.ScaleSpeed, 4);
        Transform[] after = Host.Blocks();
        // The leftmost block comes back as the rightmost one, as the same Transform, so blocks are
        // moved rather than created.
        Assert.Same(blocks[0], after[7]);
        Assert.InRange(after[7].position.x - after[7].localScale.x / 2 - (after[6].position.x + after[6].localScale.x / 2), 0.4f, 1f);
    }

    [Fact]
    public void GameOverReportsTheScoreAndShowsTheWorldRanking()
    {
        MainScene s = Host.Launch();
        // A device that writes decimals with a comma reads the server's ratio all the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The culture is put back only on the last line, after every assertion has passed.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Reports a score of 5 for Ann directly to the server with a blocking WWW request. A null
        // error means the request succeeded before the round starts.
        Assert.Null(new WWW("http://127.0.0.1:" + Host.Server.Port + "/report?score=5&name=Ann").error);
        Play.Command("start");
        Host.StepUntil(() => s.state.gState == GameState.GameOver);
        // On the frame the round ends, the ranking line shows the waiting text; the result shows
        // up one frame later.
        Assert.Equal("Calculating your world ranking...", Host.Shown(s.ui.percentageInfo));
        Engine.Step();
        Assert.Equal("You defeated 50% people around the world!", Host.Shown(s.ui.percentageInfo));
        Assert.Equal("Ann", s.ui.championName.text);
        Assert.Equal("5", s.ui.championScore.text);
        Assert.InRange(s.level.score, 1, 4);
        // The result text lists the server's best name and score, then a newline, then the local
        // best.
        Assert.Equal("Highest Score : Ann 5\nYour highest score: " + s.level.score, s.ui.serverResultText.text);
        Assert.Equal("New Record!", s.ui.newRecordText.text);
        Assert.Equal(s.level.score, PlayerPrefs.GetInt("localHighScore"));
        // The restart button is hidden when the round ends and appears, together with share and
        // leaderboard, within 2 s.
        Assert.False(s.restartButton.activeSelf);
        Engine.Run(2);
        Assert.True(s.restartButton.activeSelf && s.shareButton.activeSelf && s.leaderButton.activeSelf);

        // Beating every reported score is a world record.
        s = Host.Relaunch();
        Play.Command("start");
        Host.StepUntil(() => s.state.gState == GameState.GameOver);
        Engine.Step();
        Assert.Equal("You defeated 100% people around the world!", s.ui.percentageInfo.text);
        Assert.Equal("New World Record!", s.ui.newRecordText.text);
        CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void WithNoServerThreeTriesLeaveTheLocalBestOnly()
    {
        // With serverUp false, the server is disposed before launch, so every report goes to a
        // closed port.
        MainScene s = Host.Launch(serverUp: false);
        PlayerPrefs.SetInt("localHighScore", 4);
        TextWriter stderr = System.Console.Error;
        StringWriter log = new StringWriter();
        // Error output is sent to a StringWriter so that failed requests can be counted. The
        // finally block puts stderr back even if a step throws.
        System.Console.SetError(log);
        try
        {
            // The state is switched straight to GameOver, with no round played, so the reported
            // score is 0.
            s.state.switchState(GameState.GameOver);
            Engine.Run(1);
        }
        finally { System.Console.SetError(stderr); }
        // Three failed requests for score 0 are expected within one second of game time.
        Assert.Equal(3, log.ToString().Split('\n').Count(l => l.Contains("/report?score=0")));
        // The server part of the text is empty and only the stored best of 4 follows the newline.
        // The ranking line stays on its waiting text.
        Assert.Equal("\nYour highest score: 4", s.ui.serverResultText.text);
        Assert.Equal("Calculating your world ranking...", s.ui.percentageInfo.text);
    }

    [Fact]
    public void ReplayGoesThroughTheTransitionToAFreshMainScene()
    {
        MainScene s = Host.Launch();
        PlayerPrefs.SetInt("localHighScore", 7);
        Play.Command("start");
        // A nonzero score and score text are set so that the next scene can be shown to start
        // again from 0.
        s.level.score = 3;
        s.ui.scoreText.text = "3";
        Play.Command("restart");
        bool transition = false;
        // The |= operator evaluates its right side on every frame, so a Transition object seen on
        // any frame counts, even if it is gone before MainScene.Current changes. The wait gives up
        // after 2 s.
        Host.StepUntil(() => (transition |= Engine.Objects.Any(o => o.name == "Transition")) && MainScene.Current != s, 2);
        MainScene next = MainScene.Current;
        Engine.Run(0.1f);
        Assert.Equal("0", next.ui.scoreText.text);
        Assert.Equal("7", next.ui.localHighScore.text);
        Assert.Equal(GameState.Initial, next.state.gState);
        Assert.True(next.startButton.activeSelf);
        // The old scene's ui field compares equal to null once the new scene is current.
        Assert.True(s.ui == null);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "AutoFade");

        // Logged in, the new round starts at once.
        FacebookInfo.logged = true;
        Play.Command("restart");
        Host.StepUntil(() => MainScene.Current != next, 2);
        Engine.Step();
        Assert.Equal(GameState.Play, MainScene.Current.state.gState);
        Assert.False(MainScene.Current.startButton.activeSelf);
    }

    [Fact]
    public void TheCameraFollowsWidensWhileHeldAndStopsAtGameOver()
    {
        MainScene s = Host.Launch();
        Camera camera = s.cam.GetComponent<Camera>();
        // A second CamControl must not replace the scene's camera as the instance.
        new GameObject("Copy").AddComponent<CamControl>();
        Engine.Step();
        Assert.Same(s.cam, CamControl.Instance);
        Play.Command("start");
        Engine.Run(6);
        Vector3 jelly = s.jelly.transform.position;
        // After 6 s of play, the camera trails the jelly by up to 0.5 in x and sits 1 to 2 above
        // it.
        Assert.InRange(s.cam.transform.position.x, jelly.x - 0.5f, jelly.x);
        Assert.InRange(s.cam.transform.position.y, jelly.y + 1f, jelly.y + 2f);
        Play.Command("hold 1");
        float wide = camera.fieldOfView;
        Assert.InRange(wide, 44f, 55f);
        Engine.Run(1);
        // During one second of the hold, the field of view narrows by at least 2 but stays above
        // 40.
        Assert.InRange(camera.fieldOfView, 40f, wide - 2);
        s.state.switchState(GameState.GameOver);
        Vector3 stopped = s.cam.transform.position;
        Engine.Run(2);
        // After GameOver, the camera position must not change at all, so the check is exact
        // equality.
        Assert.Equal(stopped, s.cam.transform.position);
    }

    /// <summary>
    /// Compares red, green and blue to three decimals. Alpha is left out.
    /// </summary>
    static void Near(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
    }

    [Fact]
    public void ThemesBlendToTheNextColoursAndFreezeAtGameOver()
    {
        MainScene s = Host.Launch();
        ThemeManager t = s.theme;
        // Ten seconds before start must not advance the theme.
        Engine.Run(10);
        Assert.Equal(0, t.curThemeIdx);
        Play.Command("start");
        Host.StepUntil(() => t.curThemeIdx == 1);
        Engine.Run(t.cubeColorDuration / 2);
        // Halfway through the cube blend, the blue channel is the mean of the two themes: for
        // example, 0.2 and 0.6 give 0.4.
        Assert.Equal((t.cubesColor[0].b + t.cubesColor[1].b) / 2, t.runnerMat.GetColor("_Color").b, 2);
        // The extra 0.1 s makes sure every blend, the longest being the background, has finished.
        Engine.Run(t.bgColorDuration - t.cubeColorDuration / 2 + 0.1f);
        Near(t.cubesColor[1], t.runnerMat.GetColor("_Color"));
        Near(t.blocksColor[1], t.blockMat.GetColor("_Color"));
        Near(t.bgLeftColor[1], s.background.material.GetColor("_LeftColor"));
        Near(t.bgRightColor[1], s.background.material.GetColor("_RightColor"));
        Near(t.scoreColors[1], s.ui.scoreText.color);
        Near(t.replayButtonColors[1], s.restartButton.GetComponent<UnityEngine.UI.Image>().color);
        // themeLastTime after the switch to theme 1, the index moves to 2.
        Engine.Run(t.themeLastTime - t.bgColorDuration);
        Assert.Equal(2, t.curThemeIdx);
        s.state.switchState(GameState.GameOver);
        // During GameOver, twice themeLastTime passes and the index and cube colour stay on theme
        // 2.
        Engine.Run(2 * t.themeLastTime);
        Assert.Equal(2, t.curThemeIdx);
        Near(t.cubesColor[2], t.runnerMat.GetColor("_Color"));
    }

    [Fact]
    public void SkylineRowsAreRecycledFromBehindToTheFront()
    {
        MainScene s = Host.Launch();
        // Records each box's x so that moved boxes and new ones can be told apart after the step.
        var before = Engine.Objects.Where(o => o.name == "Box(Clone)").ToDictionary(o => o, o => o.transform.position.x);
        Assert.InRange(before.Count, 10, 40);
        float front = s.skyline.nextPosition.x;
        // Putting the pivot recycleOffset past the skyline's front triggers one recycle on the
        // next frame.
        Host.Pivot(s).position = new Vector3(front + s.skyline.recycleOffset, 0, 0);
        Engine.Step();
        var moved = Engine.Objects.Where(o => o.name == "Box(Clone)" && (!before.ContainsKey(o) || before[o] != o.transform.position.x)).ToList();
        Assert.InRange(moved.Count, 1, 4);
        Assert.All(moved, o => Assert.True(o.transform.position.x >= front));
        // The front moves forward by at least stepMin, and every moved box lands at or beyond the
        // old front.
        Assert.True(s.skyline.nextPosition.x >= front + SkylineManager.stepMin);
        // Rows recycled again and again keep none of the boxes that they dropped.
        for (int i = 0; i < 40; i++)
        {
            // Each pass triggers one more recycle; the box count must stay in the same range as at
            // the start.
            Host.Pivot(s).position = new Vector3(s.skyline.nextPosition.x + s.skyline.recycleOffset, 0, 0);
            Engine.Step();
        }
        Assert.InRange(Engine.Objects.Count(o => o.name == "Box(Clone)"), 10, 40);
    }
}
