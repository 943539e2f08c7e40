/*
 * Builds and runs the pause menu, whose rows depend on the active scene: the "level" scene gets
 * resume, restart, audio, control and menu, and any other scene gets resume, profile, support,
 * audio, control and quit. Start finds the shared dialogs, then Init clones a template row for
 * each entry, stacks the rows vertically, wires each row's button to its action and destroys the
 * template. Show and Hide animate the dialog and register or remove the key handlers, and the
 * arrow keys move a highlight over the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogPause : MonoBehaviour {
    /// <summary>
    /// Vertical distance between row centres, in local units.
    /// </summary>
    const float stepRowY = 80.0f;
    /// <summary>
    /// Template cloned by each AddRow call and destroyed at the end of Init.
    /// </summary>
    public GameObject objRowSample;
    public GameObject objRowSelected;
    public Transform trParentRows;
    GameController gameController;
    InputController inputController;
    GameXmlParser textManager;
    DialogControl dlgControl;
    DialogAudio dlgAudio;
    DialogSupport dlgSupport;
    DialogUniversal dlgUniversal;
    DialogProfile dlgProfile;
    GameObject objActive;
    Animator mainAnimator;
    bool isShown;
    /// <summary>
    /// Chooses both the lookups and the row set; gameController is found only in the level scene,
    /// and only that scene wires RestartLevel and LoadMenu.
    /// </summary>
    bool isSceneLevel;
    List<GameObject> mainRows = new List<GameObject>();
    Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
    Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
    int numberSelectedRow;

    void Start() {
        if (SceneManager.GetActiveScene().name == "level") isSceneLevel = true;

        if (isSceneLevel) gameController = GameObject.Find("obj_common").GetComponent<GameController>();
        else {
            dlgSupport = GameObject.Find("dlg_support").GetComponent<DialogSupport>();
            dlgUniversal = GameObject.Find("dlg_universal").GetComponent<DialogUniversal>();
            dlgProfile = GameObject.Find("dlg_profile").GetComponent<DialogProfile>();
        }

        inputController = GameObject.Find("model_input").GetComponent<InputController>();
        textManager = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
        dlgControl = GameObject.Find("dlg_control").GetComponent<DialogControl>();
        dlgAudio = GameObject.Find("dlg_audio").GetComponent<DialogAudio>();

        mainAnimator = gameObject.GetComponent<Animator>();
        GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x, 0.0f);
        objActive = GameObject.Find(gameObject.name + "_active");
        // Must follow the lookups, since the rows bind methods of dlgAudio, dlgControl and the
        // other dialogs.
        Init();
        Activate(false);
    }
    void Init() {
        // Total row counts, passed so AddRow can centre the list.
        int count_row = 5;
        int count_row_menu = 6;
        
        if (isSceneLevel) {
            AddRow("resume", 1, count_row, Hide);
            AddRow("restart", 2, count_row, RestartLevel);
            AddRow("audio", 3, count_row, dlgAudio.Show);
            AddRow("control", 4, count_row, dlgControl.Show);
            AddRow("menu", 5, count_row, LoadMenu);
        }
        else {
            AddRow("resume", 1, count_row_menu, Hide);
            AddRow("profile", 2, count_row_menu, dlgProfile.Show);
            AddRow("support", 3, count_row_menu, dlgSupport.Show);
            AddRow("audio", 4, count_row_menu, dlgAudio.Show);
            AddRow("control", 5, count_row_menu, dlgControl.Show);
            AddRow("quit", 6, count_row_menu, ShowDialogExit);
        }

        funcDown.Add("Up", SelectUp);
        funcDown.Add("Down", SelectDown);
        funcDown.Add("Enter", RunSelectedFunction);
        funcDown.Add("Jump", RunSelectedFunction);
        funcDown.Add("Cancel", Hide);
        // Runs only after every row has been cloned from the template.
        Destroy(objRowSample);
    }
    public void Show() {
        if (!isShown) {
            Activate(true);
            mainAnimator.SetBool("show", true);
            numberSelectedRow = 0;
            Select();
            inputController.AddFunctionCurrent(funcDown, funcUp);
        }
    }
    public void Hide() {
        mainAnimator.SetBool("show", false);
        inputController.RemoveFunctionCurrent();
    }
    public void HideEnd() {
        Activate(false);
    }
    void Activate(bool active) {
        objActive.SetActive(active);
        isShown = active;
    }
    /// <summary>
    /// Quitting goes through a confirmation in the universal dialog with a single "right" button.
    /// </summary>
    void ShowDialogExit() {
        List<DialogUniversal.ButtonSettings> listButtonSettings = new List<DialogUniversal.ButtonSettings>();
        
        DialogUniversal.ButtonSettings buttonSettingsQuit = new DialogUniversal.ButtonSettings();
        buttonSettingsQuit.Id = "right";
        buttonSettingsQuit.TextID = "str_quit_quit";
        // Ends the current process immediately when pressed.
        buttonSettingsQuit.Func = System.Diagnostics.Process.GetCurrentProcess().Kill;
        listButtonSettings.Add(buttonSettingsQuit);
        
        dlgUniversal.Show("str_quit_caption", listButtonSettings);
    }
    /// <summary>
    /// Text id is "str_pause_" plus id. y = ((count - 1) / 2 - (number - 1)) * stepRowY centres the
    /// list on 0: with 5 rows, row 1 is at 160, row 3 at 0 and row 5 at -160.
    /// </summary>
    void AddRow(string id, int number, int count, Action func = null) {
        string text = textManager.GetRowText("str_pause_" + id);

        GameObject obj_m = Instantiate(objRowSample);
        // Rows are added in call order, so a row's index is number - 1, which Select relies on.
        mainRows.Add(obj_m);
        obj_m.transform.SetParent(trParentRows, false);
        obj_m.transform.localPosition = new Vector3(obj_m.transform.localPosition.x, (-(number - 1) + (count - 1.0f)/2.0f)*stepRowY , obj_m.transform.localPosition.z);
        
        obj_m.GetComponent<Text>().text = text;
        // A null func adds no listener, so pressing that row does nothing.
        if (func != null) obj_m.GetComponent<Button>().onClick.AddListener(() => { func(); });
    }
    /// <summary>
    /// Direction 0 keeps the index and only redraws; other values wrap at both ends of mainRows.
    /// </summary>
    void Select(int direction = 0) {
        if (direction != 0) {
            numberSelectedRow += direction;
            if (numberSelectedRow < 0) numberSelectedRow = mainRows.Count - 1;
            else if (numberSelectedRow > mainRows.Count - 1) numberSelectedRow = 0;
        }
        objRowSelected.transform.localPosition = mainRows[numberSelectedRow].transform.localPosition;
        objRowSelected.GetComponent<RectTransform>().sizeDelta = mainRows[numberSelectedRow].GetComponent<RectTransform>().sizeDelta;
    }
    void SelectUp() {
        Select(-1);
    }
    void SelectDown() {
        Select(1);
    }
    void RunSelectedFunction() {
        GameObject objRow = mainRows[numberSelectedRow];
        Button objButton = objRow.GetComponent<Button>();
        if (objButton != null) objButton.onClick.Invoke();
    }
    /// <summary>
    /// Uses gameController, which is set only in the level scene, the only scene that adds this
    /// row.
    /// </summary>
    void RestartLevel() {
        gameController.RestartLevel();
    }
    void LoadMenu() {
        gameController.LoadMenu();
    }
}
