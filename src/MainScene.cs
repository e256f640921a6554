/*
 * Builds the whole game scene in code, in one pass. build creates the managers, stages, items,
 * levels, pattern demos, editor objects, the UI tree and three juggler rigs, then hands them to
 * GameManager and the other scripts and binds every button, toggle, slider and field to lambdas
 * that call into those scripts. Small helpers give each object a name and a parent, so the host's
 * lookups by name and the configs' pose paths can find them. rig, hand, item, config, customThrow,
 * level, routine and pattern build the structures that repeat. The private Shop joins each locked
 * costume item to a confirm dialog and a notice dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene Unity would load, built in code in its plainest working form: the objects that the
/// scripts' fields and lookups need, their fields wired as the inspector would and the UI bound as
/// the scene's persistent listeners would. Art is blank: empty objects, named clips and materials.
/// Positions are world metres; the juggler stands at the origin facing the camera (-z), its left
/// hand at +x.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// The steps run in a fixed order. The juggler rigs come near the end because their fields take
	/// UI panels that must already exist, and the costume options come last because options() hangs
	/// them under each rig's CustomCamera. Listeners are lambdas that run only when clicked, so
	/// they may capture objects filled in later, such as the jugglers array.
	/// </summary>
	public static void build()
	{
		// One object carries the game, ads, purchaser and credits. Shop.open compares getCredits()
		// with each locked item's cost, and the costs are 50 and 100.
		var manager = make("GameManager");
		var game = manager.AddComponent<GameManager>();
		manager.AddComponent<AdHandler>();
		var purchaser = manager.AddComponent<Purchaser>();
		// The RemoveAds button buys this same id.
		purchaser.nonConsumables = new[] { "full_game" };
		var credits = manager.AddComponent<CreditHandler>();
		credits.credits = 100;
		game.refTtransform = make("Reference").transform;

		// Tricks: the handler and its spot with one text per trick (the number's type is None)
		var trickHandler = add<TrickHandler>("TrickHandler");
		game.patternParent = make("Tricks");
		var spot = add<Spot>("Spot", game.patternParent.transform);
		spot.transform.position = new Vector3(0, 2.6f, 0);
		spot.timeToLive = 2;
		trickHandler.spot = spot;
		// The non-None texts are named by their enum value's ToString, so each trick's text object
		// carries its enum name.
		foreach (TrickHandler.TrickType type in Enum.GetValues(typeof(TrickHandler.TrickType)))
		{
			bool number = type == TrickHandler.TrickType.None;
			var text = add<TrickText>(number ? "Number" : type.ToString(), spot.transform);
			text.type = type;
			text.gameObject.AddComponent<TextMesh>().text = number ? "0" : TrickHandler.getTrick(type);
			if (number) spot.number = text;
		}

		// Cameras and stages
		var mainCamera = camera("Main Camera", make("Camera Rig").transform, 0, 1.5f, -5);
		game.cam = mainCamera.GetComponent<Camera>();
		game.ballCamera = camera("Ball Camera", null, 0, 2.5f, -6);
		// The face camera is created inactive. The Face button turns it on.
		game.faceCam = camera("Face Camera", null, 0, 1.6f, -1, false).gameObject;
		game.circus = make("CircusStage");
		var lights = add<MovingCamera>("Spotlights", game.circus.transform);
		lights.angleX = 10;
		lights.angleY = 20;
		lights.speed = .5f;
		make("Spotlight", lights.transform);
		var crowd = add<Crowd>("Crowd", game.circus.transform);
		crowd.gaspSound = audio(crowd.gameObject, "Gasp");
		for (int i = 1; i <= 3; i++)
		{
			var fan = add<Spectator>("Spectator" + i, crowd.transform);
			audio(fan.gameObject, "Applause");
			// Each spectator's fade curve goes from volume 1 at time 0 to volume 0 at time 1.
			fan.gameObject.AddComponent<AudioFade>().volumeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
		}
		game.practice = make("PracticeStage");
		var mirrorBall = add<AnimateTransform>("MirrorBall", game.practice.transform);
		mirrorBall.rotationSpeed = 1;
		mirrorBall.rotationVector = Vector3.up;
		// The ground is centred 0.5 m down and is 1 m tall, so its top face lies at y = 0 under a
		// 20 × 20 m floor.
		var ground = add<BoxCollider>("Ground");
		ground.tag = "Ground";
		ground.center = new Vector3(0, -.5f, 0);
		ground.size = new Vector3(20, 1, 20);
		audio(ground.gameObject, "Drop");
		// The trigger is centred at y = 6 with size 16, so it spans y from -2 to 14 and x and z
		// from -5 to 5.
		var bounds = add<BoxCollider>("Bounds");
		bounds.tag = "Finish";
		bounds.isTrigger = true;
		bounds.center = new Vector3(0, 6, 0);
		bounds.size = new Vector3(10, 16, 10);

		// Items: the carousel's originals (cloned for play) and their throw configs
		var configs = make("Configs").transform;
		var items = add<ItemSelectArrows>("ItemCarousel");
		game.itemSelect = items;
		add<Camera>("Item Camera", items.transform);
		// item also creates a ThrowConfig with the item's own name under Configs, and configPath
		// points at it.
		item("Ball", JugglerObject.Type.BALL, items.transform, configs);
		item("Ring", JugglerObject.Type.RING, items.transform, configs).rotating = true;
		var club = item("Club", JugglerObject.Type.CLUB, items.transform, configs);
		club.rotating = true;
		// The club's centre of mass is 0.1 m up the club.
		club.com = new Vector3(0, .1f, 0);

		// Challenge levels; the last is the endless challenge
		game.levelParent = make("Levels").transform;
		// Each level gets a maximum item count, a maximum height and a description. Each routine
		// demands 10 catches with 3 objects. When no trick is passed, the routine's tricks array
		// is empty.
		var level1 = level(game.levelParent, "Level 1", 3, 2f, "Three balls are yours!");
		routine(level1, "Catch 10 with three balls", 10);
		routine(level1, "Juggle a cascade of 10", 10, TrickHandler.TrickType.Cascade);
		var level2 = level(game.levelParent, "Level 2", 5, 2.5f, "Now the endless challenge.");
		routine(level2, "Juggle a shower of 10", 10, TrickHandler.TrickType.Shower);
		routine(level2, "Catch 10 with three balls, maybe on the ball", 10).randomBalance = true;

		// Pattern demos
		var patterns = add<PatternSelect>("PatternDemos");
		game.patternSelect = patterns;
		// In the cascade the right hand starts 0.375 s after the left, half the 0.75 s period, so
		// throws alternate evenly: left at 0, 0.75, 1.5 and right at 0.375, 1.125. In the shower
		// the right hand starts 1 s after the left with a 0.8 s period, and its throws are LOW
		// where the left's are CROSS.
		pattern(patterns.transform, "Cascade", 2f, .75f, .375f, Pattern.Event.CROSS, Pattern.Event.CROSS);
		pattern(patterns.transform, "Shower", 4f, .8f, 1f, Pattern.Event.CROSS, Pattern.Event.LOW);

		// The editor's 3D side: camera, preview line, drag plane, configs, templates, stored throws
		var editor = add<TrickEditor>("ThrowEditor");
		game.editor = editor;
		editor.offset = new Vector3(-.1f, 1.05f, -.334f);
		camera("Editor Camera", editor.transform, 0, 1.2f, -3);
		editor.throwLine = make("Throw Line", editor.transform, false);
		// The preview line has 20 points and starts hidden.
		editor.throwLine.AddComponent<LineRenderer>().positionCount = 20;
		// The drag plane is 3 × 3 m and 2 cm thick, centred at z = -0.334. That is the same depth
		// as editor.offset and every customThrow pivot.
		var plane = add<BoxCollider>("Drag Plane", editor.transform);
		plane.isTrigger = true;
		plane.center = new Vector3(0, 1.2f, -.334f);
		plane.size = new Vector3(3, 3, .02f);
		editor.coll = plane;
		editor.throwConfigs = make("Throw Configs", editor.transform).transform;
		config("Custom", editor.throwConfigs);
		// The template sits directly under ThrowEditor, not under Throw Configs, which holds only
		// the configs themselves ("Custom" here).
		editor.configTemplate = config("Config Template", editor.transform);
		editor.customTemplate = customThrow("Throw Template", editor.transform, 0, false, true, 0, .25f, 1f, -.15f, 1.1f);
		// Editor and game share one container for stored throws.
		editor.customContainer = game.customThrows = make("Custom Throws").transform;
		// The stored throws have ids 3, 4 and 5, and the template has id 0. HighCross uses
		// different hands, so its Catch pose sits at x = -0.25, the mirror of endX 0.25.
		customThrow("HighCross", game.customThrows, 3, false, false, 1f, .25f, 1f, -.15f, 1.1f);
		customThrow("WideSame", game.customThrows, 4, true, true, 0, -.35f, 1f, -.3f, 1.1f);
		customThrow("QuickPass", game.customThrows, 5, false, true, 0, .3f, 1.05f, -.1f, 1.05f);

		// One inactive tear effect is shared by both eyes of all three jugglers.
		var tearEffect = make("Tear Effect", null, false);

		// UI
		var canvas = add<Canvas>("Canvas").transform;
		game.menuUI = make("Menu", canvas);
		game.buttons = make("Buttons", game.menuUI.transform);
		var b = game.buttons.transform;
		// Each label is an empty "Label" text under its button, returned for the game to fill in.
		game.challengeText = label(button("Challenge", b, game.startShow));
		game.practiceText = label(button("Practice", b, game.startPractice));
		game.custumeText = label(button("Costume", b, game.toggleCustomize));
		game.patternText = label(button("Patterns", b, () => game.startDemo(false)));
		game.a_sB = button("RemoveAds", b, () => purchaser.BuyNonConsumable("full_game"));
		game.adsText = label(game.a_sB);
		button("Editor", b, game.toggleEditor);
		button("Settings", b, game.toggleSettings);
		button("Leaderboard", b, game.showLeaderBoard);
		button("Achievements", b, game.showAchievements);
		button("Share", b, game.share);
		button("Rate", b, game.rate);
		game.settingsUI = make("SettingsScreen", game.menuUI.transform);
		var s = game.settingsUI.transform;
		// Both toggles start on. isOn is set before the listener is added, so the starting value
		// calls nothing. Both listeners ignore the new value and just call the game's toggle
		// methods.
		game.soundToggle = toggle("Sound", s, true, on => game.toggleSound());
		game.gpgsToggle = toggle("SignIn", s, true, on => game.toggleGpgs());
		button("Calibrate", s, game.calibrate);
		button("Restore", s, purchaser.RestorePurchases);
		// The drag slider runs 0–100 and starts at 80. It has no listener; each juggler's
		// TouchInput receives it later.
		var dragSensitivity = slider("Drag", s, 0, 100, 80);
		game.info = dialog("Notice", game.menuUI.transform);
		// The Notice dialog's helpButton is a plain object, not a Button.
		game.info.helpButton = make("NoHelp", game.info.transform);
		button("OK", game.info.transform, () => game.info.onResult(true));

		// The calibration screen starts inactive. Store calls the calibration's own store method.
		game.calibration = add<Calibration>("CalibrationScreen", canvas, false);
		game.calibrationUI = game.calibration.gameObject;
		game.calibration.sphere = make("Sphere", game.calibration.transform).transform;
		button("Store", game.calibration.transform, game.calibration.store);

		// Costume: shared controls; each juggler's options live under its CustomCamera
		var jugglers = new Juggler[3];
		var costume = make("Costume", canvas, false);
		var c = costume.transform;
		game.faceUI = make("FaceScreen", canvas, false);
		button("Close", game.faceUI.transform, () => game.back(false));
		button("PrevJuggler", c, game.prevJuggler);
		button("NextJuggler", c, game.nextJuggler);
		// The listeners run in argument order: show the face screen, hide the costume panel,
		// enable the face camera, then hide every juggler's CustomCamera.
		button("Face", c, () => game.faceUI.SetActive(true), () => costume.SetActive(false), () => game.faceCam.SetActive(true),
			() => { foreach (var j in jugglers) j.transform.Find("CustomCamera").gameObject.SetActive(false); });
		button("Done", c, game.toggleCustomize);
		// Shop is a plain object, not a component. It stays alive through the listener lambdas
		// that capture it.
		var shop = new Shop();
		shop.credits = credits;
		// Each locked item is a button showing "50 credits" or "100 credits". Shop.onPurchased
		// later writes "unlocked" into that Price text, the item's only Text.
		foreach (var (name, cost) in new[] { ("GoldNose", 50), ("Crown", 100) })
		{
			var locked = add<LockedItem>(name, c);
			locked.cost = cost;
			locked.creditHandler = credits;
			locked.gameObject.AddComponent<Button>().onClick.AddListener(() => shop.open(locked));
			text("Price", locked.transform, cost + " credits");
		}
		shop.confirm = dialog("Confirm", c, false);
		// Yes reports true to the confirm and then shows the notice. The notice's Okay button goes
		// through Shop.ok.
		button("Yes", shop.confirm.transform, () => shop.confirm.onResult(true), () => shop.notice.gameObject.SetActive(true));
		button("No", shop.confirm.transform, () => shop.confirm.onResult(false));
		shop.notice = dialog("Told", c, false);
		button("Okay", shop.notice.transform, shop.ok);
		// The search includes inactive objects, so every LockedItem under the costume panel, shown
		// or not, gets both dialogs.
		foreach (var locked in c.GetComponentsInChildren<LockedItem>(true))
		{
			locked.popup = shop.confirm;
			locked.info = shop.notice;
		}

		// In game: controls, practice settings, challenge dialogs
		var hud = make("Game", canvas).transform;
		var gameUI = make("Controls", hud);
		var buttonsUI = make("Throws", gameUI.transform, false);
		var t = buttonsUI.transform;
		// the screen's left buttons throw with the juggler's right hand, as A S D do
		button("RightSame", t, () => game.throwObjectRight(2), () => game.touchUp(false));
		button("RightCross", t, () => game.throwObjectRight(1), () => game.touchUp(false));
		button("RightLow", t, () => game.throwObjectRight(0), () => game.touchUp(false));
		button("LeftCross", t, () => game.throwObjectLeft(1), () => game.touchUp(true));
		button("LeftLow", t, () => game.throwObjectLeft(0), () => game.touchUp(true));
		button("LeftSame", t, () => game.throwObjectLeft(2), () => game.touchUp(true));
		button("Spin", t, game.spin);
		// The Catch button starts hidden.
		var catchButton = button("Catch", gameUI.transform, game.doCatch);
		catchButton.SetActive(false);
		var modifierUI = make("Clubs", gameUI.transform, false);
		// Clicking Flats calls its toggle method. The "on" and "off" texts are the images it
		// switches between.
		var flats = add<MyToggle>("Flats", modifierUI.transform);
		flats.gameObject.AddComponent<Button>().onClick.AddListener(flats.toggle);
		flats.onImage = text("FlatsOn", flats.transform, "on").gameObject;
		flats.offImage = text("FlatsOff", flats.transform, "off").gameObject;
		button("BalanceLeft", modifierUI.transform, () => game.balanceClub(true));
		button("BalanceRight", modifierUI.transform, () => game.balanceClub(false));
		var handIcon = make("HandIcon", gameUI.transform, false);

		var settings = make("PracticeSettings", hud);
		var p = settings.transform;
		var catchesText = text("Title", p);
		// The item count cannot go below 1. Less and More step it through previous and next.
		game.numberItems = add<SelectValue>("ItemCount", p);
		game.numberItems.min = 1;
		text("Number", game.numberItems.transform);
		button("Less", p, game.numberItems.previous);
		button("More", p, game.numberItems.next);
		button("PrevItem", p, items.previous);
		button("NextItem", p, items.next);
		// Height runs 1.4–4.5 and starts at 1.6. The speed slider runs 0.25–1 and starts at 1.
		game.heightUISlider = slider("Height", p, 1.4f, 4.5f, 1.6f, v => game.updateHeight());
		game.timePractice = slider("Speed", p, .25f, 1, 1, null);
		var speedText = add<SliderText>("SpeedValue", game.timePractice.transform);
		speedText.gameObject.AddComponent<Text>();
		// The two listeners run in this order: the game adjusts its time first, and then the speed
		// text updates.
		game.timePractice.onValueChanged.AddListener(v => game.onTimeChanged(game.timePractice));
		game.timePractice.onValueChanged.AddListener(v => speedText.onValueChanged());
		game.balanceToggle = toggle("Balance", p, false, null);
		var customConfigUI = make("CustomConfig", p, false);
		var configSelect = add<ConfigSelect>("Config", customConfigUI.transform);
		configSelect.dropdown = configSelect.gameObject.AddComponent<Dropdown>();
		configSelect.dropdown.onValueChanged.AddListener(v => game.onConfigChanged());
		configSelect.throwConfigs = editor.throwConfigs;

		var itemsUI = make("ItemChoice", hud, false);
		button("PrevProp", itemsUI.transform, items.previous);
		button("NextProp", itemsUI.transform, items.next);
		game.livesUI = text("Lives", game.circus.transform, "x 4").gameObject;	// on the circus stage: hidden with it at the menu; setLives finds the text while hidden
		game.livesUI.SetActive(false);
		var info = dialog("Info", hud, false);
		info.helpButton = button("Help", info.transform, () => game.showPatterns(info.gameObject));
		var progress = add<Progress>("Progress", info.transform);
		// The Completed toggle is only a display; it is not interactable.
		toggle("Completed", progress.transform, false, null).interactable = false;
		game.popup = dialog("Popup", hud);
		var popup = game.popup;
		popup.helpButton = button("Tips", popup.transform, () => game.showPatterns(popup.gameObject));
		button("Quit", popup.transform, () => popup.onResult(false));
		// Play answers the info dialog. Restart and WatchAd both send true to the same popup, so
		// onResult alone cannot tell them apart.
		var playButton = button("Play", hud, () => info.onResult(true));
		var restartButton = button("Restart", hud, () => popup.onResult(true));
		var watchAdButton = button("WatchAd", hud, () => popup.onResult(true));

		// Pattern demos: the menu and the hints shown as the demo throws
		game.patternUI = make("PatternScreen", canvas, false);
		var patternMenu = make("PatternMenu", game.patternUI.transform);
		patterns.menuUI = patternMenu;
		// The pattern dropdown has no listener. Start and Replay both call startPattern.
		patterns.patternDropdown = dropdown("Pattern", patternMenu.transform, null);
		button("Start", patternMenu.transform, patterns.startPattern);
		patterns.restartButton = button("Replay", patternMenu.transform, patterns.startPattern);
		game.timeDemo = slider("DemoSpeed", patternMenu.transform, .25f, 1, 1, null);
		game.timeDemo.onValueChanged.AddListener(v => game.onTimeChanged(game.timeDemo));
		patterns.gameUI = make("PatternPlay", game.patternUI.transform, false);
		var h = patterns.gameUI.transform;
		// The hints start hidden.
		patterns.leftSame = hint("LeftSameHint", h, "left: same");
		patterns.leftCross = hint("LeftCrossHint", h, "left: cross");
		patterns.leftLow = hint("LeftLowHint", h, "left: low");
		patterns.rightSame = hint("RightSameHint", h, "right: same");
		patterns.rightCross = hint("RightCrossHint", h, "right: cross");
		patterns.rightLow = hint("RightLowHint", h, "right: low");
		patterns.hand = hint("TapHint", h, "tap");
		patterns.swipeDown = hint("SwipeHint", h, "swipe down");
		patterns.swipeDownDouble = hint("DoubleSwipeHint", h, "swipe down twice");
		patterns.swipeLeft = hint("SideSwipeHint", h, "swipe to the side");

		// Editor UI: one panel per step of TrickEditor's select (menu, throw, catch, idle, hold)
		game.editorUI = make("EditorScreen", canvas);
		// select.choices keep the order menu, throw, catch, idle, hold. Each step's button calls
		// select.next to move to the next panel.
		var select = editor.select = game.editorUI.AddComponent<SelectObject>();
		var m = make("EditMenu", game.editorUI.transform).transform;
		editor.throwConfig = dropdown("Configs", m, v => editor.onConfigChanged());
		// The name fields are created inactive, as input() always does.
		editor.configName = input("ConfigName", m, v => editor.setConfigName());
		button("AddConfig", m, editor.addConfig);
		button("RenameConfig", m, editor.renameConfig);
		// The editor keeps the Button component, not the object.
		editor.removeConfigButton = button("RemoveConfig", m, editor.removeConfig).GetComponent<Button>();
		button("ResetConfig", m, editor.resetConfig);
		editor.throwTop = dropdown("Top", m, v => editor.onThrowChanged(editor.throwTop));
		editor.throwCenter = dropdown("Center", m, v => editor.onThrowChanged(editor.throwCenter));
		editor.throwBottom = dropdown("Bottom", m, v => editor.onThrowChanged(editor.throwBottom));
		editor.selectedThrow = dropdown("Throws", m, null);
		editor.throwName = input("ThrowName", m, v => editor.setThrowName());
		button("AddThrow", m, editor.addThrow);
		button("EditThrow", m, editor.editThrow);
		button("RenameThrow", m, editor.renameThrow);
		editor.removeThrowButton = button("RemoveThrow", m, editor.removeThrow).GetComponent<Button>();
		var throwStep = make("EditThrow", game.editorUI.transform, false);
		button("ToCatch", throwStep.transform, select.next);
		var catchStep = make("EditCatch", game.editorUI.transform, false);
		editor.same = toggle("Same", catchStep.transform, false, on => editor.toggleCatchWithSame());
		editor.dynamicHeight = toggle("Dynamic", catchStep.transform, true, on => editor.onDynamicChanged());
		// The throw height slider runs 1.2–4.5 m and starts at 2.
		editor.heightSlider = slider("ThrowHeight", catchStep.transform, 1.2f, 4.5f, 2f, v => editor.onThrowChanged());
		button("ToIdle", catchStep.transform, select.next);
		var idleStep = make("EditIdle", game.editorUI.transform, false);
		button("ToHold", idleStep.transform, select.next);
		var holdStep = make("EditHold", game.editorUI.transform, false);
		// Save stores the throw and then returns select to TrickEditor.MENU.
		button("Save", holdStep.transform, editor.store, () => select.setValue(TrickEditor.MENU));
		select.choices = new[] { m.gameObject, throwStep, catchStep, idleStep, holdStep };

		game.backButton = button("Back", canvas, () => game.back(false));

		// The jugglers; the third has no custom throw support
		var clown = jugglers[0] = rig("Clown", true, tearEffect);
		var male = jugglers[1] = rig("Male", true, tearEffect);
		var female = jugglers[2] = rig("Female", false, tearEffect);
		game.jugglers = jugglers;
		// All three jugglers share the same UI objects, crowd, main camera and config select.
		foreach (var j in jugglers)
		{
			j.customUI = costume;
			j.gameUI = gameUI;
			j.itemsUI = itemsUI;
			j.gameSettingsUI = settings;
			j.customConfigUI = customConfigUI;
			j.buttonsUI = buttonsUI;
			j.popupPanel = popup;
			j.infoPanel = info;
			j.catchButton = catchButton;
			j.catchesText = catchesText;
			j.modifierUI = modifierUI;
			j.playButton = playButton;
			j.restartButton = restartButton;
			j.watchAdButton = watchAdButton;
			j.handIcon = handIcon;
			j.crowd = crowd;
			j.jugglingCamera = mainCamera;
			j.configSelect = configSelect;
			j.GetComponent<TouchInput>().dragSensitivity = dragSensitivity;
			// Both hands of a juggler share the one Flats toggle.
			j.leftHand.flats = j.rightHand.flats = flats;
		}

		// Costumes: one option of each kind between the three jugglers
		var o = options(clown);
		var hair = option<SelectMaterial>("Hair", o);
		hair.target = part("Wig", clown.transform);
		// The wig shows Red first. lastIndex 2 is the index of the last of the three materials.
		hair.choices = materials(hair.target, "Red", "Green", "Blue");
		hair.lastIndex = 2;
		var head = make("Head", clown.transform).transform;
		var hat = option<SelectObject>("Hat", o);
		// Only NoHat starts shown. All three hats are unparented until SetParent attaches them to
		// Head.
		hat.choices = new[] { prop("NoHat", head, true), prop("ConeHat", head, false), prop("TopHat", head, false) };
		var extras = option<SelectBinary>("Extras", o);
		extras.choices = new[] { part("Glasses", clown.transform), part("Bowtie", clown.transform) };
		game.characterOptionsClown = new CharacterOption[] { hair, hat, extras };

		o = options(male);
		var shirt = option<SelectMulti>("Shirt", o);
		shirt.materials = new[] { garment("Shirt", male, true), garment("Vest", male, false) };
		var skin = option<SelectForAll>("Skin", o);
		// One Skin option drives both the face and the hands, each with Light, Tan and Dark.
		skin.children = new CharacterOption[] { garment("Face", male, true, "Light", "Tan", "Dark"), garment("Hands", male, true, "Light", "Tan", "Dark") };
		game.characterOptionsMale = new CharacterOption[] { shirt, skin };

		o = options(female);
		var dress = option<SelectDress>("Dress", o);
		var skirt = option<SelectMulti>("Bottom", o);
		dress.materials = new[] { garment("Blouse", female, true), garment("Dress", female, false) };
		// dressIndex 1 is the Dress garment; Blouse is index 0.
		dress.dressIndex = 1;
		dress.bottomSelect = skirt;
		skirt.materials = new[] { garment("Skirt", female, true), garment("Trousers", female, false) };
		game.characterOptionsFemale = new CharacterOption[] { dress, skirt };
	}

	/// <summary>
	/// A juggler rig: the parent (turned for pirouettes), the juggler with its animator, hands,
	/// bones, IK poses, cameras, tears and balancing ball. Inactive until the game shows it.
	/// </summary>
	static Juggler rig(string name, bool customThrows, GameObject tearEffect)
	{
		var parent = make(name + "Rig").transform;
		var j = add<Juggler>(name, parent, false);
		var jt = j.transform;
		// Rotating the juggler's own transform also turns its children. place() sets world
		// positions, though, so the coordinates below do not follow this turn.
		jt.localRotation = Quaternion.Euler(0, 90, 0);	// local +x faces the camera, local +z is the left
		j.hasCustomThrowSupport = customThrows;
		j.catchHeight = 1;
		// Both speed curves stay at 1 over the whole range.
		j.throwSpeed = j.catchSpeed = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
		var animator = j.gameObject.AddComponent<Animator>();
		animator.addState(0, "FallFwd", "FallFwd");
		animator.addState(0, "FallBwd", "FallBwd");
		animator.addState(0, "Win", "Win");
		animator.addState(0, "Juggle", "Juggle", new JugglingState());
		animator.addState(4, "Clap", "Clap");
		animator.addEvent("Clap", .15f, "clapEvent", 0);
		foreach (var fall in new[] { "FallFwd", "FallBwd" })
		{
			// Both fall states get the same pair of events: clearHands at 0.4 with 1f, then land
			// at 0.8.
			animator.addEvent(fall, .4f, "clearHands", 1f);
			animator.addEvent(fall, .8f, "land", null);
		}
		animator.addEvent("Cry", .5f, "cry", null);
		animator.addEvent("Retry", .5f, "laugh", null);
		animator.addEvent("Win", .3f, "wohoo", null);
		audio(j.gameObject, null);
		// The trigger is centred at 1.5 m and is 3 m tall, so it covers the body from the floor to
		// y = 3.
		var tap = j.gameObject.AddComponent<BoxCollider>();
		tap.isTrigger = true;
		tap.center = new Vector3(0, 1.5f, 0);
		tap.size = new Vector3(1, 3, 1);
		j.gameObject.AddComponent<TouchInput>();
		j.gameObject.AddComponent<KeyInput>();
		j.completeSound = new AudioClip("Complete");
		j.laughSound = new AudioClip("Laugh");
		j.ohSound = new AudioClip("Oh");
		j.wooSound = new AudioClip("Woo");
		j.startSound = new AudioClip("Fanfare");
		j.throwSound = new AudioClip("Throw");
		j.fallSound = new AudioClip("Fall");
		j.clapSound = new AudioClip("Clap");

		// IK poses of the right hand (mirrored for the left); ThrowConfigs name them by path
		var ik = j.ikPositions = make("IK Positions", make("IK Base", jt).transform).transform;
		var ikDir = make("IK", ik).transform;
		// The right side is at -x because the left hand is at +x.
		place("RightElbow", ikDir, -.35f, .8f, -.1f);
		place("LeftElbow", ikDir, .35f, .8f, -.1f);
		place("RightFootBalance", ikDir, -.15f, .9f, 0);
		place("LeftFootBalance", ikDir, .15f, .9f, 0);
		var poses = make("Poses", ik).transform;
		// Same sets only its same flag. Cross gets id 1, and Low gets id 2 with a low throw height
		// of 0.3.
		var same = pose<DefaultThrow>("Same", poses, -.2f, 1.1f, -.35f);
		same.same = true;
		var cross = pose<DefaultThrow>("Cross", poses, -.1f, 1.1f, -.35f);
		cross.id = 1;
		var low = pose<DefaultThrow>("Low", poses, -.1f, 1f, -.3f);
		low.id = 2;
		low.low = true;
		low.lowHeight = .3f;
		// The Flats pose matches Cross's position but is turned 90° about x.
		pose<MirrorTransform>("Flats", poses, -.1f, 1.1f, -.35f).transform.localRotation = Quaternion.Euler(90, 0, 0);
		pose<MirrorTransform>("Hold", poses, -.25f, 1f, -.3f);
		pose<MirrorTransform>("Idle", poses, -.3f, .95f, -.25f);
		pose<MirrorTransform>("Catch", poses, -.25f, 1.05f, -.3f);
		// Spin and Balance sit directly under IK Positions, not under Poses.
		var spin = pose<MirrorTransform>("Spin", ik, -.2f, 1.2f, -.2f);
		var balance = pose<MirrorTransform>("Balance", ik, -.05f, 1.55f, -.2f);
		var catchDynamic = add<DynamicRotation>("CatchDynamic", ik);
		catchDynamic.pivot = place("Pivot", catchDynamic.transform, -.25f, 1f, -.3f);
		catchDynamic.hand = add<MirrorTransform>("Hand", catchDynamic.pivot);
		j.spinRightFoot = place("SpinFoot", ik, -.3f, .1f, .1f);

		// Bones: the hands are the animator's hand bones; grips carry the items
		var chin = add<BalanceClub>("Chin", jt);
		chin.transform.position = new Vector3(0, 1.65f, -.15f);
		chin.factor = .1f;
		chin.enabled = false;
		// The hands are at x = -0.25 (right) and +0.25 (left), 1 m up and 0.3 m in front.
		j.rightHand = hand("RightHand", jt, -.25f);
		j.leftHand = hand("LeftHand", jt, .25f);
		foreach (var hand in new[] { j.rightHand, j.leftHand })
		{
			hand.spinTransform = spin;
			hand.balanceTransform = balance;
			hand.followTransform = catchDynamic.hand;
			hand.catchDynamic = catchDynamic;
			hand.balancePivot = chin.transform;
			hand.balanceClub = chin;
		}
		j.rightFoot = place("RightFoot", jt, -.12f, .05f, 0);
		j.leftFoot = place("LeftFoot", jt, .12f, .05f, 0);
		j.rightTears = add<Tear>("RightEye", jt);
		j.leftTears = add<Tear>("LeftEye", jt);
		j.rightTears.tearEffect = j.leftTears.tearEffect = tearEffect;
		// The CustomCamera is inactive. options() finds it by this exact name.
		camera("CustomCamera", jt, 0, 1.4f, -2.5f, false);

		// The ball hangs under the rig parent, not the juggler, and starts inactive. It is centred
		// 0.5 m up with radius 0.49, so its bottom is 1 cm above the ground's top face.
		var ball = add<BalancingObject>("BalanceBall", parent, false);
		ball.transform.localPosition = new Vector3(0, .5f, 0);
		ball.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		ball.gameObject.AddComponent<SphereCollider>().radius = .49f;
		j.balancingObject = ball;
		return j;
	}

	static JuggleHand hand(string name, Transform juggler, float x)
	{
		var hand = pose<JuggleHand>(name, juggler, x, 1f, -.3f);
		audio(hand.gameObject, null);
		// The first grip is named "Grip", the path items use. Its colliderTag matches the "Item"
		// tag that item() sets.
		var grip = add<Grip>("Grip", hand.transform);
		grip.colliderTag = "Item";
		var trigger = grip.gameObject.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = .08f;
		hand.grips = new Transform[4];
		hand.grips[0] = grip.transform;
		// Grip1 to Grip3 stack 0.06 m apart along the hand: 0.06, 0.12 and 0.18 m.
		for (int i = 1; i < hand.grips.Length; i++)
		{
			hand.grips[i] = make("Grip" + i, hand.transform).transform;
			hand.grips[i].localPosition = new Vector3(0, .06f * i, 0);
		}
		hand.middleFinger = make("MiddleFinger", hand.transform).transform;
		hand.middleFinger.localPosition = new Vector3(0, .08f, 0);
		return hand;
	}

	/// <summary>
	/// A juggling item, inactive: the juggler plays with clones of it. Held in a hand's "Grip".
	/// </summary>
	static JugglerObject item(string name, JugglerObject.Type type, Transform parent, Transform configs)
	{
		// The config is created first and shares the item's name, which configPath then names.
		config(name, configs);
		var jo = add<JugglerObject>(name, parent, false);
		jo.tag = "Item";
		jo.type = type;
		jo.configParent = configs;
		jo.configPath = name;
		jo.leftGripPath = jo.rightGripPath = "Grip";
		jo.hitSound = new AudioClip("Hit");
		jo.GetComponent<Rigidbody>().isKinematic = true;
		jo.gameObject.AddComponent<SphereCollider>().radius = .05f;
		// The trigger sphere is 1 cm larger in radius than the solid one.
		var trigger = jo.gameObject.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = .06f;
		return jo;
	}

	static ThrowConfig config(string name, Transform parent)
	{
		var c = add<ThrowConfig>(name, parent);
		// These seven paths name the poses that rig() builds under every juggler.
		c.throwTopPath = "Poses/Same";
		c.throwMiddlePath = "Poses/Cross";
		c.throwBottomPath = "Poses/Low";
		c.flatsPath = "Poses/Flats";
		c.holdPath = "Poses/Hold";
		c.idlePath = "Poses/Idle";
		c.catchPath = "Poses/Catch";
		return c;
	}

	/// <summary>
	/// An editor throw: Idle, Hold, Throw and Catch poses on draggable pivots (places as the editor
	/// saves them: x and y in front of the juggler), the CustomThrow being the Throw pose.
	/// </summary>
	static Transform customThrow(string name, Transform parent, int id, bool same, bool dynamicHeight, float height,
		float endX, float endY, float throwX, float throwY)
	{
		var root = make(name, parent).transform;
		// Each step nests Hand under Pivot under a DynamicRotation. The pivot is placed at z =
		// -0.334, the drag plane's depth.
		MirrorTransform step(string stepName, float x, float y, bool isThrow)
		{
			var d = add<DynamicRotation>(stepName, root);
			var pivot = make("Pivot", d.transform).transform;
			pivot.localPosition = new Vector3(x, y, -.334f);
			var go = make("Hand", pivot);
			return isThrow ? go.AddComponent<CustomThrow>() : go.AddComponent<MirrorTransform>();
		}
		var idle = step("Idle", -.3f, .95f, false);
		var hold = step("Hold", -.25f, 1f, false);
		var ct = (CustomThrow)step("Throw", throwX, throwY, true);
		// When the throw is caught by the other hand, the catch x is mirrored: endX 0.25 with same
		// false gives -0.25. The Catch step is not stored in the CustomThrow.
		step("Catch", same ? endX : -endX, endY, false);
		ct.id = id;
		ct.same = same;
		ct.dynamicHeight = dynamicHeight;
		ct.height = height;
		ct.endX = endX;
		ct.endY = endY;
		ct.idle = idle;
		ct.hold = hold;
		return root;
	}

	static Transform level(Transform parent, string name, int maxItems, float maxHeight, string description)
	{
		var l = add<Level>(name, parent);
		l.maxNumberOfObjects = maxItems;
		l.maxHeight = maxHeight;
		l.description = description;
		return l.transform;
	}

	static AchievementHandler routine(Transform level, string description, int catches, params TrickHandler.TrickType[] tricks)
	{
		var a = add<AchievementHandler>("Routine", level);
		a.description = description;
		a.minimumCatches = catches;
		// Every routine uses 3 objects.
		a.numberOfObjects = 3;
		a.tricks = tricks;
		return a;
	}

	/// <summary>
	/// A demo: the "Left" hand throws every period seconds from the start, the "Right" from rightDelay.
	/// </summary>
	static void pattern(Transform parent, string name, float height, float period, float rightDelay, Pattern.Event left, Pattern.Event right)
	{
		var demo = make(name, parent, false).transform;
		// Each demo gets a "Left" and a "Right" Pattern. Neither has initial events, and each has
		// a single event and a single delay.
		foreach (bool isLeft in new[] { true, false })
		{
			var hand = add<Pattern>(isLeft ? "Left" : "Right", demo);
			hand.numberOfObjects = 3;
			hand.height = height;
			hand.startDelay = isLeft ? 0 : rightDelay;
			hand.initialEvents = new Pattern.Event[0];
			hand.initialDelays = new float[0];
			hand.events = new[] { isLeft ? left : right };
			hand.delays = new[] { period };
		}
	}

	// Costume helpers: options are UI under the juggler's CustomCamera; garments are model parts.
	static Transform options(Juggler j)
	{
		return make("Options", j.transform.Find("CustomCamera")).transform;
	}

	static T option<T>(string name, Transform parent) where T : CharacterOption
	{
		var o = add<T>(name, parent);
		// The buttons are named from the option, such as "PrevHair" and "NextHair".
		button("Prev" + name, o.transform, o.previous);
		button("Next" + name, o.transform, o.next);
		return o;
	}

	static GameObject part(string name, Transform parent, bool active = true)
	{
		var go = make(name, parent, active);
		// The Renderer gives the part a surface for materials().
		go.AddComponent<Renderer>();
		return go;
	}

	static Material[] materials(GameObject target, params string[] names)
	{
		var m = Array.ConvertAll(names, n => new Material(n));
		// The renderer shows only the first choice; all of them are returned as the option's
		// choices.
		target.GetComponent<Renderer>().materials = new[] { m[0] };
		return m;
	}

	static SelectMaterial garment(string name, Juggler j, bool worn, params string[] colours)
	{
		var target = part(name, j.transform, worn);
		var g = target.AddComponent<SelectMaterial>();
		g.target = target;
		// Without colours, the choices default to two materials, such as "ShirtPlain" and
		// "ShirtStriped". lastIndex is then 1, or 2 for three colours.
		g.choices = materials(target, colours.Length > 0 ? colours : new[] { name + "Plain", name + "Striped" });
		g.lastIndex = g.choices.Length - 1;
		return g;
	}

	/// <summary>A prop that SetParent attaches to the head when it first shows.</summary>
	static GameObject prop(string name, Transform head, bool shown)
	{
		var go = make(name, null, shown);
		go.AddComponent<SetParent>().parent = head;
		return go;
	}

	/// <summary>
	/// Opens a LockedItem's dialogs, which its own calls only fill: the confirm when the credits
	/// suffice (Yes shows the result), else the notice; the notice's button closes it and, after a
	/// purchase, reports it back.
	/// </summary>
	class Shop : LockedItem.Listener
	{
		public CreditHandler credits;
		public PopupDialog confirm, notice;
		LockedItem item;
		bool buying;

		public void open(LockedItem i)
		{
			// An item that is already purchased opens nothing.
			if (i.purchased) return;
			item = i;
			// Affordability is decided once, when the dialog opens. It picks the confirm or the
			// notice and later steers ok.
			buying = credits.getCredits() >= i.cost;
			i.verifyUnlock(this);
			(buying ? confirm : notice).gameObject.SetActive(true);
		}

		public void ok()
		{
			// Only when a purchase went through does ok report true to the notice. Otherwise it
			// just hides it. Either way the state is reset for the next open.
			if (buying && item.purchased) notice.onResult(true);
			else notice.gameObject.SetActive(false);
			buying = false;
		}

		public void onPurchased()
		{
			// The item's first Text is its Price label.
			item.GetComponentInChildren<Text>().text = "unlocked";
		}
	}

	// General helpers
	static GameObject make(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// SetParent with false keeps the new object's local values. Activation happens after
		// parenting.
		if (parent) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return make(name, parent, active).AddComponent<T>();
	}

	static Transform place(string name, Transform parent, float x, float y, float z)
	{
		var t = make(name, parent).transform;
		// The position is set in world space after parenting, so a parent's rotation does not move
		// the given coordinates.
		t.position = new Vector3(x, y, z);
		return t;
	}

	static T pose<T>(string name, Transform parent, float x, float y, float z) where T : Component
	{
		return place(name, parent, x, y, z).gameObject.AddComponent<T>();
	}

	static CameraController camera(string name, Transform parent, float x, float y, float z, bool active = true)
	{
		var t = place(name, parent, x, y, z);
		// The Camera comes first, then activation, then the CameraController, which may land on an
		// inactive object.
		t.gameObject.AddComponent<Camera>();
		t.gameObject.SetActive(active);
		return t.gameObject.AddComponent<CameraController>();
	}

	static AudioSource audio(GameObject go, string clip)
	{
		var a = go.AddComponent<AudioSource>();
		// A null clip leaves the source without a clip.
		if (clip != null) a.clip = new AudioClip(clip);
		return a;
	}

	static Text text(string name, Transform parent, string s = "")
	{
		var t = add<Text>(name, parent);
		t.text = s;
		return t;
	}

	static Text label(GameObject button)
	{
		return text("Label", button.transform);
	}

	static GameObject hint(string name, Transform parent, string s)
	{
		var go = text(name, parent, s).gameObject;
		// The hint is an inactive text.
		go.SetActive(false);
		return go;
	}

	static GameObject button(string name, Transform parent, params UnityAction[] calls)
	{
		var b = add<Button>(name, parent);
		// Listeners are added, and so run on a click, in argument order.
		foreach (var call in calls) b.onClick.AddListener(call);
		return b.gameObject;
	}

	static Toggle toggle(string name, Transform parent, bool on, UnityAction<bool> call)
	{
		var t = add<Toggle>(name, parent);
		// The starting state is set before the listener is added, so it calls nothing.
		t.isOn = on;
		if (call != null) t.onValueChanged.AddListener(call);
		return t;
	}

	static Slider slider(string name, Transform parent, float min, float max, float value, UnityAction<float> call = null)
	{
		var s = add<Slider>(name, parent);
		// The range is set before the value, so the starting value is taken against the final
		// range.
		s.minValue = min;
		s.maxValue = max;
		s.value = value;
		if (call != null) s.onValueChanged.AddListener(call);
		return s;
	}

	static Dropdown dropdown(string name, Transform parent, UnityAction<int> call)
	{
		var d = add<Dropdown>(name, parent);
		if (call != null) d.onValueChanged.AddListener(call);
		return d;
	}

	static InputField input(string name, Transform parent, UnityAction<string> call)
	{
		// Input fields are always created inactive.
		var f = add<InputField>(name, parent, false);
		f.onEndEdit.AddListener(call);
		return f;
	}

	static PopupDialog dialog(string name, Transform parent, bool active = true)
	{
		var d = add<PopupDialog>(name, parent, active);
		// Every dialog gets a Headline text and a Message text.
		d.headline = text("Headline", d.transform);
		d.infoText = text("Message", d.transform);
		return d;
	}
}
