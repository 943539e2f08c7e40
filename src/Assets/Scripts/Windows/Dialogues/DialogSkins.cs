/*
 * Shows two strips of slots, skins on top and fx below, built from samples and refreshed from
 * ChangeSkin after each choice. Up and Down pick the strip and Left and Right move within it. Each
 * strip keeps its own index, so returning to a strip goes back to the slot last selected there.
 * Choosing a locked slot first buys it with gold keys through TryBuy, then saves the unlock and
 * makes it current. As in DialogQuest, the gold key panel is moved into the dialog while it is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;


public class DialogSkins : MonoBehaviour
{
  public GameObject objActive;
  public GameObject objSlotSkinSample;
  public Transform trContentSkins;
  public GameObject objSlotFxSample;
  public Transform trContentFx;
  public GameObject objFrameSelected;

  private const float deltaX = 120;
  private const int visibleCount = 7;

  private Animator mainAnimator;
  private bool isShown;
  private InputController inputController;
  private GameXmlParser allTexts;
  private ChangeSkin modelSkins;
  private ModelGoldkey modelGoldkey;
  private DialogInfo dlgInfo;
  private GameObject pnlGoldKey;
  private Transform parentPnlGoldKey;
  private Vector2 beginSkinPosition;
  private Vector2 beginFxPosition;
  private int indexSelectedSkin;
  private int indexSelectedFx;
  private bool isFxMode;
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

  void Start()
  {
    pnlGoldKey = GameObject.Find("int_panel_goldkey");
    allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
    modelSkins = GameObject.Find("obj_global").GetComponent<ChangeSkin>();
    modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    dlgInfo = GameObject.Find("dlg_info").GetComponent<DialogInfo>();
    // The samples' places are read before Start destroys the samples; slots are laid out from
    // these positions.
    beginSkinPosition = objSlotSkinSample.transform.localPosition;
    beginFxPosition = objSlotFxSample.transform.localPosition;
    mainAnimator = gameObject.GetComponent<Animator>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    UpdateData();
    funcDown.Add("Left", SelectLeft);
    funcDown.Add("Right", SelectRight);
    funcDown.Add("Up", SelectUp);
    funcDown.Add("Down", SelectDown);
    funcDown.Add("Enter", RunSelectedFunction);
    funcDown.Add("Jump", RunSelectedFunction);
    funcDown.Add("Cancel", Hide);
    Destroy(objSlotSkinSample);
    Destroy(objSlotFxSample);
    Activate(false);
  }

  public void UpdateData()
  {
    string[] allNames = modelSkins.GetAllSkinsName();
    bool[] allUnlocked = modelSkins.GetAllUnlocked();
    for (int i = 0; i < modelSkins.skinsCount; i++)
    {
      int number_skin = i;
      // number_skin copies i so each slot's lambda keeps its own index rather than the shared loop
      // variable.
      Transform trSlot = UpdateSlot(trContentSkins, objSlotSkinSample, "skin_slot_" + i, beginSkinPosition, i, allUnlocked[i], modelSkins.GetPrice(i), allNames[i] == modelSkins.GetCurSkinName(), () => { ChooseSkin(number_skin); });
      modelSkins.SetImageIcon(i, trSlot.Find("spr_slot_icon").gameObject);
    }
    bool[] allUnlockedFx = modelSkins.GetAllUnlockedFx();
    List<Texture> allFx = modelSkins.GetFxList();
    for (int i = 0; i < modelSkins.fxCount; i++)
    {
      int number_fx = i;
      Transform trSlot = UpdateSlot(trContentFx, objSlotFxSample, "fx_slot_" + i, beginFxPosition, i, allUnlockedFx[i], modelSkins.GetPriceFx(i), i == modelSkins.GetCurFxIndex(), () => { ChooseFx(number_fx); });
      trSlot.Find("spr_slot_icon").GetComponent<RawImage>().texture = allFx[i];
    }
  }

  private Transform UpdateSlot(Transform tr_content, GameObject obj_sample, string id_slot, Vector2 begin_position, int index, bool is_unlocked, int price, bool is_current, UnityAction func_choose)
  {
    Transform trSlot = tr_content.Find(id_slot);
    if (trSlot == null)
    {
      trSlot = Instantiate(obj_sample).transform;
      trSlot.gameObject.name = id_slot;
      trSlot.SetParent(tr_content, false);
      // Slots step 120 to the right: slot 3 sits at begin x + 360.
      trSlot.localPosition = new Vector2(begin_position.x + deltaX * index, begin_position.y);
    }
    // An unlocked slot shows the owned text, and a locked one shows its price.
    trSlot.Find("txt_slot_price").GetComponent<Text>().text = is_unlocked ? allTexts.GetRowText("str_skins_owned") : price.ToString();
    trSlot.Find("spr_slot_current").gameObject.SetActive(is_current);
    Button buttonSlot = trSlot.GetComponent<Button>();
    // Old listeners are removed before adding because UpdateData runs after every choice;
    // otherwise each refresh would stack one more call on the button.
    buttonSlot.onClick.RemoveAllListeners();
    buttonSlot.onClick.AddListener(func_choose);
    return trSlot;
  }

  private void ChooseSkin(int index)
  {
    if (!modelSkins.GetAllUnlocked()[index])
    {
      // A failed purchase leaves everything as it was, and a paid one saves the unlock before the
      // skin is made current.
      if (!TryBuy(modelSkins.GetPrice(index)))
      {
        return;
      }
      modelSkins.SaveUnlock(index);
    }
    string skinName = modelSkins.GetAllSkinsName()[index];
    modelSkins.SetCurrentSkin(skinName);
    modelSkins.SaveCurSkinName(skinName);
    UpdateData();
  }

  private void ChooseFx(int index)
  {
    if (!modelSkins.GetAllUnlockedFx()[index])
    {
      if (!TryBuy(modelSkins.GetPriceFx(index)))
      {
        return;
      }
      modelSkins.SaveUnlockFx(index);
    }
    modelSkins.SetFX(index);
    modelSkins.SaveCurFxNumber(index);
    UpdateData();
  }

  private bool TryBuy(int price)
  {
    // A price equal to the key count is allowed and leaves 0 keys; too few keys only shows the
    // info dialog.
    if (modelGoldkey.GetCount() < price)
    {
      dlgInfo.Show("str_info_not_key", null);
      return false;
    }
    int newCount = modelGoldkey.ChangeCount(-price);
    pnlGoldKey.GetComponent<PanelGoldkey>().UpdateCount(newCount);
    return true;
  }

  public void Show()
  {
    if (!isShown)
    {
      Activate(true);
      parentPnlGoldKey = pnlGoldKey.transform.parent;
      pnlGoldKey.transform.SetParent(gameObject.transform, false);
      // IndexOf gives -1 if the current name is not in the list; Select then clamps it to 0.
      indexSelectedSkin = Array.IndexOf(modelSkins.GetAllSkinsName(), modelSkins.GetCurSkinName());
      indexSelectedFx = modelSkins.GetCurFxIndex();
      isFxMode = false;
      Select();
      mainAnimator.SetBool("show", true);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }

  public void Hide()
  {
    mainAnimator.SetBool("show", false);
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

  private void Select(int direction_x = 0)
  {
    Transform trContent = isFxMode ? trContentFx : trContentSkins;
    int count = isFxMode ? modelSkins.fxCount : modelSkins.skinsCount;
    // Left and Right stop at the strip's ends.
    int index = Mathf.Clamp((isFxMode ? indexSelectedFx : indexSelectedSkin) + direction_x, 0, count - 1);
    if (isFxMode)
    {
      indexSelectedFx = index;
    }
    else
    {
      indexSelectedSkin = index;
    }
    GameObject objSlot = trContent.Find((isFxMode ? "fx_slot_" : "skin_slot_") + index).gameObject;
    objFrameSelected.transform.SetParent(objSlot.transform, false);
    objFrameSelected.transform.localPosition = Vector3.zero;
    objFrameSelected.GetComponent<RectTransform>().sizeDelta = objSlot.GetComponent<RectTransform>().sizeDelta;
    // The strip scrolls to put the slot in the middle of the 7 visible (7 / 2 = 3 in integer
    // division), clamped at both ends. With 32 skins, index 0 gives 0, index 10 gives -120 * 7 =
    // -840, and index 31 gives -120 * 25 = -3000, which shows the last 7.
    float xPosition = Mathf.Min(0, Mathf.Max(-deltaX * (index - visibleCount / 2), -deltaX * (count - visibleCount)));
    trContent.localPosition = new Vector2(xPosition, trContent.localPosition.y);
  }

  private void SelectLeft()
  {
    Select(-1);
  }

  private void SelectRight()
  {
    Select(1);
  }

  private void SelectUp()
  {
    isFxMode = false;
    Select();
  }

  private void SelectDown()
  {
    isFxMode = true;
    Select();
  }

  private void RunSelectedFunction()
  {
    // Enter or Jump chooses the selected slot of the current strip, buying it first if it is
    // locked.
    if (isFxMode)
    {
      ChooseFx(indexSelectedFx);
    }
    else
    {
      ChooseSkin(indexSelectedSkin);
    }
  }
}
