/*
 * Builds and runs the level-select menu for the current save slot. Start finds the global, model,
 * dialog and panel objects by name. GenerateProfileScreen then loads the slot's save, creates one
 * scrolling page per screen, fills each page with up to 15 level buttons with stars and key
 * markers, and picks the page to show. Every frame, ScrollUpdate eases the page strip toward
 * currentPageNumber, which the arrow callbacks change. Switching or clearing a profile destroys
 * the generated objects and rebuilds them a moment later. After the intro delay the menu plays
 * unlock effects and schedules at most one tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using SimpleJSON;

public class Menu : MonoBehaviour {

	//Canvas
	public GameObject objCanvas;
	public GameObject objAllSamples;

	//Menu screens generate parameters
	private const int scrColumnCount = 1;
	private const int scrRowsCount = 1;
	/// <summary>
	/// Levels per screen, set to 15 in Start; this matches the 5 by 3 button grid from
	/// lvlColumnCount and lvlRowsCount.
	/// </summary>
	private int oneScreenLevelCount;
	/// <summary>
	/// Number of screens including the final non-playable one; Start sets it to 60/15+1 = 5.
	/// </summary>
	private int scrCount;
	private const int lvlColumnCount = 5;
	private const int lvlRowsCount = 3;
	private int scrOnePageCount;
	private int scrPageCount;

	/// <summary>
	/// Highest level the player may start, read from the save; levels above it are built disabled.
	/// </summary>
	private int maxPlayerLevel;
	/// <summary>
	/// One-based screen that holds maxPlayerLevel, e.g. level 16 gives (16-1)/15+1 = 2.
	/// </summary>
	private int maxPlayerScreen;
	private int allStarsCountPlayer;
	private string nameFileConfig;
	private int numCurrentScreen = 1;

	//Game and UI objects
	public GameObject screenSample;
	public GameObject lastScreenSample;
	public GameObject pnlPageSample;
	public GameObject buttonLevelSample;
	public GameObject txtPagesCount;
	public GameObject txtPagesCaption;
	public GameObject btnArrowLeft;
	public GameObject btnArrowRight;
	public BlackoutManager objBlackout;
	public List<Sprite> sprWorldButtons;
	public Sprite sprStarActive;
	public GameObject profileScreen;
	public GameObject panelPages;
	public GameObject panelScroll;
	public GameObject fxFanfare;
	public GameObject fxOpenWorld;
	public GameObject fxUnlockWorld;
	public RectTransform centerPages;

	//Managment project elements
	public LevelXmlParser levelData;
	private GlobalManager objGlobal;

	//DialogQueue add
	private DialogOpening dlgOpening;
	private DialogTutorial dlgTutorial;
	private DialogCollection dlgCollection;
	private DialogQuest dlgQuest;
	private DialogSkins dlgSkins;
	public Animator buttonsAnims;

	private GameXmlParser allRows;
	private ModelLevel modelLevel;
	private ModelCollection modelCollection;
	private ModelLogic modelLogic;
	private ChangeSkin modelSkins;
	private ModelQuest modelQuest;
	private Selecter modelSelecter;

	private PanelCollection pnlCollection;
	private PanelQuest pnlQuest;
	private PanelSkins pnlSkins;

	//Colors constants
	private Color notActiveColorDelta = new Color (0.5f, 0.5f, 0.5f, 0f);
	private const float scrDeltaX = 3.5f;
	private const float scrOffsetX = 1.8f;
	private const float scrDeltaY = 1.7f;
	private const float lvlDeltaX = 1.85f;
	private const float lvlDeltaY = 1.7f;

	//Scroller objects
	[SerializeField] public Locking objAllLock;
	private float mouseScrollX1, mouseScrollX2;
	private GameObject [] imagesPages;
	private float PageCursorPossX1;		//Cursor position 1
	private float PageCursorPossX2;		//Cursor position 2
	private float distanceBetweenPages;	//Distance between pages
	private float distanceCenter; 			//~Page width
	/// <summary>
	/// Zero-based index of the page the strip eases toward; ScrollSetPages takes a one-based page
	/// number instead.
	/// </summary>
	private int currentPageNumber;
	private bool draggingScroll;
	private bool scrollPageChanged;	//Bool to sense page menu changes which caused by user
	private bool isAlowedScrolling;	//Shield of changed scroll
	private RectTransform panelPagesRectTr;

	//Tutorial elements
	private int tutorialLevel = -1;
	/// <summary>
	/// These thresholds are compared with maxPlayerLevel - 1, the count of cleared levels, except
	/// tutorialKeyInsideLevel, which is compared with the unlocked level minus one.
	/// </summary>
	private const int tutorialQuestAfterLevel = 1;
	private const int tutorialCollectionAfterLevel = 2;
	private const int tutorialSkins = 4;
	private const int tutorialCollectionCraft = 5;
	private const int tutorialKeyInsideLevel = 10;
	private string tutorialCurName = string.Empty;

	void Start ()
	{
		//Get main objects
		levelData = GameObject.Find ("obj_global").GetComponent<LevelXmlParser> ();
		objGlobal = GameObject.Find ("obj_global").GetComponent<GlobalManager> ();
		modelLevel = GameObject.Find ("model_level").GetComponent<ModelLevel> ();
		modelSelecter = GameObject.Find ("model_selecter").GetComponent<Selecter> ();
		modelCollection = GameObject.Find ("model_collection").GetComponent<ModelCollection> ();
		modelLogic = GameObject.Find ("model_logic").GetComponent<ModelLogic> ();
		modelQuest = GameObject.Find ("model_quest").GetComponent<ModelQuest> ();
		modelSkins = GameObject.Find ("obj_global").GetComponent<ChangeSkin> ();
		allRows = GameObject.Find ("obj_common").GetComponent<GameXmlParser> ();
		dlgOpening = GameObject.Find ("dlg_opening").GetComponent<DialogOpening> ();
		dlgTutorial = GameObject.Find ("dlg_tutorial").GetComponent<DialogTutorial> ();
		dlgCollection = GameObject.Find ("dlg_collection").GetComponent<DialogCollection> ();
		dlgQuest = GameObject.Find ("dlg_quest").GetComponent<DialogQuest> ();
		dlgSkins = GameObject.Find ("dlg_skins").GetComponent<DialogSkins> ();
		pnlCollection = GameObject.Find ("int_panel_collection").GetComponent<PanelCollection> ();
		pnlQuest = GameObject.Find ("int_panel_quest").GetComponent<PanelQuest> ();
		pnlSkins = GameObject.Find ("int_panel_skins").GetComponent<PanelSkins> ();

		oneScreenLevelCount = 15;
		// With 15 levels per screen this gives 5 screens, 4 playable plus the coming-soon one, so
		// scrPageCount below becomes (5-1)/1+1 = 5 pages.
		scrCount = 60/oneScreenLevelCount + 1;		//Last screen even not clickable, just show
		scrOnePageCount = 1;						//No more than 3
		scrPageCount = (scrCount-1)/scrOnePageCount+1;
		GenerateProfileScreen ();

		// Buttons stay disabled for half a second while the blackout shows, then AfterShowAnim
		// enables them again and starts the unlock effects.
		Invoke ("AfterShowAnim" ,0.5f);

		//Level buttons visible work
		objBlackout.Show ();
		ButtonComponentEnable (false);

		GameObject.Find ("model_steam").GetComponent<ModelSteam> ().StartLocal ();
	}

	//After show all elements
	void AfterShowAnim ()
	{
		ButtonComponentEnable (true);
		// Unlock effects and tutorials start only after the buttons work again.
		CheckUnlockAnim ();
	}

	//Update function
	void Update ()
	{
		ScrollUpdate ();
	}

	void ButtonComponentEnable (bool state)
	{
		// The true argument also reaches buttons on inactive objects, so their state is already
		// right once they are shown.
		Button [] allButtons = objCanvas.GetComponentsInChildren<Button> (true);
		foreach (Button btnOne in allButtons)
		{
			btnOne.enabled = state;
		}
	}

	/// <summary>
	/// Creates one screen per page and its level buttons from the sample objects; it needs the
	/// samples active and the page_k objects from ScrollInit, and it fills the selecter with every
	/// reachable level. Each child found by its sample name is renamed at once, so the next
	/// GameObject.Find with that name returns an object not yet used.
	/// </summary>
	void LeveLButtonsInit ()
	{
		string levelNumberSampleName = "txt_btn_level_Sample";
		string levelStarSampleName = "btn_level_star_";
		string levelKeySampleName = "btn_level_key_Sample";
		string screenLockSampleName = "screen_lock_Sample";
		string screenLevelsSampleName = "screen_levels_Sample";

		Transform sampleTransform = buttonLevelSample.transform;
		// Saved star counts keyed as level<n>; a level missing here counts as zero stars.
		Dictionary<string, string> commonStat = this.levelData.GetCoupleFromSave ("stars_count");

		//Hide samples
		buttonLevelSample.SetActive (false);
		screenSample.SetActive (false);

		//Set scale to samples, depends on canvas scale
		buttonLevelSample.transform.localScale = objCanvas.transform.localScale;
			
		maxPlayerLevel = this.levelData.playerMaxLevel;
		maxPlayerScreen = (maxPlayerLevel-1)/oneScreenLevelCount + 1;
		// Reset before summing, so a rebuilt profile does not add to the previous slot's total.
		allStarsCountPlayer = 0;

		//Set scroll elements
		modelSelecter.SetExtraParameters (lvlRowsCount, lvlColumnCount, ScrollMoveLeft, ScrollMoveRight);
		for (int k = 1; k <= scrCount; ++k) 
		{
			//Last screen in list, not availible
			if (k == scrCount)
			{
				//Prepare sample
				GameObject btnLastScr = Instantiate(lastScreenSample);
				btnLastScr.SetActive(true);
				btnLastScr.name = "scr_" + k;
				btnLastScr.transform.SetParent (GameObject.Find("page_" + k).transform, false);
				btnLastScr.GetComponent<Text>().text = allRows.GetRowText("str_coming_soon");

				break;
			}

			//Prepare sample
			GameObject btnScr = Instantiate(screenSample);
			btnScr.SetActive (true);
			btnScr.name = "scr_" + k;
			btnScr.transform.SetParent (GameObject.Find("page_" + k).transform, false);

			// Prepare ALL levels list sample
			GameObject sampleAllLevels = GameObject.Find (screenLevelsSampleName);
			sampleAllLevels.name = btnScr.name + "_all_levels";
			
			// Prepare lock level for load level
			GameObject sampleLock = GameObject.Find (screenLockSampleName);
			sampleLock.transform.SetParent (btnScr.transform);
			sampleLock.name = btnScr.name + "_lock";
			// Copied into a local per iteration: the for variable k is one variable for the whole
			// loop, so a lambda that captured k would see its final value.
			int scr_number = k;
			sampleLock.GetComponent<Button> ().onClick.AddListener (() => { TryScreenShow (scr_number); });
			// Screens up to maxPlayerScreen hide their lock; later screens keep it visible but not
			// clickable. CheckActiveWorldLock may show the lock on maxPlayerScreen again.
			if (k <= maxPlayerScreen)
			{
				sampleLock.SetActive (false);
			}
			else if (k > maxPlayerScreen)
			{
				sampleLock.GetComponent<Button> ().interactable = false;
			}

			for (int j = 1; j <= oneScreenLevelCount; ++j) 
			{
				//Level number in next foreach
                int level_number = (k-1)*oneScreenLevelCount + j;
				// Caps level numbering at 61.
				if (level_number > 61)
				{
					break;
				}

				//Create one button
				float scaleConst = objCanvas.transform.localScale.x;
				float scaleDelta = 1.0f;
				float startPosX = -3.7f;
				float startPosY = scrDeltaY;
				// Grid of 5 columns: slot j=7 is in column 6%5 = 1 and row 6/5 = 1, so the offsets
				// are 1.85 and -1.7, giving x -1.85 and y 0 before dividing by the canvas scale.
				float offsetX = ((j-1)%lvlColumnCount)*lvlDeltaX;
				float offsetY = -((j-1)/lvlColumnCount)*lvlDeltaY;
				// Because SetParent below passes false, these coordinates become the button's
				// local position under the level container.
				Vector3 pos = new Vector3 ((startPosX + offsetX) / scaleConst, (startPosY + offsetY) / scaleConst);
				Quaternion rot = sampleTransform.rotation;
				GameObject btnNewLevel = Instantiate (buttonLevelSample, pos, rot);
				btnNewLevel.SetActive (true);
				btnNewLevel.name = "btn_lvl_" + level_number;
				btnNewLevel.transform.SetParent (sampleAllLevels.transform, false);

				//Set scale
				btnNewLevel.transform.localScale = new Vector3 (sampleTransform.localScale.x / scaleConst * scaleDelta, 
					sampleTransform.localScale.y / scaleConst * scaleDelta);

				//Add click method to level button
				btnNewLevel.GetComponent<Button> ().onClick.AddListener (() => { StartLevel(level_number); });

				//Set back icon depends on screen number
				btnNewLevel.GetComponent<Image> ().sprite = GetButtonBack (k);

				//Add number of level
				GameObject btnNewLevelText = GameObject.Find (levelNumberSampleName);
				btnNewLevelText.GetComponent<Text> ().text = level_number.ToString ();
				btnNewLevelText.GetComponent<Text> ().color = GetButtonTextCollor (k);
				btnNewLevelText.name = "txt_btn_lvl_" + level_number;

				//Set level stars number and stars activ/inactive
				string num_stars_str = string.Empty;
				bool found = commonStat.TryGetValue ("level" + level_number, out num_stars_str);
				int num_stars = 0;
				if (found)
				{
					// int.Parse throws if the saved value is not a whole number.
					num_stars = int.Parse (num_stars_str);
				}
				allStarsCountPlayer += num_stars;
				// Stars up to the saved count get the active sprite; with zero stars all three are
				// hidden. E.g. 2 stars lights stars 1 and 2 and leaves star 3 with its sample
				// sprite.
				for (int starNum = 1; starNum <= 3; ++starNum)
				{
					GameObject objStar = GameObject.Find (levelStarSampleName + starNum + "_Sample");
					objStar.name = "btn_lvl_" + level_number + "_star_" + starNum;
					if (starNum <= num_stars)
					{
						objStar.GetComponent<Image> ().sprite = sprStarActive;
						objStar.GetComponent<Image> ().SetNativeSize ();
					}
					if (num_stars == 0)
					{
						objStar.SetActive (false);
					}
				}

				//Set key sign, shown when level has gold keys inside
				int goldkey_inside;
				// The key marker shows only when the level's logic parameter reports more than
				// zero gold keys.
				modelLogic.GetParameter ("level" + level_number, "goldkey_inside", out goldkey_inside);
				GameObject objKey = GameObject.Find (levelKeySampleName);
				objKey.name = "btn_lvl_key_" + level_number;
				objKey.SetActive (goldkey_inside > 0);

				//Setting active and unactive level on game, which already was playd
				if (level_number > maxPlayerLevel)
				{
					btnNewLevel.GetComponent<Button> ().interactable = false;
					btnNewLevelText.GetComponent<Text> ().color = GetButtonTextCollor (k) - notActiveColorDelta;
				}
				else if (level_number == maxPlayerLevel)
				{
					Animator anim = btnNewLevel.AddComponent<Animator> ();
					anim.runtimeAnimatorController = buttonsAnims.runtimeAnimatorController;
					modelSelecter.AddObjToCurrentBlock (btnNewLevel);
				}
				else
				{
					modelSelecter.AddObjToCurrentBlock (btnNewLevel);
				}
			}

		}
	}

	/// <summary>
	/// Make new profile to main screen
	/// </summary>
	/// <param name="is_update_profile">Whether the profile is being updated.</param>
	void GenerateProfileScreen(bool is_update_profile = false)
	{
		// Order matters: samples must be active for the name lookups, ScrollInit must create the
		// pages before LeveLButtonsInit parents screens into them, and the lock check and
		// selection need the finished buttons.
		this.levelData.LoadFromXml ("_" + objGlobal.numberSlot);
		SetSamplesActive (true);
		SetProfileScreenActive (true);
		ScrollInit ();
		LeveLButtonsInit ();
		// After a profile switch the selection moves to the new slot's top level, not to the old
		// slot's choice.
		if (is_update_profile)
		{
			objGlobal.selectLevel = maxPlayerLevel;
		}
		SetAlowedScrolling (true);
		CheckActiveWorldLock ();
		SelectLostLevel ();
		CheckButtonLeftRight ();
		SetSamplesActive (false);
	}

	/// <summary>
	/// Delete all levels of current profile in screen
	/// </summary>
	void CleanProfileScreen()
	{
		modelSelecter.RemoveAllObjToCurrentBlock ();

		// Every descendant of panelScroll is destroyed, pages included; includeInactive reaches
		// hidden locks too.
		Transform[] allObjs = panelScroll.GetComponentsInChildren<Transform> (true);
		foreach (Transform previewObj in allObjs)
		{
			if (previewObj.gameObject != panelScroll) {
				Destroy(previewObj.gameObject);
			}
		}
		// Reset to page 1 so the strip position is defined before the rebuild.
		ScrollSetPages (1);
		SetProfileScreenActive (false);
	}
		
	/// <summary>
	/// Update all profile inclusive profile number
	/// </summary>
	/// <param name="new_slot">New number slot.</param>
	public void UpdateProfile(int new_slot = -1)
	{
		// -1 keeps the current slot; any other value is stored as the active slot in the common
		// save and then loaded.
		if (new_slot != -1)
		{
			objGlobal.numberSlot = new_slot;
			this.levelData.UpdateCommonSave ("player_info", "number_slot", new_slot.ToString());
			this.levelData.LoadFromXml ("_" + new_slot);
		}

		CleanProfileScreen ();
		// Destroy takes effect only at the end of the frame, so the rebuild waits briefly and its
		// name lookups do not return the old objects.
		Invoke ("UpdateProfileData", 0.01f);
	}

	void UpdateProfileData()
	{
		GenerateProfileScreen (true);

		dlgTutorial.UpdateGlobalList ();
		GameObject btnGoldkey = GameObject.Find ("int_panel_goldkey");
		// The gold key panel may be absent, so it is refreshed only when found.
		if (btnGoldkey != null)
		{
			btnGoldkey.GetComponent<PanelGoldkey> ().LoadCount ();
		}
		// The models reload the new slot's saves first, then the dialogs and panels refresh from
		// them.
		modelSkins.LoadSave ();
		modelQuest.LoadSave ();
		modelCollection.LoadSave ();
		dlgSkins.UpdateData ();
		dlgQuest.UpdateData ();
		dlgCollection.UpdateData ();
		pnlCollection.UpdateState ();
		pnlQuest.UpdateState ();
		pnlSkins.UpdateState ();
		modelSelecter.UpdateActivePanelsList ();
	}
		
	public void ClearProfile(int new_slot = -1)
	{
		// Deletes the slot's config save; the menu is rebuilt only when that slot is the one
		// shown, because other slots need no redraw.
		if (new_slot != -1)
		{
			//Clear slot save
			this.levelData.DeleteXml ("saves", "config_" + new_slot);

			//If current profile was removed, need update GUI
			if (new_slot == objGlobal.numberSlot)
			{
				UpdateProfile (new_slot);
			}
		}
	}

	/// <summary>
	/// Starts the level.
	/// </summary>
	/// <param name="number_level">Number level.</param>
	void StartLevel(int number_level)
	{
		objGlobal.selectLevel = number_level;
		// Clearing unlockLevel keeps an old unlock from driving selection and effects the next
		// time the menu is built, unless it is set again in the meantime.
		objGlobal.unlockLevel = 0;
		objGlobal.sceneLoad = "level";

		SceneManager.LoadScene ("loading");
	}

	/// <summary>
	/// Selects the lost level.
	/// </summary>
	void SelectLostLevel()
	{
		//if selectLevel is not init, user should select unlocked level
		int num_level = objGlobal.selectLevel;
		int unlock_level = objGlobal.unlockLevel;
		// A pending unlock takes priority over the last selected level.
		if (unlock_level != 0)
		{
			num_level = unlock_level;
		}

		// With nothing selected, the menu opens on the player's top screen.
		if (num_level == 0)
		{
			ScrollSetPages (maxPlayerScreen);
		}
		else
		{
			GameObject obj_level = GameObject.Find ("btn_lvl_" + num_level);
			// Level 31 gives (31-1)/15+1 = 3, so page 3 is shown and the texts read str_screen_3
			// and "- 3 -".
			int num_screen = (num_level - 1) / oneScreenLevelCount + 1;

			modelSelecter.SetObjSelected (obj_level);
			ScrollSetPages (num_screen);
		}
		txtPagesCaption.GetComponent<Text> ().text = allRows.GetRowText ("str_screen_" + (currentPageNumber+1));
		txtPagesCount.GetComponent<Text>().text = "- " + (currentPageNumber+1) + " -";
	}

	/// <summary>
	/// Trys the screen show. If need unlock some screen, will show dialog about unlock.
	/// </summary>
	/// <param name="number_screen">Number screen.</param>
	void TryScreenShow(int number_screen)
	{
		bool world_unlock = modelLevel.GetValue ("world" + number_screen, "world_unlock", false);
		// World 1 never asks; other worlds show the opening dialog until their world_unlock flag
		// is saved as true.
		if (!world_unlock && number_screen != 1)
		{
			dlgOpening.Show (number_screen);
		}
	}

	/// <summary>
	/// Sets the active level button.
	/// </summary>
	/// <param name="number_level">Number level.</param>
	/// <param name="number_screen">Number screen.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	void SetActiveLevelButton(int number_level, int number_screen, bool active)
	{
		// Uses the same dimming rule as LeveLButtonsInit, so disabling and re-enabling a button
		// give the same colors.
		Color star_num_color = GetButtonTextCollor (number_screen);
		if (!active)
		{
			star_num_color = GetButtonTextCollor (number_screen) - notActiveColorDelta;
		}
		GameObject.Find ("btn_lvl_" + number_level).GetComponent<Button> ().interactable = active;
		GameObject.Find ("txt_btn_lvl_" + number_level).GetComponent<Text> ().color = star_num_color;
	}

	/// <summary>
	/// Checks the state of the active world.
	/// </summary>
	void CheckActiveWorldLock()
	{
		// A top level of 61 means all 60 playable levels are cleared, so the coming-soon screen is
		// added to the selecter.
		if (maxPlayerLevel == 61 && maxPlayerLevel % oneScreenLevelCount == 1)
		{
			//all levels pass, need hide latest screen
			GameObject obj_world_lock = GameObject.Find ("scr_" + scrCount);
			modelSelecter.AddObjToCurrentBlock (obj_world_lock);
		}
		else
		{
			bool world_unlock = modelLevel.GetValue ("world" + maxPlayerScreen, "world_unlock", false);
			// At the first level of a screen (16, 31 or 46) whose world is not unlocked, the level
			// is blocked behind the screen lock: top level 31 disables btn_lvl_31 and shows
			// scr_3_lock. Level 1 is exempt because world 1 needs no unlock.
			if (maxPlayerLevel % oneScreenLevelCount == 1 && !world_unlock && maxPlayerLevel != 1)
			{
				SetActiveLevelButton (maxPlayerLevel, maxPlayerScreen, false);
				GameObject obj_level = GameObject.Find ("btn_lvl_" + maxPlayerLevel);
				if (obj_level != null) {
					modelSelecter.RemoveObjToCurrentBlock (obj_level);
				}

				// The lock was deactivated in LeveLButtonsInit, and GameObject.Find skips inactive
				// objects, so it is searched among all children with includeInactive.
				Transform[] allObjs = panelScroll.GetComponentsInChildren<Transform> (true);
				foreach (Transform previewObj in allObjs)
				{
					if (previewObj.name == "scr_" + maxPlayerScreen + "_lock")
					{
						previewObj.gameObject.SetActive (true);
						modelSelecter.AddObjToCurrentBlock (previewObj.gameObject);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the world animation.
	/// </summary>
	public void UnlockWorldAnim(int number_world)
	{
		// Undoes the blocking from CheckActiveWorldLock: it re-enables the top level, hides the
		// lock and swaps the two in the selecter.
		SetActiveLevelButton (maxPlayerLevel, maxPlayerScreen, true);
		GameObject obj_world_lock = GameObject.Find ("scr_" + number_world + "_lock");
		GameObject obj_level = GameObject.Find ("btn_lvl_" + maxPlayerLevel);
		obj_world_lock.SetActive (false);
		modelSelecter.RemoveObjToCurrentBlock (obj_world_lock);
		if (obj_level != null) {
			modelSelecter.AddObjToCurrentBlock (obj_level);
		}

		//Add animation
		if (obj_world_lock != null)
		{
			// The effect appears where the lock was and is destroyed after 5 seconds.
			Vector3 pos = new Vector3(obj_world_lock.transform.position.x, obj_world_lock.transform.position.y, obj_world_lock.transform.position.z);
			Quaternion rot = obj_world_lock.transform.rotation;
			GameObject newObj = Instantiate(fxOpenWorld, pos, rot);
			newObj.name = "fx_unlock_world";
			Destroy (newObj, 5f);

			AudioSource aud = GameObject.Find ("aud_revert").GetComponent<AudioSource>();
			aud.Play ();
		}
	}

	/// <summary>
	/// Gets the button back.
	/// </summary>
	/// <returns>The button back.</returns>
	/// <param name="number">Number screen.</param>
	Sprite GetButtonBack(int number)
	{
		// Screens beyond the sprite list fall back to the first sprite; e.g. with 4 sprites,
		// screen 5 uses index 0.
		if (number <= sprWorldButtons.Count)
			{
			return sprWorldButtons[number-1];
		}
		//If no background colors found, return default
		return sprWorldButtons[0];
	}
		
	/// <summary>
	/// Gets the color of the button text.
	/// </summary>
	/// <returns>The button text collor.</returns>
	/// <param name="number">Number screen.</param>
	Color GetButtonTextCollor(int number)
	{
		// Same color for every screen; the number argument is not used.
		return Color.white;
	}

	/// <summary>
	/// Gets all stars player has.
	/// </summary>
	/// <returns>The all stars player.</returns>
	public int GetAllStarsPlayer()
	{
		// Sum of saved stars over the built levels; valid once LeveLButtonsInit has run.
		return allStarsCountPlayer;
	}

	#region Scroller

	void ScrollInit()
	{
		//Init in pages
		imagesPages = new GameObject[scrPageCount];

		panelPagesRectTr = panelPages.GetComponent<RectTransform> ();
		// The width in local units drives anchoredPosition scrolling; the same width times the
		// canvas scale gives the world spacing for placing pages. E.g. width 800 at scale 0.01
		// puts pages 8 units apart, and page index 2 at anchored x -1600.
		distanceCenter = panelPages.GetComponent<RectTransform> ().rect.width;
		distanceBetweenPages = distanceCenter * objCanvas.transform.localScale.x;

		//Set scale to samples, depends on canvas scale
		pnlPageSample.transform.localScale = objCanvas.transform.localScale;
		
		for (int k = 1; k <= scrPageCount; ++k) {

			float offsetX = (k-1)*distanceBetweenPages;
			Transform sampleTransform = screenSample.transform;
			Vector3 pos = new Vector3 (sampleTransform.position.x + offsetX, sampleTransform.position.y, sampleTransform.position.z);
			Quaternion rot = sampleTransform.rotation;
			GameObject newPanel = Instantiate (pnlPageSample, pos, rot);
			newPanel.name = "page_" + k;
			// SetParent keeps the world position here, so the computed offsets still hold inside
			// panelScroll.
			newPanel.transform.SetParent (panelScroll.transform);
			
			//Add to page latest state
			imagesPages[k-1] = newPanel;
		}
	}

	/// <summary>
	/// Sets the alowed scrolling.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	void SetAlowedScrolling(bool active)
	{
		isAlowedScrolling = active;
	}
		
	//Update scroll not dragging
	void ScrollUpdate()
	{
		//Lerp page position
		if (!draggingScroll && isAlowedScrolling)
		{
			ScrollLerpToPages(-distanceCenter * currentPageNumber);

			if (scrollPageChanged)
			{
				txtPagesCount.GetComponent<Text>().text = "- " + (currentPageNumber+1) + " -";
				txtPagesCaption.GetComponent<Text> ().text = allRows.GetRowText ("str_screen_" + (currentPageNumber+1));
				CheckButtonLeftRight ();
				scrollPageChanged = false;
			}
		}
	}

	void ScrollLerpToPages(float position)
	{
		// Moves Time.deltaTime*5 of the remaining distance each frame, about 8% at 60 fps, so the
		// motion slows near the target and never lands exactly on it.
		float newX = Mathf.Lerp (panelPagesRectTr.anchoredPosition.x, position, Time.deltaTime * 5f);
		Vector2 newPosition = new Vector2 (newX, panelPagesRectTr.anchoredPosition.y);
		panelPagesRectTr.anchoredPosition = newPosition;
	}

	void ScrollSetPages(int number_page)
	{
		// Jumps without easing; number_page is one-based and stored zero-based, so page 3 gives x
		// -2*width and currentPageNumber 2.
		Vector2 position = new Vector2 (-distanceCenter *(number_page-1), panelPagesRectTr.anchoredPosition.y);
		panelPagesRectTr.anchoredPosition = position;
		currentPageNumber = number_page-1;
	}

	public void ScrollStartDrag()
	{
	}

	public void ScrollEndDrag()
	{
	}

	/// <summary>
	/// Executes the "MOVE LEFT" buttons action
	/// </summary>
	public void ScrollMoveLeft()
	{
		// Stops at the first page; the flag lets ScrollUpdate refresh the texts and arrows, and
		// any unlock effect is removed as the view leaves it.
		if (currentPageNumber > 0)
		{
			currentPageNumber--;
			scrollPageChanged = true;
			TryDestroyUnlockAnim ();
		}
	}

	/// <summary>
	/// Executes the "MOVE RIGHT" buttons action
	/// </summary>
	public void ScrollMoveRight()
	{
		// Bounded by the page count, not by maxPlayerScreen, which only controls the arrow.
		if (currentPageNumber < scrPageCount-1)
		{
			currentPageNumber++;
			scrollPageChanged = true;
			TryDestroyUnlockAnim ();
		}
	}

	/// <summary>
	/// Check left or right arrow need show or hide
	/// </summary>
	public void CheckButtonLeftRight()
	{
		if (currentPageNumber > 0)
		{
			btnArrowLeft.SetActive (true);
		}
		else
		{
			btnArrowLeft.SetActive (false);
		}

		// The right arrow stops at the player's top screen: with maxPlayerScreen 2 it shows on
		// index 0 and hides on index 1, even though more pages exist.
		if (currentPageNumber < maxPlayerScreen - 1)
		{
			btnArrowRight.SetActive (true);
		}
		else
		{
			btnArrowRight.SetActive (false);
		}
	}
	#endregion

	#region Auxiliary functions
	void SetSamplesActive(bool active)
	{
		objAllSamples.SetActive (active);
	}

	void SetProfileScreenActive(bool active)
	{
		profileScreen.SetActive (active);
	}

	/// <summary>
	/// Determines whether screen expansion is proportional (16:4, 16:9, 16:10).
	/// </summary>
	/// <returns><c>true</c> if this instance is screen proportional the specified proportion; otherwise, <c>false</c>.</returns>
	/// <param name="proportion">Proportion.</param>
	bool IsScreenProportional(float proportion)
	{
		float raw_proportion = (float)Screen.width / Screen.height;
		// Ratio tolerance is 0.01: 1920x1080 gives 1.7778, which matches 16/9.
		if (Mathf.Abs(raw_proportion - proportion) < 0.01)
		{
			return true;
		}
		return false;
	}
	#endregion

	#region Queue work
	/// <summary>
	/// Checks tutorials in priority order and schedules at most one. maxPlayerLevel - 1 is the
	/// number of cleared levels, so the quest tutorial fires at top level 2 and collection_first at
	/// 3. Input stays locked until ShowTutorial runs after time_delay.
	/// </summary>
	void CheckTutorial(int number_level, float time_delay)
	{
		//Check quest tutorial
		if (maxPlayerLevel - 1 == tutorialQuestAfterLevel && !objGlobal.TutorialIsDone ("quest_button"))
		{
			objAllLock.Lock ();
			tutorialCurName = "quest_button";
			Invoke ("ShowTutorial", time_delay);
		}
		//Check collection tutorial
		else if (maxPlayerLevel - 1 == tutorialCollectionAfterLevel && !objGlobal.TutorialIsDone ("collection_first"))
		{
			objAllLock.Lock ();
			tutorialCurName = "collection_first";
			Invoke ("ShowTutorial", time_delay);
		}
		//Check skins remove
		else if (maxPlayerLevel - 1 >= tutorialSkins && !objGlobal.TutorialIsDone ("skins_button"))
		{
			objAllLock.Lock ();
			tutorialCurName = "skins_button";
			Invoke ("ShowTutorial", time_delay);
		}
		//Check collections button
		else if (maxPlayerLevel - 1 >= tutorialCollectionCraft && !objGlobal.TutorialIsDone ("collection_button"))
		{
			// Without a full collection item nothing is scheduled, and the later checks are
			// skipped too, because this branch was already chosen.
			if (modelCollection.IsHaveFullItem ())
			{
				objAllLock.Lock ();
				tutorialCurName = "collection_button";
				Invoke ("ShowTutorial", time_delay);
			}
		}
		else if (number_level - 1 >= tutorialKeyInsideLevel && !objGlobal.TutorialIsDone ("key_inside_level"))
		{
			//Check is level has available key
			if (GameObject.Find ("btn_lvl_key_" + (number_level - 1)) != null)
			{
				objAllLock.Lock ();
				tutorialCurName = "key_inside_level";
				tutorialLevel = number_level;
				Invoke ("ShowTutorial", time_delay);
			}
		}
	}

	void ShowTutorial()
	{
		// CheckTutorial locked input; unlocking first means it is released whichever branch runs.
		objAllLock.Unlock ();
		TryDestroyUnlockAnim ();
		if (tutorialCurName == "quest_button")
		{
			RectTransform btn_rect = GameObject.Find ("int_panel_quest").GetComponent<RectTransform> ();
			dlgTutorial.SetActiveFullScreenClk (false);
			// Clicking the highlighted frame opens the matching dialog.
			dlgTutorial.AddFuncOnClickFrame (GameObject.Find ("dlg_quest").GetComponent<DialogQuest> ().Show);
			dlgTutorial.Show ("quest_button", new Vector2(50, 200), new Vector2(600, 255),
				new Vector2 (btn_rect.position.x, btn_rect.position.y),
				new Vector2 (btn_rect.sizeDelta.x, btn_rect.sizeDelta.y));
		}
		else if (tutorialCurName == "collection_first" || tutorialCurName == "collection_button")
		{
			RectTransform btn_rect = GameObject.Find ("int_panel_collection").GetComponent<RectTransform> ();
			dlgTutorial.SetActiveFullScreenClk (false);
			dlgTutorial.AddFuncOnClickFrame (GameObject.Find ("dlg_collection").GetComponent<DialogCollection> ().Show);
			dlgTutorial.Show (tutorialCurName, new Vector2(50, 0), new Vector2(600, 255),
				new Vector2 (btn_rect.position.x, btn_rect.position.y),
				new Vector2 (btn_rect.sizeDelta.x, btn_rect.sizeDelta.y));
		}
		else if (tutorialCurName == "skins_button")
		{
			RectTransform btn_rect = GameObject.Find ("int_panel_skins").GetComponent<RectTransform> ();
			dlgTutorial.SetActiveFullScreenClk (false);
			dlgTutorial.AddFuncOnClickFrame (GameObject.Find ("dlg_skins").GetComponent<DialogSkins> ().Show);
			dlgTutorial.Show ("skins_button", new Vector2(50, 200), new Vector2(600, 255),
				new Vector2 (btn_rect.position.x, btn_rect.position.y),
				new Vector2 (btn_rect.sizeDelta.x, btn_rect.sizeDelta.y));
		}
		else if (tutorialCurName == "key_inside_level")
		{
			GameObject obj_key = GameObject.Find ("btn_lvl_key_" + (tutorialLevel - 1));
			if (obj_key != null)
			{
				RectTransform btn_rect = obj_key.GetComponent<RectTransform> ();
				dlgTutorial.Show ("key_inside_level", new Vector2 (50, 200), new Vector2 (600, 255),
					new Vector2 (btn_rect.position.x, btn_rect.position.y),
					new Vector2 (btn_rect.sizeDelta.x, btn_rect.sizeDelta.y));
			}
		}

		// Clears the pending tutorial so a later call starts fresh.
		tutorialLevel = -1;
		tutorialCurName = string.Empty;
	}

	void ShowCollectTutorial()
	{
		objAllLock.Lock ();
		Invoke ("ShowCollectTutorialInvoke", 0.2f);
	}

	void CheckUnlockAnim()
	{
		int number_level = objGlobal.unlockLevel;
		float time_delay = 2.5f;
		if (number_level != 0)
		{
			// The first level of a screen gets the world effect on that screen, with no tutorial
			// check: level 16 gives 16/15 = 1 and targets scr_2. Other levels get fanfare on their
			// button plus the tutorial check.
			if ((number_level % oneScreenLevelCount) == 1)
			{
				numCurrentScreen = number_level / oneScreenLevelCount;
				GameObject objScr = GameObject.Find ("scr_" + (numCurrentScreen + 1));
				if (objScr != null)
				{
					Vector3 pos = new Vector3 (objScr.transform.position.x, objScr.transform.position.y, objScr.transform.position.z);
					Quaternion rot = objScr.transform.rotation;
					GameObject newObj = Instantiate (fxUnlockWorld, pos, rot);
					newObj.name = "fx_unlock_level";
					// Both effects share the name fx_unlock_level, so TryDestroyUnlockAnim can
					// remove either one on a timer or on a page change.
					Invoke ("TryDestroyUnlockAnim", time_delay);
				}
			}
			else
			{
				GameObject objLvl = GameObject.Find ("btn_lvl_" + number_level);
				Vector3 pos = new Vector3(objLvl.transform.position.x, objLvl.transform.position.y, objLvl.transform.position.z);
				Quaternion rot = objLvl.transform.rotation;
				GameObject newObj = Instantiate(fxFanfare, pos, rot);
				newObj.name = "fx_unlock_level";
				Invoke ("TryDestroyUnlockAnim", time_delay);
				CheckTutorial (number_level, time_delay);
			}
		}
		else
		{
			// With no unlock, tutorials are checked almost at once.
			CheckTutorial (number_level, 0.01f);
		}
	}

	void TryDestroyUnlockAnim()
	{
		// Finds one active object with that name, if any.
		GameObject objLvl = GameObject.Find ("fx_unlock_level");
		if (objLvl != null)
		{
			Destroy (objLvl);
		}
	}
	#endregion
}
