/*
 * Runs the game's state flow. switchState records the new GameState, then shows or hides UI,
 * starts or stops the level and camera follow, reports scores, or reloads through the transition
 * scene, mostly after short coroutine delays. Inst is set by the first instance to wake. autoStart
 * is static, so a value set on Replay outlives the scene reload and lets the next Start hide the
 * start screen and go straight to Play.
 */
using UnityEngine;
using System.Collections;

public class StateManager : MonoBehaviour
{
    public GameObject startButton;
    public GameObject restartButton;
    public GameObject shareButton;
    public GameObject fbButton;
    public GameObject logo;

    public GradientBackground gbg;
    public ThemeManager tManager;
    public NetworkManager nManager;
    public SkylineLevelManager levelManager;

    public static bool autoStart = false;
    public static StateManager Inst = null;
    public GameState gState;

    public void switchState(GameState nextState)
    {
        // gState is set before the side effects, so ThemeManager and others see the new state at
        // once.
        gState = nextState;
        switch(nextState)
        {
            case GameState.Initial:
                StartCoroutine(DoDisableRestartButton(0.2f));
                StartCoroutine(DoLoadTransitionScene(0.3f));
                break;
            case GameState.Play:
                // A missing key reads as 0, so new players and those whose stored best is below 2
                // get the tutorial.
                if (PlayerPrefs.GetInt("localHighScore") < 2)
                {
                    UIManager.Instance.StartTutorial();
                }
                levelManager.StartLevel();
                StartCoroutine(DoDisableStartButton(0.2f));
                CamControl.Instance.StartFollow();
                break;
            case GameState.GameOver:
                UIManager.Instance.HideTutorial();
                // Both network calls receive the level's score as it stands when the game ends.
                nManager.ReportScore(levelManager.score);
                nManager.HighestLocalScore(levelManager.score);
                StartCoroutine(DoEnableRestartButton(2f));
                CamControl.Instance.StopFollow();
                break;
            case GameState.Replay:
                // Replay auto-starts the next session only when FacebookInfo.logged is true;
                // otherwise the start screen shows again.
                autoStart = FacebookInfo.logged;
                StartCoroutine(DoReloadMainScene(0.01f));
                break;
            default:
                break;
        }
    }

    IEnumerator DoReloadMainScene(float time)
    {
        yield return new WaitForSeconds(time);
        AutoFade.LoadLevel("TransitionScene", 0.1f, 0, new Color(0.02f, 0.02f, 0.02f));
    }

    IEnumerator DoDisableStartButton(float time)
    {
        yield return new WaitForSeconds(time);
        HideStartScreen();
    }

    IEnumerator DoEnableStartButton(float time)
    {
        yield return new WaitForSeconds(time);
        startButton.SetActive(true);
    }

    IEnumerator DoDisableRestartButton(float time)
    {
        yield return new WaitForSeconds(time);
        restartButton.SetActive(false);
        shareButton.SetActive(false);
    }

    IEnumerator DoEnableRestartButton(float time)
    {
        // The server result shows at once, and the end screen follows after the delay, which is 2
        // seconds from GameOver.
        UIManager.Instance.ShowServerResult();
        yield return new WaitForSeconds(time);
        UIManager.Instance.ShowEndScreen();
    }

    IEnumerator DoLoadTransitionScene(float time)
    {
        yield return new WaitForSeconds(time);
        AutoFade.LoadLevel("TransitionScene", 0.1f, 0, new Color(0.02f, 0.02f, 0.02f));
    }

    void HideStartScreen()
    {
        startButton.SetActive(false);
        logo.SetActive(false);
        fbButton.SetActive(false);
    }

    void Start () {

        if (autoStart)
        {
            HideStartScreen();
            switchState(GameState.Play);
        }
    }

    void Update () {
	
	}

    private void Awake()
    {
        // A later StateManager leaves Inst pointing at the first one.
        if (Inst == null) { Inst = this; }
    }

    private void OnDestroy()
    {
        // Cleared here so that Inst does not keep pointing at an object destroyed by a scene load.
        Inst = null;
    }
}
