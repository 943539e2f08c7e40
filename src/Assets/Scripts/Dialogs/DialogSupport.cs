/*
 * A two-row menu dialog, Back and Credits, driven by mouse or by the input controller's named
 * actions. Start does the lookups, builds the rows from objRowSample and hides the dialog. Show
 * registers the key handlers and Hide removes them, while HideEnd finishes the close by turning
 * objActive off. numberSelectedRow indexes mainRows, and the selection frame follows it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogSupport : MonoBehaviour {
    const float stepRowY = 80.0f;
    public GameObject objRowSample;
    public GameObject objRowSelected;
    public Transform trParentRows;
    InputController inputController;
    GameXmlParser textManager;
    DialogCredits dlgCredits;
    GameObject objActive;
    Animator mainAnimator;
    bool isShown;
    List<GameObject> mainRows = new List<GameObject>();
    Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
    Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
    int numberSelectedRow;

    void Start() {
        inputController = GameObject.Find("model_input").GetComponent<InputController>();
        textManager = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
        dlgCredits = GameObject.Find("dlg_credits").GetComponent<DialogCredits>();

        mainAnimator = gameObject.GetComponent<Animator>();
        // Only y is reset, to 0; x stays where it was placed.
        GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x, 0.0f);
        objActive = GameObject.Find(gameObject.name + "_active");
        Init();
        Activate(false);
    }
    void Init() {
        int count_row = 2;
        AddRow("back", 1, count_row, Hide);
        AddRow("credits", 2, count_row, dlgCredits.Show);

        funcDown.Add("Up", SelectUp);
        funcDown.Add("Down", SelectDown);
        funcDown.Add("Enter", RunSelectedFunction);
        funcDown.Add("Jump", RunSelectedFunction);
        funcDown.Add("Cancel", Hide);
        // Destroy takes effect at the end of the frame and both rows are already copies, so only
        // the sample goes away.
        Destroy(objRowSample);
    }
    public void Show() {
        // isShown stays true until HideEnd, so a Show between Hide and HideEnd does nothing.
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
    void AddRow(string id, int number, int count, Action func) {
        GameObject obj_m = Instantiate(objRowSample);
        mainRows.Add(obj_m);
        obj_m.transform.SetParent(trParentRows, false);
        // Rows are spaced 80 apart and centred on 0: with count 2, row 1 gets (0 + 0.5) * 80 = 40
        // and row 2 gets (-1 + 0.5) * 80 = -40.
        obj_m.transform.localPosition = new Vector3(obj_m.transform.localPosition.x, (-(number - 1) + (count - 1.0f)/2.0f)*stepRowY , obj_m.transform.localPosition.z);

        obj_m.GetComponent<Text>().text = textManager.GetRowText("str_support_" + id);
        obj_m.GetComponent<Button>().onClick.AddListener(() => { func(); });
    }
    void Select(int direction = 0) {
        if (direction != 0) {
            numberSelectedRow += direction;
            // Moving wraps: going above the first row selects the last, and going past the last
            // selects row 0.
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
        // Invokes the row's click listeners, so a key press runs exactly what a click would.
        mainRows[numberSelectedRow].GetComponent<Button>().onClick.Invoke();
    }
}
