/*
 * Debug panel with buttons that win the current level with a given star count, add gold keys, move
 * progress to the next section and reset Steam stats. Start finds its models and the gold key
 * panel by object name, hides the button group that does not fit the scene, then calls Show, which
 * toggles the buttons; as isShown starts true, that first call hides them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Cheater : MonoBehaviour {

    public GameObject objButtons;
    public GameObject objButtonsWins;
    public GameObject objButtonsSection;

    private ModelGoldkey modelGoldkey;
    private ModelLevel modelLevel;
    private Menu objMenu;
    private bool isShown = true;
    private GameObject pnlGoldKey;

    void Start() {
        pnlGoldKey = GameObject.Find("int_panel_goldkey");
        modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
        modelLevel = GameObject.Find("model_level").GetComponent<ModelLevel>();
        objMenu = GameObject.Find("obj_common").GetComponent<Menu>();
        this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, 0.0f);

        ButtonsSort();

        Show();
    }

    public void Show() {

        if (!isShown) {
            objButtons.SetActive(true);
            isShown = true;
        }
        else {
            objButtons.SetActive(false);
            isShown = false;
        }
    }

    //----------BUTTONS-----

    public void WinLevel(int count_stars) {

        GameObject.Find("dlg_win").GetComponent<DialogWin>().Show(count_stars);
        Show();
    }

    public void AddGoldKey(int count) {
        int new_count = modelGoldkey.ChangeCount(count);
        pnlGoldKey.GetComponent<PanelGoldkey>().UpdateCount(new_count);
    }

    /// <summary>
    /// Levels come in sections of 15: a playerMaxLevel of 20 gives section 2, so max_level becomes
    /// 31 and world3 unlocks; past the cap the level stays 61 and the world drops by one, so 61
    /// gives section 5, new_level 76 capped to 61, and world5.
    /// </summary>
    public void UnlockSection() {
        int currentLevel = objMenu.levelData.playerMaxLevel;
        int max_sections = 61;
        int section = (currentLevel - 1) / 15 + 1;

        int new_level = section * 15 + 1;
        int unlock_world = section + 1; 

        if (new_level > max_sections) {
            new_level = max_sections;
            unlock_world--;
        }

        modelLevel.UpdateValue("player_info","max_level", new_level);
        modelLevel.UpdateValue("world"+ unlock_world, "world_unlock", true);

        SceneManager.LoadScene("loading");
    }

    /// <summary>
    /// The menu scene hides the win buttons; any other scene hides the section buttons.
    /// </summary>
    private void ButtonsSort() {
        if (SceneManager.GetActiveScene().name == "menu") {
            objButtonsWins.SetActive(false);
        }
        else {
            objButtonsSection.SetActive(false);
        }
    }

    public void SteamResetAchievements() {
        SteamStatsAndAchievements objSteam = GameObject.Find("model_steam").GetComponent<SteamStatsAndAchievements>();
        if (objSteam != null) {
            objSteam.ResetAllStats();
        }
    }
}
