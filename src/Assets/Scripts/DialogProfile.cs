/*
 * Builds and runs a profile-slot dialog with two lists of rows. The main list holds a back row and
 * five save-slot rows; the settings list holds back, select and delete for the chosen slot. Start
 * finds shared scene objects, Init clones a row template into both lists and registers key
 * handlers, and then the dialog is deactivated. Show pushes those handlers onto the input
 * controller, fills each slot row with its saved level and marks the active profile. Both lists
 * share one flat row list, so a selected index, its category and its slot all refer to the same
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogProfile : MonoBehaviour
{
	/// <summary>
	/// Vertical distance in local units between neighbouring rows of one list.
	/// </summary>
	private const float stepRowY = 64f;

	public GameObject objRowSample;
	public GameObject objRowSelected;
	public GameObject objParentMain;
	public GameObject objParentSettings;
	public GameObject objCurentProfile;

	private InputController inputController;
	private GameXmlParser textManager;
	private GlobalManager objGlobal;
	private Menu menuManager;
	private DialogUniversal dlgUniversal;

	private GameObject objActive;
	private Animator mainAnimator;

	private List<menuRow> mainRows = new List<menuRow>();
	private bool isShown;
	private int numberSelectedRow;
	/// <summary>
	/// Slot picked in the main list; the select and delete actions in the settings list act on it.
	/// </summary>
	private int currentSlot = 1;
	private string strLevel;
	private string strEmpty;

	private Dictionary<string, System.Action> funcDown = new Dictionary<string, System.Action>();
	private Dictionary<string, System.Action> funcUp = new Dictionary<string, System.Action>();

	private void Start()
	{
		inputController = GameObject.Find("model_input").GetComponent<InputController>();
		textManager = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
		menuManager = GameObject.Find("obj_common").GetComponent<Menu>();
		objGlobal = GameObject.Find("obj_global").GetComponent<GlobalManager>();
		dlgUniversal = GameObject.Find("dlg_universal").GetComponent<DialogUniversal>();

		mainAnimator = gameObject.GetComponent<Animator>();
		gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);

		// The child that is toggled on show and hide is found by name: this object's name plus
		// "_active".
		objActive = GameObject.Find(gameObject.name + "_active");

		Init();
		Activate(false);
	}

	private void Init()
	{
		strLevel = textManager.GetRowText("str_panel_level_level");
		strEmpty = textManager.GetRowText("str_profile_empty");

		// These counts only centre the rows vertically, so each must match the number of AddRow
		// calls for its category.
		int rowCountMain = 6;
		int rowCountSettings = 3;

		// The order of these calls fixes the indices: 0–5 are main rows and 6–8 are settings rows.
		// ShowSubMenuSettings relies on index 6 being the settings back row.
		AddRow("back", CategoryMenu.main, 1, rowCountMain, Hide, -1);
		AddRow("back", CategoryMenu.main, 2, rowCountMain, ShowSubMenuSettings, 1);
		AddRow("back", CategoryMenu.main, 3, rowCountMain, ShowSubMenuSettings, 2);
		AddRow("back", CategoryMenu.main, 4, rowCountMain, ShowSubMenuSettings, 3);
		AddRow("back", CategoryMenu.main, 5, rowCountMain, ShowSubMenuSettings, 4);
		AddRow("back", CategoryMenu.main, 6, rowCountMain, ShowSubMenuSettings, 5);
		AddRow("back", CategoryMenu.settings, 1, rowCountSettings, ShowSubMenuMain, -1);
		AddRow("select", CategoryMenu.settings, 2, rowCountSettings, ProfileChoice, -1);
		AddRow("delete", CategoryMenu.settings, 3, rowCountSettings, ShowDialogDelete, -1);

		funcDown.Add("Up", SelectUp);
		funcDown.Add("Down", SelectDown);
		funcDown.Add("Enter", RunSelectedFunction);
		funcDown.Add("Jump", RunSelectedFunction);
		funcDown.Add("Cancel", Hide);

		// The template is destroyed once every row has been cloned from it, so Init can run only
		// once.
		Destroy(objRowSample);
	}

	public void Show()
	{
		if (!isShown)
		{
			Activate(true);
			mainAnimator.SetBool("show", true);

			ShowSubMenuMain();
			LoadLevelAllSlot();
			UpdateCurrentProfile();

			inputController.AddFunctionCurrent(funcDown, funcUp);
		}
	}

	public void Hide()
	{
		// The category of the selected row decides the outcome: from the main list the dialog
		// closes and releases input, and from settings it returns to the main list.
		CategoryMenu category = mainRows[numberSelectedRow].Category;
		if (category == CategoryMenu.main)
		{
			mainAnimator.SetBool("show", false);
			inputController.RemoveFunctionCurrent();
		}
		else if (category == CategoryMenu.settings)
			ShowSubMenuMain();
	}

	public void HideEnd()
	{
		Activate(false);
	}

	private void Activate(bool active)
	{
		objActive.SetActive(active);
		isShown = active;
	}

	/// <summary>
	/// Appends one row to mainRows. Its text is the localized "str_profile_" + id string followed
	/// by the slot number, if any; slot rows are relabelled later by LoadLevelAllSlot.
	/// </summary>
	private void AddRow(string id, CategoryMenu category, int number, int count, System.Action func = null, int number_slot = -1)
	{
		string slot = string.Empty;
		if (number_slot != -1)
			slot = number_slot.ToString();

		string text = textManager.GetRowText("str_profile_" + id) + slot;

		GameObject obj = Instantiate(objRowSample);

		Transform parent = objParentMain.transform;
		if (category == CategoryMenu.settings)
			parent = objParentSettings.transform;

		menuRow element;
		element.Obj = obj;
		element.Category = category;
		element.Slot = number_slot;
		int index = mainRows.Count;
		mainRows.Add(element);

		obj.transform.SetParent(parent, false);
		// Rows are spread evenly around y = 0, with the first row on top. With count 6, row 1 gets
		// (-0.5 + 2.5) * 64 = 128 and row 6 gets (-5.5 + 2.5) * 64 = -192.
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, (-(number - 0.5f) + (count - 1f) / 2) * stepRowY, obj.transform.localPosition.z);
		obj.GetComponent<Text>().text = text;

		if (func != null)
			obj.GetComponent<Button>().onClick.AddListener(() => { numberSelectedRow = index; func(); });
	}

	/// <summary>
	/// With direction 0 the highlight only moves to the current row. Otherwise the index steps with
	/// wrap-around until it reaches a row in the same category, for at most Count steps. For
	/// example, moving down from index 5 passes 6, 7 and 8 (settings) and wraps to 0.
	/// </summary>
	private void Select(int direction = 0)
	{
		if (direction != 0)
		{
			CategoryMenu category = mainRows[numberSelectedRow].Category;
			for (int i = 0; i < mainRows.Count; i++)
			{
				numberSelectedRow += direction;
				if (numberSelectedRow < 0)
					numberSelectedRow = mainRows.Count - 1;
				else if (numberSelectedRow > mainRows.Count - 1)
					numberSelectedRow = 0;

				if (category == mainRows[numberSelectedRow].Category)
					break;
			}
		}

		objRowSelected.transform.localPosition = mainRows[numberSelectedRow].Obj.transform.localPosition;
		// The highlight is 32 units wider than the selected row and equally tall.
		objRowSelected.GetComponent<RectTransform>().sizeDelta = new Vector2(mainRows[numberSelectedRow].Obj.GetComponent<RectTransform>().sizeDelta.x + 32f, mainRows[numberSelectedRow].Obj.GetComponent<RectTransform>().sizeDelta.y);
	}

	private void SelectUp()
	{
		Select(-1);
	}

	private void SelectDown()
	{
		Select(1);
	}

	private void RunSelectedFunction()
	{
		GameObject obj = mainRows[numberSelectedRow].Obj;
		Button btn = obj.GetComponent<Button>();

		// Rows without a Button component do nothing.
		if (btn != null)
			btn.onClick.Invoke();
	}

	private void ShowSubMenuMain()
	{
		numberSelectedRow = 0;
		Select();

		objParentSettings.SetActive(false);
		objParentMain.SetActive(true);
	}

	private void ShowSubMenuSettings()
	{
		currentSlot = mainRows[numberSelectedRow].Slot;

		numberSelectedRow = 6;
		Select();

		objParentMain.SetActive(false);
		objParentSettings.SetActive(true);
	}

	private void ProfileChoice()
	{
		menuManager.UpdateProfile(currentSlot);

		ShowSubMenuMain();
		UpdateCurrentProfile();
	}

	private void ProfileDelete()
	{
		menuManager.ClearProfile(currentSlot);

		ShowSubMenuMain();
		LoadLevelAllSlot();
	}

	private void UpdateCurrentProfile()
	{
		// This local hides the field of the same name. The marker follows the globally active
		// slot, not the slot chosen in this dialog.
		int currentSlot = objGlobal.numberSlot;

		for (int i = 0; i < mainRows.Count; i++)
			if (mainRows[i].Slot == currentSlot)
			{
				objCurentProfile.transform.localPosition = new Vector3(objCurentProfile.transform.localPosition.x, mainRows[i].Obj.transform.localPosition.y, objCurentProfile.transform.localPosition.z);
				break;
			}
	}

	private void LoadLevelAllSlot()
	{
		// The level parser lives on a temporary object that is destroyed after every slot has been
		// read.
		GameObject objLevel = new GameObject();
		objLevel.AddComponent<LevelXmlParser>();
		LevelXmlParser levelManager = objLevel.GetComponent<LevelXmlParser>();

		for (int i = 0; i < mainRows.Count; i++)
			if (mainRows[i].Slot != -1)
			{
				int slot = mainRows[i].Slot;
				levelManager.LoadFromXml("_" + slot);

				int maxLevel = levelManager.playerMaxLevel;

				string text;
				// A highest level of 1 is shown as an empty profile. For example, slot 3 with
				// level 4 reads "3 (" + strLevel + "4)".
				if (maxLevel == 1)
					text = slot + " (" + strEmpty + ")";
				else
					text = slot + " (" + strLevel + levelManager.playerMaxLevel + ")";

				mainRows[i].Obj.GetComponent<Text>().text = text;
			}
		Destroy(objLevel);
	}

	private void ShowDialogDelete()
	{
		List<DialogUniversal.ButtonSettings> btnSet = new List<DialogUniversal.ButtonSettings>();
		DialogUniversal.ButtonSettings btn;

		btn = new DialogUniversal.ButtonSettings();
		btn.Id = "right";
		btn.TextID = "str_profile_delete";
		// Only the delete button is set up; pressing it closes the dialog and clears the slot.
		btn.Func = RightClickDialogDelete;
		btnSet.Add(btn);

		dlgUniversal.Show("str_profile_delete_caption", btnSet);
	}

	private void RightClickDialogDelete()
	{
		dlgUniversal.Hide();
		ProfileDelete();
	}

	private enum CategoryMenu
	{
		main,
		settings,
	}

	/// <summary>
	/// Slot is -1 for back, select and delete rows, which LoadLevelAllSlot and UpdateCurrentProfile
	/// skip.
	/// </summary>
	private struct menuRow
	{
		public CategoryMenu Category;
		public GameObject Obj;
		public int Slot;
	}
}
