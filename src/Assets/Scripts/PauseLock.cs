/*
 * Shows a lock overlay while the application is paused and hides it 0.1 s after resuming; Start
 * makes sure it begins hidden.
 */
using UnityEngine;

public class PauseLock : MonoBehaviour {
	public GameObject objLock;

	// Use this for initialization
	void Start () {
		Unlock ();
	}

	void OnApplicationPause(bool is_pause) {
		if (is_pause) {
			Lock ();
		} else {
			Invoke ("Unlock", 0.1f);
		}
	}

	private void Lock(){
		objLock.SetActive (true);
	}

	private void Unlock(){
		objLock.SetActive (false);
	}

}
