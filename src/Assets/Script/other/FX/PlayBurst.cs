/*
 * Moves one particle burst, reachable through the static main, to a point and plays it there.
 */
using UnityEngine;

public class PlayBurst : MonoBehaviour
{
	public static PlayBurst main;
	public ParticleSystem burst;

	public void Awake()
	{
		main = this;
	}

	public void Play(Vector3 position)
	{
		transform.position = position;
		burst.Play();
	}
}
