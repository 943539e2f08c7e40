/*
 * Lists the quest slots of ModelQuest as rows copied from objRowSample, moves a frame over them
 * and takes the key reward of a completed quest. Start builds the rows through UpdateData before
 * it destroys the sample. Each later UpdateData finds the rows by their quest_slot_ names and only
 * rewrites their texts, icon and buttons. While the dialog is shown, the gold key panel is moved
 * into it, and HideEnd puts the panel back under its old parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class DialogQuest : MonoBehaviour
{
  public GameObject objActive;
  public GameObject objRowSample;
  public Transform trContentRows;
  public GameObject objFrameSelected;
  public List<Sprite> sprIcons;

  private const float deltaY = 120;

  private Animator mainAnimator;
  private bool isShown;
  private InputController inputController;
  private GameXmlParser allTexts;
  private ModelQuest modelQuest;
  private ModelGoldkey modelGoldkey;
  private PanelQuest pnlQuest;
  private GameObject pnlGoldKey;
  private Transform parentPnlGoldKey;
  private Vector2 beginPosition;
  private int indexSelected;
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

  void Start()
  {
    pnlGoldKey = GameObject.Find("int_panel_goldkey");
    allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
    modelQuest = GameObject.Find("model_quest").GetComponent<ModelQuest>();
    modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    pnlQuest = GameObject.Find("int_panel_quest").GetComponent<PanelQuest>();
    beginPosition = objRowSample.transform.localPosition;
    mainAnimator = gameObject.GetComponent<Animator>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    UpdateData();
    funcDown.Add("Up", SelectUp);
    funcDown.Add("Down", SelectDown);
    funcDown.Add("Enter", RunSelectedFunction);
    funcDown.Add("Jump", RunSelectedFunction);
    funcDown.Add("Cancel", Hide);
    Destroy(objRowSample);
    Activate(false);
  }

  public void UpdateData()
  {
    List<ModelQuest.QuestData> allQuests = modelQuest.GetList();
    for (int i = 0; i < modelQuest.GetSlotsCount(); i++)
    {
      Transform trRow = trContentRows.Find("quest_slot_" + i);
      if (trRow == null)
      {
        trRow = Instantiate(objRowSample).transform;
        trRow.gameObject.name = "quest_slot_" + i;
        trRow.SetParent(trContentRows, false);
        // Rows go down 120 apart from the sample's place: slot 2 sits at beginPosition.y - 240.
        trRow.localPosition = new Vector2(beginPosition.x, beginPosition.y - deltaY * i);
        // number_slot copies i so each button's lambda keeps its own slot; the shared loop
        // variable would hold the slot count once the loop ends.
        int number_slot = i;
        trRow.Find("btn_quest_take").GetComponent<Button>().onClick.AddListener(() => { TakeReward(number_slot); });
      }
      ModelQuest.QuestData questData = allQuests[i];
      int goal = modelQuest.GetGoal(i);
      // The text key is built from the quest's category, and its param1 marker is replaced by the
      // slot's goal.
      trRow.Find("txt_quest_text").GetComponent<Text>().text = allTexts.GetRowText("str_quest_" + questData.Category).Replace("param1", goal.ToString());
      string progress = questData.ProgressCurrent + "/" + questData.ProgressMax;
      // A win-one-level quest shows only its goal instead of current/max.
      if (questData.Category == ModelQuest.categoryWinOneLevel)
      {
        progress = goal.ToString();
      }
      trRow.Find("txt_quest_progress").GetComponent<Text>().text = progress;
      trRow.Find("txt_quest_reward").GetComponent<Text>().text = modelQuest.GetRewardCount(modelQuest.GetNumber(i)).ToString();
      // IconNumber counts from 1, so icon 1 is sprIcons[0].
      trRow.Find("spr_quest_icon").GetComponent<Image>().sprite = sprIcons[questData.IconNumber - 1];
      string state = modelQuest.GetStateSlot(i);
      // The take button shows only for a completed quest and the done mark only for one already
      // taken; other states show neither.
      trRow.Find("btn_quest_take").gameObject.SetActive(state == ModelQuest.stateCompleted);
      trRow.Find("spr_quest_done").gameObject.SetActive(state == ModelQuest.stateTaked);
    }
  }

  public void TakeReward(int number_slot)
  {
    // The slot is marked taken first. The keys then added are the reward of the quest number in
    // that slot, ChangeCount returns the new total for the panel, and the rows are redrawn so the
    // take button hides.
    modelQuest.TakeReward(number_slot);
    int newCount = modelGoldkey.ChangeCount(modelQuest.GetRewardCount(modelQuest.GetNumber(number_slot)));
    pnlGoldKey.GetComponent<PanelGoldkey>().UpdateCount(newCount);
    UpdateData();
  }

  public void Show()
  {
    if (!isShown)
    {
      Activate(true);
      // The old parent is saved before the panel moves, since HideEnd puts it back there.
      parentPnlGoldKey = pnlGoldKey.transform.parent;
      pnlGoldKey.transform.SetParent(gameObject.transform, false);
      modelQuest.SetWatchAllSlots();
      indexSelected = 0;
      // Direction 0 keeps index 0 and only places the frame; with no slots, nothing is placed.
      Select(0);
      mainAnimator.SetBool("show", true);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }

  public void Hide()
  {
    mainAnimator.SetBool("show", false);
    pnlQuest.UpdateMarker();
    inputController.RemoveFunctionCurrent();
  }

  public void HideEnd()
  {
    pnlGoldKey.transform.SetParent(parentPnlGoldKey, false);

    Activate(false);
  }

  private void Activate(bool active)
  {
    objActive.SetActive(active);

    isShown = active;
  }

  private void Select(int direction)
  {
    int newIndex = indexSelected + direction;
    // Moves stop at the ends instead of wrapping.
    if (newIndex < 0 || newIndex > modelQuest.GetSlotsCount() - 1)
    {
      return;
    }
    indexSelected = newIndex;
    GameObject objRow = trContentRows.Find("quest_slot_" + indexSelected).gameObject;
    // The frame becomes a child of the row, at its centre and with its size.
    objFrameSelected.transform.SetParent(objRow.transform, false);
    objFrameSelected.transform.localPosition = Vector3.zero;
    objFrameSelected.GetComponent<RectTransform>().sizeDelta = objRow.GetComponent<RectTransform>().sizeDelta;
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
    // Enter or Jump acts only on a completed quest.
    if (modelQuest.GetStateSlot(indexSelected) == ModelQuest.stateCompleted)
    {
      TakeReward(indexSelected);
    }
  }
}
