/*
 * Shows the collection panel only after the player's highest reached level passes 2, then lights a
 * marker when the collection model's IsHaveFullItem check is true; UpdateState fetches that model,
 * so UpdateMarker must come after it.
 */
using UnityEngine;

public class PanelCollection : MonoBehaviour {
	const int level_unlock = 2;

	public GameObject objActive;
	public GameObject objSing;

	private ModelCollection modelCollection;
	private LevelXmlParser levelData;

	// Use this for initialization
	void Start () {
		levelData = GameObject.Find ("obj_global").GetComponent<LevelXmlParser> ();
		UpdateState ();
	}

	public void UpdateState(){
		// Strictly greater, so a max level of 2 keeps the panel hidden and 3 shows it.
		if (levelData.playerMaxLevel > level_unlock) {
			objActive.SetActive (true);
			modelCollection = GameObject.Find ("model_collection").GetComponent<ModelCollection> ();
			UpdateMarker ();
		} else {
			objActive.SetActive (false);
		}
	}

	public void UpdateMarker(){
		if (modelCollection.IsHaveFullItem ()) {
			objSing.SetActive (true);
		} else {
			objSing.SetActive (false);
		}
	}

}
