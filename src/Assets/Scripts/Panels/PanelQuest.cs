/*
 * Shows the quest panel once the player's highest level exceeds 1 and then lights a marker if the
 * quest model reports new or completed quests; UpdateState fetches that model, so UpdateMarker
 * must follow it.
 */
using UnityEngine;

public class PanelQuest : MonoBehaviour {
	const int level_unlock = 1;

	public GameObject objActive;
	public GameObject objSing;

	private ModelQuest modelQuest;
	private LevelXmlParser levelData;

	// Use this for initialization
	void Start () {
		levelData = GameObject.Find ("obj_global").GetComponent<LevelXmlParser> ();
		UpdateState ();
	}

	public void UpdateState(){
		if (levelData.playerMaxLevel > level_unlock) {
			objActive.SetActive (true);
			modelQuest = GameObject.Find ("model_quest").GetComponent<ModelQuest> ();
			UpdateMarker ();
		} else {
			objActive.SetActive (false);
		}
	}

	public void UpdateMarker(){
		if (modelQuest.IsHaveNew () || modelQuest.IsHaveCompleted ()) {
			objSing.SetActive (true);
		} else {
			objSing.SetActive (false);
		}
	}
}
