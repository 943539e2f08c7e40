/*
 * Runs the collection screen: a vertical list of uncrafted items, each with its collected parts
 * and a craft button, over a horizontal strip of every craftable result, dimmed until crafted.
 * UpdateData builds or refreshes both from ModelCollection and names each slot by item index so it
 * can be found later. CraftItem spends gold keys through ModelGoldkey and patches the lists in
 * place rather than rebuilding them. Select moves a frame between strip and list and scrolls the
 * containers to keep it in view. The gold key panel is borrowed into this dialog while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class DialogCollection : MonoBehaviour
{
  public GameObject objActive;
  public GameObject objSlotItemsSample;
  public Transform trContentItems;
  public GameObject objSlotCraftedSample;
  public Transform trContentCrafted;
  public Text txtCounterCraftedItem;
  public GameObject objFrameSelected;

  /// <summary>
  /// Crafted slots sit at x = 56 + 100 * i. The k-th uncrafted row (from 0) sits at y = -60 - 120 *
  /// k.
  /// </summary>
  private const float beginCraftX = 56;
  private const float deltaCraftX = 100;
  private const float deltaCraftSizeContent = 60;
  private const float beginY = 60;
  private const float deltaY = 120;
  private const float deltaSizeContent = -60;

  private Animator mainAnimator;
  private bool isShown;
  private InputController inputController;
  private float beginCraftY;
  private float beginX;
  private ModelCollection modelCollection;
  private ModelGoldkey modelGoldkey;
  private PanelCollection pnlCollection;
  private DialogInfo dlgInfo;
  private GameObject pnlGoldKey;
  private Transform parentPnlGoldKey;
  private int itemCraftedCount;
  private int indexSelectedCollection;
  private int indexSelectedCrafted;
  /// <summary>
  /// Item indices of the uncrafted rows in display order. Used to turn an item index into a row
  /// position for scrolling.
  /// </summary>
  private List<int> indexActiveSlots = new List<int>();
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

  /// <summary>
  /// Which container holds the navigation frame.
  /// </summary>
  private enum SelectMode
  {
    collected_item,
    crafted_item
  }
  private SelectMode currentMode;

  public void DebugTrace(string message)
  {
  }

  void Start()
  {
    pnlGoldKey = GameObject.Find("int_panel_goldkey");
    modelCollection = GameObject.Find("model_collection").GetComponent<ModelCollection>();
    modelGoldkey = GameObject.Find("model_goldkey").GetComponent<ModelGoldkey>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    pnlCollection = GameObject.Find("int_panel_collection").GetComponent<PanelCollection>();
    dlgInfo = GameObject.Find("dlg_info").GetComponent<DialogInfo>();
    // The template positions are read here, and UpdateData, called from Init, clones the templates
    // before Init destroys them, so this order must hold.
    beginCraftY = objSlotCraftedSample.transform.localPosition.y;
    beginX = objSlotItemsSample.transform.localPosition.x;
    mainAnimator = gameObject.GetComponent<Animator>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    Init();
    Activate(false);
  }

  private void Init()
  {
    UpdateData();
    funcDown.Add("Left", SelectLeft);
    funcDown.Add("Right", SelectRight);
    funcDown.Add("Up", SelectUp);
    funcDown.Add("Down", SelectDown);
    funcDown.Add("Enter", RunSelectedFunction);
    funcDown.Add("Jump", RunSelectedFunction);

    funcDown.Add("Cancel", Hide);

    Destroy(objSlotCraftedSample);
    Destroy(objSlotItemsSample);
  }

  /// <summary>
  /// Each item i gets a strip slot "items_craft_slot_i" and a row "items_slot_i", made from the
  /// templates on first use and found by name afterwards. Sprites and prices are set only at
  /// creation; colours, visibility and positions are refreshed on every call.
  /// </summary>
  public void UpdateData()
  {
    List<ModelCollection.CollectionItemData> allItems = modelCollection.GetItemsList();
    float currentCollectionY = deltaSizeContent;
    int countNotCrafted = 0;
    itemCraftedCount = 0;
    indexActiveSlots.Clear();
    for (int i = 0; i < allItems.Count; i++)
    {
      GameObject currentCrafted;
      string idCraftedSlot = "items_craft_slot_" + i;
      Transform trCraftedSlot = trContentCrafted.Find(idCraftedSlot);
      if (trCraftedSlot != null)
      {
        currentCrafted = trCraftedSlot.gameObject;
      }
      else
      {
        currentCrafted = Instantiate(objSlotCraftedSample);
        currentCrafted.name = idCraftedSlot;
        currentCrafted.transform.SetParent(trContentCrafted, false);

        currentCrafted.transform.Find("spr_slot_item_icon").gameObject.GetComponent<Image>().sprite = modelCollection.GetCraftSpriteByIndex(i);
      }
      currentCrafted.transform.localPosition = new Vector2(beginCraftX + deltaCraftX * i, beginCraftY);
      Image imgCrafted = currentCrafted.transform.Find("spr_slot_item_icon").gameObject.GetComponent<Image>();

      string idCollectionSlot = "items_slot_" + i;
      Transform trCollectionSlot = trContentItems.Find(idCollectionSlot);
      GameObject currentCollect;
      int countParts = modelCollection.GetOneItemPartsCount();
      if (trCollectionSlot != null)
      {
        currentCollect = trCollectionSlot.gameObject;
      }
      else
      {
        currentCollect = Instantiate(objSlotItemsSample);
        currentCollect.name = idCollectionSlot;
        currentCollect.transform.SetParent(trContentItems, false);
        for (int j = 0; j < countParts; j++)
        {
          Image imgCollect = currentCollect.transform.Find("spr_slot_icon_" + (j + 1)).gameObject.GetComponent<Image>();
          // Part sprites are stored flat, so with 3 parts per item, item 2 part 0 uses sprite 6.
          imgCollect.sprite = modelCollection.GetSpriteByIndex(i * countParts + j);
        }
        currentCollect.transform.Find("btn_slot_craft/spr_slot_craft_goal_icon").gameObject.GetComponent<Image>().sprite = modelCollection.GetCraftSpriteByIndex(i);
        Text txtCraftPrice = currentCollect.transform.Find("btn_slot_craft/txt_slot_craft_price").gameObject.GetComponent<Text>();
        int price = modelCollection.GetPrice(i);
        txtCraftPrice.text = price.ToString();
      }
      ModelCollection.CollectionItemData itemData = allItems[i];
      // A crafted item hides its row and shows a white strip icon. An uncrafted one shows its row,
      // a black icon, and takes the next row position, so rows close up with no gaps.
      if (itemData.Crafted)
      {
        currentCollect.SetActive(false);
        imgCrafted.color = Color.white;
        itemCraftedCount++;
      }
      else
      {
        currentCollect.SetActive(true);
        imgCrafted.color = Color.black;
        indexActiveSlots.Add(i);
        countNotCrafted++;
        currentCollect.transform.localPosition = new Vector2(beginX, currentCollectionY);
        currentCollectionY -= deltaY;

        // The button is enabled only if every part is collected. Any missing part turns its icon
        // black and disables crafting.
        bool isCollected = true;
        for (int j = 0; j < countParts; j++)
        {
          Image imgCollect = currentCollect.transform.Find("spr_slot_icon_" + (j + 1)).gameObject.GetComponent<Image>();
          if (allItems[i].Parts[j])
          {
            imgCollect.color = Color.white;
          }
          else
          {
            imgCollect.color = Color.black;
            isCollected = false;
          }
        }

        GameObject objButtonCraft = currentCollect.transform.Find("btn_slot_craft").gameObject;
        Button buttonCraft = currentCollect.transform.Find("btn_slot_craft").gameObject.GetComponent<Button>();
        Image imgCraftItem = currentCollect.transform.Find("btn_slot_craft/spr_slot_craft_goal_icon").gameObject.GetComponent<Image>();
        Text txtCraftPrice = currentCollect.transform.Find("btn_slot_craft/txt_slot_craft_price").gameObject.GetComponent<Text>();
        if (isCollected)
        {
          // A per-iteration copy so each listener crafts its own item. Listeners are cleared first
          // so repeated calls do not stack them.
          int number_craft_item = i;
          buttonCraft.interactable = true;
          buttonCraft.onClick.RemoveAllListeners();
          buttonCraft.onClick.AddListener(() => { CraftItem(number_craft_item); });
          objButtonCraft.transform.Find("spr_slot_craft_key_icon").gameObject.GetComponent<Image>().color = Color.white;
          objButtonCraft.transform.Find("txt_slot_craft").gameObject.GetComponent<Text>().color = Color.white;
          imgCraftItem.color = Color.white;
          txtCraftPrice.color = Color.white;
          objButtonCraft.GetComponent<Animator>().enabled = true;
        }
        else
        {
          buttonCraft.interactable = false;
          objButtonCraft.transform.Find("spr_slot_craft_key_icon").gameObject.GetComponent<Image>().color = Color.gray;
          objButtonCraft.transform.Find("txt_slot_craft").gameObject.GetComponent<Text>().color = Color.black;
          imgCraftItem.color = Color.black;
          txtCraftPrice.color = Color.black;
          objButtonCraft.GetComponent<Animator>().enabled = false;
        }
      }
    }
    // List height is 60 + 120 * n - 60, so 4 uncrafted rows give 480. Strip width is 100 * count /
    // 2 + 60, so 10 items give 560.
    trContentItems.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(trContentItems.gameObject.GetComponent<RectTransform>().sizeDelta.x, beginY + deltaY * countNotCrafted + deltaSizeContent);
    trContentCrafted.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(deltaCraftX * modelCollection.GetItemCraftedCount() / 2 + beginY, trContentCrafted.gameObject.GetComponent<RectTransform>().sizeDelta.y);
    SetCounterCraftedItem(itemCraftedCount);
  }

  /// <summary>
  /// With too few keys only an info dialog appears. Otherwise it deducts the price, refreshes the
  /// gold panel, marks the item crafted, then repeats UpdateData's visual changes by hand.
  /// </summary>
  public void CraftItem(int index_item)
  {
    int goldKeyCount = modelGoldkey.GetCount();
    int price = modelCollection.GetPrice(index_item);
    if (goldKeyCount >= price)
    {
      int newCount = modelGoldkey.ChangeCount(-price);
      pnlGoldKey.GetComponent<PanelGoldkey>().UpdateCount(newCount);

      indexActiveSlots.Remove(index_item);
      modelCollection.CraftItem(index_item);

      // The frame sits inside the row's craft button, so it is moved back under the list before
      // the row is hidden. Select(0, -1) then moves it to the previous uncrafted row, or from row
      // 0 to the strip.
      objFrameSelected.transform.SetParent(trContentItems, false);
      Select(0, -1);
      trContentItems.Find("items_slot_" + index_item).gameObject.SetActive(false);
      GameObject objCraftedIcon = trContentCrafted.Find("items_craft_slot_" + index_item + "/spr_slot_item_icon").gameObject;
      objCraftedIcon.GetComponent<Image>().color = Color.white;
      // Every later row moves up one step to close the gap. Transform.Find also returns inactive
      // rows, so crafted ones move too. The list content then shrinks by 120.
      for (int i = index_item + 1; i < modelCollection.GetItemCraftedCount(); i++)
      {
        Transform trItem = trContentItems.Find("items_slot_" + i);
        if (trItem != null)
        {
          trItem.localPosition = new Vector2(trItem.localPosition.x, trItem.localPosition.y + deltaY);
        }
      }
      trContentItems.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(trContentItems.gameObject.GetComponent<RectTransform>().sizeDelta.x, trContentItems.gameObject.GetComponent<RectTransform>().sizeDelta.y - deltaY);
      itemCraftedCount++;
      SetCounterCraftedItem(itemCraftedCount);
    }
    else
    {
      dlgInfo.Show("str_info_not_key", null);
    }
  }

  /// <summary>
  /// Scrolls the list so the selected row is second from the top. Its rank among uncrafted rows,
  /// minus one, is clamped to 0 and then to countCrafted - 2. The third uncrafted row gives pos 1
  /// and y = 60 + 120 - 60 = 120. A number not in the list gives -1 and scrolls to the top.
  /// </summary>
  public void SetFocusSlotCollect(int number)
  {
    int pos = indexActiveSlots.IndexOf(number);
    int countCrafted = modelCollection.GetItemCraftedCount() - 1;
    pos--;
    if (pos < 0)
    {
      pos = 0;
    }
    if (pos > (countCrafted - 2))
    {
      pos = countCrafted - 2;
    }
    trContentItems.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(trContentItems.gameObject.GetComponent<RectTransform>().localPosition.x, beginY + deltaY * pos + deltaSizeContent);
  }


  /// <summary>
  /// Keeps the slot about three places from the left edge, clamped between 0 and xMax. Index 5
  /// gives 56 - 200 = -144. With 10 items xMax is -310, so index 8's -444 is clamped to -310.
  /// </summary>
  public void SetFocusSlotCrafted(int index)
  {
    float xPosition = beginCraftX - deltaCraftX * (index - 3);
    float xMax = -10 - deltaCraftX * (modelCollection.GetItemCraftedCount() - 7);
    if (xPosition > 0)
    {
      xPosition = 0;
    }
    else
    if (xPosition < xMax)
    {
      xPosition = xMax;
    }
    trContentCrafted.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(xPosition, trContentCrafted.gameObject.GetComponent<RectTransform>().localPosition.y);
  }

  private void SetCounterCraftedItem(int count)
  {
    txtCounterCraftedItem.text = count + "/" + modelCollection.GetItemCraftedCount();
  }

  /// <summary>
  /// Opens on strip slot 0 with the list scrolled to the top. The gold panel's parent is saved
  /// first so HideEnd can put it back.
  /// </summary>
  public void Show()
  {
    DebugTrace("Show");
    if (!isShown)
    {
      Activate(true);
      parentPnlGoldKey = pnlGoldKey.transform.parent;
      pnlGoldKey.transform.SetParent(gameObject.transform, false);
      indexSelectedCollection = 0;
      indexSelectedCrafted = 0;
      currentMode = SelectMode.crafted_item;
      Select();
      trContentItems.localPosition = Vector3.zero;
      mainAnimator.SetBool("show", true);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }

  /// <summary>
  /// Refreshes PanelCollection's marker and pops the key table. The dialog stays active until
  /// HideEnd.
  /// </summary>
  public void Hide()
  {
    mainAnimator.SetBool("show", false);
    pnlCollection.UpdateMarker();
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

  /// <summary>
  /// Up from list row 0 switches to the strip. Down from the strip enters the list at
  /// indexSelectedCollection without moving. In the list a move stops at either end, and a crafted
  /// row is skipped by repeating the same move: Down from row 1 with row 2 crafted lands on row 3.
  /// The strip clamps rather than wraps.
  /// </summary>
  private void Select(int direction_x = 0, int direction_y = 0)
  {
    int oldDirectionY = direction_y;
    if (direction_y == -1 && indexSelectedCollection == 0)
    {
      currentMode = SelectMode.crafted_item;
    }
    else
    if (direction_y == 1 && currentMode == SelectMode.crafted_item)
    {
      currentMode = SelectMode.collected_item;
      direction_y = 0;
    }
    switch (currentMode)
    {
      case SelectMode.collected_item:
        {
          int newIndex = indexSelectedCollection + direction_y;
          if (newIndex < 0 || newIndex > modelCollection.GetItemCraftedCount() - 1)
          {
            return;
          }
          indexSelectedCollection = newIndex;
          if (modelCollection.IsItemCrafted(newIndex) && oldDirectionY != 0)
          {
            Select(0, oldDirectionY);
            return;
          }
          GameObject objPosRef = trContentItems.Find("items_slot_" + newIndex + "/btn_slot_craft").gameObject;
          SetSelectedFrame(objPosRef);
          SetFocusSlotCollect(newIndex);
        }
        break;
      case SelectMode.crafted_item:
        {
          indexSelectedCrafted = indexSelectedCrafted + direction_x;
          if (indexSelectedCrafted < 0)
          {
            indexSelectedCrafted = 0;
          }
          else
          if (indexSelectedCrafted > modelCollection.GetItemCraftedCount() - 1)
          {
            indexSelectedCrafted = modelCollection.GetItemCraftedCount() - 1;
          }
          GameObject objPosRef = trContentCrafted.Find("items_craft_slot_" + indexSelectedCrafted + "/spr_slot_item_icon").gameObject;
          SetSelectedFrame(objPosRef);
          SetFocusSlotCrafted(indexSelectedCrafted);
        }
        break;
    }
  }

  /// <summary>
  /// Parents the frame to the target and copies its size, so the frame scrolls along with the slot.
  /// </summary>
  private void SetSelectedFrame(GameObject obj_selected)
  {
    objFrameSelected.transform.SetParent(obj_selected.transform, false);
    objFrameSelected.transform.localPosition = Vector3.zero;
    objFrameSelected.GetComponent<RectTransform>().sizeDelta = new Vector2(obj_selected.GetComponent<RectTransform>().sizeDelta.x, obj_selected.GetComponent<RectTransform>().sizeDelta.y);
  }

  private void SelectLeft()
  {
    if (currentMode == SelectMode.crafted_item)
    {
      Select(-1);
    }
  }

  private void SelectRight()
  {
    if (currentMode == SelectMode.crafted_item)
    {
      Select(1);
    }
  }

  private void SelectUp()
  {
    Select(0, -1);
  }

  private void SelectDown()
  {
    Select(0, 1);
  }

  /// <summary>
  /// Calls onClick directly on the frame's parent, so listeners run without a pointer event. A
  /// strip icon reacts only if it carries a Button.
  /// </summary>
  private void RunSelectedFunction()
  {
    GameObject objActiveRow = objFrameSelected.transform.parent.gameObject;
    Button buttonRow = objActiveRow.GetComponent<Button>();
    if (buttonRow != null)
    {
      buttonRow.onClick.Invoke();
    }
  }
}
