/*
 * Runs the whole game flow. It switches between the menu, practice, level challenges, the endless
 * END_GAME mode and the pattern demo, and saves and restores player settings. Static fields
 * (state, juggler, trickHandler, referenceTransform) let other scripts read the current mode and
 * juggler. Every mode starts through commonStart, which sets state first, then parents the shared
 * reference transform, picks a camera, applies height and time scale and calls juggler.initGame.
 * back() serves both the Escape key and the back button, and settings are saved through Storage on
 * focus loss, pause and quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Static flag read by lives handling, the a_sB button, editor access and the way save()
    /// encodes the level and n fields.
    /// </summary>
    public static bool a_s = true;
    /// <summary>
    /// Shared static mode, written by commonStart and by setLevel on the last level; isChallenge
    /// and isBalancing read it, so it must be set before they are called.
    /// </summary>
    public static GameManager.GameState state;
    public Transform refTtransform;
    /// <summary>
    /// Static copy of refTtransform, assigned in Awake; commonStart parents it under practice,
    /// under circus, or under nothing depending on the mode.
    /// </summary>
    public static Transform referenceTransform;
    public Calibration calibration;
    private static bool sound;
    private AudioSource[] soundSources;

    public GameObject circus;
    public GameObject practice;
    public GameObject buttons;
    public GameObject menuUI;
    public GameObject faceUI;
    public GameObject faceCam;
    public GameObject settingsUI;
    public GameObject editorUI;
    public TrickEditor editor;
    public GameObject calibrationUI;
    public GameObject patternUI;
    public Slider heightUISlider;
    public Slider timePractice;
    public Slider timeDemo;
    public SelectValue numberItems;
    public Toggle balanceToggle;
    public Toggle soundToggle;
    public Toggle gpgsToggle;
    public GameObject backButton;
    public PatternSelect patternSelect;
    public ItemSelectArrows itemSelect;
    public PopupDialog popup;
    public PopupDialog info;
    public GameObject livesUI;
    public Text challengeText;
    public Text practiceText;
    public Text custumeText;
    public Text patternText;
    public Text adsText;
    public Camera cam;
    private GameObject cameraParent;

    public CameraController ballCamera;
    private CameraController currentCamera;

    [Serializable]
    public class VersionData_v1 {
        public int major;
        public int minor;
        public int build;
        public string m;
    }

    [Serializable]
    public class GameData_v1 {
        public string id;
        public int nO;
        public int tO;
        public bool b;
        public bool s;
        public int[]  cO;
        public int[] h;
        public int l;
        public int maxS;
        public float maxH;
        public int n;
        public GameData_v1() {
            cO = new int[6];
        }
    }

    [Serializable]
    public class GameData_v2 {
        public string id;
        public int nO;
        public int tO;
        public bool b;
        public bool s;
        public int[]  cO;
        public int l;
        public int maxS;
        public float maxH;
        public bool gpgs;
        public int n;
        public GameData_v2() {
            cO = new int[6];
        }
    }

    /// <summary>
    /// Current save record; load() always leaves it non-null, and Start reads it after load (h,
    /// gpgs).
    /// </summary>
    private Version.GameData_v3 gameData;

    private string saveFile;
    private string versionFile;

    /// <summary>
    /// Taken from the current Level; the achievement reporting loops run i from 0 to
    /// maxNumberOfObjects - 3.
    /// </summary>
    private int maxNumberOfObjects;
    private Level[] levels;
    private Level currentLevel;
    private int currentAchievementIndex;
    /// <summary>
    /// AchievementHandler components found under the current Level; currentAchievementIndex indexes
    /// this array and getAchievement reads it without a bounds check.
    /// </summary>
    private AchievementHandler[] currentAchievements;
    public Transform levelParent;
    /// <summary>
    /// maxStreak only grows in incStreak; currentStreak is zeroed by exitGame in END_GAME.
    /// </summary>
    private int maxStreak;
    private int currentStreak;

    /// <summary>
    /// Indexed by numberOfObjects - 3 in setHighscore, so the seven entries cover three to nine
    /// objects.
    /// </summary>
    static string[] leaderBoards = {
        "LEADERBOARD_ID_1",
        "LEADERBOARD_ID_2",
        "LEADERBOARD_ID_3",
        "LEADERBOARD_ID_4",
        "LEADERBOARD_ID_5",
        "LEADERBOARD_ID_6",
        "LEADERBOARD_ID_7",
    };

    /// <summary>
    /// Reported from index 0 upward, one entry per object count above two that the current level
    /// allows.
    /// </summary>
    static string[] achievements = {
        "ACHIEVEMENT_ID_1",
        "ACHIEVEMENT_ID_2",
        "ACHIEVEMENT_ID_3",
        "ACHIEVEMENT_ID_4",
        "ACHIEVEMENT_ID_5",
        "ACHIEVEMENT_ID_6",
        "ACHIEVEMENT_ID_7",
    };

    public const string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";
    private AdHandler adHandler;

    /// <summary>
    /// Shared by both static random helpers and created on first use.
    /// </summary>
    private static System.Random rand;
    private int level = 1;
    private int numberOfLevels;
    private int numberOfAchievements;
    /// <summary>
    /// Only grows across setLevel calls and becomes the height of any achievement whose height is
    /// still 0.
    /// </summary>
    private float maxHeight = 1.6f;

    /// <summary>
    /// Set by startDemo; endDemo uses it to choose between returning to the challenge and leaving
    /// to the menu.
    /// </summary>
    private bool backToChallenge;

    public GameObject a_sB;

    /// <summary>
    /// Starts at 4; setLives clamps it at 0 and keeps the lives label in step.
    /// </summary>
    private int lives = 4;

    public Transform customThrows;
    public GameObject patternParent;

    public enum GameState {
        END_GAME,
        SHOW_PATTERNS,
        LEVEL,
        PRACTICE
    }

    private Vector3 screenRay = new Vector3();
    public Juggler[] jugglers;
    private int currentJuggler;
    private static Juggler juggler;
    public static TrickHandler trickHandler;
    public CharacterOption[] characterOptionsClown;
    public CharacterOption[] characterOptionsMale;
    public CharacterOption[] characterOptionsFemale;
    /// <summary>
    /// True while the editor has swapped juggler index 2 for the next one, so that closing the
    /// editor can swap it back.
    /// </summary>
    private bool storedJuggler;

    private AndroidJavaObject activity;

    public static Language language;

    /// <summary>
    /// Awake runs before any Start in the scene, so this sets getJuggler's result to jugglers[0]
    /// early and hides its game buttons; load() later replaces it with the saved juggler index.
    /// </summary>
    private void Awake() {
        juggler = jugglers[currentJuggler];
        juggler.gameUI.SetActive(false);
        juggler.gameSettingsUI.SetActive(false);
        juggler.playButton.SetActive(false);
        juggler.restartButton.SetActive(false);
        juggler.watchAdButton.SetActive(false);
        trickHandler = GameObject.FindObjectOfType<TrickHandler>();
        referenceTransform = refTtransform;
    }

    private void Start() {
        // The save file name includes the device identifier, and save() also writes that
        // identifier into the id field.
        saveFile = Application.persistentDataPath + "/" + SystemInfo.deviceUniqueIdentifier + ".dat";
        versionFile = Application.persistentDataPath + "/version.dat";
        levels = levelParent.GetComponentsInChildren<Level>();
        numberOfLevels = levels.Length;
        // Level 1 is applied before load() so that levels, numberItems and achievements are valid
        // even with no saved data; load may call setLevel again.
        setLevel(1);
        soundSources = FindObjectsOfType<AudioSource>();
        // Mutes every source gathered on the line above until load() applies the saved sound flag.
        setSound(false);
        load();
        juggler.balancingObject.gameObject.SetActive(false);
        circus.SetActive(false);
        editor.gameObject.SetActive(false);
        editorUI.SetActive(false);
        practice.SetActive(false);
        popup.gameObject.SetActive(false);
        info.gameObject.SetActive(false);
        settingsUI.SetActive(false);
        juggler.customUI.SetActive(false);
        editor.gameObject.SetActive(false);

		ballCamera.gameObject.SetActive(false);

        adHandler = GetComponent<AdHandler>();

        RenderSettings.ambientLight = Color.white * 0.3f;

        cameraParent = cam.transform.parent.gameObject;

        enableMenu(true);

        // Must run after load(), because it reads gameData.gpgs.
        activateGameServices();

        heightUISlider.maxValue = 4.5f;
        // Needs gameData from load(); the slider never goes below its own minimum, and its maximum
        // is fixed at 4.5.
        heightUISlider.value = Mathf.Max(gameData.h, heightUISlider.minValue);

        a_sB.SetActive(a_s);
    }

    /// <summary>
    /// Configures and activates the Play Games platform and initializes ads. Sign-in is tried only
    /// when the saved gpgs flag is set, and the callback stores the result, so a failed sign-in
    /// turns the flag off for the next save. On success, achievements 0 to maxNumberOfObjects - 3
    /// are reported; a level allowing 5 objects reports indices 0, 1 and 2.
    /// </summary>
    void activateGameServices() {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .RequestEmail()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();

        Advertisement.Initialize(GAME_ID, false);

        if (gameData.gpgs) {
            Social.localUser.Authenticate(success => {
                gameData.gpgs = success;
                if (success) {
                    for (int i = 0; i < maxNumberOfObjects - 2; i++) {
                        AchievementHandler.reportAchievement(achievements[i]);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Looks up the current Android activity through UnityPlayer once and caches it for back() and
    /// share().
    /// </summary>
    public AndroidJavaObject getActivity() {
        if (activity == null) {
            activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        }
        return activity;
    }

    public static Juggler getJuggler() {
        return juggler;
    }

    public void playFanfare() {
        juggler.playFanfare();
    }

    /// <summary>
    /// Moves to the next juggler with wrap-around (with three jugglers, index 2 goes to 0). If the
    /// costume UI was open, it and the CustomCamera move over to the new juggler.
    /// </summary>
    public void nextJuggler() {
        bool custom = juggler.customUI.activeSelf;
        if (custom) {
            juggler.customUI.SetActive(false);
            juggler.transform.Find("CustomCamera").gameObject.SetActive(false);
        }

        juggler.gameObject.SetActive(false);
        ++currentJuggler;
        if (currentJuggler == jugglers.Length) {
            currentJuggler = 0;
        }
        juggler = jugglers[currentJuggler];
        juggler.gameObject.SetActive(true);

        if (custom) {
            juggler.customUI.SetActive(true);
            juggler.transform.Find("CustomCamera").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of nextJuggler, stepping backwards; index 0 wraps to the last juggler.
    /// </summary>
    public void prevJuggler() {
        bool custom = juggler.customUI.activeSelf;
        if (custom) {
            juggler.customUI.SetActive(false);
            juggler.transform.Find("CustomCamera").gameObject.SetActive(false);
        }
        juggler.gameObject.SetActive(false);
        --currentJuggler;
        if (currentJuggler < 0) {
            currentJuggler = jugglers.Length - 1;
        }
        juggler = jugglers[currentJuggler];
        juggler.gameObject.SetActive(true);
        if (custom) {
            juggler.customUI.SetActive(true);
            juggler.transform.Find("CustomCamera").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The sign-in request is asynchronous, and the leaderboard UI is requested right after it
    /// starts, not from its callback; the callback only records the result in gpgs.
    /// </summary>
    public void showLeaderBoard() {
        if (!Social.localUser.authenticated) {
            Social.localUser.Authenticate(success => {
                gameData.gpgs = success;
            });
        }
        Social.ShowLeaderboardUI();
    }

    public void showAchievements() {
        if (!Social.localUser.authenticated) {
            Social.localUser.Authenticate(success => {
                gameData.gpgs = success;
            });
        }
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Lives are only used when a_s is set. They are not spent on the first routine of a level
    /// (index 0) or at streak 0 in END_GAME, which is the same condition under which commonStart
    /// hides the lives label.
    /// </summary>
    public void decreaseLives() {
        if (!a_s) return;
        if ((state == GameState.LEVEL && currentAchievementIndex == 0) || 
            (state == GameState.END_GAME && currentStreak == 0)) {
            return;
        }
        setLives(lives - 1);
    }

    /// <summary>
    /// True once lives reach 0 in a state where lives count: past the first routine of a level, or
    /// with a running END_GAME streak.
    /// </summary>
    public bool getNext() {
        return (lives == 0) && 
            ((state == GameState.LEVEL && currentAchievementIndex > 0) ||
            (state == GameState.END_GAME && currentStreak > 0));
    }

    public void showAd(AdHandler.VideoType type, AdHandler.Listener listener, int clientData) {
        adHandler.showAd(type, listener, clientData);
    }

    /// <summary>
    /// Random.Next returns a non-negative int, so callers can use % directly as an index.
    /// </summary>
    public static int getRandomInt() {
        if (rand == null) {
            rand = new System.Random();
        }
        return rand.Next();
    }

    public static float getRandomFloat() {
        if (rand == null) {
            rand = new System.Random();
        }
        return (float)rand.NextDouble();
    }

    public void setLives(int lives) {
        // Negative input is clamped to 0, and the label shows, for example, "x 3".
        this.lives = Math.Max(lives, 0);
        livesUI.GetComponentInChildren<Text>().text = "x " + this.lives;
    }

    /// <summary>
    /// Lives refill to 4 only when the attempt starts at the level's first routine; a later routine
    /// keeps the remaining lives.
    /// </summary>
    private void levelUpAttempt() {
        if (currentAchievementIndex == 0) {
            setLives(4);
        }
        commonStart(GameState.LEVEL);
    }

    public void levelUp() {
        setLevel(level + 1);
    }

    public int getLevel() {
        return level;
    }

    public string getLevelDescription() {
        return currentLevel.description;
    }

    /// <summary>
    /// Clamps the request into 1 to levels.Length, so 0 becomes 1 and too large a value becomes the
    /// last level. Item-count limits come from the level: the selector maximum is at least 3 and
    /// its value at least 2. Below the last level the routine index resets to 0 and achievements
    /// with height 0 take maxHeight. The last level switches to END_GAME with a random routine
    /// instead.
    /// </summary>
    public void setLevel(int l) {
        level = Mathf.Clamp(l, 1, levels.Length);

        currentLevel = levels[level - 1];
        maxHeight = Mathf.Max (maxHeight, currentLevel.maxHeight);
        maxNumberOfObjects = currentLevel.maxNumberOfObjects;
        numberItems.max = Mathf.Max(maxNumberOfObjects, 3);
        numberItems.setValue(Mathf.Max(numberItems.getValue(), 2));

        currentAchievements = currentLevel.GetComponentsInChildren<AchievementHandler>();
        numberOfAchievements = currentAchievements.Length;
        if (level < numberOfLevels) {
            currentAchievementIndex = 0;
            foreach (AchievementHandler a in currentAchievements) {
                if(a.height == 0) {
                    a.height = maxHeight;
                }
            }
        } else {
            GameManager.state = GameState.END_GAME;
            setRandomAchievement();
        }

        // When signed in, reports the achievement entries for each object count above two that
        // this level allows.
        if (Social.localUser.authenticated) {
            for (int i = 0; i < maxNumberOfObjects - 2; i++) {
                AchievementHandler.reportAchievement(achievements[i]);
            }
        }
}

    private int getNumberOfObjects() {
        return numberItems.getValue();
    }

    public void toggleSound() {
        setSound(soundToggle.isOn);
    }

    public void toggleGpgs() {
        gameData.gpgs = gpgsToggle.isOn;
    }

    /// <summary>
    /// Practice runs with the time slider below 1 (slowed down) are not reported. The leaderboard
    /// is chosen by object count, so 5 objects use index 2.
    /// </summary>
    public void setHighscore(int numberOfObjects, int score) {
        if (GameManager.state == GameState.PRACTICE && timePractice.value < 1f) {
            return;
        }

        int index = numberOfObjects - 3;
        Social.ReportScore(score, leaderBoards[index], sucess => {});
    }

    public int getStreak() {
        return currentStreak;
    }

    public int getMaxStreak() {
        return maxStreak;
    }

    public void incStreak() {
        currentStreak++;
        maxStreak = Mathf.Max(maxStreak, currentStreak);
    }

    public static bool soundEnabled() {
        return sound;
    }

    public void onTimeChanged(Slider slider) {
        setTimeScale(slider.value);
    }

    /// <summary>
    /// Physics steps scale with time so they still happen about 50 times per real second; at 0.5
    /// the step becomes 0.01 scaled seconds.
    /// </summary>
    public void setTimeScale(float timeScale) {
        Time.timeScale = timeScale;
        Time.fixedDeltaTime = 0.02f * timeScale;
    }

    /// <summary>
    /// Affects only the AudioSources gathered in Start, and the static flag is what soundEnabled
    /// reports to other scripts.
    /// </summary>
    void setSound(bool enable) {
        sound = enable;
        foreach (AudioSource source in this.soundSources) {
            source.mute = !enable;
        }
    }

    /// <summary>
    /// Balancing means the practice toggle is on, or the current challenge routine asks for
    /// balance.
    /// </summary>
    private bool isBalancing() {
        var achievement = getAchievement();
        return (state == GameState.PRACTICE && balanceToggle.isOn) ||
            (isChallenge() && achievement != null && achievement.balance);
    }

    public Ray getRay(Vector2 position) {
        this.screenRay.Set(position.x, position.y, 0);
        return cam.ScreenPointToRay(screenRay);
    }

    public void startPractice() {
        commonStart(GameState.PRACTICE);
    }

    public void startShow() {
        if (level < numberOfLevels) {
            levelUpAttempt();
        } else {
            commonStart(GameState.END_GAME);
        }
    }

    public JugglerObject getSelectedItem() {
        return itemSelect.getSelectedItem();
    }

    /// <summary>
    /// Decides whether restartGame can replay in place instead of re-initialising. That needs
    /// practice mode, no balancing, hasBall() false and the same selected item. The object count is
    /// adjusted on the juggler if the selector changed.
    /// </summary>
    private bool isMatching() {
        if (GameManager.state != GameState.PRACTICE) {
            return false;
        }

        if (isBalancing() || juggler.hasBall()) {
            return false;
        }
        if (getSelectedItem() != juggler.getItem()) {
            return false;
        }

        int numberOfObjects = GameManager.state == GameState.PRACTICE ? numberItems.getValue() : getAchievement().numberOfObjects;
        if (numberOfObjects != juggler.getNumberOfObjects()) {
            juggler.setNumberOfObjects(numberOfObjects);
        }
        return true;
    }

    public void toggleSettings() {
        buttons.SetActive(false);
        settingsUI.SetActive(true);
        backButton.SetActive(true);
        soundToggle.isOn = sound;
        gpgsToggle.isOn = gameData.gpgs;
    }

    public void calibrate() {
        settingsUI.SetActive(false);
        calibrationUI.SetActive(true);
    }

    /// <summary>
    /// Opening the costume view shows the juggler and its custom camera and hides the menu; closing
    /// reverses all three.
    /// </summary>
    public void toggleCustomize() {
        bool active = !juggler.customUI.activeSelf;
        juggler.customUI.SetActive(active);
        juggler.gameObject.SetActive(active);
        enableMenu(!active);

        juggler.customCamera.SetActive(active);
    }

    /// <summary>
    /// The editor and the menu are mutually exclusive; the back button is shown only while the
    /// editor is open.
    /// </summary>
    private void enableEditor(bool enable) {
        juggler.gameObject.SetActive(enable);
        editorUI.SetActive(enable);
        editor.gameObject.SetActive(enable);
        enableMenu(!enable);

        backButton.SetActive(enable);
    }

    /// <summary>
    /// When a_s is set, opening leads to the "full_game" purchase instead of the editor. Otherwise,
    /// juggler index 2 is swapped out and remembered in storedJuggler. The editor juggler is placed
    /// at the origin and time runs at normal speed. Closing only happens when editor.back() returns
    /// true, and the stored swap is undone then.
    /// </summary>
    public void toggleEditor() {
        var enable = !editorUI.activeSelf;
        if (enable) {
            if (!a_s) {
                if (currentJuggler == 2) {
                    storedJuggler = true;
                    nextJuggler();
                }
                enableEditor(true);
                juggler.transform.position = Vector3.zero;

                setTimeScale(1f);
            } else {
                GetComponent<Purchaser>().BuyNonConsumable("full_game");
            }
        } else {
            if (editor.back()) {
                if (storedJuggler) {
                    prevJuggler();
                    storedJuggler = false;
                }
                enableEditor(false);
            }
        }
    }

    /// <summary>
    /// A matching practice setup replays at once; otherwise the juggler quits and the current mode
    /// is started again through commonStart.
    /// </summary>
    public void restartGame(bool play = false) {
        if (isMatching()) {
            juggler.play(true);
        } else {
            juggler.quit();
            startGame(play);
        }
    }

    /// <summary>
    /// The popup is handed to the juggler before it is hidden, and the demo is then started as
    /// coming from a challenge.
    /// </summary>
    public void showPatterns(GameObject popup) {
        juggler.storePopup(popup);
        popup.SetActive(false);
        startDemo(true);
    }

    private void startGame(bool play = false) {
        commonStart(state);
        // Outside challenges play starts at once; in a challenge only when play is true.
        if (play || !isChallenge()) {
            juggler.play(true);
        }
    }

    /// <summary>
    /// Clears an active juggler before the demo starts so the demo does not inherit its state.
    /// </summary>
    public void startDemo(bool challenge) {
        backToChallenge = challenge;
        if (juggler.gameObject.activeSelf) {
            juggler.clear(true);
        }
        commonStart(GameState.SHOW_PATTERNS);
    }

    public void endDemo() {
        patternUI.SetActive(false);
        patternSelect.stopPattern();
        if (backToChallenge) {
            // Returns to LEVEL, or to END_GAME on the last level, with resume set, since
            // backToChallenge is true here.
            commonStart(level < numberOfLevels ? GameState.LEVEL : GameState.END_GAME, backToChallenge);
        } else {
            exitGame();
        }
    }

    /// <summary>
    /// Tries up to ten times to draw an index different from the current one. For example, with 4
    /// routines, current 1 and a draw of 7, 7 % 4 gives 3. With one routine every draw is 0, so the
    /// index stays. Balance is then turned on with a one-in-three chance, and only for routines
    /// with randomBalance.
    /// </summary>
    private void setRandomAchievement() {
        int newIndex = currentAchievementIndex;
        int attempts = 10;
        while (attempts-- > 0) {
            newIndex = GameManager.getRandomInt() % numberOfAchievements;
            if (newIndex != currentAchievementIndex) break;
        }
        currentAchievementIndex = newIndex;

        var achievement = getAchievement();
        achievement.balance = achievement.randomBalance &&
            (GameManager.getRandomInt() % 3 == 0);
    }

    public void exitGame() {
        referenceTransform.SetParent(null, false);

        patternParent.SetActive(false);

        // Losing all lives in a level restarts it from the first routine; leaving END_GAME resets
        // the streak and lives and picks a new routine.
        if (state == GameState.LEVEL && lives == 0) {
            currentAchievementIndex = 0;
        } else if (state == GameState.END_GAME) {
            currentStreak = 0;
            setLives (4);
            setRandomAchievement();
        }

        juggler.quit();
        circus.SetActive(false);
        practice.SetActive(false);
        RenderSettings.ambientLight = Color.white * 0.3f;

        itemSelect.resetMinMix();

        enableMenu(true);
    }

    /// <summary>
    /// Each time the menu is shown, the language is set up again and the menu labels are
    /// translated; disabling only hides menuUI.
    /// </summary>
    public void enableMenu(bool enable) {
        menuUI.SetActive(enable);
        if (enable) {
            a_sB.SetActive(a_s);
            cameraParent.SetActive (false);

            Language.init ();
            language = Language.getLanguage (Language.Languages.ENGLISH);

            challengeText.text = language.translate (Language.Strings.CHALLENGE);
            practiceText.text = language.translate (Language.Strings.PRACTICE);
            custumeText.text = language.translate (Language.Strings.COSTUME);
            patternText.text = language.translate (Language.Strings.SHOW_PATTERN);
            adsText.text = language.translate (Language.Strings.REMOVE_ADS);

            juggler.gameObject.SetActive(false);
            RenderSettings.ambientLight = Color.white * 0.3f;
            circus.SetActive(false);
            backButton.SetActive(false);
        }
    }

    /// <summary>
    /// The order here matters. state is stored before isChallenge and isBalancing read it, and
    /// currentCamera is chosen before any setCameraHeight call uses it. Challenges take the object
    /// count and height from the current routine, practice takes them from the selector and height
    /// UI, and the demo forces height 1.6 after initGame.
    /// </summary>
    private void commonStart(GameState state, bool resume = false) {
        cameraParent.SetActive (true);
        // Ads are initialized again here if the call made in activateGameServices has not
        // completed.
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize(GAME_ID, false);
        }
        GameManager.state = state;

        patternParent.SetActive(isChallenge() || state == GameState.PRACTICE);

        backButton.SetActive(true);
        // Uses the same condition as decreaseLives and getNext, so the label shows only while
        // lives can be lost.
        livesUI.SetActive(a_s && ((state == GameState.LEVEL && currentAchievementIndex > 0) ||
            (state == GameState.END_GAME && currentStreak > 0)));
        circus.SetActive(isChallenge());

        if (state == GameState.PRACTICE) {
            practice.SetActive(true);
            referenceTransform.SetParent(practice.transform, false);
        } else if (isChallenge()) {
            referenceTransform.SetParent(circus.transform, false);
        } else {
            referenceTransform.SetParent(null, false);
        }

        juggler.gameObject.SetActive(true);
        bool balancing = isBalancing();
        currentCamera = balancing ? ballCamera : juggler.jugglingCamera;

        int numberOfObjects = getNumberOfObjects();

        if (isChallenge()) {
            var achievement = getAchievement();
            numberOfObjects = achievement.numberOfObjects;
            // Club routines raise the item selector's minimum to 6; all others reset it to 0.
            this.itemSelect.min = achievement.type == JugglerObject.Type.CLUB ? 6 : 0;

            float height = achievement.height;
            juggler.setHeight(height);
            setCameraHeight(height);
        } else if (state == GameState.PRACTICE) {
            onHeightUIChanged();
        }

        setTime();

        var item = itemSelect.getSelectedItem();
        juggler.initGame(numberOfObjects, 
            item, 
            balancing, 
            state,
            resume);
        enableMenu(false);

        if (state == GameState.SHOW_PATTERNS) {
            juggler.setHeight(1.6f);
            setCameraHeight(1.6f);
            patternUI.SetActive(true);
            patternSelect.init();
        }
    }

    /// <summary>
    /// Practice and demo use their own speed sliders; challenges always run at normal speed.
    /// </summary>
    private void setTime() {
        if (state == GameState.PRACTICE) {
            onTimeChanged(timePractice);
        } else if (state == GameState.SHOW_PATTERNS) {
            onTimeChanged(timeDemo);
        } else {
            setTimeScale(1f);
        }
    }

    public void onConfigChanged() {
        juggler.onConfigChanged();
    }

    public void onHeightUIChanged() {
        setCameraHeight(juggler.getCameraHeight());
    }

    /// <summary>
    /// Does nothing unless the juggler has dynamic height. In practice the juggler follows the
    /// slider but the camera keeps its previous height. In challenges both use the routine height,
    /// and in other modes both use the slider.
    /// </summary>
    public void updateHeight() {
        if (!juggler.hasDynamicHeight()) {
            return;
        }

        float height = heightUISlider.value;
        if(isChallenge()) {    
            height = getAchievement().height;
        } else if (state == GameState.PRACTICE) {
            float oldheight = juggler.getCameraHeight();
            juggler.setHeight(height);
            setCameraHeight(oldheight);
            return;
        }
        juggler.setHeight(height);
        setCameraHeight(height);
    }

    public JugglerObject getItem(int index) {
        return itemSelect.getItem(index);
    }

    public void setCameraHeight(float height) {
        // currentCamera stays null until the first commonStart, and calls before that are ignored.
        if (currentCamera) {
            currentCamera.setHeight(height);
        }
    }

    private JuggleHand getHand(bool left) {
        return left ? juggler.leftHand : juggler.rightHand;
    }

    public void throwObjectLeft(int type) {
        juggler.leftHand.throwObject(type);
    }

    public void throwObjectRight(int type) {
        juggler.rightHand.throwObject(type);
    }

    public void balanceClub(bool left) {
        juggler.balanceClub(left);
    }

    public void spin() {
        juggler.pirouette(false);
    }

    public void touchUp(bool left) {
        getHand(left).touchUp();
    }

    public void doCatch() {
        juggler.doCatch();
    }

    public AchievementHandler getAchievement() {
        return currentAchievements[currentAchievementIndex];
    }

    public int getNumberOfRoutines() {
        return numberOfAchievements;
    }

    public int getRoutine() {
        return currentAchievementIndex + 1;
    }

    public static bool isChallenge() {
        return state == GameState.LEVEL || state == GameState.END_GAME;
    }

    /// <summary>
    /// In LEVEL this advances to the next routine and returns null after the last one, leaving the
    /// index on it. In END_GAME it picks a random routine, and in other states it returns the
    /// current one.
    /// </summary>
    public AchievementHandler getNextAchievement() {
        if (state == GameState.LEVEL) {
            if (currentAchievementIndex < numberOfAchievements - 1) {
                currentAchievementIndex++;
            } else {
                return null;
            }
        } else if (state == GameState.END_GAME) {
            setRandomAchievement();
        }
        return getAchievement();
    }

    /// <summary>
    /// On focus loss an open pattern demo is passed to back() first, then settings are saved.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (!focus) {
            if (patternUI.activeSelf) {
                back();
            }
            save();
        }
    }

    private void OnApplicationPause(bool pause) {
        if (pause) {
            if (patternUI.activeSelf) {
                back();
            }
            save();
        }
    }

    void OnApplicationQuit() {
        save();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            back();
        }
    }

    /// <summary>
    /// Popups always close. While the juggler plays, only a forced call goes further. The checks
    /// run from the innermost UI outward: costume, demo, settings, calibration, face editor, trick
    /// editor. From the menu the Android task is moved to the background instead of quitting, and
    /// in a running mode the game exits to the menu.
    /// </summary>
    public void back(bool force = false) {
        popup.gameObject.SetActive(false);
        info.gameObject.SetActive(false);
        if (!force && juggler.isPlaying()) {
            return;
        }
        if (juggler.customUI.activeSelf) {
            toggleCustomize();
        } else if (patternUI.activeSelf) {
            endDemo();
        } else if (settingsUI.activeSelf) {
            settingsUI.SetActive(false);
            buttons.SetActive(true);
            backButton.SetActive(false);
        } else if (calibrationUI.activeSelf) {
            toggleSettings();
            calibrationUI.SetActive(false);
        } else if (faceUI.activeSelf) {
            faceUI.SetActive(false);
            juggler.customUI.SetActive(true);
            faceCam.SetActive(false);
            juggler.transform.Find("CustomCamera").gameObject.SetActive(true);
        } else if (editorUI.activeSelf) {
            toggleEditor();
        } else if (menuUI.activeSelf) {
            var activity = getActivity();
            if (activity != null) {
                activity.Call<bool>("moveTaskToBack", true);
            }
        } else if (juggler.gameObject.activeSelf) {
            exitGame();
        }
    }

    /// <summary>
    /// Builds a plain-text ACTION_SEND intent with subject and link and opens the system chooser;
    /// does nothing when no activity is found.
    /// </summary>
    public void share() {
        var activity = getActivity();
        if (activity == null) {
            return;
        }

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Take a look at this game!");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "https://play.google.com/store/apps/details?id=com.tycanegaming.clownjugglemania");
        var chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        activity.Call("startActivity", chooser);
    }

    public void rate() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.tycanegaming.clownjugglemania");
    }

    /// <summary>
    /// Saves the editor, then copies the UI and game state into gameData. With a_s clear the
    /// routine is stored with the level as level * 1000 + index, so level 3 routine 2 is saved as
    /// 3002. With a_s set only the level is stored. Character option arrays are written by
    /// position, so their order must stay the same as in load().
    /// </summary>
    private void save() {
        editor.save();

        if (gameData == null) {
            gameData = new Version.GameData_v3();
        }
        gameData.nO = numberItems.getValue();
        gameData.tO = itemSelect.getValue();
        gameData.h = heightUISlider.value;
        gameData.cal = Calibration.getValue();
        for (int i = 0; i < characterOptionsClown.Length; ++i) {
            gameData.c0[i] = characterOptionsClown[i].getValue();
        }
        for (int i = 0; i < characterOptionsMale.Length; ++i) {
            gameData.c1[i] = characterOptionsMale[i].getValue();
        }
        for (int i = 0; i < characterOptionsFemale.Length; ++i) {
            gameData.c2[i] = characterOptionsFemale[i].getValue();
        }
        gameData.j = currentJuggler;
        gameData.b = balanceToggle.isOn;
        gameData.s = sound;
        gameData.l = a_s ? level : level * 1000 + currentAchievementIndex;
        gameData.maxS = maxStreak;
        gameData.n = a_s ? (int)Time.realtimeSinceStartup : Version.BUILD_ID;
        gameData.id = SystemInfo.deviceUniqueIdentifier;
        Storage.save(gameData, saveFile, versionFile);
    }

    /// <summary>
    /// Rebuilds state from the save file, or creates default data with sound and gpgs on when there
    /// is none. Values of 1000 and above in l are split back into level and routine, so 3002 gives
    /// level 3 and index 2; the index is set after setLevel, which would otherwise reset it. The
    /// SelectDress option of the female juggler is applied after the other female options. Finally
    /// the saved juggler index becomes the current juggler.
    /// </summary>
    private void load() {

         gameData = Storage.load(saveFile, versionFile);

        // Item selection is reset first so that a missing save still leaves item 0 selected.
        itemSelect.setValue(0);
        if (gameData != null) {
            maxStreak = gameData.maxS;
            itemSelect.setValue(gameData.tO);
            balanceToggle.isOn = gameData.b;
            
            Storage.isConsistent(gameData);
            int l = gameData.l;
            if (l >= 1000) {
                setLevel(l / 1000);
                currentAchievementIndex = l % 1000;
            } else {
                setLevel(gameData.l);
            }
        } else {
            gameData = new Version.GameData_v3();
            gameData.s = true;
            gameData.gpgs = true;
        }

        for(int i = 0; i < characterOptionsClown.Length; ++i) {
            characterOptionsClown[i].setValue(gameData.c0[i]);
        }
        for(int i = 0; i < characterOptionsMale.Length; ++i) {
            characterOptionsMale[i].setValue(gameData.c1[i]);
        }
        CharacterOption costume = null;
        int value = 0;
        for(int i = 0; i < characterOptionsFemale.Length; ++i) {
            if (characterOptionsFemale[i] is SelectDress) {
                value = gameData.c2[i];
                costume = characterOptionsFemale[i];
            } else {
                characterOptionsFemale[i].setValue(gameData.c2[i]);
            }
        }
        if (costume) {
            costume.setValue(value);
        }
        numberItems.setValue(Mathf.Max(gameData.nO, 2));
        Calibration.setValue(gameData.cal);

        setSound(gameData.s);
        currentJuggler = gameData.j;
        juggler = jugglers[currentJuggler];

    }
}
