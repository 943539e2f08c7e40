/*
 * Keeps the music and effect volumes: it loads both from the level model's settings with 0.8 as
 * default and applies each to the sound objects tagged with that category. The values are written
 * back only when Save is called.
 */
using UnityEngine;

public class ModelAudio : MonoBehaviour {

	private ModelLevel modelLevel;
	private GameObject allSounds;
	private float musikValue;
	private float soundValue;

	public string musikName = "musik";
	public string soundName = "sound";

	// Use this for initialization
	void Start () 
	{
		modelLevel = GameObject.Find ("model_level").GetComponent<ModelLevel> ();
		allSounds = GameObject.Find ("obj_sounds");
		UpdateValue ();
		Change (musikName, musikValue);
		Change (soundName, soundValue);
	}
	
	//Change volume sound besdets "category"
	public void Change(string category, float value)
	{
		AudioSource [] sounds = allSounds.GetComponentsInChildren<AudioSource> ();
		foreach (AudioSource sound in sounds)
		{
			// Only active sources are collected, since GetComponentsInChildren is called without
			// includeInactive.
			if (sound.gameObject.tag == category)
			{
				sound.volume = value;
			}
		}

		if (category == musikName)
		{
			musikValue = value;
		}
		else if (category == soundName)
		{
			soundValue = value;
		}
	}

	public float GetValue(string category)
	{
		if (category == musikName)
		{
			return musikValue;
		}
		else if (category == soundName)
		{
			return soundValue;
		}
		// An unknown category reads as 0.
		return 0f;
	}

	void UpdateValue()
	{
		musikValue = modelLevel.GetValue ("settings", musikName, 0.8f);
		soundValue = modelLevel.GetValue ("settings", soundName, 0.8f);
	}
		
	public void Save()
	{
		modelLevel.UpdateValue ("settings", musikName, musikValue);
		modelLevel.UpdateValue ("settings", soundName, soundValue);
	}
}
