/*
 * Runs one-time tutorial popups. Show takes the text from the game's string table, places the
 * dialog and an optional highlight frame, and routes chosen key releases to Hide through the input
 * controller. Hide only acts once a one-second timer set by Show has fired. It then marks the id
 * as done, both in the global list and in save data, and starts the hide animation. HideEnd
 * deactivates the popup, may start the stars timer and runs the caller's callback. Start calls
 * UpdateGlobalList, which rebuilds the done list from save data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class DialogTutorial : MonoBehaviour
{
	private const float hideDelay = 1;
	/// <summary>
	/// True from Activate(true) in Show until Activate(false) in HideEnd; a second Show in that
	/// window returns false.
	/// </summary>
	private bool isShown = false;
	private string currentId = string.Empty;
	private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
	private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
	public GameObject objBlack;
	public GameObject objFrame;
	public GameObject objDialog;
	public GameObject objMessage;
	public GameObject objFullScreenClk;
	private GameObject objActive;
	private Animator mainAnimator;
	private GameObject objController;
	private InputController inputController;
	private GlobalManager objGlobal;
	private LevelXmlParser levelData;
	private PanelStars pnlStars;

	private Action funcAfterHide = null;
	/// <summary>
	/// Gate for Hide: false until SetEnabledHide runs hideDelay seconds after Show, and reset by
	/// Hide so a repeated press does nothing.
	/// </summary>
	private bool isEnabledHide =false;

	void Start () {
		levelData = GameObject.Find("obj_global").GetComponent<LevelXmlParser>();
		objGlobal = GameObject.Find("obj_global").GetComponent<GlobalManager>();
		inputController = GameObject.Find("model_input").GetComponent<InputController>();
		objActive = GameObject.Find(this.gameObject.name + "_active");
		mainAnimator = this.gameObject.GetComponent<Animator>();
		objController = GameObject.Find("obj_common");

		GameObject obj = GameObject.Find("int_panel_stars");
		if (obj != null) {
			pnlStars = obj.GetComponent<PanelStars>();	
		}

		UpdateGlobalList();
		// Keeps the x offset but puts the dialog at y = 0 in its parent.
		this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, 0);
		Activate(false);
		SetActiveFullScreenClk(true);
   	}

	/// <summary>
	/// Returns false and changes nothing when a tutorial is already open or this id is already
	/// done. A frame position of (-1000, -1000) means no highlight frame.
	/// </summary>
	public bool Show(string id, Vector2 dlg_pos, Vector2 dlg_size, Vector2 frm_pos, Vector2 frm_size, Action func_end = null, List<string> skip_button = null, List<string> params_replace =  null){
		if (isShown == false && !objGlobal.TutorialIsDone(id)) {
        	Activate(true);
			currentId = id;
			funcAfterHide = func_end;

			// текст
			string txt = objController.GetComponent<GameXmlParser>().GetRowText("str_tutorial_" + id);
			// Placeholders are numbered from 1: params_replace ["5", "Jump"] turns "param1" into
			// "5" and "param2" into "Jump".
			if(params_replace != null){
				for (int i = 0; i < params_replace.Count; i++) {
					txt = txt.Replace("param" + (i+1).ToString(), params_replace[i]);
				}
			}
			objMessage.GetComponent<Text>().text = txt;

			//обучалка
			objDialog.transform.localPosition = dlg_pos;
			objDialog.GetComponent<RectTransform>().sizeDelta = dlg_size;

			//фрейм
			if (frm_pos.x == -1000  && frm_pos.y == -1000 ){
				objFrame.SetActive(false);
				objBlack.SetActive(true);
			}
			else{
				objFrame.SetActive(true);
				objBlack.SetActive(false);
				//фрейм
				objFrame.transform.position = frm_pos;
				objFrame.GetComponent<RectTransform>().sizeDelta = frm_size;
			}
			// анимация
			mainAnimator.SetBool("show", true);

			// input
			funcUp.Clear();
			// funcUp is rebuilt on every Show, so keys close the dialog on release; funcDown stays
			// empty. Without skip_button, Enter and Jump close it.
			if (skip_button != null){ 
				foreach (string button in skip_button) {
					funcUp.Add(button,  Hide);
				}
			}else{
				funcUp.Add("Enter",  Hide);
				funcUp.Add("Jump", Hide);
			}

			inputController.AddFunctionCurrent(funcDown, funcUp);

			this.Invoke("SetEnabledHide", hideDelay);

			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Shows the tutorial without a frame by passing the (-1000, -1000) sentinel; the bool result
	/// is dropped.
	/// </summary>
	public void Show (string id, Vector2 dlg_pos, Vector2 dlg_size, Action func_end = null, List<string> skip_button = null, List<string> params_replace = null) {
		Vector2 pos = new Vector2(-1000, -1000);
		Vector2 size = new Vector2(2, 2);
		Show(id, dlg_pos, dlg_size,  pos, size, func_end, skip_button, params_replace);
	}

	public void Show (string id,  Action func_end = null, List<string> skip_button = null, List<string> params_replace =  null) {
		Vector2 dlg_pos = new Vector2(0,0);
		Vector2 dlg_size = new Vector2(800,320);
		Show(id, dlg_pos, dlg_size,  func_end, skip_button, params_replace);
	}

	public void Hide () {
		if (isEnabledHide) {
			isEnabledHide = false;
			// Recorded as done here rather than in HideEnd, so Show refuses this id from this
			// point on.
			objGlobal.TutorialAdd(currentId);
			this.levelData.AddData("tutorials", "tutorial", currentId);
        	mainAnimator.SetBool("show", false);
			inputController.RemoveFunctionCurrent();
		}
	}

	/// <summary>
	/// On the level scene, closing the panel_stars tutorial starts the stars timer when the current
	/// level is above the panel's active level. currentId is cleared and isShown reset before the
	/// callback runs, so the callback can open another tutorial.
	/// </summary>
	public void HideEnd () {
		SetActiveFullScreenClk(true);
		Activate(false);
		if (SceneManager.GetActiveScene().name == "level") {
			int currentLevel = GameObject.Find("obj_common").GetComponent<GameController>().currentLevel;

			if(currentId == "panel_stars" && currentLevel > pnlStars.GetLevelActive()){
		        pnlStars.SetTimerActive(true);
			}
		}
		currentId = string.Empty;
		
		if(funcAfterHide != null){
			funcAfterHide();
		}
	}

	public void SetActiveFullScreenClk (bool active) {
		objFullScreenClk.SetActive(active);
	}

	/// <summary>
	/// Each call adds two more listeners, Hide first and then func_click; func_click runs even
	/// while Hide is still gated by the delay.
	/// </summary>
	public void AddFuncOnClickFrame (Action func_click) {
		objFrame.GetComponent<Button>().onClick.AddListener(() => {Hide();});
		objFrame.GetComponent<Button>().onClick.AddListener(() => {func_click();});
	}

	public Button GetFrameButton () {
		return objFrame.GetComponent<Button>();
	}

	/// <summary>
	/// Clears the global list and refills it with every id saved under tutorials/tutorial.
	/// </summary>
	public void UpdateGlobalList () {
		List<string> tutorialsIds = this.levelData.GetListFromSave("tutorials", "tutorial");
		
		objGlobal.TutorialClear();
		for (int i = 0; i < tutorialsIds.Count; i++) {
			objGlobal.TutorialAdd(tutorialsIds[i]);
		}
	}

	private void Activate (bool active) {
		objActive.SetActive(active);
		isShown = active;
	}

	private void SetEnabledHide () {
		isEnabledHide = true;
	}
}
