/*
 * Every frame, sets the AudioSource volume from GlobalConfig.music and the slider from
 * GlobalConfig.sound, each to either full or zero.
 */
using UnityEngine;

public class MainSound : MonoBehaviour
{
	public UISlider music;
	public AudioSource game;

	public void Volume()
	{
		
		if (GlobalConfig.music) 
		{
			game.volume = 1;
		} else 
		{
			game.volume = 0f;
		}

		if (GlobalConfig.sound) 
		{
			music.value = 1;
		} else 
		{
			music.value = 0f;
		}
		
	}

	public void Update(){
		Volume();
	}
	
}
