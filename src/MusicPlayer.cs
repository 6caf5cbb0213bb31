/*
 * Keeps the music AudioSource alive across scene loads and matches its playback to the game's
 * sound setting. RefreshState rereads the setting and plays or pauses to match, and Play refuses
 * while sound is off.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	private AudioSource audioSrc;
	private bool canOn = true;
	
	protected void Start ()
	{
		audioSrc = GetComponent<AudioSource>();
		
		RefreshState();
		
		// don't destroy when changing scene
		DontDestroyOnLoad(this);
	}
	public void RefreshState()
	{
		canOn = GameManager.GetInstance().GetSoundOn();
		
		// either refreshes the state of the sound
		if(audioSrc.isPlaying != canOn)
		{
			if(canOn)	Play();
			else		Pause();
		}
	}
	
	public void Play()
	{
		if(!canOn)
			return;
			
		if(!audioSrc.isPlaying)
			audioSrc.Play();
	}
	public void Pause()
	{
		if(audioSrc.isPlaying)
			audioSrc.Pause();
	}
}
