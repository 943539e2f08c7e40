/*
 * Each method starts playback of one of the two assigned audio sources.
 */
using UnityEngine;

public class LogoBonesAnims : MonoBehaviour
{
	public AudioSource sound;
	public AudioSource theme;
	
	void SoundFxStart()
	{
		sound.Play();
	}
	
	void ThemeStart()
	{
		theme.Play();	
	}
}
