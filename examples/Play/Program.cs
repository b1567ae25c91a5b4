/*
 * Runs the game from plain text. Main keeps a score server open for the whole run and launches
 * MainScene with that server's report URL. It then reads standard input one line at a time, echoes
 * each non-blank line with a "> " prefix and hands it to Command. Command turns the first word
 * into a button press, a held mouse, a timed wait or a change to FB's static data, steps one frame
 * and returns Show's text. Show reads MainScene.Current and the engine's live objects, so it only
 * works after Launch has loaded the scene.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the game: starts the score server stand-in, loads MainScene, reads
/// one command a line from standard input, routes it as a button or the mouse would, steps frames
/// and prints what the screen shows.
/// </summary>
public static class Play
{
    public const string AppName = "Rolling Jelly";

    public static void Main()
    {
        // The using block disposes the server once ReadLine returns null at the end of input.
        using (ScoreServer server = new ScoreServer())
        {
            // The URL carries the server's port and ends in "score=". MainScene passes it to the
            // network manager as its base URL.
            Launch("http://127.0.0.1:" + server.Port + "/report?score=");
            // Prints the first screen before any command is read, so the output starts with the
            // state after Launch's frame.
            System.Console.WriteLine(Show());
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                // Blank lines are neither echoed nor sent to Command, so they step no frame.
                if (line.Trim().Length == 0) { continue; }
                System.Console.WriteLine("> " + line.Trim());
                System.Console.WriteLine(Command(line));
            }
        }
    }

    /// <summary>Registers the scenes, seeds the network with the game's app and loads MainScene.</summary>
    public static void Launch(string scoreUrl)
    {
        // FB is seeded before the scene is built, so the scene's scripts find these values from
        // their first Awake or Start.
        FB.AppId = "7001";
        FB.AppName = AppName;
        MainScene.Register(scoreUrl);
        Engine.LoadScene("MainScene");
        // One frame runs every Start, so the first Show sees the scene as it stands after its
        // first frame.
        Engine.Step();
    }

    /// <summary>Carries out one command, steps a frame and returns what the screen shows.</summary>
    public static string Command(string line)
    {
        MainScene scene = MainScene.Current;
        // Split always yields at least one word, so words[0] exists. Everything after the first
        // word becomes rest, joined again with single spaces.
        string[] words = line.Trim().Split(' ');
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "start": scene.buttons.StartPressed(); break;
            case "restart": scene.buttons.RestartPressed(); break;
            case "hold":
                Engine.SetMouseButton(0, true);
                // The mouse stays down for Run's rounded frame count, e.g. "hold 0.5" is 0.5 /
                // 0.02 = 25 frames, and is released before the extra frame at the end. The number
                // is parsed in the invariant culture, so "1.5" works whatever the machine's
                // locale.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                Engine.SetMouseButton(0, false);
                break;
            case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "login":
                // The player id and name are set before the login call, so whatever the login
                // handler reads from FB is already filled in.
                FB.PlayerId = "1";
                FB.PlayerName = rest;
                scene.facebook.CallFBLogin();
                break;
            case "friend":
                // The last word is the score and the words between are the name, e.g. "friend Ann
                // Lee 42" adds Ann Lee with 42. The id is 100 plus the record count before adding.
                FB.Scores.Add(new FB.ScoreRecord { UserId = (FB.Scores.Count + 100).ToString(), UserName = string.Join(" ", words.Skip(1).SkipLast(1)), Score = long.Parse(words.Last()) });
                break;
            case "board": scene.ui.ShowLeaderBoard(); break;
            case "close": scene.ui.HideLeaderBoard(); break;
            case "invite":
                scene.facebook.InviteFriends();
                // Invite steps its own frame and returns early, adding the newest entry of
                // FB.Requests to the screen text.
                Engine.Step();
                var sent = FB.Requests.Last();
                return Show() + "\n  request sent: " + sent.title + " - " + sent.message + " [" + string.Join(", ", sent.filters) + "]";
            case "share": scene.facebook.CallShareScore(); break;
            case "post":
                // The message goes into the input field first, as typing would, so
                // SubmitShareScore reads it from there.
                scene.ui.inputMsg.text = rest;
                scene.facebook.SubmitShareScore();
                break;
            case "cancel": scene.ui.CancelShareScoreDialog(); break;
            // An unknown word returns this help text and steps no frame.
            default: return "commands: start, restart, hold S, wait S, login NAME, friend NAME SCORE, board, close, invite, share, post MESSAGE, cancel";
        }
        // Every handled command but invite ends with exactly one frame, so the Start, Update and
        // coroutine effects of the command are visible in Show.
        Engine.Step();
        return Show();
    }

    /// <summary>
    /// Null-safe, and true only when the component's object and all its parents are active.
    /// </summary>
    static bool Shown(Component c) { return c != null && c.gameObject.activeInHierarchy; }

    /// <summary>What the screen shows: state, texts, buttons and, as nothing is drawn, where the jelly and the next roof are.</summary>
    public static string Show()
    {
        MainScene s = MainScene.Current;
        UIManager ui = s.ui;
        StringBuilder b = new StringBuilder();
        b.AppendFormat(CultureInfo.InvariantCulture, "[{0:F2}s] state {1} | score {2}", Time.time, s.state.gState, ui.scoreText.text);
        // Gives the jelly's pivot in world x: its parent's x when it has one, else its own. Show
        // uses this point to choose the next roof.
        float pivot = s.jelly.transform.parent == null ? s.jelly.transform.position.x : s.jelly.transform.parent.position.x;
        b.AppendFormat(CultureInfo.InvariantCulture, " | jelly x {0:F2}, width {1:F2}", s.jelly.transform.position.x, s.jelly.transform.localScale.x);
        // Only copies of the Block object count, since copies get "(Clone)" added to the name. The
        // chosen roof is the leftmost one whose left edge lies right of the pivot. For example, a
        // roof at x 5 with width 2 spans 4..6 and qualifies when the pivot is at 3.5.
        Transform roof = Engine.Objects.Where(o => o.name == "Block(Clone)").Select(o => o.transform)
            .Where(t => t.position.x - t.localScale.x / 2 > pivot).OrderBy(t => t.position.x).FirstOrDefault();
        if (roof != null) { b.AppendFormat(CultureInfo.InvariantCulture, " | next roof {0:F2}..{1:F2}", roof.position.x - roof.localScale.x / 2, roof.position.x + roof.localScale.x / 2); }
        var texts = new (string label, Text text)[] {
            ("best", ui.localHighScore), ("tutorial", ui.tutorialText.GetComponent<Text>()), ("ranking", ui.percentageInfo),
            ("server", ui.serverResultText), ("champion", ui.championName), ("champion score", ui.championScore),
            ("record", ui.newRecordText), ("share", ui.shareResult.GetComponent<Text>()), ("tip", ui.loginTip.GetComponent<Text>()),
            ("placeholder", ui.sharePlaceholder) };
        // Only texts that are shown and not empty are listed, with line breaks flattened to " / ".
        foreach (var t in texts.Where(t => Shown(t.text) && t.text.text.Length > 0))
        {
            b.Append("\n  " + t.label + ": " + t.text.text.Replace("\n", " / "));
        }
        if (ui.leaderBoard.activeInHierarchy)
        {
            // Name, score and picture for a slot are read at the same child index in three sibling
            // rows, so the rows must have matching child counts.
            for (int i = 0; i < ui.friendNames.transform.childCount; i++)
            {
                string name = ui.friendNames.transform.GetChild(i).GetComponent<Text>().text;
                bool picture = ui.friendPictures.transform.GetChild(i).GetComponent<Image>().sprite != null;
                if (name.Length > 0) { b.Append("\n  friend " + (i + 1) + ": " + name + " " + ui.friendScores.transform.GetChild(i).GetComponent<Text>().text + (picture ? " (picture)" : "")); }
            }
        }
        if (FacebookInfo.logged) { b.Append("\n  logged in as " + FacebookInfo.userName + (ui.fbProfilePic.sprite != null ? " (picture)" : "")); }
        // Buttons are listed by GameObject name, and only those active in the hierarchy.
        GameObject[] buttons = { s.startButton, s.loginButton, s.restartButton, s.shareButton, s.leaderButton, ui.inviteButton, ui.submitButton.gameObject };
        b.Append("\n  buttons: " + string.Join(", ", buttons.Where(g => g.activeInHierarchy).Select(g => g.name)));
        return b.ToString();
    }
}
