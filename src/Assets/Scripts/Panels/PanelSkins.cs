/*
 * Shows the skins panel only when the player's highest reached level is 5 or more; here the check
 * includes 5 itself.
 */
using UnityEngine;

public class PanelSkins : MonoBehaviour {
	const int level_unlock = 5;

	public GameObject objActive;

	private LevelXmlParser levelData;

	// Use this for initialization
	void Start () {
		levelData = GameObject.Find ("obj_global").GetComponent<LevelXmlParser> ();
		UpdateState ();
	}

	public void UpdateState(){
		if (levelData.playerMaxLevel >= level_unlock) {
			objActive.SetActive (true);
		} else {
			objActive.SetActive (false);
		}
	}
}
