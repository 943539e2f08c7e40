/*
 * Runs a per-level timer that fills three bars and hides stars as time passes: Start loads this
 * level's three time limits from the logic model and starts the timer, and Update advances it,
 * refreshing bars, stars and label near each whole second. Levels below 2 turn off the companion
 * object named after this one plus "_active" and keep the timer stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelStars: MonoBehaviour {
    // Object references
    public Image barFill1;
    public Image barFill2;
    public Image barFill3;
    public GameObject objStar1;
    public GameObject objStar2;
    public GameObject objStar3;
    public Text timerValue;

    // Targets of stars
    private float timeStars3 = 1.0f;
    private float timeStars2 = 2.0f;
    private float timeStars1 = 3.0f;

    // Game active state controller object
    private GameObject objActive;

    // Global objects references
    private GameController objController;
    private ModelLogic modelLogic;

    // Timer data
    private bool isTimerWork;
    private float currentTime;
    private int currentRoundTime;
    
    // Active level
    private int levelActive = 2;
    
    // Current level
    private int currentLevel;

	
	// Use this for initialization
	void Start () {
        objController = GameObject.Find("obj_common").GetComponent<GameController>();
        modelLogic = GameObject.Find("model_logic").GetComponent<ModelLogic>();
        currentLevel = objController.currentLevel;

        // GameObject.Find returns only active objects, so the companion must be active at Start to
        // be found.
        objActive = GameObject.Find(this.gameObject.name + "_active");

        bool is_active = CheckActivePanel();

        if (is_active)
        {
            SetDefault();
            SetTimerActive(true);
        }

    }


    // Update is called once per frame
    void Update () {
        TimerTick();
    }


    public void SetTimerActive(bool active)
    {
        this.isTimerWork = active;
    }
    

    /// <summary>
    /// Takes effect only while the companion is active, so resuming cannot start the timer on a
    /// locked level.
    /// </summary>
    public void TimerPause(bool is_pause)
    {
        if (objActive != null)
        {
            if (objActive.activeSelf)
            {
                this.isTimerWork = !is_pause;
            }
        }
    }

    public int GetLevelActive()
    {
        return levelActive;
    }

    public int GetTime()
    {
        return currentRoundTime;
    }

    public int GetTargetTime()
    {
        return Mathf.RoundToInt(timeStars3);
    }

    /// <summary>
    /// Compares the whole-second time with the float limits: with limits 10 and 20, 10 s gives 3
    /// stars, 11 s gives 2 and 21 s gives 1.
    /// </summary>
    public int GetPlayerStarsCount()
    {
        if (currentRoundTime <= timeStars3)
        {
            return 3;
        }
        if (currentRoundTime <= timeStars2)
        {
            return 2;
        }
        return 1;
    }

    private bool CheckActivePanel()
    {
        if (currentLevel < levelActive)
        {
            SetTimerActive(false);

            objActive.SetActive(false);

            return false;
        }
        return true;
    }

    private void SetDefault()
    {
        string section = "level" + currentLevel;

        modelLogic.GetParameter(section, "time_stars_3", out timeStars3);
        modelLogic.GetParameter(section, "time_stars_2", out timeStars2);
        modelLogic.GetParameter(section, "time_stars_1", out timeStars1);

        // Set init fill of active level bar
        barFill1.fillAmount = 0f;
        barFill2.fillAmount = 0f;
        barFill3.fillAmount = 0f;

        // Default value
        this.timerValue.text = objController.TimeFormat(0);
    }

    private void TimerTick()
    {
        // Check for active level
        if (currentLevel < levelActive)
        {
            return;
        }

        if (isTimerWork)
        {
            // Refreshes only when running time is within 0.04 s of a whole second, about once per
            // second; a frame step longer than 0.08 s can pass a second with no refresh.
            int result = Mathf.RoundToInt(currentTime);

            if (Mathf.Abs(currentTime - result) < 0.04)
            {
                UpdateTime();
                currentRoundTime = result;
            }

            currentTime += Time.deltaTime;
        }
    }

    private void UpdateTime()
    {
        float time = this.currentTime;
        int result = Mathf.RoundToInt(currentTime);
        
        // Update indicator
        if (time <= timeStars3)
        {
            barFill1.fillAmount = (time / timeStars3);
            barFill2.fillAmount = 0.0f;
            barFill3.fillAmount = 0.0f;
        }
        else if (time <= timeStars2)
        {
            barFill1.fillAmount = 1f;
            barFill2.fillAmount = ((time - timeStars3) / (timeStars2 - timeStars3));
            barFill3.fillAmount = 0.0f;
        }
        else if (time <= timeStars1)
        {
            barFill1.fillAmount = 1f;
            barFill2.fillAmount = 1f;
            barFill3.fillAmount = (time - timeStars2) / (timeStars1 - timeStars2);
        }
        else if (time > timeStars1)
        {
            barFill1.fillAmount = 1f;
            barFill2.fillAmount = 1f;
            barFill3.fillAmount = 1f;
        }

        // Update stars number
        if (result > timeStars3)
        {
            objStar3.SetActive(false);
        }
        if (result > timeStars2)
        {
            objStar2.SetActive(false);
        }

        // Update value
        timerValue.text = objController.TimeFormat(result);
    }
    
}
