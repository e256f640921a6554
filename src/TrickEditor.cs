/*
 * Runs an in-game editor for custom juggling throws and for configs that assign a throw to each of
 * three slots (top, center, bottom). The `select` control steps through MENU, START, END, IDLE and
 * HOLD. In each step after MENU, Update turns touch or mouse drags on `coll` into moves of one
 * pivot (throw, catch, idle or hold), and the juggler's hands follow those pivots. Custom throws
 * are child transforms of `customContainer`, each with Idle, Hold, Throw and Catch children.
 * Configs are ThrowConfig children of `throwConfigs`. Both are written to numbered files under
 * `Application.persistentDataPath` and read back in load, throws first, because a config refers to
 * its throws by id.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Receives step changes from `select` through onStateChanged. The UI buttons, toggles and
/// dropdowns call the public methods.
/// </summary>
public class TrickEditor : MonoBehaviour, CharacterOption.Listener {

    [System.Serializable]
    public class ThrowData_v1 {
        public int id;
        public string name;
        public bool dynamicHeight;
        public bool same;
        public float height;
        public float endX; 
        public float throwX, throwY;
        public float idleX, idleY;
        public float holdX, holdY;
        public float targetX, targetY;
    }

    [System.Serializable]
    public class ConfigData_v1 {
        public string name;
        public int topId;
        public int centerId;
        public int bottomId;
    }

    /// <summary>
    /// translateTransform keeps every dragged pivot within `maxDistance` of `offset`, measured in
    /// local space.
    /// </summary>
    public Vector3 offset;
    public float maxDistance = 0.5f;

    /// <summary>
    /// Values of `select`. Update does nothing at MENU, and back() treats any value above START as
    /// a later editing step.
    /// </summary>
    public const int MENU = 0;
    public const int START = 1;
    public const int END = 2;
    public const int IDLE = 3;
    public const int HOLD = 4;

    public SelectObject select;
    public Transform customTemplate;
    public ThrowConfig configTemplate;
    public GameObject throwLine;

    private Juggler juggler;
    private List<Transform> customThrows = new List<Transform>();
    /// <summary>
    /// Maps a dropdown index to a config. updateConfigList rebuilds it in child order, so key i is
    /// always option i of `throwConfig`.
    /// </summary>
    private Dictionary<int, ThrowConfig> configDB = new Dictionary<int, ThrowConfig>();
    /// <summary>
    /// Maps a throw id to its custom root transform. populateThrowDropDown adds entries, and
    /// removeThrow and loadThrows remove them.
    /// </summary>
    private Dictionary<int, Transform> throwDB = new Dictionary<int, Transform>();

    private GameManager game;
    public Collider coll;
    public Toggle dynamicHeight;
    private Camera cam;
    private CameraController cameraController;
    private RaycastHit hitInfo = new RaycastHit();
    public Toggle same;
    public Slider heightSlider;
    public InputField configName;
    public InputField throwName;
    public Dropdown throwConfig;
    public Dropdown throwTop;
    public Dropdown throwCenter;
    public Dropdown throwBottom;
    public Dropdown selectedThrow;
    public Transform throwConfigs;
    public Transform customContainer;

    private ThrowConfig selectedConfig;
    private ThrowConfig[] configs;

    private Transform customRoot;
    private CustomThrow customThrow;
    private DynamicRotation idleTrf, holdTrf, throwTrf, catchTrf;
    private DynamicRotation currentDynamic;

    private LineRenderer line;
    private Transform rightHandGrip;

    private bool add;
    /// <summary>
    /// Next id to give a newly stored throw. createThrow raises it above every loaded id, so a new
    /// throw never reuses a saved id.
    /// </summary>
    private int throwId = 6;

    private const string DEFAULT_TOP = "Same (default)";
    private const string DEFAULT_CENTER = "Cross (default)";
    private const string DEFAULT_BOTTOM = "Low (default)";

    /// <summary>
    /// Drag state: `startPosition` is the last hit point, and each frame's movement is measured
    /// from it.
    /// </summary>
    private Vector3 startPosition;
    private bool isFirstHit = false;
    private bool previousHit = false;

    private ThrowData_v1 throwData;

    private bool isLoaded;

    public Button removeConfigButton;
    public Button removeThrowButton;

    /// <summary>
    /// Where the catching hand lands. onThrowChanged captures these, and store copies them into the
    /// edited throw.
    /// </summary>
    private float endX, endY;

    public Vector3 grabOffset;

    private void Awake() {
        game = FindObjectOfType<GameManager>();
        cam = GetComponentInChildren<Camera>();
        cameraController = cam.GetComponent<CameraController>();
        line = throwLine.GetComponent<LineRenderer>();
    }

    // Use this for initialization
    void Start() {
        select.addListener(this);
        load();
    }

    /// <summary>
    /// The step is reset to MENU each time the editor is enabled, so editing never resumes halfway
    /// through.
    /// </summary>
    private void OnEnable() {
        juggler = GameManager.getJuggler();
        rightHandGrip = juggler.rightHand.transform.GetChild(0);
        select.setValue(MENU);
    }

    /// <summary>
    /// Commits any rename that is still open, so typed text is not lost when the step changes or
    /// the user goes back.
    /// </summary>
    private void endNameChange() {
        if (configName.gameObject.activeSelf) {
            setConfigName();
        }
        if (throwName.gameObject.activeSelf) {
            setThrowName();
        }
    }

    /// <summary>
    /// Returns true only when the editor is at MENU with no rename open. From START it discards the
    /// edit, which also calls select.previous(). From later steps it goes back one step.
    /// </summary>
    public bool back() {
        if (select.getValue() == START) {
            discard();
            return false;
        }
        else if (select.getValue() > START) {
            select.previous();
            return false;
        }
        else if (configName.gameObject.activeSelf || throwName.gameObject.activeSelf) {
            endNameChange();
            return false;
        }
        else {
            //If we're in the menu, we can safely exit the scene
            return true;
        }
    }

    /// <summary>
    /// Writes the current top, center and bottom dropdown choices into the selected config.
    /// </summary>
    public void exit() {
        onThrowChanged(throwTop);
        onThrowChanged(throwCenter);
        onThrowChanged(throwBottom);
    }

    private void addItem(List<Dropdown.OptionData> items, string name) {
        var item = new Dropdown.OptionData();
        item.text = name;
        items.Add(item);
    }

    /// <summary>
    /// Includes inactive children. A config can be removed only while more than one exists, and the
    /// selection is clamped after the list shrinks.
    /// </summary>
    private void updateConfigList() {
        throwConfig.options.Clear();
        configDB.Clear();
        var items = new List<Dropdown.OptionData>();
        configs = throwConfigs.GetComponentsInChildren<ThrowConfig>(true);
        for (int i = 0; i < configs.Length; i++) {
            addItem(items, configs[i].name);
            configDB.Add(i, configs[i]);
        }
        throwConfig.AddOptions(items);
        throwConfig.RefreshShownValue();
        removeConfigButton.interactable = items.Count > 1;
        throwConfig.value = Mathf.Clamp(throwConfig.value, 0, items.Count - 1);
    }

    /// <summary>
    /// With `addDefaults`, the three default throws take indices 0 to 2 and custom child i appears
    /// at i + 3. Without it, child i appears at index i. Only the first transform found with a
    /// given id is registered in throwDB.
    /// </summary>
    private void populateThrowDropDown<T>(Dropdown dropdown, Transform parent, bool addDefaults) {
        dropdown.options.Clear();
        var items = new List<Dropdown.OptionData>();
        if (addDefaults) {
            addItem(items, DEFAULT_TOP);
            addItem(items, DEFAULT_CENTER);
            addItem(items, DEFAULT_BOTTOM);
        }
        for (int i = 0; i < parent.childCount; i++) {
            addItem(items, parent.GetChild(i).name);
            var ct = getCustomThrow(parent.GetChild(i));
            if (ct && !throwDB.ContainsKey(ct.id)) {
                throwDB.Add(ct.id, parent.GetChild(i));
            }
        }
        dropdown.AddOptions(items);
        dropdown.RefreshShownValue();
        dropdown.value = Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1);
    }

    /// <summary>
    /// `customThrows` mirrors the child order of `customContainer`. A custom throw's index there is
    /// therefore its index in `selectedThrow`, and that index plus 3 is its index in the slot
    /// dropdowns.
    /// </summary>
    private void updateThrowList() {
        customThrows.Clear();
        for (var i = 0; i < customContainer.childCount; i++) {
            customThrows.Add(customContainer.GetChild(i));
        }
        populateThrowDropDown<CustomThrow>(selectedThrow, customContainer, false);
        populateThrowDropDown<CustomThrow>(throwTop, customContainer, true);
        populateThrowDropDown<CustomThrow>(throwCenter, customContainer, true);
        populateThrowDropDown<CustomThrow>(throwBottom, customContainer, true);
        // The remove button is enabled only while more than three custom throws exist.
        removeThrowButton.interactable = customThrows.Count > 3;
        selectedThrow.value = Mathf.Clamp(selectedThrow.value, 0, customThrows.Count - 1);
    }

    //SLOW. Only use if not retrieving a lot of throws
    private CustomThrow getCustomThrow(Transform customParent) {
        if (!customParent) {
            return null;
        }
        throwTrf = customParent.transform.Find("Throw").GetComponent<DynamicRotation>();
        return throwTrf.GetComponentInChildren<CustomThrow>();
    }

    /// <summary>
    /// Returns the slot-dropdown index of the first custom throw with this name, or -1 if none
    /// matches.
    /// </summary>
    private int findIndexOf(string name) {
        for (int i = 0; i < customThrows.Count; i++) {
            if (customThrows[i].name.Equals(name)) {
                return i + 3;
            }
        }
        return -1;
    }

    //Configs store throw ids; the dropdowns list the defaults (ids 0-2), then the custom throws
    private int indexOfId(int id) {
        // For example, if id 7 maps to the second custom throw, the result is 1 + 3 = 4. An id
        // that is not in throwDB, such as 2, is returned unchanged as the index of a default
        // throw.
        return throwDB.ContainsKey(id) ? customThrows.IndexOf(throwDB[id]) + 3 : id;
    }

    public void resetConfig() {
        selectedConfig.initTransforms(true);
    }

    /// <summary>
    /// A dynamic-height throw always previews at a fixed height of 2.0, whatever the slider shows.
    /// </summary>
    private float getHeight() {
        if (dynamicHeight.isOn) {
            return 2.0f;
        }
        return heightSlider.value;
    }

    private bool getWorldPos(Vector3 input, ref Vector3 worldPos) {
        // Only `coll` is hit-tested, up to a distance of 10 along the camera ray.
        if (coll.Raycast(cam.ScreenPointToRay(input), out hitInfo, 10)) {
            worldPos = hitInfo.point;
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Only the first touch counts, and the mouse is read only when no finger is down. Stationary
    /// or ended touches and an idle mouse return false, so the pivot does not move.
    /// </summary>
    private bool getWorldPosition(ref Vector3 pos) {
        if (Input.touchCount > 0) {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began) {
                return handlePress(touch.position, ref pos);
            }
            else if (touch.phase == TouchPhase.Moved) {
                return handleMove(touch.position, ref pos);
            }
            else {
                return false;
            }
        }
        else if (Input.GetMouseButtonDown(0)) {
            return handlePress(Input.mousePosition, ref pos);
        }
        else if (Input.GetMouseButton(0)) {
            return handleMove(Input.mousePosition, ref pos);
        }
        else {
            return false;
        }
    }

    private bool handlePress(Vector3 input, ref Vector3 pos) {
        // A press that lands on the collider anchors the drag at the hit point.
        isFirstHit = getWorldPos(input, ref pos);
        if (isFirstHit) {
            startPosition = pos;
        }
        previousHit = isFirstHit;
        return isFirstHit;
    }

    /// <summary>
    /// When a drag re-enters the collider after missing it, the anchor is reset to the entry point.
    /// Without that reset, the pivot would jump by the whole distance covered while off the
    /// collider.
    /// </summary>
    private bool handleMove(Vector3 input, ref Vector3 pos) {
        bool isHit = getWorldPos(input, ref pos);
        isFirstHit = isHit && !previousHit;
        if (isFirstHit) {
            startPosition = pos;
        }
        previousHit = isHit;
        return isHit;
    }

    void Update() {
        // MENU has nothing to drag, and the other steps need a current pivot.
        switch (select.getValue()) {
            case MENU:
                return;
        }
        if (!currentDynamic) {
            return;
        }

        Vector3 worldPos = Vector3.zero;
        // On the press frame the hit point equals `startPosition`, so nothing moves until the
        // pointer actually travels.
        if (getWorldPosition(ref worldPos) && worldPos != startPosition) {
            var pivot = currentDynamic.getPivot();
            translateTransform(pivot, worldPos);
            // At END the preview arc is redrawn on every drag, unless the height slider has a
            // pending Invoke.
            if (select.getValue() == END && !heightSlider.IsInvoking()) {
                onThrowChanged();
            }
            currentDynamic.doUpdate();
        }
    }

    /// <summary>
    /// Moving `startPosition` to the new point means each frame applies only that frame's movement.
    /// At END, when the catch is made with the other hand, x is mirrored. z is pinned at -0.334.
    /// </summary>
    private void translateTransform(Transform trf, Vector3 pos) {
        var deltaPos = pos - startPosition;
        startPosition = pos;
        bool sign = select.getValue() == END && !same.isOn;
        var newPos = Vector3.right * (trf.localPosition.x + deltaPos.x * (sign ? -1 : 1)) + Vector3.up * (trf.localPosition.y + deltaPos.y) - Vector3.forward * .334f;
        // For example, if the new position is 0.8 from `offset` and `maxDistance` is 0.5, it is
        // pulled back along the same direction to exactly 0.5.
        trf.localPosition = offset + Vector3.ClampMagnitude(newPos - offset, maxDistance);
    }

    /// <summary>
    /// The chosen hand follows its target, and the other hand is set to HOLDING.
    /// </summary>
    private void enableHand(bool right) {
        var enabledHand = right ? juggler.rightHand : juggler.leftHand;
        var disableHand = right ? juggler.leftHand : juggler.rightHand;
        enabledHand.setState(JuggleHand.State.FOLLOW);
        disableHand.setState(JuggleHand.State.HOLDING);
    }

    /// <summary>
    /// Catching with the same hand moves the right hand to the catch pivot and parks the left.
    /// Otherwise the left hand catches while the right stays on the throw pivot. The arc update is
    /// deferred a frame.
    /// </summary>
    private void checkCatchWithSame() {
        if (same.isOn) {
            juggler.rightHand.setState(JuggleHand.State.FOLLOW);
            juggler.rightHand.followTransform = catchTrf.getHand();
            juggler.leftHand.setState(JuggleHand.State.HOLDING);
        }
        else {
            juggler.leftHand.setState(JuggleHand.State.FOLLOW);
            juggler.leftHand.followTransform = catchTrf.getHand();
            juggler.rightHand.setState(JuggleHand.State.FOLLOW);
            juggler.rightHand.followTransform = throwTrf.getHand();
        }
        updateThrow();
    }

    /// <summary>
    /// Same hand assignment as checkCatchWithSame. It also makes the right hand keep holding the
    /// ball when the other hand is to catch it.
    /// </summary>
    public void toggleCatchWithSame() {
        if (same.isOn) {
            juggler.rightHand.setState(JuggleHand.State.FOLLOW);
            juggler.rightHand.followTransform = catchTrf.getHand();
            juggler.leftHand.setState(JuggleHand.State.HOLDING);
            juggler.rightHand.setHold(false);
            juggler.leftHand.setHold(false);
        }
        else {
            juggler.leftHand.setState(JuggleHand.State.FOLLOW);
            juggler.leftHand.followTransform = catchTrf.getHand();
            juggler.rightHand.setState(JuggleHand.State.FOLLOW);
            juggler.rightHand.followTransform = throwTrf.getHand();
            juggler.rightHand.setHold(true);
            juggler.leftHand.setHold(false);
        }
        updateThrow();
    }

    /// <summary>
    /// Draws the preview arc from the throw pivot's grab point to the catching hand's middle
    /// finger. It also records that hand's x and the catch hand's y as the throw's end point.
    /// Nothing is drawn at START.
    /// </summary>
    public void onThrowChanged() {
        if (select.getValue() == START) {
            return;
        }
        bool sign = select.getValue() == END && !same.isOn;
        var start = throwTrf.getGrabPosition();
        var end = sign ? juggler.leftHand.middleFinger.position : juggler.rightHand.middleFinger.position;
        endX = sign ? juggler.leftHand.transform.position.x : juggler.rightHand.transform.position.x;
        endY = catchTrf.getHand().transform.position.y;
        updateLine(start, end, getHeight());
    }

    /// <summary>
    /// The arc height is taken above the juggler's adjusted height. Points are spaced evenly in
    /// time over the air time, while z is interpolated linearly from start to end. For example,
    /// with 11 line points, each step is a tenth of the air time.
    /// </summary>
    private void updateLine(Vector3 start, Vector3 end, float height) {
        var h = height + juggler.getAdjustedHeight();
        var totalTime = Util.getAirTime(start.y, end.y, h);
        float t = 0, timeStep = totalTime / (line.positionCount - 1), zStep = (end.z - start.z) / (line.positionCount - 1);
        customThrow.initPosition(false);
        // Reinitializes the edited CustomThrow and solves it for these endpoints, so getVelocity
        // returns the launch velocity used by the sampling loop below.
        customThrow.calculateThrow(new Vector2(start.x, start.y), new Vector2(end.x, end.y), h, true);
        for (var i = 0; i < line.positionCount; i++) {
            var v = customThrow.getVelocity(true);
            var x = start.x + t * v.x;
            // Uses the projectile formula under Unity's gravity, which is negative on y, so the
            // curve falls after its peak.
            var y = start.y + t * v.y + .5f * Physics.gravity.y * t * t;
            var z = start.z + i * zStep;
            line.SetPosition(i, new Vector3(x, y, z));
            t += timeStep;
        }
    }

    /// <summary>
    /// A custom throw in this slot selects its list index plus 3. A default throw selects SAME,
    /// CROSS or LOW by matching it to the config's default throws. If neither applies, the dropdown
    /// is left as it was.
    /// </summary>
    private void updateDropdown(Dropdown dropdown, ThrowConfig.Slot slot) {
        if (selectedConfig.customParent.ContainsKey(slot)) {
            dropdown.value = customThrows.IndexOf(selectedConfig.customParent[slot]) + 3;
        }
        else {
            DefaultThrow t = selectedConfig.getThrow(slot);
            if (t) {
                if (t == selectedConfig.throwTop) {
                    dropdown.value = ThrowConfig.SAME;
                }
                else if (t == selectedConfig.throwCenter) {
                    dropdown.value = ThrowConfig.CROSS;
                }
                else if (t == selectedConfig.throwBottom) {
                    dropdown.value = ThrowConfig.LOW;
                }
            }
        }
    }

    /// <summary>
    /// Selects the config at the dropdown's index and shows its slot assignments in the three throw
    /// dropdowns.
    /// </summary>
    public void onConfigChanged() {
        selectedConfig = configs[throwConfig.value];
        selectedConfig.initTransforms(false);
        updateDropdown(throwTop, ThrowConfig.Slot.Top);
        updateDropdown(throwCenter, ThrowConfig.Slot.Center);
        updateDropdown(throwBottom, ThrowConfig.Slot.Bottom);
    }

    /// <summary>
    /// Indices 0 to 2 select default throws. A higher index maps to `customThrows[index - 3]`,
    /// which becomes the slot's custom parent. Its lookup also repoints `throwTrf`, through
    /// getCustomThrow.
    /// </summary>
    private void setCustomParent(ThrowConfig.Slot slot, int index) {
        if (index < 3) {
            selectedConfig.setDefaultThrow(slot, index);
        }
        else {
            var i = index - 3;
            selectedConfig.customParent[slot] = customThrows[i];
            CustomThrow ct = getCustomThrow(customThrows[i]);
            selectedConfig.setThrow(slot, ct);
        }
    }

    public void onThrowChanged(Dropdown dropdown) {
        if (dropdown == throwTop) {
            setCustomParent(ThrowConfig.Slot.Top, dropdown.value);
        }
        else if (dropdown == throwCenter) {
            setCustomParent(ThrowConfig.Slot.Center, dropdown.value);
        }
        else if (dropdown == throwBottom) {
            setCustomParent(ThrowConfig.Slot.Bottom, dropdown.value);
        }
    }

    /// <summary>
    /// Only the END step shows the height slider, and only for a fixed-height throw.
    /// </summary>
    public void onDynamicChanged() {
        if (select.getValue() != END) {
            return;
        }
        heightSlider.gameObject.SetActive(!dynamicHeight.isOn);
        updateThrow();
    }

    public void addConfig() {
        createConfig();
    }

    /// <summary>
    /// The number in the name comes from the option count before the new config is listed. The top
    /// and center slots start on the first two custom throws and the bottom slot on LOW. These
    /// choices are written into the new config once it is selected as the last option.
    /// </summary>
    private void createConfig() {
        selectedConfig = Instantiate(configTemplate, throwConfigs);
        selectedConfig.name = "New Config " + (throwConfig.options.Count - 1);
        selectedConfig.initTransforms(true);
        throwTop.value = 3;
        throwCenter.value = 4;
        throwBottom.value = ThrowConfig.LOW;
        updateConfigList();
        throwConfig.value = throwConfig.options.Count - 1; //select the last config
        onThrowChanged(throwTop);
        onThrowChanged(throwCenter);
        onThrowChanged(throwBottom);
    }

    /// <summary>
    /// Reuses the config already at this position, if there is one, so loading does not duplicate
    /// scene configs. indexOfId needs throwDB, so throws must be loaded first.
    /// </summary>
    private void createConfig(ConfigData_v1 confData, int index) {
        if (configDB.ContainsKey(index)) {
            selectedConfig = configDB[index];
        }
        else {
            selectedConfig = Instantiate(configTemplate, throwConfigs);
        }
        selectedConfig.name = confData.name;
        selectedConfig.initTransforms(true);
        throwTop.value = indexOfId(confData.topId);
        throwCenter.value = indexOfId(confData.centerId);
        throwBottom.value = indexOfId(confData.bottomId);
        updateConfigList();
        onThrowChanged(throwTop);
        onThrowChanged(throwCenter);
        onThrowChanged(throwBottom);
    }

    public void renameConfig() {
        throwConfig.gameObject.SetActive(false);
        configName.gameObject.SetActive(true);
        configName.text = selectedConfig.name;
    }

    /// <summary>
    /// The config list is rebuilt only when the name actually changed.
    /// </summary>
    public void setConfigName() {
        if (!selectedConfig.name.Equals(configName.text)) {
            selectedConfig.name = configName.text;
            updateConfigList();
        }
        throwConfig.gameObject.SetActive(true);
        configName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the ThrowConfig component immediately, so the rebuilt list no longer finds it. The
    /// clamped selection then picks the config to show next.
    /// </summary>
    public void removeConfig() {
        if (configName.gameObject.activeSelf) {
            setConfigName();
        }
        DestroyImmediate(selectedConfig);
        updateConfigList();
        onConfigChanged();
    }

    private Transform createThrow(string name) {
        // Caps the number of custom throws at 20. When the container is full, null is returned and
        // addThrow does nothing.
        if (customContainer.childCount >= 20) {
            return null;
        }
        var customChild = Instantiate(customTemplate, customContainer);
        customChild.name = name;
        return customChild;
    }

    /// <summary>
    /// Updates the existing throw with this id in place, or instantiates a new one. An existing
    /// throw keeps its current id.
    /// </summary>
    private void createThrow(ThrowData_v1 throwData) {
        var exists = throwDB.ContainsKey(throwData.id);
        Transform custom;
        if (exists) {
            custom = throwDB[throwData.id];
        }
        else {
            throwId = Mathf.Max(throwId, throwData.id + 1);
            custom = Instantiate(customTemplate, customContainer);
        }
        var idleTrf = custom.Find("Idle").GetComponent<DynamicRotation>();
        var holdTrf = custom.Find("Hold").GetComponent<DynamicRotation>();
        var throwTrf = custom.Find("Throw").GetComponent<DynamicRotation>();
        var catchTrf = custom.Find("Catch").GetComponent<DynamicRotation>();
        var ct = throwTrf.GetComponentInChildren<CustomThrow>();
        custom.name = throwData.name;
        if (!exists) {
            ct.id = throwData.id;
        }
        ct.same = throwData.same;
        ct.dynamicHeight = throwData.dynamicHeight;
        ct.height = throwData.height;
        ct.endX = throwData.targetX;
        ct.endY = throwData.targetY;
        idleTrf.getPivot().localPosition = new Vector3(throwData.idleX, throwData.idleY, -.334f);
        holdTrf.getPivot().localPosition = new Vector3(throwData.holdX, throwData.holdY, -.334f);
        throwTrf.getPivot().localPosition = new Vector3(throwData.throwX, throwData.throwY, -.334f);
        var catchTrfPivot = catchTrf.getPivot();
        // Places the catch pivot so that its world offset equals the target, mirroring x when the
        // catch is not made with the same hand. For example, target x 0.3 with `same` off and a
        // parent x of 0.1 gives -0.3 - 0.1 = -0.4.
        catchTrfPivot.localPosition = new Vector3(
                throwData.targetX * (throwData.same ? 1 : -1) - catchTrfPivot.parent.localPosition.x, 
                throwData.targetY - catchTrfPivot.parent.localPosition.y, 
                -.334f
            );
        ct.initPosition(true);
        idleTrf.doUpdate();
        holdTrf.doUpdate();
        throwTrf.doUpdate();
        catchTrf.doUpdate();
        // A new throw is listed here, which also registers its id in throwDB. loadThrows reads
        // that entry straight afterwards.
        if (!exists) {
            updateThrowList();
        }
    }

    public void renameThrow() {
        selectedThrow.gameObject.SetActive(false);
        throwName.gameObject.SetActive(true);
        throwName.text = customThrows[selectedThrow.value].name;
    }

    /// <summary>
    /// Every rename is written to disk straight away.
    /// </summary>
    public void setThrowName() {
        var t = customThrows[selectedThrow.value];
        if (!t.name.Equals(throwName.text)) {
            t.name = throwName.text;
            updateThrowList();
        }
        selectedThrow.gameObject.SetActive(true);
        throwName.gameObject.SetActive(false);
        saveThrows();
    }

    public void addThrow() {
        // The number in the name is the child count minus 3.
        var custom = createThrow("New Throw " + (customContainer.childCount - 3));
        if (custom) {
            startEdit(custom, true);
        }
    }

    public void editThrow() {
        //discard() reloads the throws from their files, so they are written before the edit
        saveThrows();
        startEdit(customThrows[selectedThrow.value], false);
    }

    /// <summary>
    /// Fields are set in this order because readCustomThrow and onThrowChanged read `throwTrf`,
    /// `catchTrf` and `customThrow`. An id of -1 marks a throw that has never been stored, and
    /// store assigns its real id. Editing begins on the throw pivot, and select.next() then leaves
    /// MENU.
    /// </summary>
    private void startEdit(Transform custom, bool add) {
        juggler.setJugglerObject(game.getItem(0), false);
        throwLine.SetActive(false);
        juggler.enableRetry(true);
        this.add = add;
        // Moves the whole custom container under the game's reference transform, so the pivots sit
        // where the juggler stands.
        customContainer.parent = GameManager.referenceTransform;
        customContainer.localPosition = Vector3.zero;
        customRoot = custom;
        juggler.enableJuggling(true);
        idleTrf = customRoot.transform.Find("Idle").GetComponent<DynamicRotation>();
        holdTrf = customRoot.transform.Find("Hold").GetComponent<DynamicRotation>();
        throwTrf = customRoot.transform.Find("Throw").GetComponent<DynamicRotation>();
        catchTrf = customRoot.transform.Find("Catch").GetComponent<DynamicRotation>();
        customThrow = throwTrf.GetComponentInChildren<CustomThrow>();
        if (add) {
            customThrow.id = -1;
        }
        currentDynamic = throwTrf;
        juggler.rightHand.followTransform = currentDynamic.getHand();
        juggler.rightHand.setState(JuggleHand.State.FOLLOW);

        readCustomThrow();

        select.next();
    }

    /// <summary>
    /// Any open rename is committed first, so the throw is picked from the current list. The throw
    /// is then dropped from throwDB and from every config before it is destroyed, and the files are
    /// rewritten at the end.
    /// </summary>
    public void removeThrow() {
        if (throwName.gameObject.activeSelf) {
            setThrowName();
        }
        var custom = customThrows[selectedThrow.value];
        var ct = getCustomThrow(custom);
        throwDB.Remove(ct.id);
        removeThrowFromConfigs(ct);
        //the slots go to the defaults while the list still holds the throw, then follow the shorter list
        onConfigChanged();
        DestroyImmediate(custom.gameObject);
        updateThrowList();
        onConfigChanged();
        saveThrows();
    }

    private void removeThrowFromConfigs(DefaultThrow t) {
        foreach (var c in configDB.Values) {
            c.removeThrow(t);
        }
    }

    /// <summary>
    /// Called when a step is entered or left. On entry, the right hand holds the ball in every step
    /// except IDLE and END. At END it still holds when the catch is made with the other hand. The
    /// camera uses the slider height only at END for a fixed-height throw.
    /// </summary>
    public void onStateChanged(int state, bool enable) {
        if (enable) {
            var sign = state == END && !same.isOn;
            juggler.rightHand.setHold(!(state == IDLE || state == END) || sign);
            if (state == END && !dynamicHeight.isOn) {
                cameraController.setHeight(heightSlider.value);
            }
            else {
                cameraController.setHeight(heightSlider.minValue);
            }
        }
        // Each editing step makes a different pivot the one that Update drags.
        switch (state) {
            case START:
                if (enable) {
                    currentDynamic = throwTrf;
                    endNameChange();
                }
                break;
            case END:
                heightSlider.gameObject.SetActive(enable && !dynamicHeight.isOn);
                if (enable) {
                    currentDynamic = catchTrf;
                }
                else {
                    throwLine.SetActive(false);
                }
                break;
            case IDLE:
                if (enable) {
                    currentDynamic = idleTrf;
                }
                break;
            case HOLD:
                if (enable) {
                    currentDynamic = holdTrf;
                }
                break;
        }
        // At END both hands are arranged for the catch and the arc is refreshed. Other steps have
        // only the right hand follow the pivot.
        if (currentDynamic && enable) {
            juggler.rightHand.followTransform = currentDynamic.getHand();
            if (state == END) {
                checkCatchWithSame();
                updateThrow();
            }
            else {
                enableHand(true);
            }
            currentDynamic.doUpdate();
        }
    }

    private void updateThrow() {
        StartCoroutine(waitToUpdateThrow());
    }

    /// <summary>
    /// Waits one frame, so the hands have moved to their new targets before the grip height is
    /// read. The slider's minimum is then 0.1 above the grip, relative to the adjusted height. The
    /// value is raised to that minimum if needed, and the arc is shown only at END.
    /// </summary>
    private IEnumerator waitToUpdateThrow() {
        yield return null;
        heightSlider.minValue = rightHandGrip.position.y - juggler.getAdjustedHeight() + .1f;
        heightSlider.value = Mathf.Max(heightSlider.value, heightSlider.minValue);
        heightSlider.gameObject.SetActive(!dynamicHeight.isOn);
        onThrowChanged();
        if (!throwLine.activeSelf && select.getValue() == END) {
            throwLine.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the throw's flags into the UI. Its stored height is relative to the throw transform,
    /// and is converted to slider space here, the reverse of store. For example, height 1.2,
    /// transform y 0.9 and adjusted height 0.5 give 1.6 on the slider, and store turns 1.6 back
    /// into 1.2.
    /// </summary>
    private void readCustomThrow() {
        selectedConfig.initTransforms(false);
        dynamicHeight.isOn = customThrow.dynamicHeight;
        same.isOn = customThrow.same;
        var h = customThrow.height + customThrow.transform.position.y - juggler.getAdjustedHeight();
        heightSlider.minValue = Mathf.Min(heightSlider.minValue, h);
        heightSlider.value = h;
        onThrowChanged();
    }

    /*
     * Transposes src transform to dest
     */
    private void setXYPosition(Transform src, Transform dest) {
        // Translate uses the transform's local axes by default, so the world x/y difference is
        // applied along dest's own axes.
        dest.Translate(Vector3.right * (src.position.x - dest.position.x) + Vector3.up * (src.position.y - dest.position.y));
    }

    /// <summary>
    /// Gives a never-stored throw the next free id, copies the UI state and the captured end point
    /// into it, then lists it and saves all throws. A newly added throw becomes the selected one.
    /// </summary>
    public void store() {
        if (customThrow.id == -1) {
            customThrow.id = throwId++;
        }
        customThrow.initPosition(true);
        customThrow.same = same.isOn;
        customThrow.height = heightSlider.value - customThrow.transform.position.y + juggler.getAdjustedHeight();
        customThrow.idle = idleTrf.getHand().GetComponent<MirrorTransform>();
        customThrow.hold = holdTrf.getHand().GetComponent<MirrorTransform>();
        customThrow.dynamicHeight = dynamicHeight.isOn;
        customThrow.endX = endX;
        customThrow.endY = endY;
        juggler.enableJuggling(false);
        juggler.rightHand.setState(JuggleHand.State.HOLDING);
        updateThrowList();
        if (add) {
            selectedThrow.value = selectedThrow.options.Count - 1;
        }
        saveThrows();
    }

    /// <summary>
    /// A throw that was never stored is destroyed. An edited throw is restored from the files that
    /// editThrow wrote before editing began.
    /// </summary>
    public void discard() {
        if (add) {
            DestroyImmediate(customRoot.gameObject);
        }
        else {
            loadThrows();
        }
        juggler.enableJuggling(false);
        juggler.rightHand.setState(JuggleHand.State.HOLDING);
        select.previous();
    }

    public void save() {
        saveConfigs();
    }

    //SAVING AND LOADING CONFIGS

    private string getThrowFilename(int id) {
        return Application.persistentDataPath + "/throw" + id + ".dat";
    }

    private string getConfigFilename(int id) {
        return Application.persistentDataPath + "/config" + id + ".dat";
    }

    /// <summary>
    /// Writes config i to file i. It then deletes files from the next number up until one is
    /// missing, so a shorter list leaves no stale files. For example, 3 configs and 5 existing
    /// files write files 0 to 2 and delete files 3 and 4.
    /// </summary>
    public void saveConfigs() {
        if (configs == null) {
            return;
        }
        int i = 0;
        foreach (var config in configs) {
            string filename = getConfigFilename(i);
            var confData = new ConfigData_v1();
            confData.name = config.name;
            confData.topId = config.getThrow(ThrowConfig.Slot.Top).id;
            confData.centerId = config.getThrow(ThrowConfig.Slot.Center).id;
            confData.bottomId = config.getThrow(ThrowConfig.Slot.Bottom).id;
            Storage.save(filename, confData);
            i++;
        }
        //delete all old saved configs
        var found = true;
        while (found) {
            string filename = getConfigFilename(i);
            found = File.Exists(filename);
            if (found) {
                File.Delete(filename);
                i++;
            }
        }
    }

    /// <summary>
    /// Same numbering and cleanup as saveConfigs. The catch pivot itself is not written: its
    /// position is rebuilt from the target fields on load.
    /// </summary>
    public void saveThrows() {
        int i = 0;
        foreach (var custom in customThrows) {
            string filename = getThrowFilename(i);

            var idle = custom.transform.Find("Idle").GetComponent<DynamicRotation>();
            var hold = custom.transform.Find("Hold").GetComponent<DynamicRotation>();
            var throwTrf = custom.transform.Find("Throw").GetComponent<DynamicRotation>();
            var ct = throwTrf.GetComponentInChildren<CustomThrow>();
            var throwData = new ThrowData_v1();
            throwData.id = ct.id;
            throwData.name = custom.name;
            throwData.same = ct.same;
            throwData.dynamicHeight = ct.dynamicHeight;
            throwData.height = ct.height;
            throwData.targetX = ct.endX;
            throwData.targetY = ct.endY;
            throwData.idleX = idle.getPivot().localPosition.x;
            throwData.idleY = idle.getPivot().localPosition.y;
            throwData.holdX = hold.getPivot().localPosition.x;
            throwData.holdY = hold.getPivot().localPosition.y;
            throwData.throwX = throwTrf.getPivot().localPosition.x;
            throwData.throwY = throwTrf.getPivot().localPosition.y;
            Storage.save(filename, throwData);
            i++;
        }
        //delete all old saved throws
        var found = true;
        while (found) {
            string filename = getThrowFilename(i);
            found = File.Exists(filename);
            if (found) {
                File.Delete(filename);
                i++;
            }
        }
    }

    /// <summary>
    /// Runs only once. The lists are built first, so throws already in the scene are in throwDB.
    /// Throws load before configs so that config ids resolve. If no config file was read, config 0
    /// gets the default assignment.
    /// </summary>
    public void load() {
        if (this.isLoaded) {
            return;
        }
        updateConfigList();
        updateThrowList();
        loadThrows();
        loadConfigs();
        if (!selectedConfig) {
            selectedConfig = configs[0];
            selectedConfig.initTransforms(true);
            throwTop.value = 3;
            throwCenter.value = 4;
            throwBottom.value = ThrowConfig.LOW;
            onThrowChanged(throwTop);
            onThrowChanged(throwCenter);
            onThrowChanged(throwBottom);
        }
        onConfigChanged();
        this.isLoaded = true;
    }

    /// <summary>
    /// Reads files from 0 upward and stops at the first missing number.
    /// </summary>
    private void loadThrows() {
        updateThrowList();
        bool found = true;
        int i = 0;
        var loaded = new List<Transform>();
        while (found) {
            var filename = getThrowFilename(i);
            if (File.Exists(filename)) {
                var formatter = new BinaryFormatter();
                using FileStream stream = File.OpenRead(filename);
                var throwData = formatter.Deserialize(stream) as ThrowData_v1;
                createThrow(throwData);
                loaded.Add(throwDB[throwData.id]);
                stream.Close();
            }
            else {
                found = false;
                break;
            }
            i++;
        }
        //once throws are saved, a stored throw without a file was removed
        foreach (var t in customThrows) {
            // Nothing is removed when no file was read, so a first run keeps all the throws
            // present in the scene.
            if (i > 0 && !loaded.Contains(t)) {
                throwDB.Remove(getCustomThrow(t).id);
                DestroyImmediate(t.gameObject);
            }
        }
        updateThrowList();
    }

    /// <summary>
    /// File i is applied to the config at position i, creating a config when none exists there.
    /// </summary>
    private void loadConfigs() {
        bool found = true;
        int i = 0;
        while (found) {
            var filename = getConfigFilename(i);
            if (File.Exists(filename)) {
                var formatter = new BinaryFormatter();
                using FileStream stream = File.OpenRead(filename);
                var confData = formatter.Deserialize(stream) as ConfigData_v1;
                createConfig(confData, i);
                stream.Close();
            }
            else {
                found = false;
                break;
            }
            i++;
        }
    }
}
