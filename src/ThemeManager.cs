/*
 * Cross-fades the game's colors between themes. A theme is an index into parallel color arrays,
 * and Update blends each tracked material and UI element from the previous index to the current
 * one as passedTime grows. SwitchTheme moves the current index to previous, resets the timer and
 * gives the background its new colors. Outside Initial, Update moves on to the next theme once
 * themeLastTime has passed. Start reads UI components through UIManager.Instance, so that instance
 * must exist by then.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeManager : MonoBehaviour
{
    //theme
    public int curThemeIdx = 0;
    /// <summary>
    /// Every color array is read with the same theme index, so each one needs an entry for every
    /// theme that the wrap over cubesColor.Length can reach.
    /// </summary>
    public Color[] cubesColor = new Color[] 
    {
        new Color(0.082f, 0.243f, 0.400f),
        Color.red        
    };

    public Color[] blocksColor = new Color[]
    {
        Color.white,
        Color.green  
    };

    public Color[] bgLeftColor = new Color[]
    {
        Color.white,
        Color.blue        
    };

    public Color[] bgRightColor = new Color[]
    {
        Color.blue,
        Color.cyan        
    };

    public Color[] shareButtonColors;
    private Text shareButtonTxt;

    public Color[] replayButtonColors;
    private Image replayButtonImg;

    public Color[] scoreColors;

    public Color[] leaderboardBtnColors;
    private Image leaderboardImg;

    public Material runnerMat;
    public Material blockMat;
    public GradientBackground gbg;

    /// <summary>
    /// Start calls SwitchTheme with the current index, which makes this equal to curThemeIdx, so
    /// the first blend holds a single color.
    /// </summary>
    private int preThemeIdx;
    private float passedTime;
    public float themeLastTime;
    public float cubeColorDuration = 4f;
    public float blockColorDuration = 4f;
    public float bgColorDuration = 7f;

    public void SwitchTheme(int nextTheme)
    {
        // During GameOver no new theme starts, but Update keeps finishing the blend already under
        // way.
        if (StateManager.Inst.gState == GameState.GameOver) { return; }

        preThemeIdx = curThemeIdx;
        curThemeIdx = nextTheme;
        passedTime = 0;

        gbg.SetNextColors(bgLeftColor[curThemeIdx], bgRightColor[curThemeIdx], bgColorDuration);
    }

    void Start()
    {
        shareButtonTxt = UIManager.Instance.shareBtnText.GetComponent<Text>();
        replayButtonImg = UIManager.Instance.restartButton.GetComponent<Image>();
        leaderboardImg = UIManager.Instance.leaderButton.GetComponent<Image>();

        SwitchTheme(curThemeIdx);
    }

	// Update is called once per frame
	void Update () {

        passedTime += Time.deltaTime;

        // Color.Lerp clamps t to 0..1, so with a duration of 4, 2 seconds gives the halfway color,
        // and after 4 seconds the color stays at the target.
        Color tempCol = Color.Lerp(cubesColor[preThemeIdx], cubesColor[curThemeIdx], passedTime/cubeColorDuration);
        runnerMat.SetColor("_Color", tempCol);

        tempCol = Color.Lerp(blocksColor[preThemeIdx], blocksColor[curThemeIdx], passedTime / blockColorDuration);
        blockMat.SetColor("_Color", tempCol);

        // The UI colors use bgColorDuration, so they fade at the same pace as the background.
        shareButtonTxt.color = Color.Lerp(shareButtonColors[preThemeIdx], shareButtonColors[curThemeIdx], passedTime / bgColorDuration);

        replayButtonImg.color = Color.Lerp(replayButtonColors[preThemeIdx], replayButtonColors[curThemeIdx], passedTime / bgColorDuration);

        leaderboardImg.color = Color.Lerp(leaderboardBtnColors[preThemeIdx], leaderboardBtnColors[curThemeIdx], passedTime / bgColorDuration);

        tempCol = Color.Lerp(scoreColors[preThemeIdx], scoreColors[curThemeIdx], passedTime / bgColorDuration);
        UIManager.Instance.scoreText.color = tempCol;
        UIManager.Instance.serverResultText.color = tempCol;
        UIManager.Instance.percentageInfo.color = tempCol;
        UIManager.Instance.newRecordText.color = tempCol;

        // In Initial the colors still blend, but the theme never advances.
        if (StateManager.Inst.gState == GameState.Initial) { return; }

        // SwitchTheme resets passedTime, so this check fires once each time themeLastTime elapses.
        if (passedTime > themeLastTime)
        {
            // The next index wraps modulo cubesColor.Length.
            SwitchTheme((curThemeIdx + 1) % cubesColor.Length);
        }
    }
}
