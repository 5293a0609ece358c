/*
 * Switches between the game and waiting music sources, and every frame sets volumes from the music
 * and sound flags in GlobalConfig.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController main;

    public AudioSource game;
    public AudioSource wait;
    public AudioSource audioSource;

    public List<AudioClip> sounds;

    private void Start()
    {
        // main stays null until this object's Start has run.
        main = this;
    }

    public void StartGame()
    {
        game.enabled = true;
        wait.enabled = false;
    }

    public void StartWait()
    {
        game.enabled = false;
        if (GlobalConfig.sound)
        {
            wait.volume = 1;
        }
        else
        {
            wait.volume = 0;
        }
            wait.enabled = true;
    }

    public void EndWait()
    {
        game.enabled = false;
        wait.enabled = false;
    }

    public void Init(int n)
    {
        // Each call adds a new AudioSource for clip n and destroys it after the clip's length; it
        // starts at volume 0, and Volume raises it on the next Update if sound is on.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = sounds[n];

        audioSource.volume = 0;
        audioSource.Play();
        Destroy(audioSource, sounds[n].length);

    }

    public void Volume()
    {
        if (GlobalConfig.music)
        {
            game.volume = 1;
        }
        else
        {
            game.volume = 0;
        }

        // Every source other than game follows the sound flag, including wait and the temporary
        // clip sources.
        foreach (AudioSource source in this.GetComponents<AudioSource>())
        {
            if (source != game)
            {
                if (GlobalConfig.sound)
                {
                    source.volume = 1;
                }
                else
                {
                    source.volume = 0;
                }
            }
        }
    }

    public void Update()
    {
        Volume();
    }
}
