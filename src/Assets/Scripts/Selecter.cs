/*
 * currentBlock is one flat list read row by row, page after page, with pageSize entries (rows
 * times columns) per page. The page callbacks from SetExtraParameters turn the visible page when
 * the selection crosses a page edge. Up from a page's top row moves into the active side panels,
 * and Down leaves them. LateUpdate puts the frame on the selected object every frame, and Enter or
 * Jump clicks it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Moves the menu selection with keys over the current block (pages of rows x columns) and the side panels
public class Selecter : MonoBehaviour
{
	public GameObject objFrameSelected;

	private int columnsCount = 1;
	private int pageSize = 1;
	private Action moveLeft;
	private Action moveRight;
	private int indexSelected = -1;
	private int indexPanel;
	private bool isPanelSelected;
	private List<GameObject> currentBlock = new List<GameObject>();
	private List<GameObject> allPanels = new List<GameObject>();
	private List<GameObject> activePanels = new List<GameObject>();
	private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
	private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

	void Start()
	{
		allPanels.Add (GameObject.Find ("int_panel_quest").GetComponent<PanelQuest> ().objActive);
		allPanels.Add (GameObject.Find ("int_panel_collection").GetComponent<PanelCollection> ().objActive);
		allPanels.Add (GameObject.Find ("int_panel_skins").GetComponent<PanelSkins> ().objActive);
		UpdateActivePanelsList ();

		funcDown.Add ("Left", SelectLeft);
		funcDown.Add ("Right", SelectRight);
		funcDown.Add ("Up", SelectUp);
		funcDown.Add ("Down", SelectDown);
		funcDown.Add ("Enter", RunSelected);
		funcDown.Add ("Jump", RunSelected);
		funcDown.Add ("Cancel", GameObject.Find ("dlg_pause").GetComponent<DialogPause> ().Show);
		GameObject.Find ("model_input").GetComponent<InputController> ().AddFunctionCurrent (funcDown, funcUp);
	}

	void LateUpdate()
	{
		GameObject obj = GetSelected ();
		if (obj != null)
		{
			objFrameSelected.transform.position = obj.transform.position;
		}
	}

	public void SetExtraParameters(int rows, int columns, Action move_left, Action move_right)
	{
		columnsCount = columns;
		pageSize = rows * columns;
		moveLeft = move_left;
		moveRight = move_right;
	}

	public void AddObjToCurrentBlock(GameObject obj)
	{
		currentBlock.Add (obj);
	}

	public void RemoveObjToCurrentBlock(GameObject obj)
	{
		currentBlock.Remove (obj);
	}

	public void RemoveAllObjToCurrentBlock()
	{
		currentBlock.Clear ();
		indexSelected = -1;
	}

	//Not in the block: the last one is selected
	public void SetObjSelected(GameObject obj)
	{
		indexSelected = currentBlock.IndexOf (obj);
		isPanelSelected = false;
	}

	public void UpdateActivePanelsList()
	{
		activePanels = allPanels.FindAll (obj => obj.activeSelf);
		// Panel selection is kept only while at least one panel is active, and the panel index
		// restarts at 0.
		isPanelSelected = isPanelSelected && activePanels.Count > 0;
		indexPanel = 0;
	}

	int GetIndex()
	{
		// Any out-of-range index, including the -1 set on clear, counts as the last entry; for an
		// empty block this gives -1, which GetSelected avoids by checking Count first.
		if (indexSelected < 0 || indexSelected >= currentBlock.Count)
		{
			return currentBlock.Count - 1;
		}
		return indexSelected;
	}

	GameObject GetSelected()
	{
		if (isPanelSelected)
		{
			return activePanels[indexPanel];
		}
		if (currentBlock.Count == 0)
		{
			return null;
		}
		return currentBlock[GetIndex ()];
	}

	void SelectIndex(int index)
	{
		if (index < 0 || index >= currentBlock.Count)
		{
			return;
		}
		// The old page is read before indexSelected changes: with pageSize 6, going from 5 to 6
		// moves from page 0 to page 1 and calls moveRight, which stays null until
		// SetExtraParameters has run.
		int page = GetIndex () / pageSize;
		indexSelected = index;
		if (index / pageSize > page)
		{
			moveRight ();
		}
		else if (index / pageSize < page)
		{
			moveLeft ();
		}
	}

	void SelectLeft()
	{
		if (isPanelSelected)
		{
			indexPanel = Mathf.Max (indexPanel - 1, 0);
		}
		else
		{
			SelectIndex (GetIndex () - 1);
		}
	}

	void SelectRight()
	{
		if (isPanelSelected)
		{
			indexPanel = Mathf.Min (indexPanel + 1, activePanels.Count - 1);
		}
		else
		{
			SelectIndex (GetIndex () + 1);
		}
	}

	void SelectUp()
	{
		if (isPanelSelected)
		{
			return;
		}
		int index = GetIndex ();
		// This branch runs when the index is not on its page's top row. With 3 columns and
		// pageSize 6, index 7 gives 7 % 6 = 1, the top row of page 1, so Up goes to the panels if
		// any is active.
		if (index % pageSize >= columnsCount)
		{
			SelectIndex (index - columnsCount);
		}
		else if (activePanels.Count > 0)
		{
			isPanelSelected = true;
			indexPanel = 0;
		}
	}

	void SelectDown()
	{
		if (isPanelSelected)
		{
			isPanelSelected = false;
			return;
		}
		int index = GetIndex ();
		int target = Mathf.Min (index + columnsCount, currentBlock.Count - 1);
		// The target must be on a later row of the same page: with 3 columns, pageSize 6 and 8
		// entries, index 1 moves to 4, but index 4 would reach 7 on the next page, so it stays.
		if (target / columnsCount > index / columnsCount && target / pageSize == index / pageSize)
		{
			SelectIndex (target);
		}
	}

	void RunSelected()
	{
		GameObject obj = GetSelected ();
		if (obj == null)
		{
			return;
		}
		Button button = obj.GetComponent<Button> ();
		// Only an interactable button is clicked.
		if (button != null && button.interactable)
		{
			button.onClick.Invoke ();
		}
	}
}
