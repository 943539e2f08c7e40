/*
 * Shows a dialog with a message, a close button on the left and an optional right button whose
 * text and action come from the caller. Keyboard or pad input moves a highlight between the two
 * buttons, and Enter, Jump or Cancel act on them through the input controller. Hide starts the
 * closing animation and releases input. HideEnd deactivates the dialog so it can be shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class DialogUniversal : MonoBehaviour
{
	public Text txtMessage;
	public GameObject btnLeft;
	public GameObject btnRight;
	public Text txtLeft;
	public Text txtRight;
	public GameObject objRowSelected;
	List<GameObject> mainRows = new List<GameObject>();
	private bool isShown = false;
	private int numberSelectedRow;
	//ссылки
	private InputController inputController;
	private GameXmlParser allTexts;
	private GameObject objActive;
	private Animator mainAnimator;

	/// <summary>
	/// One button entry for Show: Id picks the slot, TextID is a string-table key and Func runs on
	/// click.
	/// </summary>
	public struct ButtonSettings{ // структура для хранения кнопки
		public string Id;
 		public string TextID;
 		public Action Func;
	}

	void Start () {
		mainAnimator = this.gameObject.GetComponent<Animator>();
		allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
		inputController = GameObject.Find("model_input").GetComponent<InputController>();

		this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, 0);
		objActive = GameObject.Find(this.gameObject.name + "_active");

		// The left button is set up once here and always closes the dialog.
		txtLeft.text = allTexts.GetRowText("str_universal_close");

		btnLeft.GetComponent<Button>().onClick.RemoveAllListeners();
		btnLeft.GetComponent<Button>().onClick.AddListener(() => {Hide();});

		// Row 0 is the left button and row 1 the right one; Select indexes this list.
		mainRows.Add(btnLeft);
		mainRows.Add(btnRight);

		//Кнопки 
		funcDown.Add("Up", SelectUp);
		funcDown.Add("Down", SelectDown); 
		funcDown.Add("Left", SelectUp);
		funcDown.Add("Right", SelectDown); 
		funcDown.Add("Enter", RunSelectedFunction); 
		funcDown.Add("Jump", RunSelectedFunction); 
		funcDown.Add("Cancel", Hide);

		Activate(false);
   	}

	private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
	private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

	/// <summary>
	/// Ignored while the dialog is open. Only entries with Id "right" are used; if several match,
	/// the last one sets the text and the single click listener.
	/// </summary>
	public void Show (string id, List<ButtonSettings> buttons_list) {
		if (isShown == false) {
        	Activate(true);

			txtMessage.text = allTexts.GetRowText(id);
			btnRight.SetActive(false);
			foreach (ButtonSettings btn in buttons_list) {
				if (btn.Id == "right") {
					btnRight.SetActive(true);
					txtRight.text = allTexts.GetRowText(btn.TextID);
					btnRight.GetComponent<Button>().onClick.RemoveAllListeners();
					btnRight.GetComponent<Button>().onClick.AddListener(()=>{btn.Func();});
				}
			
			}
			mainAnimator.SetBool("show", true);

			//Кнопки 
			numberSelectedRow = 0;
			Select();
			inputController.AddFunctionCurrent(funcDown, funcUp);
		}
	}

	/// <summary>
	/// isShown stays true until HideEnd, so Show is refused until then.
	/// </summary>
	public void Hide () {
        mainAnimator.SetBool("show", false);
		inputController.RemoveFunctionCurrent();
	}

	public void HideEnd () {
		Activate(false);
	}

	private void Activate (bool active) {
		objActive.SetActive(active);
		isShown = active;
	}

	/// <summary>
	/// Wraps around, then falls back to row 0 if the row is hidden. With the right button off,
	/// moving from row 0 gives 1, which is inactive, so the highlight stays on the close button.
	/// </summary>
	void Select (int direction = 0) {
		numberSelectedRow += direction;
		if (numberSelectedRow < 0) {
			numberSelectedRow = mainRows.Count - 1;
		}else if (numberSelectedRow > mainRows.Count - 1) {
			numberSelectedRow = 0;
		} 
		if (!mainRows [numberSelectedRow].activeSelf) numberSelectedRow = 0;

		GameObject obj = mainRows [numberSelectedRow];

		// The highlight becomes a centered child of the row, 10 units wider and taller than the
		// row.
		objRowSelected.transform.localPosition = Vector3.zero;
		objRowSelected.transform.SetParent(obj.transform, false);
		objRowSelected.GetComponent<RectTransform> ().sizeDelta = obj.GetComponent<RectTransform> ().sizeDelta + new Vector2 (10, 10);
	}
	void RunSelectedFunction(){
		GameObject obj = mainRows [numberSelectedRow];
		Button btn = obj.GetComponent<Button>();
		if(btn != null){
			btn.onClick.Invoke();
		}
	}

	void SelectUp() {
		Select(-1);
	}
	void SelectDown() {
		Select(1);
	}
}
