/*
 * Restarts the credits scroll when a 2D trigger is entered.
 */
using UnityEngine;

public class DialogCreditsCollision : MonoBehaviour {
  public DialogCredits dlgCredits;

  private void OnTriggerEnter2D(Collider2D col) { dlgCredits.SetDefaultTexts(); }
}
