/*
 * Plays a copy of the particle template at each given element's position, parented under this
 * spawner.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
	public ParticleSystem particle;

	public void Init(List<Element> elements)
	{
		foreach (Element e in elements)
		{
			ParticleSystem p = Instantiate(particle);
			p.transform.parent = transform;
			p.transform.position = e.transform.position;
			p.Play();
		}
	}
}
