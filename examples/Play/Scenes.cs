/*
 * Builds every object the game's scripts need, in code, and links their fields by hand. Register
 * stores two builders with Engine. Loading MainScene runs the private constructor, which creates
 * the jelly, the roof and skyline managers, the camera, the UI tree, the theme, network, social
 * and state objects, and stores the new scene in Current. Engine awakes nothing while a scene is
 * being built, so all the wiring in the constructor is finished before any Awake runs. The Block
 * and Box objects given to the managers as prefabs are parked at (-100, -100, 0), away from the
 * play area.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes in code, wired as the scripts' fields need; the engine would load
/// them from scene files.
/// </summary>
public class MainScene
{
    /// <summary>
    /// Replaced each time MainScene is built, so after a reload the host reads the new scene's
    /// objects.
    /// </summary>
    public static MainScene Current;

    public GameObject jelly, startButton, restartButton, shareButton, loginButton, leaderButton, logo;
    public Player player;
    public StateManager state;
    public StartButton buttons;
    public UIManager ui;
    public SkylineLevelManager level;
    public SkylineManager skyline;
    public ThemeManager theme;
    public GradientBackground background;
    public NetworkManager network;
    public FacebookManager facebook;
    public CamControl cam;
    public AudioClip gameOverSfx;

    /// <summary>Registers MainScene and TransitionScene; MainScene reports to the score server at scoreUrl.</summary>
    public static void Register(string scoreUrl)
    {
        // The lambda captures scoreUrl, so every rebuild of MainScene reports to the same server.
        Engine.RegisterScene("MainScene", () => Current = new MainScene(scoreUrl));
        // The transition scene is a single root object carrying only a TransitionScene component.
        Engine.RegisterScene("TransitionScene", () => Make("Transition").AddComponent<TransitionScene>());
    }

    /// <summary>
    /// A null parent makes a root object. The active flag is set on the new object itself, so its
    /// children are hidden with it when it starts off.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set while the new object still sits at the origin. Positions that callers
        // assign later are therefore local to the parent.
        go.transform.parent = parent == null ? null : parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Creates an object of its own for the component and returns the component rather than the
    /// object.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A text component on its own child object. The default "" gives an empty label, which Show
    /// then skips.
    /// </summary>
    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text t = Add<Text>(name, parent, active);
        t.text = text;
        return t;
    }

    /// <summary>
    /// A Button and an Image share one object, so the object's active flag shows or hides both.
    /// </summary>
    static GameObject ButtonWithImage(string name, GameObject parent, bool active = true)
    {
        GameObject go = Make(name, parent, active);
        go.AddComponent<Button>();
        go.AddComponent<Image>();
        return go;
    }

    /// <summary>
    /// Adds three children named name0, name1 and name2 under one row object. The leaderboard rows
    /// depend on this shared count of three.
    /// </summary>
    static GameObject Slots<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject row = Make(name, parent);
        for (int i = 0; i < 3; i++) { Add<T>(name + i, row); }
        return row;
    }

    /// <summary>
    /// Each grey level becomes an opaque grey with equal red, green and blue, e.g. 0.2 gives (0.2,
    /// 0.2, 0.2) with alpha 1.
    /// </summary>
    static Color[] Colors(params float[] greys)
    {
        Color[] c = new Color[greys.Length];
        for (int i = 0; i < c.Length; i++) { c[i] = new Color(greys[i], greys[i], greys[i]); }
        return c;
    }

    MainScene(string scoreUrl)
    {
        // The jelly, standing on the first roof, its pivot at its bottom-right corner.
        jelly = Make("Jelly");
        // Show assumes a roof is centred on its x position. If the first roof is centred on
        // startPosition with startScale, it spans x -1.5..4.5 and its top lies at y 0. That is the
        // height of this jelly's bottom face at scale 1.
        jelly.transform.localPosition = new Vector3(0, 0.5f, 0);
        player = jelly.AddComponent<Player>();
        jelly.AddComponent<Rigidbody>();
        jelly.AddComponent<Runner>();
        player.theAs = jelly.AddComponent<AudioSource>();
        // The clip is kept in the scene's own field as well, so gameOverSfx and player.GameOverSfx
        // are the same object.
        player.GameOverSfx = gameOverSfx = new AudioClip { name = "GameOver" };
        player.BouncingHeavy = new AudioClip { name = "BouncingHeavy" };
        player.Bouncing = new AudioClip { name = "Bouncing" };
        player.landParticle = Make("LandParticle");
        // Parked at y -100, below the play area, until something moves it.
        player.landParticle.transform.localPosition = new Vector3(0, -100, 0);
        // Eyes parents to the jelly field, so it can only run after the jelly is made.
        player.normalEyes = Eyes("NormalEyes", 0.2f);
        player.stretchEyes = Eyes("WideEyes", 0.1f);

        GameObject blockPrefab = Make("Block");
        blockPrefab.transform.localPosition = new Vector3(-100, -100, 0);
        level = Add<SkylineLevelManager>("Level", null);
        player.levelManager = level;
        player.SkylvlMgr = level.gameObject;
        level.runner = jelly;
        level.prefab = blockPrefab.transform;
        // The level arrays below each hold three entries, one for each index from 0 to maxLevel.
        level.numberOfObjects = 8;
        level.maxLevel = 2;
        level.recycleOffset = 6;
        level.startPosition = new Vector3(1.5f, -2, 0);
        level.startScale = new Vector3(6, 4, 2);
        level.gaps = new[] { new Vector2(0.4f, 0.8f), new Vector2(0.5f, 1f), new Vector2(0.6f, 1.2f) };
        level.minSizes = new[] { new Vector3(2.5f, 3, 2), new Vector3(2, 3, 2), new Vector3(1.5f, 3, 2) };
        level.maxSizes = new[] { new Vector3(4, 5, 2), new Vector3(3.5f, 5, 2), new Vector3(3, 5, 2) };
        level.thresholds = new[] { 20f, 45f, 100000f };
        // At most 60 degrees a second, so no step of the turn jumps Player's 3-degree landing window.
        level.angleSpeeds = new[] { 45f, 52f, 60f };
        level.angleSpeedToScaleSpeedRatio = new[] { 0.045f, 0.045f, 0.045f };

        GameObject boxPrefab = Make("Box");
        boxPrefab.transform.localPosition = new Vector3(-100, -100, 0);
        skyline = Add<SkylineManager>("Skyline", null);
        skyline.runner = jelly;
        skyline.prefab = boxPrefab.transform;
        skyline.numberOfObjects = 10;
        skyline.maxNumPerRow = 4;
        skyline.recycleOffset = 10;
        // At z 10 the skyline boxes are 20 units from the camera at z -10, behind the roofs at z
        // 0, which are 10 units away.
        skyline.startPosition = new Vector3(-6, 2, 10);
        skyline.bboxMinSize = new Vector3(1, 1, 1);
        skyline.bboxMaxSize = new Vector3(3, 4, 2);

        GameObject camera = Make("Camera");
        camera.transform.localPosition = new Vector3(0, 2, -10);
        camera.AddComponent<Camera>().fieldOfView = 40;
        cam = camera.AddComponent<CamControl>();
        cam.player = jelly.transform;

        // The UI.
        GameObject canvas = Make("Canvas");
        startButton = ButtonWithImage("StartButton", canvas);
        restartButton = ButtonWithImage("RestartButton", canvas);
        leaderButton = ButtonWithImage("LeaderboardButton", canvas);
        // Unlike the other buttons, the share button gets no Image. Its label child is made below
        // as shareBtnText.
        shareButton = Make("ShareButton", canvas);
        shareButton.AddComponent<Button>();
        // The login button starts hidden.
        loginButton = ButtonWithImage("LoginButton", canvas, false);
        logo = Make("Logo", canvas);
        Pulse pulse = logo.AddComponent<Pulse>();
        // The four points are paired with the four intervals by index.
        pulse.pulsePoints = new[] { new Vector3(1, 1, 1), new Vector3(1.1f, 1.1f, 1), new Vector3(1, 1, 1), new Vector3(1, 1, 1) };
        pulse.pulseInterval = new[] { 0f, 0.5f, 0.5f, 0f };

        ui = Add<UIManager>("UI", null);
        ui.startButton = startButton;
        ui.restartButton = restartButton;
        ui.shareButton = shareButton;
        ui.shareBtnText = Label("ShareText", shareButton, "Share").gameObject;
        ui.fbButton = loginButton;
        ui.logo = logo;
        ui.leaderButton = leaderButton;
        ui.scoreText = Label("Score", canvas, "0");
        ui.localHighScore = Label("Best", canvas);
        ui.tutorialText = Label("Tutorial", canvas, "Hold to stretch across the gaps", false).gameObject;
        ui.percentageInfo = Label("Ranking", canvas);
        ui.newRecordText = Label("NewRecord", canvas);
        ui.serverResultText = Label("ServerResult", canvas);
        // The server result label is its own text box, so the champion labels are its children and
        // hide with it.
        ui.serverTextBox = ui.serverResultText.gameObject;
        ui.championName = Label("ChampionName", ui.serverTextBox);
        ui.championScore = Label("ChampionScore", ui.serverTextBox);
        ui.fbProfilePic = Add<Image>("ProfilePicture", canvas);

        // The board starts inactive, so every slot, tip and button under it stays hidden until it
        // is shown. Show checks exactly this flag before listing friends.
        ui.leaderBoard = Make("LeaderBoard", canvas, false);
        ui.friendNames = Slots<Text>("FriendName", ui.leaderBoard);
        ui.friendScores = Slots<Text>("FriendScore", ui.leaderBoard);
        ui.friendPictures = Slots<Image>("FriendPicture", ui.leaderBoard);
        // Inactive inside an inactive board, so it only appears once both the button and the board
        // are switched on.
        ui.inviteButton = ButtonWithImage("InviteButton", ui.leaderBoard, false);
        ui.loginTip = Label("LoginTip", ui.leaderBoard, "Log in to see your friends' scores", false).gameObject;
        // Neither the close nor the cancel button is stored in a field. The close and cancel
        // commands call UIManager directly instead.
        ButtonWithImage("CloseButton", ui.leaderBoard);

        ui.popMsg = Make("PopMessage", canvas, false);
        ui.shareResult = Label("ShareResult", ui.popMsg).gameObject;
        ui.shareScoreDialog = Make("ShareDialog", canvas, false);
        ui.screenshotImage = Add<Image>("Screenshot", ui.shareScoreDialog);
        ui.screenshotImage.rectTransform.sizeDelta = new Vector2(400, 400);
        ui.inputMsg = Add<InputField>("Message", ui.shareScoreDialog);
        // The placeholder is a child of the input field, so it is shown or hidden with the field.
        ui.sharePlaceholder = Label("Placeholder", ui.inputMsg.gameObject);
        ui.submitButton = Add<Button>("SubmitButton", ui.shareScoreDialog);
        ButtonWithImage("CancelButton", ui.shareScoreDialog);

        background = Add<GradientBackground>("Background", null);
        background.material = new Material { name = "Background" };
        theme = Add<ThemeManager>("Theme", null);
        theme.cubesColor = new[] { new Color(0.082f, 0.243f, 0.4f), Color.red, new Color(0.5f, 0.2f, 0.6f) };
        theme.blocksColor = new[] { Color.white, Color.green, new Color(0.9f, 0.8f, 0.6f) };
        theme.bgLeftColor = new[] { Color.white, Color.blue, new Color(1f, 0.6f, 0.4f) };
        theme.bgRightColor = new[] { Color.blue, Color.cyan, new Color(0.4f, 0.1f, 0.3f) };
        // Each Colors call gives three opaque greys, the same count as the three theme colours
        // above.
        theme.shareButtonColors = Colors(0.2f, 0.9f, 0.5f);
        theme.replayButtonColors = Colors(0.3f, 0.8f, 0.6f);
        theme.scoreColors = Colors(0.1f, 1f, 0.7f);
        theme.leaderboardBtnColors = Colors(0.4f, 0.7f, 0.5f);
        theme.runnerMat = new Material { name = "Jelly" };
        theme.blockMat = new Material { name = "Block" };
        theme.gbg = background;
        theme.themeLastTime = 8;

        network = Add<NetworkManager>("Network", null);
        network.BaseUrl = scoreUrl;
        network.serverText = ui.serverResultText;

        facebook = Add<FacebookManager>("Social", null);
        facebook.fbBotton = loginButton;

        // StateManager comes after the objects it refers to. player.sManager and
        // level.stateManager can only be set here, once state exists.
        state = Add<StateManager>("StateManager", null);
        state.startButton = startButton;
        state.restartButton = restartButton;
        state.shareButton = shareButton;
        state.fbButton = loginButton;
        state.logo = logo;
        state.gbg = background;
        state.tManager = theme;
        state.nManager = network;
        state.levelManager = level;
        player.sManager = state;
        level.stateManager = state;
        level.scoreText = ui.scoreText;

        buttons = Add<StartButton>("Buttons", null);
        buttons.sManager = state;
    }

    /// <summary>
    /// The eyes are children of the jelly. The height argument sets both their local y and their y
    /// scale, so the two sets are 0.2 and 0.1 high.
    /// </summary>
    GameObject Eyes(string name, float height)
    {
        GameObject eyes = Make(name, jelly);
        eyes.transform.localPosition = new Vector3(0.1f, height, -0.5f);
        eyes.transform.localScale = new Vector3(0.4f, height, 0.1f);
        EyeController eye = eyes.AddComponent<EyeController>();
        eye.runner = jelly;
        eye.modifier = 0.1f;
        return eyes;
    }
}
