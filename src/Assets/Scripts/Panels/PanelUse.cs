/*
 * Sets the indicator image to white at full opacity when active and at 0.3 alpha otherwise.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelUse : MonoBehaviour {
	public Image imageIndicator;

	private Color colorActive = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	private Color colorNotActive = new Color (1f, 1f, 1f, 0.3f);


	public void SetActive(bool active) {
		if (active) {
			imageIndicator.color = colorActive;
		} else {
			imageIndicator.color = colorNotActive;
		}
	}
		

}
