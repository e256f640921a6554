using UnityEngine;
using System.Collections;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Handles animations and sounds.
/// </summary>
public class Juggler : MonoBehaviour, PopupDialog.Listener, TouchInput.Listener, AdHandler.Listener
{
	public float spinSpeed = 2.75f;
	/// <summary>
	/// Spins the juggler whenever true.
	/// </summary>
	[HideInInspector]
	public bool doPirouette = false;
	[HideInInspector]
	public bool isDoublePirouette = false;
	[HideInInspector]
	public float spinLerpPosition;
	public float adjustedHeight;
	public bool hasCustomThrowSupport = true;
	public float catchHeight;
	public float lookUpInPirouette = 0f;

	/// <summary>
	/// The balanced item on the chin.
	/// </summary>
	private bool isBalancingClub = false;

	private bool _lookAtClub = false;
	public bool lookAtClub
	{
		get { return _lookAtClub; }
		set 
		{ 
			// Turning this off also ends club balancing, so a new balance or pirouette can start.
			_lookAtClub = value;
			if (!value)
			{
				isBalancingClub = false;
			}
		}
	}

	private const int LEVEL_UP_START = 1;
	private const int LEVEL_UP_NEXT = 2;
	private const int LEVEL_UP_COMPLETED = 3;
	private const int TRY_AGAIN = 4;
	private const int LEVEL_UP_AD = 0;
	// Animation parameters
	private int WIN;
	private int RETRY;
	private int CRY;
	private int JUGGLE;
	private int RESET;
	private int FALL_BWD;
	private int FALL_FWD;
	private int CLAP;
	private int LAUGH;
	private int IN_AIR;
	private int IDLE;
	private int WIN_STATE;
	private int JUMP;

	public AnimationCurve throwSpeed;
	public AnimationCurve catchSpeed;
	public Tear leftTears;
	public Tear rightTears;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	private GameManager game;

	// UI elements:
	public GameObject customUI;
	public GameObject gameUI;
	public GameObject itemsUI;
	public GameObject gameSettingsUI;
	public GameObject customConfigUI;
	public GameObject buttonsUI;
	public PopupDialog popupPanel;
	public PopupDialog infoPanel;
	public GameObject catchButton;
	private StringBuilder infoString = new StringBuilder(100);
	private StringBuilder resultString = new StringBuilder(100);
	public Text catchesText;
	public GameObject modifierUI;
	public GameObject playButton;
	public GameObject restartButton;
	public GameObject watchAdButton;
	public GameObject handIcon;

	// Sounds
	public AudioClip completeSound;
	public AudioClip laughSound;
	public AudioClip ohSound;
	public AudioClip wooSound;
	public AudioClip startSound;
	public AudioClip throwSound;
	public AudioClip fallSound;
	public AudioClip clapSound;
	// Crowd
	public Crowd crowd;

	private AudioSource audioSource;

	public JuggleHand rightHand;
	public JuggleHand leftHand;
	public Transform ikPositions;
	public Transform ikBase;
	[HideInInspector]
	public Transform rightElbow;
	[HideInInspector]
	public Transform leftElbow;
	[HideInInspector]
	public Transform rightGrip;
	[HideInInspector]
	public Transform leftGrip;
	public Transform rightFoot;
	public Transform leftFoot;
	[HideInInspector]
	public GameObject spinLeftFoot;
	public Transform spinRightFoot;
	private Transform leftFootBalance;
	private Transform rightFootBalance;
	public CameraController jugglingCamera;
	[HideInInspector]
	public GameObject customCamera;

	private bool startLeft = true;
	private RaycastHit hitInfo = new RaycastHit();
	private bool pregame = true;
	private int catches;

	// Input
	TouchInput touchInput;
	KeyInput keyInput;

	/// <summary>
	/// Maximum number of objects is one extra, during balancing.
	/// </summary>
	const int MAX_NUM_BALLS = 9;
	/// <summary>
	/// Shared by every instance: slots 0..numberOfObjects-1 hold live items and later slots may
	/// still hold items from an earlier, larger set until destroyObjects clears them.
	/// </summary>
	private static JugglerObject[] objects = new JugglerObject[MAX_NUM_BALLS];
	/// <summary>
	/// Number of objects in the game.
	/// </summary>
	private static int numberOfObjects;
	private Quaternion startRotation;

	/// <summary>
	/// The selected item to juggle.
	/// </summary>
	public static JugglerObject throwObject;

	public BalancingObject balancingObject;
	private Transform ballTransform;
	private Rigidbody ballBody;
	private bool isBalancing;

	private bool finalCatch = false;

	private bool lerpBall = false;

	private Vector3 ballCurrentPos;
	private Quaternion ballCurrentRot;

	private float ballLerpPosition;
	[HideInInspector]
	public bool isStanding = false;
	public float ikWeightsFeet = 1;
	private float ikWeightSpeed = 4;
	[HideInInspector]
	public Vector3 balancePositionRight;
	[HideInInspector]
	public Vector3 balancePositionLeft;
	[HideInInspector]
	public Quaternion balanceRotationRight;
	[HideInInspector]
	public Quaternion balanceRotationLeft;

	private GameManager.GameState gameState;
	private Collider clap;

	public ConfigSelect configSelect;
	private ThrowConfig throwConfig;

	[HideInInspector]
	public float height;

	void Awake()
	{
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
		clap = GetComponent<Collider>();
		touchInput = GetComponent<TouchInput>();
		keyInput = GetComponent<KeyInput>();
		game = FindObjectOfType(typeof(GameManager)) as GameManager;

		// Animation variables
		WIN = Animator.StringToHash("Win");
		CRY = Animator.StringToHash("Cry");
		RETRY = Animator.StringToHash("Retry");
		JUGGLE = Animator.StringToHash("Juggle");
		RESET = Animator.StringToHash("Reset");
		FALL_BWD = Animator.StringToHash("FallBwd");
		FALL_FWD = Animator.StringToHash("FallFwd");
		CLAP = Animator.StringToHash("Clap");
		LAUGH = Animator.StringToHash("Laugh");
		IN_AIR = Animator.StringToHash("InAir");
		IDLE = Animator.StringToHash("Idle");
		WIN_STATE = Animator.StringToHash("Win");
		JUMP = Animator.StringToHash("Jump");

		ikBase = transform.Find("IK Base");
		// IK
		rightElbow = ikPositions.Find("IK/RightElbow");
		leftElbow = ikPositions.Find("IK/LeftElbow");

		// Balance items
		spinLeftFoot = new GameObject("SpinFoot");
		ballTransform = balancingObject.transform;
		rightFootBalance = ikPositions.Find("IK/RightFootBalance");
		leftFootBalance = ikPositions.Find("IK/LeftFootBalance");
		ballBody = balancingObject.GetComponent<Rigidbody>();

		jugglerTransform = transform;
		startRotation = jugglerTransform.localRotation;
	}

	void OnEnable()
	{
		// Update sound variables
		audioSource.mute = !GameManager.soundEnabled();
		ikPositions.parent = ikBase;
		ikPositions.localPosition = Vector3.zero;
		ikPositions.localRotation = Quaternion.identity;

		if (!customCamera)
		{
			customCamera = jugglerTransform.Find("CustomCamera").gameObject;
		}
	}
	
	#region Getters and setters
	/// <summary>
	/// Number of juggling objects.
	/// </summary>
	public int getNumberOfObjects()
	{
		return numberOfObjects;
	}

	/// <summary>
	/// Type of toss items juggled.
	/// </summary>
	public JugglerObject getItem()
	{
		return throwObject;
	}

	/// <summary>
	/// True if playing the balance modifier.
	/// </summary>
	public bool hasBall()
	{
		return isBalancing;
	}

	/// <summary>
	/// True if the jugglers feets are on the ground (plus short time after falling)
	/// </summary>
	public bool hasFallen()
	{
		return animator.GetBool(FALL_BWD) || animator.GetBool(FALL_FWD);
	}

	/// <summary>
	/// Lifts the ball and/or club when catching a low toss.
	/// </summary>
	/// <param name="left"></param>
	public void catchLow(bool left)
	{
		// The hands are swapped here: left picks the right hand.
		JuggleHand hand = left ? rightHand : leftHand;
		hand.catchLow();
	}
	#endregion
	
	/// <summary>
	/// Initializes the game mode.
	/// </summary>
	/// <param name="numberOfObjects"></param>
	/// <param name="throwObject"></param>
	/// <param name="isBalancing"></param>
	public void initGame(int numberOfObjects, JugglerObject throwObject, bool isBalancing, GameManager.GameState gameState, bool resume)
	{
		infoPanel.enableHelp(game.getLevel() > 1);
		setJugglerObject(throwObject, false);
		lerpBall = false;
		setNumberOfObjects(numberOfObjects);
		// No turning of balance ball
		this.isBalancing = isBalancing;
		this.gameState = gameState;
		catchButton.SetActive(false);
		itemsUI.SetActive(GameManager.isChallenge());
		catchesText.text = "Settings";
		customConfigUI.SetActive(hasCustomThrowSupport && !GameManager.a_s);
		gameSettingsUI.SetActive(gameState == GameManager.GameState.PRACTICE);
		if (gameState == GameManager.GameState.LEVEL) // mode 1
		{
			if (resume)
			{
				previousPopup.gameObject.SetActive(true);
				playButton.SetActive(previousPopup == infoPanel.gameObject);
				restartButton.SetActive(previousPopup == popupPanel.gameObject);
			}
			else
			{
				playButton.SetActive(true);
				achievement = game.getAchievement();
				string headline = string.Format(translate(Language.Strings.LEVEL_HEADLINE), game.getLevel(), game.getRoutine(), game.getNumberOfRoutines());
				infoPanel.show(null, LEVEL_UP_START, headline, achievement.description);
				StartCoroutine(showPanel(infoPanel));
			}
		}
		else if (gameState == GameManager.GameState.END_GAME) // mode 0
		{
			playButton.SetActive(true);
			achievement = game.getAchievement();
			infoPanel.show(null, LEVEL_UP_START, translate(Language.Strings.NEXT_CHALLENGE), achievement.description);
			StartCoroutine(showPanel(infoPanel));
		}
		else if (gameState != GameManager.GameState.SHOW_PATTERNS) // mode 2 and 3
		{
			playButton.SetActive(true);
		}
		if (GameManager.isChallenge())
		{
			crowd.init(this.isBalancing);
		}
		isStanding = true;
		balancingObject.gameObject.SetActive(isBalancing);
		resetPosition();
		showHand = gameState == GameManager.GameState.LEVEL && game.getLevel() == 1 && game.getRoutine() == 2;
		if (gameState == GameManager.GameState.PRACTICE && SystemInfo.deviceType == DeviceType.Handheld)
		{
			string eventName = "Practice";
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("Name", "level" + game.getLevel());
			Analytics.CustomEvent(eventName, param);
		}
	}

	/// <summary>
	/// Sets the ball to juggle.
	/// </summary>
	/// <param name='newThrowObject'>All nodes parented to it will be cloned in the game. A new set is created when the new object differs from the old one.</param>
	public void setJugglerObject(JugglerObject newThrowObject, bool reset)
	{
		// This must be set before throwObject is replaced. instantiateObjects reads it later to
		// decide whether to rebuild every clone.
		newObjects = throwObject != newThrowObject;
		if (newObjects)
		{
			destroyObjects(0);
		}
		throwObject = newThrowObject;

		onConfigChanged();
	}

	/// <summary>
	/// Must be called after the throw controls are visible on screen.
	/// </summary>
	public void onConfigChanged()
	{
		throwConfig = null;
		if (hasCustomThrowSupport && GameManager.state == GameManager.GameState.PRACTICE)
		{
			throwConfig = configSelect.getConfig();
		}
		throwObject.initTransforms(!hasCustomThrowSupport || configSelect.isDefaultConfig(throwConfig), throwConfig);
		leftHand.initObject(throwObject);
		rightHand.initObject(throwObject);
		rightHand.initMirrorTransforms();
		leftHand.resetPosition();
		rightHand.resetPosition();

		leftGrip = throwObject.leftGrip;
		rightGrip = throwObject.rightGrip;

		// Update height
		bool fixedHeight = throwConfig && !throwConfig.hasDynamicHeight();
		// A config without dynamic height locks the slider and takes the height from the config.
		game.heightUISlider.interactable = !fixedHeight;
		if (throwConfig)
		{
			if (fixedHeight)
			{
				float baseHeight = fixedHeight ? 0 : game.heightUISlider.value;
				float heightValue = throwConfig.getMaxHeight(baseHeight);
				game.heightUISlider.value = heightValue;
				setHeight(heightValue);
			}
			game.setCameraHeight(getCameraHeight());
		}
		else
		{
			game.updateHeight();
		}
	}

	/// <summary>
	/// Gets the height the camera should be located at, used on config change.
	/// </summary>
	/// <returns></returns>
	public float getCameraHeight()
	{
		if (!game) return 0;
		float heightValue = game.heightUISlider.value;
		if (throwConfig)
		{
			bool fixedHeight = throwConfig && !throwConfig.hasDynamicHeight();
			float baseHeight = fixedHeight ? 0 : game.heightUISlider.value;
			float configHeight = throwConfig.getMaxHeight(baseHeight);
			if (fixedHeight)
			{
				return configHeight;
			}
			else
			{
				// With a config that has dynamic height, the camera uses the higher of the slider
				// value and the config's maximum.
				return Mathf.Max(heightValue, configHeight);
			}
		}
		return heightValue;
	}

	// numberOfObjects
	/// <summary>
	/// Sets the number of objects to juggle. Maximum 9 objects is possible, that is 8 juggling and 1 balancing.
	/// </summary>
	public void setNumberOfObjects(int newNumberOfObjects)
	{
		clear();
		numberOfObjects = newNumberOfObjects;
		GameManager.trickHandler.init(numberOfObjects);
		GameManager.trickHandler.init(numberOfObjects - 1);
	}

	/// <summary>
	/// Returns true if height can change during a trick.
	/// </summary>
	public bool hasDynamicHeight()
	{
		return throwConfig == null || throwConfig.hasDynamicHeight();
	}

	/// <summary>
	/// Sets the height.
	/// </summary>
	public void setHeight(float height)
	{
		// The height is never set below MIN_Y, which is 1.4.
		this.height = Mathf.Max(height, MIN_Y);
	}

	/// <summary>
	/// Sets whether the juggler is standing.
	/// </summary>
	public void stand(int enable)
	{
		isStanding = enable != 0;
	}

	/// <summary>
	/// Instantiates the juggling balls / clubs, and prepares them to be juggled each time.
	/// Places them to be thrown.
	/// </summary>
	public void instantiateObjects()
	{
		// When the item type is unchanged, existing clones are reused and only slots at or above
		// the new count are destroyed; a new item type destroys every slot so all are recloned.
		int startIndex = newObjects ? 0 : numberOfObjects;
		destroyObjects(startIndex);
		for (int i = 0; i < numberOfObjects; i++)
		{
			if (!objects[i])
			{
				JugglerObject jo = Instantiate(throwObject);
				objects[i] = jo;
				// cache rigidbody
				objects[i].rb = jo.GetComponent<Rigidbody>();
				if (throwObject.type == JugglerObject.Type.BALL && throwObject.rotating)
				{
					objects[i].transform.rotation = Quaternion.Euler(GameManager.getRandomFloat() * 360f, GameManager.getRandomFloat() * 360f, GameManager.getRandomFloat() * 360f);
				}
			}
			// Reused clones may still be non-kinematic from the last fall, so physics is switched
			// off again before parenting them to a grip.
			objects[i].rb.isKinematic = true;
			objects[i].gameObject.SetActive(true);
			objects[i].enableCollider(false);
			// Even indexes start in the left hand when showing patterns or when startLeft is set,
			// otherwise odd indexes do. For example, three balls with startLeft give left 0 and 2,
			// right 1, so the left hand throws first.
			bool isLeftObject = i % 2 == (gameState == GameManager.GameState.SHOW_PATTERNS || startLeft ? 0 : 1);
			if (isLeftObject)
			{
				objects[i].transform.parent = leftGrip;
				leftHand.catchObject(objects[i], true);
			}
			else
			{
				objects[i].transform.parent = rightGrip;
				rightHand.catchObject(objects[i], true);
			}
		}
	}

	/// <summary>
	/// Destroys the objects.
	/// </summary>
	private void destroyObjects(int startIndex)
	{
		for (int i = startIndex; i < objects.Length; i++)
		{
			if (objects[i])
				DestroyImmediate(objects[i].gameObject);
		}
	}

	/// <summary>
	/// Prepares the game to start juggling.
	/// </summary>
	public void startJuggling()
	{
		isStanding = true;
		balancingObject.gameObject.SetActive(isBalancing);
		resetPosition();
		animator.SetBool(JUGGLE, true);
		// Custom throw support
		game.customThrows.parent = jugglerTransform;
		game.customThrows.localPosition = Vector3.zero;
	}
	public void enableJuggling(bool enable)
	{
		animator.SetBool(JUGGLE, enable);
	}

	public void enableRetry(bool enable)
	{
		animator.SetBool(RETRY, enable);
	}

	public void play(bool stopClip = true)
	{
		// Reset game values
		pregame = true;
		transform.parent.localRotation = Quaternion.identity;
		clear(stopClip);
		catchButton.SetActive(false);
		infoPanel.gameObject.SetActive(false);
		itemsUI.SetActive(false);
		gameSettingsUI.SetActive(false);
		gameUI.SetActive(gameState != GameManager.GameState.SHOW_PATTERNS);
		modifierUI.SetActive(throwObject.type == JugglerObject.Type.CLUB);
		// Animate catches faster.
		if (gameState != GameManager.GameState.SHOW_PATTERNS)
		{
			leftHand.setSpeed(4);
			rightHand.setSpeed(4);
		}
		startJuggling();
		catches = 0;
		instantiateObjects();
		enableInput(gameState != GameManager.GameState.SHOW_PATTERNS);
		game.updateHeight();
		resetPosition();
		if (isBalancing)
		{
			resetBallPosition();
			ballBody.isKinematic = false;
		}
	}

	private void resetBallPosition()
	{
		balancingObject.resetPosition();
		ikWeightsFeet = 1;
	}

	private Transform jugglerTransform;

	/// <summary>
	/// Resets the juggler and the hands to the start position, raised onto the ball when balancing.
	/// </summary>
	private void resetPosition()
	{
		jugglerTransform.localPosition = Vector3.zero;
		jugglerTransform.localRotation = startRotation;
		if (isBalancing)
		{
			// Balance modifier has different jump height
			jugglerTransform.Translate(0, BALL_HEIGHT, 0);
		}
		else
		{
			jugglerTransform.parent.localRotation = Quaternion.identity;
		}
		// Hands
		rightHand.initMirrorTransforms();
		leftHand.resetPosition();
		rightHand.resetPosition();
	}
		
	/// <summary>
	/// Gets the height of the curver after throw adjustments.
	/// </summary>
	/// <returns>The height.</returns>
	public float getAdjustedHeight()
	{
		return adjustedHeight;
	}
	
	/// <summary>
	/// Plays the start fanfare.
	/// </summary>
	public void playFanfare()
	{
		if (!audioSource)
		{
			audioSource = GetComponent<AudioSource>();
		}
		audioSource.pitch = Time.timeScale;
		audioSource.PlayOneShot(startSound);
	}
	
	const float MIN_Y = 1.4f;
	/// <summary>
	/// The height of the ball when starting to balance on the feet.
	/// </summary>
	private const float BALL_HEIGHT = 0.9774806f;

	public void quit()
	{
		for (int i = 0; i < numberOfObjects; i++)
		{
			if (objects [i])
				objects[i].gameObject.SetActive(false);
		}
		clear();
		infoPanel.enableHelp(false);
		itemsUI.SetActive(false);
		enableInput(false);
		gameSettingsUI.SetActive(false);
		gameUI.SetActive(false);
		numberOfObjects = 0;
		resetPosition();
		balancingObject.gameObject.SetActive(false);
		isBalancing = false; 
		animator.SetTrigger(RESET);
		animator.SetBool(JUGGLE, false);
		audioSource.Stop();
	}

	/// <summary>
	/// Show the popup panel, making it appear as placed on screen.
	/// </summary>
	/// <returns>The panel.</returns>
	/// <param name="popup">Popup.</param>
	private IEnumerator showPanel(PopupDialog popup)
	{
		Transform trf = popup.transform;
		GameObject go = popup.gameObject;
		// The panel is moved far off screen and toggled for a few frames so its layout is built
		// before resetPosition brings it back. It stays hidden if juggling has already started by
		// the last frame.
		trf.position += Vector3.one * 1000;
		go.SetActive(true);
		yield return null;
		go.SetActive(false);
		yield return null;
		go.SetActive(true);
		yield return null;
		go.SetActive(false);
		popup.resetPosition();
		yield return null;
		go.SetActive(!isJuggling());
	}

	private GameObject previousPopup;
	public void storePopup(GameObject popup)
	{
		previousPopup = popup;
	}

	private AchievementHandler achievement;
	private bool newObjects;
	private bool showHand;

	/// <summary>
	/// Clears all animator vars.
	/// </summary>
	public void clear(bool stopClip = true)
	{
		doPirouette = false;
		// A value of 1 marks any pirouette as finished.
		spinLerpPosition = 1;
		lookAtClub = false;
		handIcon.SetActive(false);
		playButton.SetActive(false);
		restartButton.SetActive(false);
		watchAdButton.SetActive(false);
		if (GameManager.isChallenge())
		{
			game.getAchievement().setDone(false);
		}
		
		lerpBall = false;
		isStanding = true;
		if (animator.gameObject.activeSelf)
		{
			animator.SetBool(WIN, false);
			animator.SetBool(FALL_BWD, false);
			animator.SetBool(FALL_FWD, false);
			animator.SetBool(RETRY, false);
			animator.SetBool(CRY, false);
			animator.SetBool(IN_AIR, false);
		}
		if (stopClip) audioSource.Stop();
		finalCatch = false;
		
		GameManager.trickHandler.clear();
		
		if (rightTears) // for practice there is no tears
		{
			rightTears.clear();
		}
		if (leftTears)
		{
			leftTears.clear();
		}
		leftHand.clear();
		rightHand.clear();
		catches = 0;
		clearInput();
		
		if (isBalancing)
		{
			resetBallPosition();
		}
	}
	
	/// <summary>
	/// Returnes true if all balls are catched.
	/// </summary>
	/// <returns>True if all balls are catched.</returns>
	private bool holdingAll()
	{
		return leftHand.getNbrObjects() + rightHand.getNbrObjects() == numberOfObjects;
	}
	
	/// <summary>
	/// True if the juggler is juggling right now.
	/// </summary>
	public bool isJuggling()
	{
		return animator.isActiveAndEnabled && animator.GetBool(JUGGLE);
	}

	/// <summary>
	/// True if the juggler is doing the clap trick.
	/// </summary>
	public bool isClapping()
	{
		return animator.GetBool(CLAP);
	}

	public void wohoo()
	{
		audioSource.pitch = Time.timeScale;
		audioSource.PlayOneShot(wooSound, 0.5f);
	}
	/// <summary>
	/// Ends the game for example if a ball falls to the ground.
	/// </summary>
	public void gameOver()
	{
		if (gameState == GameManager.GameState.SHOW_PATTERNS) return;
		if (!isJuggling()) return;
		if (showHand)
		{
			handIcon.SetActive(false);
		}
		lookAtClub = false;
		GameManager.trickHandler.clearSpot();
		// Animators
		bool fallen = hasFallen();
		if (isBalancing && !fallen)
		{
			// Lerp ball to start position
			ballBody.isKinematic = true;
			lerpBall = true;
			this.ballCurrentPos = ballTransform.localPosition;
			this.ballCurrentRot = ballTransform.localRotation;
			ballLerpPosition = 0;
		}
		animator.SetBool(JUGGLE, false);
		animator.SetBool(IN_AIR, false);
		// Input is disabled here as well, so it stays off even when gameOver is reached while a
		// call sequence is still in progress.
		enableInput(false); // prevent disable if called while in call sequence
		bool completed = false;
		bool holding = holdingAll(); 
		resultString.Length = 0;
		// High scores are recorded only for three or more items and at least one catch.
		if (numberOfObjects > 2 && catches > 0)
		{
			game.setHighscore(numberOfObjects, catches);
		}
		AchievementHandler.reportAchievements(catches, numberOfObjects, 5);
		if (GameManager.isChallenge())
		{
			// A challenge is won only when all items are held, the goal is met, and the catch
			// button is hidden. Completing while the button is still shown counts as a failure.
			completed = holding && isCompleted() && !catchButton.activeSelf;
			if (completed)
			{
				audioSource.pitch = Time.timeScale;
				audioSource.PlayOneShot(completeSound);
			}
			else
			{
				if (SystemInfo.deviceType == DeviceType.Handheld)
				{
					string eventName = "ChallengeFailed";
					Dictionary<string, object> param = new Dictionary<string, object>();
					param.Add("Attempt", 1);
					param.Add("Name", "level" + game.getLevel());
					Analytics.CustomEvent(eventName, param);
				}
				// turn back to custom throw UI
				itemsUI.SetActive(true);
				// A life is lost only when the player made at least one catch, so an immediate
				// drop does not cost a life.
				if (catches > 0)
				{
					game.decreaseLives();
				}
			}
		}
		bool challenge = GameManager.isChallenge();
		if (challenge && !holding)
		{
			crowd.fail();
		}
		if (completed)
		{
			animator.SetBool(WIN, true);
			if (challenge)
			{
				crowd.celebrate();
			}

			playButton.SetActive(true);
			
			AchievementHandler compAchiev = game.getAchievement();
			AchievementHandler next = game.getNextAchievement();
			if (next)
			{
				infoString.Length = 0;
				infoString.Append(compAchiev.getResult(catches)).Append("\n\n");
				infoString.Append(translate(Language.Strings.PRESS_BUTTON));
				if (gameState == GameManager.GameState.LEVEL)
				{
					infoString.Append(game.getRoutine()).Append('/').Append(game.getNumberOfRoutines());
				}
				else
				{
					int maxStreak = game.getMaxStreak();
					// The maximum streak is read before the increment, so a streak that beats the
					// old best is shown as a new longest streak.
					game.incStreak();
					int streak = game.getStreak();
					infoString.Append(streak + 1);
					if (maxStreak < streak)
					{
						infoString.Append(translate(Language.Strings.NEW_LONGEST_STREAK)).Append(streak);
					}
					else
					{
						infoString.Append(translate(Language.Strings.LONGEST_STREAK)).Append(maxStreak);
					}
				}
				infoPanel.enableHelp(false);
				infoPanel.show(null, LEVEL_UP_NEXT, translate(Language.Strings.WELL_DONE), infoString.ToString());
				StartCoroutine(showPanel(infoPanel));
	
			}
			else
			{
				infoString.Length = 0;
				infoString.Append(compAchiev.getResult(catches)).Append("\n\n");
				infoString.Append(string.Format(translate(Language.Strings.COMPLETED_LEVEL), game.getLevel())).Append(
							game.getLevelDescription());
				// DISABLE popup after done
				infoPanel.enableHelp(false);
				game.levelUp();
				infoPanel.show(null, LEVEL_UP_COMPLETED, translate(Language.Strings.CONGRATULATIONS), infoString.ToString());
				StartCoroutine(showPanel(infoPanel));
			}
		}
		else
		{
			// Failed
			if (!fallen && !holdingAll())
			{
				// Fewer than 10 catches makes the juggler cry, 10 or more makes it retry. Neither
				// is set after a fall or while every item is still held.
				if (catches < 10)
				{
					animator.SetBool(CRY, true);
				}
				else
				{
					animator.SetBool(RETRY, true);
				}
			}
			if (GameManager.isChallenge())
			{
				resultString.Append(achievement.getResult(catches));
				if (catchButton.activeSelf && !holding)
				{
					resultString.Append(translate(Language.Strings.SO_CLOSE));
				}
				if (gameState == GameManager.GameState.END_GAME)
				{
					// Show current streak
					resultString.Append(translate(Language.Strings.CURRENT_STREAK)).Append(game.getStreak()).Append(" (").Append(game.getMaxStreak()).Append(')');
				}
				// restart
				if (game.getNext())
				{
					resultString.Append(translate(Language.Strings.WATCH_AD));
					watchAdButton.SetActive(true);
				}
				else
				{
					restartButton.SetActive(true);
				}
				if (catches == 0)
				{
					resultString.Append(translate(Language.Strings.OOPS));
				}
				popupPanel.show(null, TRY_AGAIN, translate(Language.Strings.PLAY_AGAIN), resultString.ToString());
				StartCoroutine(showPanel(popupPanel));
				gameUI.SetActive(false);
			}
			else
			{
				catchesText.text = translate(Language.Strings.CATCHES) + catches;
				restartButton.SetActive(true);
			}
		}
		gameSettingsUI.SetActive(gameState == GameManager.GameState.PRACTICE);
		leftHand.setCatchAll(true);
		rightHand.setCatchAll(true);
	}

	/// <summary>
	/// Do one pirouette or two (if isDoublePirouette is true) while juggling when swiping down or up.
	/// </summary>
	public void pirouette(bool isDoublePirouette)
	{
		// A pirouette starts only while items are airborne, no hand is mid-throw, and no ball or
		// club balance or other spin is running.
		if (isBalancing || isBalancingClub || doPirouette || leftHand.isThrowing() || rightHand.isThrowing() 
		    || !inAir() || !isJuggling())
			return;
		if (GameManager.state != GameManager.GameState.SHOW_PATTERNS)
		{
			GameManager.trickHandler.pirouette(isDoublePirouette, numberOfObjects);
		}
		this.isDoublePirouette = isDoublePirouette;
		doPirouette = true;
		jugglerTransform.parent.localRotation = Quaternion.identity;
		spinLerpPosition = 0;
	}

	public bool inPirouette()
	{
		return doPirouette;
	}

	/// <summary>
	/// Starts the balance club sequence.
	/// </summary>
	public void balanceClub(bool left)
	{
		// Whether club balancing is allowed is read from the left hand only, and it applies to
		// both sides.
		if (!isJuggling() || throwObject.type != JugglerObject.Type.CLUB || !leftHand.balanceClub || isBalancingClub || doPirouette)
			return;
		JuggleHand hand = left ? leftHand : rightHand;
		if (!hand.balance()) return;
		isBalancingClub = true;
		animator.SetBool(IN_AIR, true);
		if (!catchButton.activeSelf && !GameManager.isChallenge())
		{
			catchButton.SetActive(true);
		}
		pregame = false;
		if (GameManager.state != GameManager.GameState.SHOW_PATTERNS)
		{
			GameManager.trickHandler.balance(numberOfObjects);
			evaluateTrick(left, TrickHandler.ThrowType.BALANCE);
		}
	}

	/// <summary>
	/// False when an item is caught and false when very close to the ground..
	/// </summary>
	public bool inAir()
	{
		return animator.isActiveAndEnabled && animator.GetBool(IN_AIR);
	}

	/// <summary>
	/// Clears the hands from all the items.
	/// </summary>
	/// <param name='force'>
	/// 0 for no movement at clear,
	/// > 0 for falling to the ground,
	/// < 0 for clapping.
	/// </param>
	public void clearHands(float force)
	{
		// A zero force clears only while juggling. A positive force clears only after a fall or
		// while in the win state. A negative force always clears.
		if ((force == 0 && !isJuggling())
		    || (force > 0 && !hasFallen() && animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WIN_STATE))
			return;
		for (int i = 0; i < numberOfObjects; i++)
		{
			Transform trf = objects [i].transform;
			Transform refTransform = GameManager.referenceTransform;
			// Items already under the reference transform are skipped, so a second call adds no
			// extra force to items that are already falling.
			if (trf.parent != refTransform)
			{
				trf.parent = refTransform;
				objects [i].rb.isKinematic = false;
				if (force > 0)
				{
					// The forward push is a random amount between -1 and 3, given MAX_FORCE 4 and
					// RAND_FORCE 1. The outward push grows with the item's index, so the items
					// scatter apart.
					objects [i].rb.AddForce(Vector3.forward * (MAX_FORCE * GameManager.getRandomFloat() - RAND_FORCE) + trf.localPosition * (i + GameManager.getRandomFloat()) * force / MAX_FORCE, ForceMode.VelocityChange);
					objects [i].rb.AddRelativeTorque(Vector3.back * 10 * GameManager.getRandomFloat(), ForceMode.VelocityChange);
				}
			}
		}
		leftHand.clear();
		rightHand.clear();
	}
	private const float MAX_FORCE = 4;
	private const float RAND_FORCE = 1;

	/// <summary>
	/// True to enable throw input and false to disable.
	/// </summary>
	public void enableInput(bool enable)
	{
		buttonsUI.SetActive(enable);
		keyInput.enabled = enable && !Input.touchSupported;
		touchInput.enabled = enable;
		if (!enable)
		{
			clearInput();
		}
	}

	public void clearInput()
	{
		clearInput(true);
		clearInput(false);
	}

	public void clearInput(bool left)
	{
		JuggleHand hand = left ? leftHand : rightHand;
		hand.touchUp();
		if (animator.gameObject.activeSelf)
		{
			animator.SetBool(CLAP, false);
		}
	}

	private bool handsEmpty()
	{
		return leftHand.isEmpty() && rightHand.isEmpty();
	}

	public int getRotations()
	{
		return getRotations(height);
	}

	public int getRotations(float h)
	{
		// Adding 0.25 rounds heights with a fraction of 0.75 or more up, and the result is never
		// below 1. For example, 1.8 gives 2, 1.7 gives 1 and 0.3 gives 1.
		return Mathf.Max((int) (h + 0.25f), 1);
	}

	/// <summary>
	/// Handles the input and returns true if the input originated from the re-throw area (the juggling area is unaffected)
	/// </summary>
	/// <param name="position"></param>
	/// <returns>True if the input is on the draw object, for catch trick</returns>
	public bool handleInput(Vector2 position)
	{
		// Touches in the top 55 pixels of the screen are ignored, so that strip never starts a
		// clap or rebalances the hands.
		if (position.y > Screen.height - 55)
		{
			return false;
		}
		if (!pregame && !handsEmpty())
		{
			return false;
		}
		if (!clap.Raycast(game.getRay(position), out hitInfo, 10))
			return false;
		if (pregame)
		{
			int l = leftHand.getNbrObjects();
			int r = rightHand.getNbrObjects();
			
			// Before the first throw, a tap on the juggler moves one item from the fuller hand to
			// the other and makes the other hand start. For example, with left 2 and right 1 the
			// right hand gets one and startLeft becomes false.
			if (l > r)
			{
				startLeft = false;
				rightHand.catchObject(leftHand.getFirstItem(), true);
			}
			else if (l < r)
			{
				startLeft = true;
				leftHand.catchObject(rightHand.getFirstItem(), true);
			}
		}
		else
		{
			doClap();
		}
		return true;
	}

	public void handleSwipe(TouchInput.SwipeEventType type)
	{
		switch (type)
		{
		case TouchInput.SwipeEventType.LEFT:
			balanceClub(true);
			break;
		case TouchInput.SwipeEventType.RIGHT:
			balanceClub(false);
			break;
		case TouchInput.SwipeEventType.DOWN:
			pirouette(false);
			break;
		case TouchInput.SwipeEventType.DOUBLE:
			pirouette(true);
			break;
		}
	}

	public void doCatch()
	{
		// Before the first throw nothing is in the air to be caught, so nothing would end the game.
		if (pregame) return;
		leftHand.setCatchAll(true);
		rightHand.setCatchAll(true);
		catchButton.SetActive(false);
		enableInput(false);
	}

	/// <summary>
	/// Handles input from swipe up, makes the face clap when doing the clap trick.
	/// </summary>
	public void doClap()
	{
		if (!handsEmpty())
		{
			return;
		}
		animator.SetBool(CLAP, true); // make up sound in animator
	}
	private void clapEvent(int skip)
	{
		audioSource.pitch = Time.timeScale;
		audioSource.PlayOneShot(clapSound);
		if (skip == 0)
		{
			GameManager.trickHandler.clap(numberOfObjects);
		}
	}

	void OnDisable()
	{
		if (infoPanel)
		{
			infoPanel.gameObject.SetActive(false);
		}
		// The static selection is cleared so the next setJugglerObject always sees a new object
		// and rebuilds every clone.
		throwObject = null;
	}

	/// <summary>
	/// Gets the juggling object height.
	/// </summary>
	public float getLookAtHeight()
	{
		float h = 1.6f;
		for (int i = 0; i < numberOfObjects; i++)
		{
			Rigidbody rb = objects[i].rb;
			if (!rb.isKinematic)
			{
				if (rb.velocity.y > 0)
				{
					// Rising items count by their target height and falling ones by their current
					// or target height, whichever is lower. Both are scaled by 0.9 and made
					// relative to the juggler, and the result is never below 1.6.
					h = Mathf.Max(h, objects[i].height * 0.9f - transform.position.y);
				}
				else
				{
					h = Mathf.Max(h, Mathf.Min(rb.position.y, objects[i].height) * 0.9f - transform.position.y);
				}
			}
		}
		return h;
	}

	void Update()
	{
		if (doPirouette)
		{
			updatePirouette();
		}
		else if (isBalancing)
		{
			updateBalance();
		}
	}

	private void updatePirouette()
	{
		float speed = spinSpeed;
		if (isDoublePirouette)
		{
			speed /= 2;
		}
		bool skip = false;
		if (isDoublePirouette && spinLerpPosition < 0.5f)
		{
			skip = true;
		}
		// A double pirouette runs at half speed, so both kinds take the same time while SmoothStep
		// maps progress 0..1 onto 720 or 360 degrees.
		spinLerpPosition += speed * Time.deltaTime; 
		float totalSpinAngle = isDoublePirouette ? 720 : 360;
		float currentSpinAngle = Mathf.SmoothStep(0, totalSpinAngle, spinLerpPosition);
		jugglerTransform.parent.localEulerAngles = Vector3.down * currentSpinAngle;
		// A double pirouette can stop at the halfway point, one full turn, once juggling has
		// ended. The skip flag was taken before the step, so it only triggers on the frame that
		// crosses 0.5.
		if (spinLerpPosition >= 1 || (skip && spinLerpPosition >= 0.5f && !isJuggling()))
		{
			jugglerTransform.parent.localRotation = Quaternion.identity;
			doPirouette = false;
		}
	}

	private void updateBalance()
	{
		if (lerpBall)
		{
			// The ball returns to its start in about a third of a second, since the lerp position
			// rises by 3 per second and is clamped at 1.
			ballLerpPosition = Mathf.Clamp01(ballLerpPosition + Time.deltaTime * 3); 
			ballTransform.localPosition = Vector3.Lerp(ballCurrentPos, balancingObject.startPos, ballLerpPosition);
			ballTransform.localRotation = Quaternion.Lerp(ballCurrentRot, Quaternion.identity, ballLerpPosition);
		}
		bool doingFeet = isStanding;
		if (isStanding)
		{
			int stateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
			doingFeet = !((stateHash == WIN_STATE || stateHash == JUMP) && hasFallen());
		}
		ikWeightsFeet = Mathf.Clamp01(ikWeightsFeet + ikWeightSpeed * Time.deltaTime * (doingFeet ? 1 : -1));
		if (lerpBall || isJuggling())
		{
			// The juggler shifts a quarter of the ball's x offset the other way and leans 35
			// degrees per unit of offset. For example, x = 0.2 shifts it by -0.05 and leans it 7
			// degrees.
			jugglerTransform.localPosition = Vector3.up * BALL_HEIGHT - (Vector3.right * ballTransform.localPosition.x / 4);
			jugglerTransform.rotation = startRotation * Quaternion.Euler(-Vector3.forward * ballTransform.localPosition.x * 35);
		}

		float minX = 0.05f;
		float amplification = 7.5f;

		// The foot blend starts once the ball moves more than 0.05 toward that side. Past that,
		// each unit counts 7.5 times; for example, x = -0.1 gives (0.1 - 0.05) * 7.5 = 0.375 for
		// the right foot. Vector3.Lerp and Quaternion.Lerp clamp the value to 0..1.
		balancePositionRight = Vector3.Lerp(rightFoot.position, rightFootBalance.position, (-ballTransform.localPosition.x - minX) * amplification);
		balanceRotationRight = Quaternion.Lerp(rightFoot.rotation, rightFootBalance.rotation, (-ballTransform.localPosition.x - minX) * amplification);

		balancePositionLeft = Vector3.Lerp(leftFoot.position, leftFootBalance.position, (ballTransform.localPosition.x - minX) * amplification);
		balanceRotationLeft = Quaternion.Lerp(leftFoot.rotation, leftFootBalance.rotation, (ballTransform.localPosition.x - minX) * amplification);
	}

	private void land()
	{
		audioSource.pitch = Time.timeScale;
		audioSource.PlayOneShot(fallSound);
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (!isBalancing) return;
		int stateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		if (isStanding)
		{
			animator.SetIKPosition(AvatarIKGoal.RightFoot, balancePositionRight);
			animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, ikWeightsFeet);
			animator.SetIKRotation(AvatarIKGoal.RightFoot, balanceRotationRight);
			animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, ikWeightsFeet);
			
			animator.SetIKPosition(AvatarIKGoal.LeftFoot, balancePositionLeft);
			animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, ikWeightsFeet);
			animator.SetIKRotation(AvatarIKGoal.LeftFoot, balanceRotationLeft);
			animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, ikWeightsFeet);
		}
		else if (stateHash == IDLE)
		{	
			// Once back in idle after a fall, standing is restored and foot IK resumes.
			isStanding = !hasFallen();
		}	
	}

	/// <summary>
	/// Gets the index of the juggled object which will hit the ground next time.
	/// </summary>
	/// <param name="left">Is true to collect the left falling object.</param>
	/// <returns>The index in objects.</returns>
	public int getMinY(bool left)
	{
		int index = -1;
		if (!inAir())
		{
			return -1;
		}
		float minY = float.MaxValue;
		for (int i = 0; i < numberOfObjects; i++)
		{
			Rigidbody rb = objects[i].rb;
			bool lowObject = objects[i].lastThrow && objects[i].lastThrow.low;
			if (!rb.isKinematic && !lowObject && objects[i].shouldCatch(left))
			{
				// Only falling items take part. The lowest centre of mass goes first, and low
				// throws are skipped.
				if (rb.velocity.y < 0)
				{
					if (minY > rb.worldCenterOfMass.y)
					{
						minY = rb.worldCenterOfMass.y;
						index = i;
					}
				}
			}
		}
		return index;
	}

	/// <summary>
	/// Is true if there are any items approaching the ground.
	/// </summary>
	/// <returns>The items.</returns>
	/// <param name="left">True if to catch left hand items, false otherwise.</param>
	public bool anyItems(bool left)
	{
		if (!isJuggling() || !animator.GetBool(IN_AIR))
		{
			return false;
		}
		for (int i = 0; i < numberOfObjects; i++)
		{
			Rigidbody rb = objects[i].rb;
			if (rb != null && !rb.isKinematic && objects [i].shouldCatch(left))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the object at the specified index.
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="index">Index.</param>
	public JugglerObject getObject(int index)
	{
		return objects[index];
	}

	/// <summary>
	/// Releases a juggling item from its hand, if it is in air.
	/// Throw sounds and animations are played.
	/// </summary>
	/// <param name="left">True to toss from left hand and false from right.</param>
	public bool release(bool left, TrickHandler.ThrowType type)
	{
		if (gameState != GameManager.GameState.SHOW_PATTERNS)
		{
			// Outside pattern display, throws are refused after the final catch and once juggling
			// has stopped.
			if (finalCatch || !isJuggling())
			{
				return false;
			}
		}
		if (showHand)
		{
			handIcon.SetActive(true);
		}
		if (configSelect.isDefaultConfig(throwConfig))
		{
			evaluateTrick(left, type);
		}
		// The in-air flag is set one frame later, so it comes after this frame's throw. Low throws
		// never set it.
		if (type != TrickHandler.ThrowType.LOW && !inAir())
		{
			StartCoroutine(setInAir());
		}
		if (!catchButton.activeSelf && !GameManager.isChallenge())
		{
			catchButton.SetActive(true);
		}
		pregame = false;
		return true;
	}
	
	/// <summary>
	/// Evaluates the trick.
	/// </summary>
	public void evaluateTrick(bool left, TrickHandler.ThrowType type)
	{
		if (gameState == GameManager.GameState.SHOW_PATTERNS) return;
		// If there is no achievement, 25 is used as the minimum catch count.
		int minCatches = 25;
		if (achievement)
		{
			minCatches = achievement.minimumCatches;
		}
		// While a club is balanced it is left out, so the trick handler is given one fewer juggled
		// item.
		int jugglingObjects = lookAtClub ? numberOfObjects - 1 : numberOfObjects;
		GameManager.trickHandler.evaluateTrick(jugglingObjects, left, type, minCatches, (left ? leftHand : rightHand).getFlats());
	}

	private IEnumerator setInAir()
	{
		yield return null;
		animator.SetBool(IN_AIR, true);
	}

	/// <summary>
	/// Applies the tilt torque to the balancing ball and starts the fall when it tilts too far.
	/// </summary>
	void FixedUpdate()
	{
		if (!isBalancing || ballBody.isKinematic || !isJuggling()) return;
		float torque = 0;
		if (SystemInfo.supportsAccelerometer) 
		{
			// Negate the sine to compensate for iPhone3GS and iPad (1. gen.) not being level in landscape.
			torque = -Mathf.Sin(Calibration.read());
		} 
		else
		{
			if (Input.GetKey(KeyCode.W))
			{
				torque = 0.5f;
			}
			if (Input.GetKey(KeyCode.I))
			{
				torque = -0.5f;
			}
		}
		ballBody.AddRelativeTorque(Vector3.forward * 10 * torque, ForceMode.Force);
		// Tilting past 17 degrees from vertical ends the balance game. FixedUpdate stops once the
		// fall has started, because gameOver sets the juggle flag to false.
		if (Vector3.Angle(ballTransform.up, Vector3.up) > 17)
		{
			startFall();
		}
	}

	/// <summary>
	/// Abort the balancing game, due to falling.
	/// </summary>
	private void startFall()
	{
		isStanding = false;
		audioSource.pitch = Time.timeScale;
		audioSource.PlayOneShot(ohSound, 0.5f);
		if (GameManager.isChallenge())
		{
			crowd.gasp();
		}
		int seed = GameManager.getRandomInt();
		// The fall direction comes from the parity of a random int, so for a negative int, seed %
		// 2 is -1 and that case falls backward.
		int direction = seed % 2 == 0 ? FALL_FWD : FALL_BWD;
		animator.SetBool(direction, true);
		animator.applyRootMotion = false;

		// The ball is kicked 2 units away on the side it already leans to.
		ballBody.AddForce((ballTransform.localPosition.x > 0 ? 2 : -2) * Vector3.right, ForceMode.VelocityChange);
		enableInput(false);
		gameOver();
	}
	
	/// <summary>
	/// Returns true if the juggler will catch the JugglingObject next in the parent.
	/// </summary>
	/// <param name="jo">The juggling object.</param>
	/// <param name="parent">The hand parent.</param>
	public bool willCatch(JugglerObject jo, Transform parent)
	{
		return !isClapping() && isJuggling() && ((parent == rightGrip && rightHand.willCatch(jo))
			|| (parent == leftGrip && leftHand.willCatch(jo)));
	}

	public bool isPlaying()
	{
		return animator && gameState != GameManager.GameState.SHOW_PATTERNS && (isBalancingClub || (animator.isActiveAndEnabled && animator.GetBool(IN_AIR)));
	}
	
	/// <summary>
	/// When a ball's at correct angles while balancing, catch function
	/// makes it juggleable again.
	/// </summary>
	public void catchObject(JugglerObject jo, Transform parent)
	{
		if (showHand)
		{
			handIcon.SetActive(false);
		}
		int rightObjects = rightHand.getNbrObjects();
		int leftObjects = leftHand.getNbrObjects();
		JuggleHand opponentHand;

		if (parent == leftGrip)
		{
			opponentHand = rightHand;
			leftHand.catchObject(jo, false);
		}
		else if (parent == rightGrip)
		{
			opponentHand = leftHand;
			rightHand.catchObject(jo, false);
		}
		else
		{
			return;
		}
		// A catch counts only with a single item or after both hands have emptied since the last
		// count, so the count goes up once per cycle rather than once per item.
		if (numberOfObjects == 1 || (leftHand.hasEmptied() && rightHand.hasEmptied()))
		{
			catches++;
			if (!configSelect.isDefaultConfig(throwConfig))
			{
				GameManager.trickHandler.showTrick(catches, 0, true);
			}
		}
		// Counts were taken before this catch, so this is true when the item just caught was the
		// last one still in the air.
		if (leftObjects + rightObjects == numberOfObjects - 1)
		{
			// One last ball to catch
			animator.SetBool(IN_AIR, false);
			// Because && binds tighter than ||, the condition reads: more than two items with all
			// held, or exactly two with the other hand not throwing, or one item caught with
			// Catch pressed or the challenge completed.
			if (numberOfObjects > 2 && holdingAll() 
			    || (numberOfObjects == 2 && !opponentHand.isThrowing()
			    || (numberOfObjects == 1 && (leftHand.getCatchAll() || isCompleted()))))
			{
				doCatch();
				gameOver();
			}
		}
		// Last catch
		else if (!leftHand.getCatchAll() && isCompleted())
		{
			// Change button to reset
			catchButton.SetActive(true);
		}
	}

	private bool isCompleted()
	{
		return GameManager.isChallenge() && (achievement.isDone() || achievement.checkCriteria(catches));
	}

	/// <summary>
	/// Sets the final catch, ignoring the balloon bug and other items left.
	/// </summary>
	public void setFinalCatch()
	{
		doCatch();
		finalCatch = true;
	}
	
	/// <summary>
	/// Laughs at the end of juggling if the user gets two points.
	/// </summary>
	private void laugh()
	{
		if (isJuggling()) return;
		animator.SetTrigger(LAUGH);
		audioSource.PlayOneShot(laughSound, 1);
	}

	/// <summary>
	/// Creates tears from the face if the user gets two points.
	/// </summary>
	private void cry()
	{
		if (isJuggling()) return;
		if (leftTears)
		{
			leftTears.cry();
		}
		if (rightTears)
		{
			rightTears.cry();
		}
	}

	private AdHandler.VideoType getVideoType()
	{
		return AdHandler.VideoType.VIDEO;
	}

	public void onPopupResult(int data, bool result)
	{
		if (gameState == GameManager.GameState.PRACTICE)
		{
			game.restartGame();
			return;
		}
		switch (data)
		{
		case TRY_AGAIN:
			// mode 0
			if (result)
			{
				if (game.getNext())
				{
					game.showAd(getVideoType(), this, LEVEL_UP_AD);
				}
				else if (throwObject != game.getSelectedItem())
				{
					game.restartGame();
				}
				else
				{
					play();
				}
			}
			else
			{
				game.exitGame();
			}
			break;
		case LEVEL_UP_START:
			// mode 1
			if (SystemInfo.deviceType == DeviceType.Handheld)
			{
				string eventName = "Challenge";
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("Attempt", 1);
				param.Add("Name", "level" + game.getLevel());
				Analytics.CustomEvent(eventName, param);
			}
			if (throwObject != game.getSelectedItem())
			{
				game.restartGame(false);
			}
			play(false);
			break;
		case LEVEL_UP_NEXT:
			// mode 0
			if (SystemInfo.deviceType == DeviceType.Handheld)
			{
				string eventName = "Challenge";
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("Attempt", 1);
				param.Add("Name", "level" + game.getLevel());
				Analytics.CustomEvent(eventName, param);
			}
			// Moving to the next challenge resets lives to 4, the same as a rewarded ad.
			game.setLives(4);
			game.restartGame(false);
			break;
		case LEVEL_UP_COMPLETED:
			// mode 1
			if (SystemInfo.deviceType == DeviceType.Handheld)
			{
				string eventName = "ChallengeCompleted";
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("name", "level" + game.getLevel());
				Analytics.CustomEvent(eventName, param);
			}
			game.restartGame(false);
			break;
		default:
			game.restartGame(false);
			break;
		}
	}

	public void onAddFinished(bool result, int clientData)
	{
		// Only the result of the ad shown for extra lives is handled here; other client data is
		// ignored.
		if (clientData == LEVEL_UP_AD)
		{
			if (result)
			{
				game.setLives(4);
				game.restartGame(false);
			}
			else
			{
				game.exitGame();
			}
		}
	}

	public string translate(Language.Strings s)
	{
		return GameManager.language.translate(s);
	}
}
