using UnityEngine;

public class PlayBurst : MonoBehaviour
{
	public static PlayBurst PlBurst;
	public ParticleSystem burst;

	public void Awake()
	{
		PlBurst = this;
	}

	public void PlayBrst(Vector3 position)
	{
		transform.position = position;
		burst.Play();
	}
}
