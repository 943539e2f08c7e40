/*
 * At start, sets the level label to a text row from the game XML parser followed by the game
 * controller's current level number.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelLevel : MonoBehaviour {
	public Text txtLevel;

	private GameController gameController;
	private GameXmlParser allTexts;

	// Use this for initialization
	void Start () {
		gameController = GameObject.Find ("obj_common").GetComponent<GameController>();
		allTexts = GameObject.Find ("obj_common").GetComponent<GameXmlParser>();

		txtLevel.text = allTexts.GetRowText ("str_panel_level_level") + gameController.currentLevel.ToString ();
	}

}
