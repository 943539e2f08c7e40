/*
 * Runs the unlock dialog for a locked world: it shows the world's gold key price and the player's
 * star total against the star requirement, and offers an open button only when both are met. Start
 * caches scene lookups and the player's star total, then hides the dialog. Show reads the world's
 * prices from the logic model, greys or brightens the texts, adds or removes the open button from
 * the navigable rows, borrows the gold key panel and registers key handlers. TryOpenWorld spends
 * the keys, marks the world unlocked and closes, and HideEnd returns the panel and then asks the
 * menu to play the unlock animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogOpening : MonoBehaviour {
    public GameObject objRowSelected;
    public Text txtGoldkeyCount;
    public Text txtStarsCount;
    public GameObject objOpenButton;
    public Text txtOpenCaption;
    /// <summary>
    /// Navigable rows; Show inserts objOpenButton at index 0 or removes it, so the count can change
    /// between shows.
    /// </summary>
    public List<GameObject> mainRows;
    GameObject objActive;
    Animator mainAnimator;
    GameObject pnlGoldKey;
    InputController inputController;
    ModelLevel modelLevel;
    ModelLogic modelLogic;
    ModelGoldkey modelGoldkey;
    Menu objMenu;
    DialogInfo dlgInfo;
    int currentWorld;
    int priceUnlock;
    int goldkeyCountPlayer;
    /// <summary>
    /// Read once through Init, so stars gained later are not counted here.
    /// </summary>
    int allStarsPlayer;
    /// <summary>
    /// Set by a successful purchase and consumed by HideEnd, so the unlock animation plays only
    /// after the dialog has closed.
    /// </summary>
    bool needShowUnlocking;
    Transform ParentPnlGoldKey;
    bool isShown;
    Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
    Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
    int numberSelectedRow;

    void Start() {
        mainAnimator = gameObject.GetComponent<Animator>();
        pnlGoldKey = GameObject.Find("int_panel_goldkey");
        modelLevel = GameObject.Find("model_level").GetComponent<ModelLevel>();
        modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
        modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
        inputController = GameObject.Find("model_input").GetComponent<InputController>();
        objMenu = GameObject.Find("obj_common").GetComponent<Menu>();
        dlgInfo = GameObject.Find("dlg_info").GetComponent<DialogInfo>();
        Init();
        GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x, 0.0f);
        // Found before deactivation because GameObject.Find skips inactive objects.
        objActive = GameObject.Find(gameObject.name + "_active");
        Activate(false);
        funcDown.Add("Up", SelectUp);
        funcDown.Add("Down", SelectDown);
        funcDown.Add("Enter", RunSelectedFunction);
        funcDown.Add("Jump", RunSelectedFunction);
        funcDown.Add("Cancel", Hide);
    }
    void Init() {
        allStarsPlayer = objMenu.GetAllStarsPlayer();
    }
    public void Show(int number_world) {
        if (!isShown) {
            Activate(true);
            currentWorld = number_world;
            int price = 0;
            int stars = 0;
            goldkeyCountPlayer = modelGoldkey.GetCount();
            // The section name is "world" plus the number, so world 2 reads section "world2".
            modelLogic.GetParameter("world" + currentWorld, "price_unlock", out price);
            modelLogic.GetParameter("world" + currentWorld, "price_stars_unlock", out stars);
            priceUnlock = price;
            txtGoldkeyCount.text = price.ToString();
            txtStarsCount.text = allStarsPlayer.ToString() + "/" + stars.ToString();
            // With 12 stars of 10 needed and 3 keys against a price of 5, the open button is
            // removed, the met star text is greyed and the unmet key text stays white.
            if (allStarsPlayer >= stars && goldkeyCountPlayer >= price) {
                // The Contains check stops repeated shows from inserting the button twice.
                if (!mainRows.Contains(objOpenButton)) mainRows.Insert(0, objOpenButton);
                RowButtonActive(txtOpenCaption, true);
                numberSelectedRow = 0;
                Select();
            }
            else {
                RowButtonActive(txtOpenCaption, false);
                if (mainRows.Contains(objOpenButton)) mainRows.Remove(objOpenButton);
            }
            if (allStarsPlayer >= stars) RowButtonActive(txtStarsCount, false);
            else RowButtonActive(txtStarsCount, true);
            if (goldkeyCountPlayer >= price) RowButtonActive(txtGoldkeyCount, false);
            else RowButtonActive(txtGoldkeyCount, true);
            ParentPnlGoldKey = pnlGoldKey.transform.parent;
            pnlGoldKey.transform.SetParent(gameObject.transform, false);
            mainAnimator.SetBool("show", true);
            // Selection starts at row 0, which is the open button whenever it is present.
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
        pnlGoldKey.transform.SetParent(ParentPnlGoldKey, false);
        if (needShowUnlocking) {
            needShowUnlocking = false;
            objMenu.UnlockWorldAnim(currentWorld);
        }
    }
    /// <summary>
    /// The button being in mainRows means both requirements were met at Show; otherwise the
    /// not-enough-keys message is shown.
    /// </summary>
    public void TryOpenWorld() {
        if (goldkeyCountPlayer >= priceUnlock && mainRows.Contains(objOpenButton)) {
            goldkeyCountPlayer = modelGoldkey.ChangeCount(-priceUnlock);
            pnlGoldKey.GetComponent<PanelGoldkey>().UpdateCount(goldkeyCountPlayer);
            // The unlock is recorded before Hide, while its animation waits for HideEnd.
            modelLevel.UpdateValue("world" + currentWorld, "world_unlock", true);
            needShowUnlocking = true;
            Hide();
        }
        else dlgInfo.Show("str_info_not_key");
    }
    void Activate(bool active) {
        objActive.SetActive(active);
        isShown = active;
    }
    /// <summary>
    /// True gives full white, false gives 50% grey; alpha stays 1.
    /// </summary>
    void RowButtonActive(Text txt_obj, bool active) {
        if (active) {
            txt_obj.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else {
            float param = 0.5f;
            txt_obj.color = new Color(param, param, param, 1.0f);
        }
    }
    /// <summary>
    /// Direction 0 keeps the index and only redraws; otherwise it wraps at both ends. The highlight
    /// copies the row's local position and size, so it lines up only if both share a parent.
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
    /// <summary>
    /// Presses the highlighted row's Button if it has one.
    /// </summary>
    void RunSelectedFunction() {
        GameObject objRow = mainRows[numberSelectedRow];
        Button objButton = objRow.GetComponent<Button>();
        if (objButton != null) objButton.onClick.Invoke();
    }
}
