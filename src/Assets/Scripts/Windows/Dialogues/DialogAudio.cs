/*
 * Runs the audio settings dialog, with one volume scrollbar for each of the two categories held by
 * ModelAudio, driven by the mouse or by keys routed through InputController. Show pushes this
 * dialog's key table onto the input controller, and Hide saves the model and pops the table. Keys
 * move a highlight frame across mainRows, and Left and Right nudge the selected row's category. A
 * change to the sound category plays a sample jump sound so the new level can be heard.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class DialogAudio : MonoBehaviour
{
  /// <summary>
  /// Step per Left or Right press. Unity's Scrollbar keeps its value within 0..1, so about ten
  /// presses span the whole range.
  /// </summary>
  private const float deltaChangeValue = 0.1f;

  /// <summary>
  /// Row 0 has no category. Rows 1 and 2 map to categoryList entries 0 and 1.
  /// </summary>
  public List<GameObject> mainRows;
  public GameObject objRowSelected;

  private InputController inputController;
  private GameObject objActive;
  private Animator mainAnimator;
  private bool isShown;
  private bool isChanged;
  private bool isChangedOnKey;
  /// <summary>
  /// Filled in Start in the order sound, then music. This order must match mainRows from index 1
  /// on.
  /// </summary>
  private List<string> categoryList = new List<string>();
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

  private ModelAudio modelAudio;

  private int numberSelectedRow;

  void Start()
  {
    mainAnimator = gameObject.GetComponent<Animator>();
    modelAudio = GameObject.Find("model_audio").GetComponent<ModelAudio>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    UpdateScrollbar(modelAudio.soundName);
    UpdateScrollbar(modelAudio.musikName);
    categoryList.Add(modelAudio.soundName);
    categoryList.Add(modelAudio.musikName);

    funcDown.Add("Up", SelectUp);
    funcDown.Add("Down", SelectDown);
    funcDown.Add("Left", ChangeCurrentValueDown);
    funcDown.Add("Right", ChangeCurrentValueUp);
    funcDown.Add("Enter", RunSelectedFunction);
    funcDown.Add("Jump", RunSelectedFunction);

    funcDown.Add("Cancel", Hide);
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);

    objActive = GameObject.Find(gameObject.name + "_active");
    Activate(false);
  }

  /// <summary>
  /// The isShown guard stops a second call from pushing the key table twice. The selection resets
  /// to row 0 each time.
  /// </summary>
  public void Show()
  {
    if (!isShown)
    {
      Activate(true);
      mainAnimator.SetBool("show", true);
      numberSelectedRow = 0;
      Select(0);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }

  /// <summary>
  /// Only starts the closing animation. isShown stays true until HideEnd runs Activate(false).
  /// </summary>
  public void Hide()
  {
    mainAnimator.SetBool("show", false);
    modelAudio.Save();
    inputController.RemoveFunctionCurrent();
  }

  public void HideEnd()
  {
    Activate(false);
  }

  public void ChangeScrollbar(string category)
  {
    float newValue = GameObject.Find("scr_audio_" + category).GetComponent<Scrollbar>().value;
    modelAudio.Change(category, newValue);
    if (category == modelAudio.soundName)
    {
      isChanged = true;
    }
  }

  /// <summary>
  /// &amp;&amp; binds tighter than ||, so a key change plays on the next GUI event, while a
  /// scrollbar change waits for MouseUp. Both flags are cleared so the sample plays once per
  /// change.
  /// </summary>
  void OnGUI()
  {
    if (isShown && isChanged || isChangedOnKey)
    {
      Event currentEvent = Event.current;
      if (currentEvent.rawType == EventType.MouseUp || isChangedOnKey)
      {
        isChanged = false;
        isChangedOnKey = false;
        AudioSource audioClip = GameObject.Find("aud_jump").GetComponent<AudioSource>();
        audioClip.Play();
      }
    }
  }

  public void UpdateScrollbar(string category)
  {
    float newValue = modelAudio.GetValue(category);
    GameObject scrollbar = GameObject.Find("scr_audio_" + category);
    if (scrollbar != null)
    {
      scrollbar.GetComponent<Scrollbar>().value = newValue;
    }
  }

  private void Activate(bool active)
  {
    objActive.SetActive(active);

    isShown = active;
  }

  /// <summary>
  /// Wraps at both ends. With 3 rows, Up from row 0 gives -1 and wraps to row 2. The frame is then
  /// moved onto the row and made 10 units larger each way.
  /// </summary>
  private void Select(int direction)
  {
    numberSelectedRow += direction;
    if (numberSelectedRow < 0)
    {
      numberSelectedRow = mainRows.Count - 1;
    }
    else
    if (numberSelectedRow > (mainRows.Count - 1))
    {
      numberSelectedRow = 0;
    }
    GameObject selectedRow = mainRows[numberSelectedRow];
    objRowSelected.transform.position = selectedRow.transform.position;
    objRowSelected.GetComponent<RectTransform>().sizeDelta = selectedRow.GetComponent<RectTransform>().sizeDelta + new Vector2(10, 10);
  }

  /// <summary>
  /// Callers skip row 0, so numberSelectedRow - 1 indexes categoryList. The value is read back
  /// after the addition, so the model gets the clamped value.
  /// </summary>
  private void ChangeCurrentValue(float delta)
  {
    string category = categoryList[numberSelectedRow - 1];
    Scrollbar scrollbar = GameObject.Find("scr_audio_" + category).GetComponent<Scrollbar>();
    scrollbar.value += delta;
    modelAudio.Change(category, scrollbar.value);
    if (category == modelAudio.soundName)
    {
      isChangedOnKey = true;
    }
  }

  /// <summary>
  /// Rows without a Button ignore Enter and Jump.
  /// </summary>
  private void RunSelectedFunction()
  {
    GameObject objActiveRow = mainRows[numberSelectedRow];
    Button buttonRow = objActiveRow.GetComponent<Button>();
    if (buttonRow != null)
    {
      buttonRow.onClick.Invoke();
    }
  }

  private void SelectUp()
  {
    Select(-1);
  }

  private void SelectDown()
  {
    Select(1);
  }

  private void ChangeCurrentValueUp()
  {
    if (numberSelectedRow != 0)
    {
      ChangeCurrentValue(deltaChangeValue);
    }
  }

  private void ChangeCurrentValueDown()
  {
    if (numberSelectedRow != 0)
    {
      ChangeCurrentValue(-deltaChangeValue);
    }
  }
}
