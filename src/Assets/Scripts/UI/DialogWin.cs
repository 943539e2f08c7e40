/*
 * Runs the level-complete dialog. Start collects scene references, and Init reads this level's
 * per-star key rewards and its saved stars and reward, then binds navigation keys. Show decides
 * the star count, saves any better result and grants keys for the part of the reward not yet paid.
 * It also fills the time row, reports to analytics, Steam and quests, unlocks the next level and
 * starts the animation and win sound. ShowEnd then animates the gold key counter if keys were
 * granted, while Enter or Jump clicks the highlighted entry of selectList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class DialogWin : MonoBehaviour
{
	public Text txtTimeCurrent;
    public Text txtTimeTarget;
    public Text txtRewardCount;
	public RectTransform objDialogBack;
	public GameObject objInfo;
    public GameObject objRowSelected;
    public List<GameObject> selectList;
	private GameObject objActive;
	private Animator mainAnimator;
	private GameObject objGoldKey;
	//ссылки
	private GameController objController;
	private InputController inputController;
	private GlobalManager objGlobal;
	private PanelGoldkey pnlGoldKey;
	private PanelStars pnlStars;
	private ModelLevel modelLevel;
	private ModelLogic modelLogic;
	private ModelGoldkey modelGoldkey;
	private ModelSteam modelSteam;
	private DialogFail dlgFail;
	//переменные
	private int currentLevel;
	private bool isShown = false;
	private bool needUpdateKey;	
	private int diffKeysCount;
	private int rewardStars3;
	private int rewardStars2;
	private int rewardStars1;
	/// <summary>
	/// Read once in Init, so these hold the saved values from when the scene started.
	/// </summary>
	private int oldStarsCount, oldRewardCount;
	//select scripts
    private int numberSelectedRow;

	private AudioSource soundTheme;
	private AudioSource soundWin;
	private string analitics_event_name = "Win";
	private Dictionary<string, object> statisticParams = new Dictionary<string, object>();

	// можно менять
	private float heigthSmall = 400;
	private float heigthBig = 400;

	private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
	private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

	void Start () {

		objGoldKey = GameObject.Find("int_panel_goldkey");
		mainAnimator = this.gameObject.GetComponent<Animator>();
		pnlGoldKey = GameObject.Find("int_panel_goldkey").GetComponent<PanelGoldkey>();
		objController = GameObject.Find("obj_common").GetComponent<GameController>();
		objGlobal = GameObject.Find("obj_global").GetComponent<GlobalManager>();
		pnlStars = GameObject.Find("int_panel_stars").GetComponent<PanelStars>();
		modelLevel = GameObject.Find("model_level").GetComponent<ModelLevel>();
		modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
		modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
		GameObject obj = GameObject.Find("model_steam");
		// Steam is optional: modelSteam stays null unless model_steam carries a ModelSteam, and
		// each Steam call below checks for that.
		if (obj != null && obj.GetComponent<ModelSteam>()) {
			modelSteam = obj.GetComponent<ModelSteam>();
		}
		inputController = GameObject.Find("model_input").GetComponent<InputController>();
		dlgFail = GameObject.Find("dlg_fail").GetComponent<DialogFail>();
		soundTheme = GameObject.Find("aud_level_theme").GetComponent<AudioSource>();
		soundWin = GameObject.Find("aud_level_win").GetComponent<AudioSource>();

		currentLevel = objController.currentLevel;

		Init();
		this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, 0);
		objActive = GameObject.Find(this.gameObject.name + "_active");

		Activate(false);    
	}

	/// <summary>
	/// Parameter ids are "level" plus the number; for example, level 7 reads "level7".
	/// </summary>
	void Init () {
		string id = "level" + currentLevel;
		modelLogic.GetParameter(id, "reward_stars_3", out rewardStars3);
		modelLogic.GetParameter(id, "reward_stars_2", out rewardStars2);
		modelLogic.GetParameter(id, "reward_stars_1", out rewardStars1);

		oldStarsCount = modelLevel.GetValue(id, "stars_count", 0);
		oldRewardCount = modelLevel.GetValue(id, "reward_count", 0);

		//Кнопки 
		funcDown.Add("Left", SelectUp);
		funcDown.Add("Right", SelectDown);
		funcDown.Add("Up", SelectUp);
		funcDown.Add("Down", SelectDown); 
		funcDown.Add("Enter", RunSelectedFunction);
		funcDown.Add("Jump", RunSelectedFunction); 
	}

    /// <summary>
    /// Does nothing while this dialog or the fail dialog is open. A positive need_stars_count
    /// overrides the star count.
    /// </summary>
    public void Show (int need_stars_count = 0) {
		if (isShown == false && dlgFail.isActive() == false) {
        	Activate(true);

			// Moves the gold key panel under this dialog, keeping its local layout values.
			objGoldKey.transform.SetParent(this.gameObject.transform, false);

			statisticParams.Clear();
			string id = "level" + currentLevel;
			// Read before any branch below clears the flag, so the Steam call further down still
			// sees whether this was the first win.
			bool firstPlay = modelLevel.GetValue(id, "first_play", true);
			statisticParams.Add("Level", currentLevel);
			int  starsCount= 1;

			if (need_stars_count > 0) {
				starsCount = need_stars_count;
				modelLevel.UpdateValue(id, "first_play", false);
			} else {
				// Levels below the panel's active level give three stars; otherwise the count
				// comes from the stars panel.
				if (currentLevel < pnlStars.GetLevelActive()) {
					starsCount = 3;
					modelLevel.UpdateValue(id, "first_play", false);
				} else {
					starsCount = pnlStars.GetPlayerStarsCount();
					if (firstPlay) {
						modelLevel.UpdateValue(id, "first_play", false);
					}
				}
			}

			if (modelSteam != null && firstPlay) {
				modelSteam.OnStateAchievementsChange("m_nWinLevels", 0);
			}

			statisticParams.Add("Stars", starsCount);

			// Star images are looked up by name, from spr_win_star_1_fill up to the star count,
			// and tinted white.
			for (int i = 1; i <= starsCount; i++) {
				Image star = GameObject.Find("spr_win_star_" + i + "_fill").GetComponent<Image>();
				star.color = Color.white;
			}
			// Stars are saved only when they beat the old count, and the three-star quest advances
			// only on that improvement.
			if (starsCount > oldStarsCount) {
				modelLevel.UpdateValue(id, "stars_count", starsCount);
				if (starsCount == 3) {
					objController.QuestChangeProgress("win_levels_3_star");
				}
			}
			int rewardCount =0;
			// Rewards add up per star: with rewards 2, 3 and 5 for one, two and three stars, two
			// stars give 5. Any other star count gives 0.
			switch (starsCount) {
				case 1: rewardCount = rewardStars1;
					break;

				case 2: rewardCount = rewardStars1 + rewardStars2;
					break;
				
				case 3: rewardCount = rewardStars1 + rewardStars2 + rewardStars3;
					break;
				

			}
			// Only the unpaid part is granted: an old reward of 2 and a new one of 5 grants 3 keys
			// and saves 5. An equal or lower reward grants nothing and shows 0.
			int dif = rewardCount - oldRewardCount;

			if (dif > 0) {
				modelLevel.UpdateValue(id, "reward_count", rewardCount);
				modelGoldkey.ChangeCount(dif);
				needUpdateKey = true;
				diffKeysCount = dif;
				txtRewardCount.text = dif.ToString();
			} else {
				txtRewardCount.text = "0";
			}

			// The time row is filled only for levels at or past the panel's active level;
			// otherwise the info block is hidden and analytics gets "-".
			if (currentLevel >= pnlStars.GetLevelActive()) {
				string timeVal = objController.TimeFormat(pnlStars.GetTime());
				txtTimeCurrent.text = timeVal;
				txtTimeTarget.text = objController.TimeFormat(pnlStars.GetTargetTime());
				objDialogBack.sizeDelta = new Vector2(objDialogBack.sizeDelta.x, heigthBig);
				
				statisticParams.Add("Time", timeVal);
			}
        	else {
				objInfo.SetActive(false);
				objDialogBack.sizeDelta = new Vector2(objDialogBack.sizeDelta.x, heigthSmall);
				statisticParams.Add("Time", "-");
			}

			pnlStars.SetTimerActive(false);

			Analytics.CustomEvent (analitics_event_name, statisticParams);

			SaveDataNextLevel();
		
			objController.QuestChangeProgressWithLevel("win_one_level", currentLevel);

			// Counts saved levels whose star value is the string "3" and sends the total to the
			// Steam three-star achievement.
			Dictionary<string, string> starsSaved = objController.levelData.GetCoupleFromSave("stars_count");
			int starsCount3 = 0;
			foreach (KeyValuePair<string, string> pair in starsSaved) {
				if (pair.Value == "3") {
					starsCount3++;
				}
			}
			if (modelSteam != null) {
				modelSteam.OnStateAchievementsChange ("m_nWinLevels3Stars", starsCount3);
			}

			mainAnimator.SetBool("show", true);
			soundTheme.Stop();
			soundWin.Play();

			//Кнопки 
			numberSelectedRow = 0;
			Select();
			inputController.AddFunctionCurrent(funcDown, funcUp);

			isShown = true;
		}
	}

	public void ShowEnd () {
		if (needUpdateKey) {
			pnlGoldKey.UpdateCountAnimated(diffKeysCount, txtRewardCount, 0.3f, 0.5f);
		}
	}

	private void Activate (bool active) {
		objActive.SetActive(active);
		isShown = active;
	}

	/// <summary>
	/// Uses the globally selected level, not currentLevel. The next level is capped at 61 and
	/// raises the saved maximum only when it is higher.
	/// </summary>
	public void SaveDataNextLevel () {
		int current = objGlobal.selectLevel;
		int next = current + 1;
		if (next <= 61) {	
			int max = objController.GetPlayerMaxLevel();
			if (next > max) {
				objController.levelData.playerMaxLevel = next;
				modelLevel.UpdateValue("player_info", "max_level", next);
				objGlobal.unlockLevel = next;
			}
		}
	}
	/// <summary>
	/// Wraps at both ends with no check for hidden entries; the highlight is reparented first, then
	/// centered and made 10 units larger than the entry.
	/// </summary>
	void Select (int direction = 0) {
        numberSelectedRow += direction;
		if (numberSelectedRow < 0) {
			numberSelectedRow = selectList.Count - 1;
		}else if (numberSelectedRow > selectList.Count - 1) {
			numberSelectedRow = 0;
		}

        // сдвигаем селект

		GameObject obj = selectList [numberSelectedRow];
		objRowSelected.transform.SetParent(obj.transform, false);
		objRowSelected.transform.localPosition = Vector3.zero;
		objRowSelected.GetComponent<RectTransform>().sizeDelta = obj.GetComponent<RectTransform>().sizeDelta + new Vector2(10,10);
	}
	/// <summary>
	/// Clicks the highlighted entry if it has a Button.
	/// </summary>
	void RunSelectedFunction(){
		GameObject obj = selectList [numberSelectedRow];
		Button btn = obj.GetComponent<Button>();
		if(btn != null){
			btn.onClick.Invoke();
		}
	}

	void SelectUp() {Select(-1);}
	void SelectDown() {Select(1);}

	
}
