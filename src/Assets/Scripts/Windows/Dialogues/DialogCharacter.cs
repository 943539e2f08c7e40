/*
 * Shows a queue of character phrases one at a time. Each Show takes the first CharacterData from
 * the list, turns on only the matching portrait and fills the text from GameXmlParser. HideEnd
 * calls Show again while entries remain, and Enter, Jump and Cancel all close the current phrase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class DialogCharacter : MonoBehaviour
{
  public GameObject objActive;
  public Text txtPhrase;
  public int phraseCount;
  public List<GameObject> allObjCharacters;

  private Animator mainAnimator;
  private bool isShown;
  private InputController inputController;
  private GameXmlParser allTexts;
  private List<CharacterData> currentPhraseData;
  private Dictionary<string, Action> funcDown = new Dictionary<string, Action>();
  private Dictionary<string, Action> funcUp = new Dictionary<string, Action>();

  public void DebugTrace(string message)
  {
  }

  void Start()
  {
    DebugTrace("Start ");
    allTexts = GameObject.Find("obj_common").GetComponent<GameXmlParser>();
    inputController = GameObject.Find("model_input").GetComponent<InputController>();
    mainAnimator = gameObject.GetComponent<Animator>();
    gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gameObject.GetComponent<RectTransform>().localPosition.x, 0);
    Activate(false);
    funcDown.Add("Enter", Hide);
    funcDown.Add("Jump", Hide);
    funcDown.Add("Cancel", Hide);
  }

  /// <summary>
  /// Removes the shown entry from the passed list itself, so the caller's list shrinks.
  /// numberCharacter is 1-based: 2 activates allObjCharacters[1], and a value out of range leaves
  /// every portrait off.
  /// </summary>
  public void Show(List<CharacterData> all_phrase)
  {
    DebugTrace("Show");
    if (!isShown)
    {
      Activate(true);
      currentPhraseData = all_phrase;

      CharacterData currentPhrase = currentPhraseData[0];
      currentPhraseData.RemoveAt(0);
      for (int i = 0; i < allObjCharacters.Count; i++)
      {
        if (i == (currentPhrase.numberCharacter - 1))
        {
          allObjCharacters[i].SetActive(true);
        }
        else
        {
          allObjCharacters[i].SetActive(false);
        }
      }
      string text;
      if (currentPhrase.textId == string.Empty)
      {
        // An empty textId picks a random generic phrase. Random.Range with ints excludes the upper
        // bound, so the suffix runs from 1 to phraseCount.
        text = allTexts.GetRowText("int_dlg_character_phrase_" + UnityEngine.Random.Range(1, phraseCount + 1));
      }
      else
      {
        text = allTexts.GetRowText("int_dlg_character_" + currentPhrase.textId);
      }
      txtPhrase.text = text;

      mainAnimator.SetBool("show", true);
      inputController.AddFunctionCurrent(funcDown, funcUp);
    }
  }

  public void Hide()
  {
    mainAnimator.SetBool("show", false);
    inputController.RemoveFunctionCurrent();
  }

  /// <summary>
  /// The next phrase can only open after Activate(false) clears isShown, because Show ignores calls
  /// while shown.
  /// </summary>
  public void HideEnd()
  {
    Activate(false);

    if (currentPhraseData.Count > 0)
    {
      Show(currentPhraseData);
    }
  }

  private void Activate(bool active)
  {
    objActive.SetActive(active);

    isShown = active;
  }
}
