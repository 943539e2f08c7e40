/*
 * Shows a scrolling credits list. Rows are read from the text source until the first empty one, at
 * most 50, and laid out top-down from a sample object. Once ShowEnd starts the motion, the list
 * scrolls upward each frame. Hide fades all rows and starts the hide animation, and HideEnd resets
 * position and alpha and then deactivates. While shown, Enter, Cancel and Use close the dialog;
 * holding Jump sets the scroll speed to 30, and releasing it sets 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogCredits : MonoBehaviour {
  private const float maxCountRows = 50f;
  public RectTransform allRows;
  public GameObject rowSample;
  public Vector2 beginPosition;
  public int titleSize = 30; public float titleDeltaY = 92f; public Color titleColor = Color.white;
  public int Size = 26; public float deltaY = 64f; public Color Color = Color.white;
  public float speedAnim = 10f;
  private List<string> textList = new List<string>();
  /// <summary>
  /// Alpha removed from every row each frame while fading; about 20 frames take a row from 1 to 0.
  /// </summary>
  private Color deltaAlp = new Color(0, 0, 0, 0.05f);
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();
  private GameXmlParser allTexts; private InputController inputController;
  private GameObject objActive; private Animator mainAnimator;
  private bool isShown = false; private bool isMoved = false; private bool isHideAlp = false;

  void Start() {
    mainAnimator = gameObject.GetComponent<Animator>();
    allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    objActive = GameObject.Find(gameObject.name + "_active");
    Init();
    Activate(false); }

  void Update() {
    if (isMoved) ChangePositionTexts();
    if (isHideAlp) AnimHideAlp();
  }

  public void Show() {
    if (!isShown) {
      Activate(true);
      mainAnimator.SetBool("show", true);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }
  public void ShowEnd() { isMoved = true; }
  public void Hide() {
    isHideAlp = true;
    mainAnimator.SetBool("show", false);
    inputController.RemoveFunctionCurrent(); }
  public void HideEnd() { isMoved = false; isHideAlp = false; SetDefaultTexts(); Activate(false); }

  private void Init() {
    GetAllTexts();
    float posY = beginPosition.y;
    for (int i = 0; i < textList.Count; i++) {
      GameObject txt = Instantiate(rowSample);
      txt.name = "txt_credits_row_" + i;
      txt.transform.SetParent(allRows.transform, false);
      string newTxt = textList[i];
      Text txtText = txt.GetComponent<Text>();
      // Rows containing [Title] lose the marker and get the title style and gap. posY drops before
      // each row is placed, so the first row sits one gap below beginPosition. For example,
      // starting from y 0, a title lands at −92 and a following normal row at −156.
      if (newTxt.Contains("[Title]")) {
        newTxt = newTxt.Replace("[Title]", string.Empty);
        txtText.color = titleColor;
        txtText.fontSize = titleSize;
        posY = posY - titleDeltaY;
      } else {
        txtText.color = Color;
        txtText.fontSize = Size;
        posY = posY - deltaY; }
      txt.transform.localPosition = new Vector3(beginPosition.x, posY, 0);
      txtText.text = newTxt;
      // Only the last row gets a trigger collider, so a trigger handler such as
      // DialogCreditsCollision can restart the credits.
      if (i == textList.Count - 1) {
        txt.AddComponent<BoxCollider2D>();
        txt.GetComponent<BoxCollider2D>().isTrigger = true;
      }
    }
    rowSample.SetActive(false);
    funcDown.Add("Enter", Hide); funcDown.Add("Cancel", Hide); funcDown.Add("Use", Hide);
    funcDown.Add("Jump", SpeedAnimDown); funcUp.Add("Jump", SpeedAnimUp);
  }
  private void GetAllTexts() {
    // Row ids are 1-based, and reading stops at the first empty string.
    for (int i = 0; i < maxCountRows; i++) {
      string str = allTexts.GetRowText("str_credits_row_" + (i + 1));
      if (str != string.Empty) textList.Add(str);
      else break;
    }
  }
  private void ChangePositionTexts() {
    // The list moves up by speedAnim × 10 units per second; at 10 that is 100 units/s.
    float y = allRows.GetComponent<RectTransform>().anchoredPosition.y + speedAnim * Time.deltaTime * 10f;
    allRows.GetComponent<RectTransform>().anchoredPosition = new Vector2(allRows.transform.localPosition.x, y);
  }
  private void AnimHideAlp() {
    for (int i = 0; i < textList.Count; i++) {
      // Rows are looked up by name on every call, so their names must stay unique.
      Text txtText = GameObject.Find("txt_credits_row_" + i).GetComponent<Text>();
      txtText.color = txtText.color - deltaAlp;
    }
  }
  /// <summary>
  /// Returns the list to its start and restores full alpha. It is public so the collision handler
  /// can restart the scroll.
  /// </summary>
  public void SetDefaultTexts() {
    allRows.GetComponent<RectTransform>().anchoredPosition = new Vector2(allRows.transform.localPosition.x, 0);
    for (int i = 0; i < textList.Count; i++) {
      Text txtText = GameObject.Find("txt_credits_row_" + i).GetComponent<Text>();
      Color newColor = txtText.color; newColor.a = 1f;
      txtText.color = newColor;
    }
  }

  private void SpeedAnimUp() { speedAnim = 10f; }
  private void SpeedAnimDown() { speedAnim = 30f; }
  private void Activate(bool active) { objActive.SetActive(active); isShown = active; }
}
