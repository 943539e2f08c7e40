/*
 * Keeps an ordered queue of level hints that other code fills with Add and completes with Done,
 * while the hint button reveals the first unfinished hint and points an arrow at it. The first
 * reveal is free once, and that flag is stored in the level model; later reveals cost the logic
 * model's hint price, taken from the gold key model and shown on the gold key panel. Update turns
 * the arrow toward the current hint while it is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelHint : MonoBehaviour {
    public GameObject btnUse, objArrowPanel, objArrow;

    private GameController objController;

    private ModelLevel modelLevel;
    private ModelLogic modelLogic;
    private ModelGoldkey modelGoldkey;

    private PanelGoldkey pnlGoldKey;
    private DialogInfo dlgInfo;

    private Text txtPrice;

    private int hintPrice;

    /// <summary>
    /// True once the single free hint is used; while false the price label reads 0 and
    /// TryShowCurrent spends no keys.
    /// </summary>
    private bool hintFreeDone;

    // Hint data struct
    public struct HintData {
        public string type;
        public bool done;
        public GameObject objMain;
        public GameObject objChild;
        public GameObject objTarget;
    }
    
    // List of current level hints
    private List<HintData> levelHintList = new List<HintData>();

    // State of arrow showing
    private bool IsArrowActive;

    // Active level
    private int levelActive = 2;

    // Use this for initialization
    void Start () {
        objController = GameObject.Find("obj_common").GetComponent<GameController>();

        // Levels below 2 hide the hint UI and return before any model lookup, so Init never runs
        // there.
        if (objController.currentLevel < levelActive)
        {
            btnUse.SetActive(false);
            objArrowPanel.SetActive(false);
            return;
        } 

        modelLevel = GameObject.Find("model_level").GetComponent<ModelLevel>();
        modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
        modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();

        pnlGoldKey = GameObject.Find("int_panel_goldkey").GetComponent<PanelGoldkey>();
        dlgInfo = GameObject.Find("dlg_info").GetComponent<DialogInfo>();

        txtPrice = GameObject.Find("txt_panel_price").GetComponent<Text>();

        Init();
        ArrowSetActive(false);
    }


    // Update is called once per frame
    void Update () {
        UpdateArrow();
    }

    // Init after loading game XMLs
    private void Init() {
        // Check for hints free usage
        hintFreeDone = modelLevel.GetValue("player_info", "hint_free_done", false);

        // Get global used value
        modelLogic.GetParameter("common", "hint_price", out hintPrice);

        // Update hint price
        if (hintFreeDone)
        {
            txtPrice.text = hintPrice.ToString();
        }
        else
        {
            txtPrice.text = "0";
        }
    }


    public void Add(string type, GameObject obj_hint, GameObject obj_target = null) {
        HintData hintData = new HintData();

        // Results include obj_hint itself, so any transform with its name is skipped and the first
        // differently named descendant becomes objChild, the part revealed later.
        Transform[] children = obj_hint.GetComponentsInChildren<Transform>(true);

        foreach(Transform child in children)
        {
            if(child.gameObject.name != obj_hint.name)
            {
                hintData.objChild = child.gameObject;
                break;
            }
        }

        hintData.objMain = obj_hint;
        hintData.type = type;
        hintData.done = false;
        hintData.objTarget = obj_target;

        hintData.objChild.SetActive(false);

        levelHintList.Add(hintData);
    }

    public void Done(string type, GameObject obj_hint = null, GameObject obj_target = null, bool done_only_in_queue = false) {
        // Queue head taken before the loop, so the arrow can be closed if exactly that hint gets
        // completed.
        int current_number = GetNumberCurrent();

        // Completes at most one entry: the first unfinished hint of this type matching obj_hint
        // when given and, if it was registered with a target, that same target; with
        // done_only_in_queue, a match that is not the queue head ends the search unchanged.
        for (int i = 0; i < levelHintList.Count; i++) {
            if (!levelHintList[i].done && levelHintList[i].type == type) {
                // Check object reference
                if (obj_hint != null && levelHintList[i].objMain != obj_hint) {
                    continue;
                }

                // Check target
                if (levelHintList[i].objTarget != null && levelHintList[i].objTarget != obj_target) {
                    continue;
                }

                // if need check position in list
                if (done_only_in_queue == true && i != current_number)
                {
                    // if hints is't in list, than handled
                    break;
                }

                // Completing the queue head closes its arrow and restores the button; completing a
                // later hint leaves the arrow alone.
                if (i == current_number)
                {
                    ArrowSetActive(false);
                }

                // HintData is a struct, so the element is copied, edited and written back;
                // assigning levelHintList[i].done directly would not compile.
                HintData hintData = levelHintList[i];

                hintData.objMain.SetActive(false);
                hintData.done = true;

                levelHintList[i] = hintData;

                break;
            }
        }

        CheckActiveButton();
    }


    // Try show first not done hint, used on button up. This function show only one hint in round
    public void TryShowCurrent() {
        int current_number = GetNumberCurrent();

        // With the arrow already up or no unfinished hint, nothing happens, so one press reveals
        // at most one hint until Done closes the arrow.
        if (!IsArrowActive && current_number != -1)
        {
            // Current count of keys
            int count = modelGoldkey.GetCount();

            // Free path reveals without checking keys, then stores the flag and switches the label
            // to the real price.
            if (!hintFreeDone)
            {
                levelHintList[current_number].objChild.SetActive(true);

                ArrowSetActive(true);

                // Free hint done, save in model
                this.hintFreeDone = true;

                modelLevel.UpdateValue("player_info", "hint_free_done", this.hintFreeDone);

                txtPrice.text = this.hintPrice.ToString();

                return;
            }

            // Show interface
            if (count >= hintPrice)
            {
                // Show process, minus key
                levelHintList[current_number].objChild.SetActive(true);

                // With 7 keys and a price of 3 the check passes, ChangeCount gets -3 and its
                // returned count goes straight to the panel without animation.
                count = modelGoldkey.ChangeCount(-hintPrice);

                pnlGoldKey.UpdateCount(count);

                ArrowSetActive(true);
            }
            else
            {
                dlgInfo.Show("str_info_not_key");
            }
        }
    }


    public void CheckActiveButton()
    {
        var btn = btnUse.GetComponent<Button>();

        if (levelHintList.Count == 0 || GetNumberCurrent() == -1)
        {
            btn.interactable = false;
        }
    }

    /// <summary>
    /// Hints are taken in the order Add registered them; the first with done false is current, and
    /// -1 means none remain.
    /// </summary>
    private int GetNumberCurrent() { 
        for (int i=0; i< levelHintList.Count; i++) {
            if (!levelHintList[i].done) {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Arrow panel and use button are mutually exclusive: showing one hides the other.
    /// </summary>
    private void ArrowSetActive(bool active) {
        objArrowPanel.SetActive(active);
        btnUse.SetActive(!active);
        IsArrowActive = active;
    }


    private void UpdateArrow() {
        if (IsArrowActive) {
            int current_number = GetNumberCurrent();

            GameObject currentObj = levelHintList[current_number].objMain;

            if (current_number != -1) {
                float tx = currentObj.transform.position.x;
                float ty = currentObj.transform.position.y;
                float x = objArrow.transform.position.x;
                float y = objArrow.transform.position.y;

                // Atan2 of the hint-to-arrow vector plus pi gives the arrow-to-hint direction in
                // degrees; a hint directly right of the arrow gives atan2(0, negative) = pi, plus
                // pi = 360°, pointing along +x.
                float angle = (Mathf.Atan2((y - ty), (x - tx)) + Mathf.PI) * 180 / Mathf.PI;

                // Update rotation
                objArrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            }
        }
    }

}
