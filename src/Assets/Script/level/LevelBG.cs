/*
 * Shows texture n-1 from bgs on main, for n below 9.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelBG : MonoBehaviour
{

	public List<Texture> bgs;
	
	public UITexture main;
	
	public void Refresh(int n)
	{
		if(n < 9){
			main.mainTexture = bgs[n-1];
		}
	}
}
