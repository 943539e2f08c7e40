/*
 * Fills a progress bar while the scene named by GlobalManager.sceneLoad loads asynchronously. The
 * bar starts at a random value and then covers the rest of the range.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {
	public Image progressFill;
	public Text	 progressPercent;
	public Animator mainAnimator;

	private GlobalManager objGlobal;
	private AsyncOperation async;
	private float beginProgress;

	void Start()
	{
		objGlobal 		 = GameObject.Find("obj_global").GetComponent<GlobalManager>();
	
		mainAnimator.SetBool("walk", true);
		
		// The int overload of Random.Range returns 40 to 59, so the bar starts somewhere in that
		// range.
		beginProgress = Mathf.CeilToInt(Random.Range(40, 60));
		SetProgressBar(beginProgress);
		
		// StartCoroutine runs StartLevel up to its first yield right away, so async is set before
		// the first Update.
		StartCoroutine("StartLevel");
	}

	void Update()
	{
		// Example: with a start of 50 and async.progress at 0.5, the bar shows 50 + 0.5 × 50 = 75.
		int curProgress = Mathf.CeilToInt(beginProgress + async.progress * (100.0f - beginProgress));
		SetProgressBar(curProgress);
	}

	private void SetProgressBar(float progress)
	{
		progressFill.fillAmount = progress / 100f;
		progressPercent.text = progress + "%";
	}

	IEnumerator StartLevel()
	{
		async = SceneManager.LoadSceneAsync(objGlobal.sceneLoad);
		yield return async;
	}
}
