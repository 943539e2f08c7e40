/*
 * Displays the gold key count and can animate a change one key at a time: UpdateCountAnimated
 * stores a pending difference, then UpdateStep adds one to the shown count, replays the animator
 * trigger and sound, and schedules itself again until the difference reaches zero. A call made
 * while an animation runs folds its difference into the running one instead of starting a second
 * chain.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelGoldkey : MonoBehaviour {
	public Text goldkeyCount;

	private ModelGoldkey modelGoldkey;
	private Animator mainAnimator;
	private int currentCount;
	private int diffCount;
	private Text alienCounter;
	private float timeStep;
	private bool isUpdatedState;



	// Use this for initialization
	void Start () {
		modelGoldkey = GameObject.Find ("model_goldkey").GetComponent<ModelGoldkey> ();
		mainAnimator = gameObject.GetComponent<Animator> ();
		LoadCount ();
	}


	public void UpdateCount(int goldkey_count){
		currentCount = goldkey_count;
		goldkeyCount.text = goldkey_count.ToString();
	}


	public void LoadCount(){
		UpdateCount (modelGoldkey.GetCount ());
	}
	 		

	public void UpdateCountAnimated(int diff, Text counter=null, float time_step=0.3f, float delay=0.5f){
		if (isUpdatedState) {
			// Merging: shown 5 with 3 still pending plus a new diff of 2 gives 5+3+2-1=9 with one
			// step left, so the next step lands on 10, the same total.
			currentCount = currentCount + diffCount + diff - 1;
			diffCount = 1;

			if (alienCounter != null) { // strange behaviour was observed
				alienCounter.text = "0"; // need to be sure, that alienCounter equal 0
			}
			alienCounter = counter;
			timeStep = time_step;
			return;
		}
		diffCount = diff;
		alienCounter = counter;
		timeStep = time_step;
		isUpdatedState = true;
		Invoke ("UpdateStep", delay);
	}


	private void UpdateStep(){
		currentCount++;
		diffCount--;
		goldkeyCount.text = currentCount.ToString ();
		if (alienCounter != null) {
			alienCounter.text = diffCount.ToString ();
		}

		mainAnimator.Play ("Static");
		mainAnimator.SetTrigger ("update");

		AudioSource soundFx= GameObject.Find ("aud_get_key").GetComponent<AudioSource> ();
		soundFx.Play ();

		if (diffCount > 0) {
			Invoke ("UpdateStep", timeStep);
		} else {
			isUpdatedState = false;
		}
	}

}
