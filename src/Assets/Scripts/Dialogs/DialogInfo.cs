/*
 * Shows a modal message whose text is looked up by id, with optional callbacks after opening and
 * after closing. Enter, Jump and Cancel all close it, and ShowEnd and HideEnd each run their
 * pending callback once and then clear it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogInfo : MonoBehaviour {
    GameObject objActive;
    Animator mainAnimator;
    bool isShown;
    InputController inputController;
    GameXmlParser allTexts;
    Text txtMessage;
    /// <summary>
    /// Set by Hide(Action) and run once by HideEnd.
    /// </summary>
    Action funcAfterHide;
    Action funcAfterShow;
    Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
    Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

    void Start() {
        mainAnimator = gameObject.GetComponent<Animator>();
        inputController = GameObject.Find("model_input").GetComponent<InputController>();
        txtMessage = GameObject.Find("txt_info_message").GetComponent<Text>();
        allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
        GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x, 0.0f);
        // Found before Activate(false) because GameObject.Find skips inactive objects.
        objActive = GameObject.Find(gameObject.name + "_active");
        Activate(false);
        funcDown.Add("Enter", Hide);
        funcDown.Add("Jump", Hide);
        funcDown.Add("Cancel", Hide);
    }
    /// <summary>
    /// Ignored while a message is shown, so the new text is dropped and func_after_show is never
    /// stored.
    /// </summary>
    public void Show(string id, Action func_after_show = null) {
        if (!isShown) {
            Activate(true);
            txtMessage.text = allTexts.GetRowText(id);
            funcAfterShow = func_after_show;
            mainAnimator.SetBool("show", true);
            inputController.AddFunctionCurrent(funcDown, funcUp);
        }
    }
    public void ShowEnd() {
        if (funcAfterShow != null) {
            funcAfterShow();
            funcAfterShow = null;
        }
    }
    /// <summary>
    /// The parameterless Hide, used by the keys, keeps whatever callback was stored earlier.
    /// </summary>
    public void Hide(Action func_after_hide) {
        funcAfterHide = func_after_hide;
        Hide();
    }
    public void Hide() {
        mainAnimator.SetBool("show", false);
        inputController.RemoveFunctionCurrent();
    }
    /// <summary>
    /// isShown is cleared before the callback runs, so the callback can open another message.
    /// </summary>
    public void HideEnd() {
        Activate(false);
        if (funcAfterHide != null) {
            funcAfterHide();
            funcAfterHide = null;
        }
    }
    void Activate(bool active) {
        objActive.SetActive(active);
        isShown = active;
    }
}
