/*
 * Runs the level-failure dialog, which lets the player spend gold keys to continue from where they
 * failed. Start resolves scene objects by name, reads the respawn price once and hides the dialog.
 * Show borrows the gold key panel by reparenting it into the dialog, stops the star timer, sends
 * an analytics event, swaps the level theme for the fail sound and registers this dialog's key
 * handlers. TryContinue charges the price and resumes play, Hide starts the closing animation and
 * drops the handlers, and HideEnd deactivates the dialog and returns the panel to the parent saved
 * by Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class DialogFail : MonoBehaviour {
    /// <summary>
    /// Rows the keys move through; Select and RunSelectedFunction index it directly, so it needs at
    /// least one entry.
    /// </summary>
    public List<GameObject> selectList;
    /// <summary>
    /// Highlight that Select moves into the chosen row.
    /// </summary>
    public GameObject objRowSelected;
    /// <summary>
    /// Child named after this object plus "_active"; toggling it shows or hides the dialog's
    /// content.
    /// </summary>
    GameObject objActive;
    Animator mainAnimator;
    GameController objController;
    InputController inputController;
    GameObject objGoldKey;
    PanelGoldkey pnlGoldKey;
    PanelStars pnlStars;
    ModelLogic modelLogic;
    ModelGoldkey modelGoldkey;
    DialogInfo dlgInfo;
    /// <summary>
    /// Parent of the gold key panel, saved by Show so HideEnd can return the panel there.
    /// </summary>
    Transform ParentPnlGoldKey;
    int currentLevel;
    string analitics_event_name = "Fail";
    Dictionary<string, object> statisticParams = new Dictionary<string, object>();
    /// <summary>
    /// Set and cleared only through Activate; Show does nothing while it is true.
    /// </summary>
    bool isShown;
    GameObject objPlayerActiveCol;
    Text txtRespawnCount;
    int respawnPriceCount;
    int numberSelectedRow;
    AudioSource soundTheme;
    AudioSource soundFail;
    /// <summary>
    /// Input name to action; funcUp is left empty.
    /// </summary>
    Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
    Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

    void Start() {
        mainAnimator = gameObject.GetComponent<Animator>();
        objGoldKey = GameObject.Find("int_panel_goldkey");
        pnlGoldKey = GameObject.Find("int_panel_goldkey").GetComponent<PanelGoldkey>();
        pnlStars = GameObject.Find("int_panel_stars").GetComponent<PanelStars>();
        objController = GameObject.Find("obj_common").GetComponent<GameController>();
        inputController = GameObject.Find("model_input").GetComponent<InputController>();
        modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
        modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
        dlgInfo = GameObject.Find("dlg_info").GetComponent<DialogInfo>();
        // Captured once, so every analytics event from this dialog reports the level current at
        // Start.
        currentLevel = objController.currentLevel;
        // Must follow the lookups above, since Init reads the price through modelLogic.
        Init();
        GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x, 0.0f);
        // GameObject.Find only returns active objects, so the child has to be found before
        // Activate(false) hides it.
        objActive = GameObject.Find(gameObject.name + "_active");
        Activate(false);
    }

    void Init() {
        txtRespawnCount = GameObject.Find("txt_fail_respawn_goldkey_count").GetComponent<Text>();
        modelLogic.GetParameter("common", "respawn_price", out respawnPriceCount);
        txtRespawnCount.text = respawnPriceCount.ToString();
        soundTheme = GameObject.Find("aud_level_theme").GetComponent<AudioSource>();
        soundFail = GameObject.Find("aud_level_fail").GetComponent<AudioSource>();
        // Left and Up both move to the previous row and Right and Down to the next; Enter and Jump
        // press the highlighted row's button.
        funcDown.Add("Left", SelectUp);
        funcDown.Add("Right", SelectDown);
        funcDown.Add("Up", SelectUp);
        funcDown.Add("Down", SelectDown);
        funcDown.Add("Enter", RunSelectedFunction);
        funcDown.Add("Jump", RunSelectedFunction);
    }
    public void Show() {
        if (!isShown) {
            Activate(true);
            statisticParams.Clear();
            statisticParams.Add("Level", currentLevel);
            // SetParent with worldPositionStays false keeps the panel's local values, so it takes
            // the same local placement inside the dialog.
            ParentPnlGoldKey = objGoldKey.transform.parent;
            objGoldKey.transform.SetParent(gameObject.transform, false);
            pnlStars.SetTimerActive(false);
            Analytics.CustomEvent(analitics_event_name, statisticParams);
            // Looked up on every show, taking the first of several collider names that exists.
            objPlayerActiveCol = GetPlayerCol();
            numberSelectedRow = 0;
            Select();
            inputController.AddFunctionCurrent(funcDown, funcUp);
            mainAnimator.SetBool("show", true);
            soundTheme.Stop();
            soundFail.Play();
        }
    }
    /// <summary>
    /// Only starts the closing animation and removes input; isShown stays true until HideEnd, so
    /// Show is ignored meanwhile.
    /// </summary>
    public void Hide() {
        mainAnimator.SetBool("show", false);
        inputController.RemoveFunctionCurrent();
    }
    /// <summary>
    /// Relies on the parent saved by Show, so it must follow a Show.
    /// </summary>
    public void HideEnd() {
        Activate(false);
        objGoldKey.transform.SetParent(ParentPnlGoldKey, false);
    }
    /// <summary>
    /// With price 3 and 5 keys, ChangeCount(-3) returns 2, which the panel shows, and the level
    /// continues; with 2 keys the info dialog opens and this dialog stays up.
    /// </summary>
    public void TryContinue() {
        int goldkeyCountPlayer = modelGoldkey.GetCount();
        if (goldkeyCountPlayer >= respawnPriceCount) {
            goldkeyCountPlayer = modelGoldkey.ChangeCount(-respawnPriceCount);
            pnlGoldKey.UpdateCount(goldkeyCountPlayer);
            objPlayerActiveCol.GetComponent<PlayerCollision>().ContinueLevel();
            soundTheme.Play();
            soundFail.Stop();
            pnlStars.SetTimerActive(true);
            Hide();
        }
        else dlgInfo.Show("str_info_not_key");
    }
    void Activate(bool active) {
        objActive.SetActive(active);
        isShown = active;
    }
    /// <summary>
    /// Returns the first object found among the names in this order, or null if none exists.
    /// </summary>
    GameObject GetPlayerCol() {
        GameObject objCol = GameObject.Find("player_collider_head");
        
        if (objCol == null) objCol = GameObject.Find("player_collider_head_body");
        if (objCol == null) objCol = GameObject.Find("player_collider_head_body_hand");
        if (objCol == null) objCol = GameObject.Find("player_collider_head_body_foot");
        if (objCol == null) objCol = GameObject.Find("player_collider_head_body_hand_foot");
        
        return objCol;
    }
    public bool isActive() {
        return isShown;
    }
    /// <summary>
    /// Direction 0 only reapplies the highlight; otherwise the index wraps, so with 3 rows -1 from
    /// 0 gives 2 and +1 from 2 gives 0.
    /// </summary>
    void Select(int direction = 0) {
        numberSelectedRow += direction;
        if (numberSelectedRow < 0) numberSelectedRow = selectList.Count - 1;
        else if (numberSelectedRow > selectList.Count - 1) numberSelectedRow = 0;

        GameObject objRow = selectList[numberSelectedRow];
        // The highlight becomes a child of the row, centred on it and 10 units larger than it in
        // each dimension.
        objRowSelected.transform.SetParent(objRow.transform, false);
        objRowSelected.transform.localPosition = Vector3.zero;
        objRowSelected.GetComponent<RectTransform>().sizeDelta = objRow.GetComponent<RectTransform>().sizeDelta + new Vector2(10.0f, 10.0f);
    }
    void SelectUp() {
        Select(-1);
    }
    void SelectDown() {
        Select(1);
    }
    /// <summary>
    /// Presses the highlighted row's Button; a row without one does nothing.
    /// </summary>
    void RunSelectedFunction() {
        GameObject objRow = selectList[numberSelectedRow];
        Button objButton = objRow.GetComponent<Button>();
        if (objButton != null) objButton.onClick.Invoke();
    }
}
