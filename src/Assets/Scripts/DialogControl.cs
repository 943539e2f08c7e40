/*
 * Builds and runs an in-game settings dialog that lists menu rows in three submenus (main,
 * keyboard, gamepad controls) and lets the player rebind keys and gamepad inputs. Init creates
 * every row from one sample object and stores them in a single flat list. Each submenu is
 * therefore a contiguous index range, and the selected row's index decides which submenu is
 * active. While shown, the dialog hands its own handler dictionaries to the InputController.
 * During rebinding it hands over empty ones and captures the next key in OnGUI, or the next
 * joystick button or axis in Update. Pending bindings collect in two change lists and reach the
 * InputController only when a save row runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControl : MonoBehaviour {
  private enum SubMenu { main, keyboard, controls }
  /// <summary>
  /// One menu row. Because it is a struct, changing a field of a copy read from menuAllRows has no
  /// effect until the copy is written back, as the save methods do. Func is set only on action
  /// rows, Key only on keyboard rows and KeyControl only on gamepad rows; VirtualName is empty on
  /// action rows.
  /// </summary>
  private struct menuRow { public string VirtualName; public string TextName;
    public SubMenu SubMenu; public GameObject Obj; public KeyCode Key; public string KeyControl;
    public Action Func; }
  /// <summary>
  /// Vertical spacing between rows: main-menu rows are 80 units apart, keyboard and controls rows
  /// 46.
  /// </summary>
  private const float stepRowY = 46f; private const float stepRowYMain = 80f;
  /// <summary>
  /// Label the row had before the latest rebinding attempt, restored when that attempt is rejected
  /// or cancelled; empty means there is nothing to restore.
  /// </summary>
  private string previousRawName = string.Empty;
  /// <summary>
  /// Joystick buttons 0 to 19 are polled by name. The axis count starts at 10, but Start replaces
  /// it with the InputController's value.
  /// </summary>
  private const int joystickButtonCount = 20; private int joystickAxisCount = 10;
  /// <summary>
  /// Axes already at exactly ±1 when gamepad rebinding starts; Update skips them.
  /// </summary>
  private List<string> ignoreAxisList = new List<string>();
  private Color menuRowColor = new Color(0.2f, 0.9f, 0.8f, 1f);
  public GameObject objRowSample;
  public GameObject objRowSelected;
  public GameObject objParentMain; public GameObject objParentKeyboard; public GameObject objParentControls;
  /// <summary>
  /// All rows of all submenus in creation order. A row's index here is both its selection number
  /// and the argument bound to its click listener.
  /// </summary>
  private List<menuRow> menuAllRows = new List<menuRow>();
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
  /// <summary>
  /// Nothing adds to these; they are handed to the InputController during rebinding.
  /// </summary>
  private Dictionary<string, Action> funcDownEmpty = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUpEmpty = new Dictionary<string, Action>();
  /// <summary>
  /// Pending keyboard and gamepad bindings keyed by virtual name; only the save methods apply and
  /// clear them.
  /// </summary>
  private Dictionary<string, KeyCode> changedKeyList = new Dictionary<string, KeyCode>();
  private Dictionary<string, string> changedControlKeyList = new Dictionary<string, string>();
  private GameXmlParser textManager; private InputController inputController;
  /// <summary>
  /// Indices in menuAllRows of the first keyboard row and the first controls row, set in Init.
  /// </summary>
  private int firstNumberKeyboard; private int firstNumberControl;
  private GameObject objActive; private Animator mainAnimator;
  private bool isShown = false; private int numberSelectedRow = 0;
  /// <summary>
  /// isChangeMode means OnGUI is waiting for a keyboard key. isChangeControlUp is set when gamepad
  /// rebinding is requested and turns into isChangeControlMode at the end of an Update, after which
  /// the joystick is polled.
  /// </summary>
  private bool isChangeMode = false; private bool isChangeControlUp = false; private bool isChangeControlMode = false;
  private string joystickAxisName; private string joystickButtonName;

  /// <summary>
  /// Init needs inputController and textManager, so they are looked up before it runs. The dialog
  /// is moved to local y 0, built, and then hidden.
  /// </summary>
  void Start() {
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    textManager = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
    mainAnimator = gameObject.GetComponent<Animator>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    // The part toggled by Activate is a separate object whose name is this object's name plus
    // _active.
    objActive = GameObject.Find(gameObject.name + "_active");
    joystickAxisName = inputController.GetJoystickAxisName(); joystickButtonName = inputController.GetJoystickButtonName();
    joystickAxisCount = inputController.GetJoystickAxisCount();
    Init();
    Activate(false); }

  public void Update() {
    // Gamepad rebinding checks each frame for a newly pressed joystick button first, then for an
    // axis pushed past half its range.
    if (isShown && isChangeControlMode) {
      string buttonName = string.Empty;
      for (int i = 0; i < joystickButtonCount; i++) {
        if (Input.GetKeyDown(joystickButtonName + i)) { buttonName = joystickButtonName + i; break; }
      }
      if (buttonName == string.Empty) {
        // An axis reading 0.5 or more yields a name ending in +, and one reading −0.5 or less a
        // name ending in -. For example, axis 3 at −0.8 gives joystickAxisName + "3-".
        float s = 0.5f;
        for (int i = 1; i <= joystickAxisCount; i++) {
          if (ignoreAxisList.Contains(joystickAxisName + i)) continue;
          float axisValue = Input.GetAxis(joystickAxisName + i);
          if (axisValue >= s) { buttonName = joystickAxisName + i + "+"; break; }
          if (axisValue <= -s) { buttonName = joystickAxisName + i + "-"; break; }
        }
      }
      // Any other key or mouse press also ends the mode; it acts as a cancel and restores the
      // previous label.
      bool anyKeyDown = Input.anyKeyDown;
      if (buttonName != string.Empty || anyKeyDown) {
        isChangeControlMode = false; inputController.RemoveFunctionCurrent();
      }
      if (buttonName != string.Empty) {
        menuRow mr = menuAllRows[numberSelectedRow];
        // AddChangeKeyListControl refuses an input already bound to another action, and in that
        // case the old label comes back.
        if (AddChangeKeyListControl(mr.VirtualName, buttonName)) previousRawName = ChangeRowName(buttonName);
        else ChangeRowNameFull(previousRawName);
      } else if (anyKeyDown) ChangeRowNameFull(previousRawName); }
    // The promotion runs after the polling block, so the Update that sets isChangeControlMode does
    // not poll yet.
    if (isChangeControlUp) { isChangeControlUp = false; isChangeControlMode = true; }
  }

  /// <summary>
  /// Acts only while hidden. It opens on the main submenu and hands the menu handlers to the
  /// InputController.
  /// </summary>
  public void Show() {
    if (!isShown) {
      Activate(true); mainAnimator.SetBool("show", true); ShowSubMenuMain();
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }
  public void Hide() {
    // The selected row's submenu decides what Hide does. From main it starts the hide animation
    // and withdraws the menu handlers; from keyboard or controls it returns to main without
    // saving. Cancel and every back row call it.
    switch (menuAllRows[numberSelectedRow].SubMenu) {
      case SubMenu.main:
        mainAnimator.SetBool("show", false); inputController.RemoveFunctionCurrent();
        break;
      case SubMenu.keyboard:
        ShowSubMenuMain();
        break;
      case SubMenu.controls:
        ShowSubMenuMain();
        break;
    }
  }
  /// <summary>
  /// Deactivation happens only here, not in Hide.
  /// </summary>
  public void HideEnd() { Activate(false); }

  private void Activate(bool active) { objActive.SetActive(active); isShown = active; }

  private void Init() {
    // These counts must match the AddRow calls of each submenu, because the first-row indices are
    // derived from them: main holds indices 0–2, keyboard 3–14 and controls 15–26.
    int countMain = 3; int countKeyboard = 12; int countControls = 12;
    firstNumberKeyboard = countMain; firstNumberControl = countMain + countKeyboard;
    AddRowFunc("back", SubMenu.main, 1, countMain, Hide);
    AddRowFunc("keyboard", SubMenu.main, 2, countMain, ShowSubMenuKeyboard);
    AddRowFunc("controls", SubMenu.main, 3, countMain, ShowSubMenuControls);
    AddRowFunc("back", SubMenu.keyboard, 1, countKeyboard, Hide);
    AddRowKey("Left", "btn_left", SubMenu.keyboard, 2, countKeyboard, inputController.GetBtn("Left"));
    AddRowKey("Right", "btn_right", SubMenu.keyboard, 3, countKeyboard, inputController.GetBtn("Right"));
    AddRowKey("Up", "btn_up", SubMenu.keyboard, 4, countKeyboard, inputController.GetBtn("Up"));
    AddRowKey("Down", "btn_down", SubMenu.keyboard, 5, countKeyboard, inputController.GetBtn("Down"));
    AddRowKey("Jump", "btn_jump", SubMenu.keyboard, 6, countKeyboard, inputController.GetBtn("Jump"));
    AddRowKey("Use", "btn_use", SubMenu.keyboard, 7, countKeyboard, inputController.GetBtn("Use"));
    AddRowKey("Enter", "btn_start", SubMenu.keyboard, 8, countKeyboard, inputController.GetBtn("Enter"));
    AddRowKey("Select", "btn_select", SubMenu.keyboard, 9, countKeyboard, inputController.GetBtn("Select"));
    AddRowKey("Cancel", "btn_cancel", SubMenu.keyboard, 10, countKeyboard, inputController.GetBtn("Cancel"));
    AddRowFunc("default", SubMenu.keyboard, 11, countKeyboard, SetDefaultKey);
    AddRowFunc("save", SubMenu.keyboard, 12, countKeyboard, QuitWithSave);
    AddRowFunc("back", SubMenu.controls, 1, countControls, Hide);
    AddRowControlKey("Left", "btn_left", SubMenu.controls, 2, countControls, inputController.GetGamepadBtn("Left"));
    AddRowControlKey("Right", "btn_right", SubMenu.controls, 3, countControls, inputController.GetGamepadBtn("Right"));
    AddRowControlKey("Up", "btn_up", SubMenu.controls, 4, countControls, inputController.GetGamepadBtn("Up"));
    AddRowControlKey("Down", "btn_down", SubMenu.controls, 5, countControls, inputController.GetGamepadBtn("Down"));
    AddRowControlKey("Jump", "btn_jump", SubMenu.controls, 6, countControls, inputController.GetGamepadBtn("Jump"));
    AddRowControlKey("Use", "btn_use", SubMenu.controls, 7, countControls, inputController.GetGamepadBtn("Use"));
    AddRowControlKey("Enter", "btn_start", SubMenu.controls, 8, countControls, inputController.GetGamepadBtn("Enter"));
    AddRowControlKey("Select", "btn_select", SubMenu.controls, 9, countControls, inputController.GetGamepadBtn("Select"));
    AddRowControlKey("Cancel", "btn_cancel", SubMenu.controls, 10, countControls, inputController.GetGamepadBtn("Cancel"));
    AddRowFunc("default", SubMenu.controls, 11, countControls, SetDefaultKeyControl);
    AddRowFunc("save", SubMenu.controls, 12, countControls, QuitWithSaveControl);
    // Every row is a clone of objRowSample, so the sample may be destroyed only after the last
    // AddRow.
    Destroy(objRowSample);
    // Up and Down move the selection, Jump and Enter run the selected row, and Cancel backs out.
    funcDown.Add("Up", SelectUp); funcDown.Add("Down", SelectDown);
    funcDown.Add("Jump", Execute); funcDown.Add("Enter", Execute); funcDown.Add("Cancel", Hide);
  }
  /// <summary>
  /// number is 1-based within its submenu and count is that submenu's size; the label text is
  /// looked up under str_control_ plus txt_id.
  /// </summary>
  private void AddRow(string virtual_name, string txt_id, string postfix, SubMenu type, int number, int count, Color text_color,
      Action func, KeyCode key, string key_control) {
    string txt = textManager.GetRowText("str_control_" + txt_id);
    menuRow row;
    GameObject btn = Instantiate(objRowSample);
    Transform parent = objParentMain.transform; float step_y = stepRowY;
    switch (type) {
      case SubMenu.main: step_y = stepRowYMain; break;
      case SubMenu.keyboard: parent = objParentKeyboard.transform; break;
      case SubMenu.controls: parent = objParentControls.transform; break; }
    btn.transform.SetParent(parent, false);
    // Rows are centred on the parent's origin: y = ((count − 1) / 2 − (number − 1)) × step. Main,
    // with count 3 and step 80, gives 80, 0 and −80; keyboard rows, with count 12 and step 46, run
    // from 253 down to −253.
    btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, (-(number - 1) + (count - 1f) / 2f) * step_y, btn.transform.localPosition.z);
    btn.GetComponent<Text>().text = txt + postfix; btn.GetComponent<Text>().color = text_color;
    // The index is captured before Add, so it equals the row's position in menuAllRows and a click
    // runs Execute with that row.
    int index = menuAllRows.Count;
    btn.GetComponent<Button>().onClick.AddListener(delegate () { Execute(index); });
    row.VirtualName = virtual_name; row.TextName = txt; row.SubMenu = type;
    row.Obj = btn; row.Key = key; row.KeyControl = key_control;
    row.Func = func; menuAllRows.Add(row);
  }
  /// <summary>
  /// Keyboard rows show their current KeyCode in parentheses and carry no action.
  /// </summary>
  private void AddRowKey(string virtual_name, string text_id, SubMenu type, int number, int count, KeyCode key) {
    string addTxt = " (" + key + ")";
    AddRow(virtual_name, text_id, addTxt, type, number, count, menuRowColor, null, key, string.Empty);
  }
  private void AddRowControlKey(string virtual_name, string text_id, SubMenu type, int number, int count, string key_control) {
    string addTxt = " (" + key_control + ")";
    AddRow(virtual_name, text_id, addTxt, type, number, count, menuRowColor, null, KeyCode.None, key_control);
  }
  /// <summary>
  /// Action rows have an empty VirtualName and white text.
  /// </summary>
  private void AddRowFunc(string id, SubMenu type, int number, int count, Action func = null) {
    AddRow(string.Empty, id, string.Empty, type, number, count, Color.white, func, KeyCode.None, string.Empty);
  }

  /// <summary>
  /// With direction 0, Select only moves the highlight onto the current row. Otherwise it steps
  /// with wraparound until it meets a row of the same submenu. From index 0 going up it wraps to
  /// 26, then walks down through the controls and keyboard rows to 2, the last main row. The
  /// starting row is reached again within Count steps, so the loop always finds a match.
  /// </summary>
  private void Select(int direction = 0) {
    if (direction != 0) {
      previousRawName = string.Empty;
      SubMenu subMenu = menuAllRows[numberSelectedRow].SubMenu;
      for (int i = 0; i < menuAllRows.Count; i++) {
        numberSelectedRow += direction;
        if (numberSelectedRow < 0) numberSelectedRow = menuAllRows.Count - 1;
        else if (numberSelectedRow > menuAllRows.Count - 1) numberSelectedRow = 0;
        if (subMenu == menuAllRows[numberSelectedRow].SubMenu) break; } }
    objRowSelected.transform.localPosition = menuAllRows[numberSelectedRow].Obj.transform.localPosition;
  }
  private void SelectUp() { Select(-1); }
  private void SelectDown() { Select(1); }
  private void ShowSubMenuMain() {
    // Each Show method selects the first row of its submenu, and Select() then moves the highlight
    // there.
    numberSelectedRow = 0; Select();
    objParentKeyboard.SetActive(false); objParentControls.SetActive(false); objParentMain.SetActive(true);
  }
  private void ShowSubMenuKeyboard() {
    numberSelectedRow = firstNumberKeyboard; Select();
    // Labels are rebuilt from the stored bindings, so any unsaved labels shown earlier are
    // replaced.
    UpdateNameCategoryRows(SubMenu.keyboard);
    objParentMain.SetActive(false); objParentControls.SetActive(false); objParentKeyboard.SetActive(true);
  }
  private void ShowSubMenuControls() {
    numberSelectedRow = firstNumberControl; Select();
    UpdateNameCategoryRows(SubMenu.controls);
    objParentMain.SetActive(false); objParentKeyboard.SetActive(false); objParentControls.SetActive(true);
  }

  /// <summary>
  /// The save is deferred by 0.1 s through a string-based Invoke, so renaming SaveMainKeys breaks
  /// it. Hide then returns to main, because the selected row is still a keyboard row.
  /// </summary>
  private void QuitWithSave() { Invoke("SaveMainKeys", 0.1f); Hide(); }
  private void QuitWithSaveControl() { Invoke("SaveMainKeysControl", 0.1f); Hide(); }
  /// <summary>
  /// Replaces the pending keyboard changes with the defaults but updates only the labels; rows keep
  /// their stored keys until SaveMainKeys runs.
  /// </summary>
  private void SetDefaultKey() {
    changedKeyList = inputController.GetDefaultKey();
    for (int i = 0; i < menuAllRows.Count; i++) {
      menuRow mr = menuAllRows[i];
      if (mr.SubMenu != SubMenu.keyboard) continue;
      foreach (var kpv in changedKeyList) {
        if (mr.VirtualName == kpv.Key) { mr.Obj.GetComponent<Text>().text = mr.TextName + " (" + kpv.Value + ")"; } }
    }
  }
  /// <summary>
  /// Does the same for the gamepad rows, using changedControlKeyList.
  /// </summary>
  private void SetDefaultKeyControl() {
    changedControlKeyList = inputController.GetDefaultKeyControl();
    for (int i = 0; i < menuAllRows.Count; i++) {
      menuRow mr = menuAllRows[i];
      if (mr.SubMenu != SubMenu.controls) continue;
      foreach (var kpv in changedControlKeyList) {
        if (mr.VirtualName == kpv.Key) { mr.Obj.GetComponent<Text>().text = mr.TextName + " (" + kpv.Value + ")"; } }
    }
  }
  /// <summary>
  /// Hands the pending keys to the InputController and saves them, then copies them into the rows,
  /// writing each struct copy back.
  /// </summary>
  private void SaveMainKeys() {
    inputController.SetNewKeys(changedKeyList); inputController.Save(InputController.TypeKeys.key);
    for (int i = 0; i < menuAllRows.Count; i++) {
      menuRow mr = menuAllRows[i];
      if (mr.SubMenu != SubMenu.keyboard) continue;
      foreach (var kpv in changedKeyList) {
        if (mr.VirtualName == kpv.Key) { mr.Key = kpv.Value; menuAllRows[i] = mr; break; } }
    }
    // After this clear, a later save sends only changes made afterwards.
    changedKeyList.Clear();
  }
  private void SaveMainKeysControl() {
    inputController.SetNewKeysControl(changedControlKeyList); inputController.Save(InputController.TypeKeys.control);
    for (int i = 0; i < menuAllRows.Count; i++) {
      menuRow mr = menuAllRows[i];
      if (mr.SubMenu != SubMenu.controls) continue;
      foreach (var kpv in changedControlKeyList) {
        if (mr.VirtualName == kpv.Key) { mr.KeyControl = kpv.Value; menuAllRows[i] = mr; break; } }
    }
    changedControlKeyList.Clear();
  }

  /// <summary>
  /// Called by the key handlers; -1 stands for the selected row.
  /// </summary>
  private void Execute() { Execute(-1); }
  private void Execute(int number) {
    int localNumber = number;
    if (number == -1) localNumber = numberSelectedRow;
    else {
      // A click can arrive in the middle of rebinding. The mode is cancelled, the empty handlers
      // are withdrawn, and the row being edited, which is still numberSelectedRow here, gets its
      // old label back.
      if (isChangeMode) { inputController.RemoveFunctionCurrent(); isChangeMode = false; }
      if (isChangeControlUp || isChangeControlMode) {
        inputController.RemoveFunctionCurrent(); isChangeControlUp = false; isChangeControlMode = false; }
      if (previousRawName != string.Empty) ChangeRowNameFull(previousRawName, numberSelectedRow); }
    // Calls from key handlers act only in a frame where Input.anyKeyDown is true; clicks always
    // act.
    if (Input.anyKeyDown || (number != -1)) {
      numberSelectedRow = localNumber; Select();
      Action func = menuAllRows[localNumber].Func; KeyCode key = menuAllRows[localNumber].Key; string key_control = menuAllRows[localNumber].KeyControl;
      // An action row clears the saved label and runs its action. Any other row is a binding row,
      // and rebinding starts.
      if (func != null) { previousRawName = string.Empty; func.Invoke(); }
      else if (key != KeyCode.None && !isChangeMode) {
        // Stores the current label for restoring, hands the InputController empty handlers, and
        // shows the row with empty parentheses while waiting.
        previousRawName = GetRowNameFull();
        inputController.AddFunctionCurrent(funcDownEmpty, funcUpEmpty);
        ChangeRowName();
        isChangeMode = true;
      }
      else if (key_control != string.Empty && !isChangeControlUp) {
        previousRawName = GetRowNameFull();
        inputController.AddFunctionCurrent(funcDownEmpty, funcUpEmpty);
        ChangeRowName();
        // Axes already resting at exactly ±1 are listed so that Update does not take them as the
        // new binding.
        ignoreAxisList.Clear();
        for (int i = 1; i <= joystickAxisCount; i++) {
          float axisValue = Input.GetAxis(joystickAxisName + i );
          if (Math.Abs(axisValue) == 1) ignoreAxisList.Add(joystickAxisName + i);
        }
        // Polling starts only after Update promotes this flag.
        isChangeControlUp = true; }
    }
  }
  /// <summary>
  /// Sets the row label to its text followed by key_name in parentheses and returns that label.
  /// With the default arguments it edits the selected row and shows empty parentheses.
  /// </summary>
  private string ChangeRowName(string key_name = "", int number = -1) {
    int localNumber = number;
    if (number == -1) localNumber = numberSelectedRow;
    menuRow mr = menuAllRows[localNumber];
    string newTxt = mr.TextName + " (" + key_name + ")";
    mr.Obj.GetComponent<Text>().text = newTxt;
    return newTxt;
  }
  private void ChangeRowNameFull(string row_name, int number = -1) {
    int localNumber = number; if (number == -1) localNumber = numberSelectedRow;
    menuRow mr = menuAllRows[localNumber];
    mr.Obj.GetComponent<Text>().text = row_name;
  }
  private string GetRowNameFull(int number = -1) {
    int localNumber = number; if (number == -1) localNumber = numberSelectedRow;
    menuRow mr = menuAllRows[localNumber];
    return mr.Obj.GetComponent<Text>().text;
  }
  /// <summary>
  /// A row with a Key shows it; otherwise a row with a KeyControl shows that; otherwise the row
  /// shows only its text.
  /// </summary>
  private void UpdateNameCategoryRows(SubMenu category) {
    for (int i = 0; i < menuAllRows.Count; i++) {
      menuRow mr = menuAllRows[i];
      if (mr.SubMenu != category) continue;
      string newTxt = mr.TextName;
      if (mr.Key != KeyCode.None) newTxt = newTxt + " (" + mr.Key + ")";
      else if (mr.KeyControl != string.Empty) newTxt = newTxt + " (" + mr.KeyControl + ")";
      mr.Obj.GetComponent<Text>().text = newTxt;
    }
  }
  /// <summary>
  /// Accepts key for name only if no other keyboard action would hold it once the pending changes
  /// are applied. The check map starts from the stored bindings and is overlaid with
  /// changedKeyList. For example, if Jump is stored as Space, assigning Space to Use returns false,
  /// while assigning Space to Jump again succeeds. On success, any pending entry for name is
  /// replaced.
  /// </summary>
  private bool AddChangeKeyList(string name, KeyCode key) {
    Dictionary<string, KeyCode> testChangeList = new Dictionary<string, KeyCode>();
    for (int i = 0; i < menuAllRows.Count; i++) {
      // The empty VirtualName excludes action rows. Add would throw if two keyboard rows shared a
      // VirtualName.
      if (menuAllRows[i].SubMenu == SubMenu.keyboard && menuAllRows[i].Key != KeyCode.None && menuAllRows[i].VirtualName != string.Empty) {
        testChangeList.Add(menuAllRows[i].VirtualName, menuAllRows[i].Key); } }
    foreach (var kpv in changedKeyList) testChangeList[kpv.Key] = kpv.Value;
    bool find = false;
    foreach (var kpv in testChangeList) {
      if (kpv.Value == key && kpv.Key != name) { find = true; break; } }
    if (!find) {
      if (changedKeyList.ContainsKey(name)) changedKeyList.Remove(name);
      changedKeyList.Add(name, key);
      return true; }
    return false;
  }
  /// <summary>
  /// Runs the same duplicate check for gamepad bindings, compared as strings such as an axis name
  /// with its sign.
  /// </summary>
  private bool AddChangeKeyListControl(string name, string key_control) {
    Dictionary<string, string> testChangeList = new Dictionary<string, string>();
    for (int i = 0; i < menuAllRows.Count; i++) {
      if (menuAllRows[i].SubMenu == SubMenu.controls && menuAllRows[i].KeyControl != string.Empty && menuAllRows[i].VirtualName != string.Empty) {
        testChangeList.Add(menuAllRows[i].VirtualName, menuAllRows[i].KeyControl); } }
    foreach (var kpv in changedControlKeyList) testChangeList[kpv.Key] = kpv.Value;
    bool find = false;
    foreach (var kpv in testChangeList) {
      if (kpv.Value == key_control && kpv.Key != name) { find = true; break; } }
    if (!find) {
      if (changedControlKeyList.ContainsKey(name)) changedControlKeyList.Remove(name);
      changedControlKeyList.Add(name, key_control);
      return true; }
    return false;
  }
  /// <summary>
  /// Target of the delayed Invoke in OnGUI.
  /// </summary>
  private void SetEnabledInput() { inputController.SetEnabled(true); }

  /// <summary>
  /// Keyboard rebinding reads raw key events here.
  /// </summary>
  private void OnGUI() {
    if (isShown && isChangeMode) {
      Event e = Event.current;
      if (e.rawType == EventType.KeyDown && e.keyCode != KeyCode.None) {
        // OnGUI can run several times per frame; clearing the flag first means a key is handled
        // only once.
        isChangeMode = false;
        menuRow mr = menuAllRows[numberSelectedRow];
        if (AddChangeKeyList(mr.VirtualName, e.keyCode)) previousRawName = ChangeRowName(e.keyCode.ToString());
        else ChangeRowNameFull(previousRawName);
        // The empty handlers are withdrawn, and the InputController is disabled and then
        // re-enabled 0.1 s later through the string-based Invoke of SetEnabledInput.
        inputController.RemoveFunctionCurrent(); inputController.SetEnabled(false);
        Invoke("SetEnabledInput", 0.1f);
      }
    }
  }
}
