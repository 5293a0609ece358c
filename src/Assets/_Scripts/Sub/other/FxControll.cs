/*
 * A particle effect that destroys its object three seconds after being enabled. Its helpers
 * recolor its particle systems and scale the lifetimes of its four directional systems. Keys Z, X,
 * C, V, B and N recolor it to six element colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxControll : MonoBehaviour 
{
	public List<ParticleSystem> allparticles;
	public ParticleSystem right;
	public ParticleSystem left;
	public ParticleSystem top;
	public ParticleSystem down;

	public void OnEnable()
	{
		Destroy(gameObject,3);
	}

	public void ChangeColor(Color32 color)
	{
		foreach (ParticleSystem p in allparticles)
		{
			// Only the RGB comes from color, and each system keeps its own alpha, scaled from 0–1
			// to a byte. A single-color start keeps one alpha; any other mode becomes a two-color
			// gradient that keeps the min and max alphas.
			if (p.main.startColor.mode == ParticleSystemGradientMode.Color)
				p.startColor = new Color32 (color.r, color.g, color.b, (byte)(p.startColor.a * 255));
			else
			{
				var main = p.main;
				main.startColor = new ParticleSystem.MinMaxGradient
						(new Color32 (color.r, color.g, color.b,(byte)(main.startColor.colorMin.a * 255))
						,new Color32 (color.r, color.g, color.b,(byte)(main.startColor.colorMax.a * 255)));
			}
		}
	}



	public void ChangeTime(int r,int l, int t,int d)
	{
		// Each assigned system gets a lifetime of count × constant / 8, e.g. constant 1 and r = 4
		// give 0.5. Null systems are skipped. A second call scales from the already changed value.
		var main = new ParticleSystem.MainModule();
		if (right != null)
		{
			main = right.main;
			main.startLifetime = new ParticleSystem.MinMaxCurve(r* (main.startLifetime.constant/8));
		}
		if (left != null)
		{
			main = left.main;
			main.startLifetime = new ParticleSystem.MinMaxCurve(l* (main.startLifetime.constant/8));
		}

		if (top != null)
		{
			main = top.main;
			main.startLifetime = new ParticleSystem.MinMaxCurve(t* (main.startLifetime.constant/8));
		}
		if (down != null)
		{
			main = down.main;
			main.startLifetime = new ParticleSystem.MinMaxCurve(d* (main.startLifetime.constant/8));
		}
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Z))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Blue));
		}
		if (Input.GetKeyDown(KeyCode.X))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Green));
		}
		if (Input.GetKeyDown(KeyCode.C))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Orange));
		}
		if (Input.GetKeyDown(KeyCode.V))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Purple));
		}
		if (Input.GetKeyDown(KeyCode.B))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Red));
		}
		if (Input.GetKeyDown(KeyCode.N))
		{
			ChangeColor(Help.getScoreColor(ElementColor.Yellow));
		}
	}
}
