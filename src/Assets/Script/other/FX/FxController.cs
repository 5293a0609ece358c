/*
 * Spawns effect prefab i as a child at grid cell x, y, raised 50 on z, tints it, and passes extra
 * data that depends on the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxController : MonoBehaviour
{
	public List<FxControll> effects;
	
	public void Spawn(int i,int x,int y,Color32 color,List<Element> els = null,int r =0,int l = 0,int t = 0,int d = 0)
	{
		FxControll effect = Instantiate(effects[i]);
		effect.transform.parent = transform;
		effect.transform.localScale = new Vector3(1,1,1);
		effect.transform.localPosition = Help.getLocalPosition(x,y) + new Vector3(0,0,50);
		effect.ChangeColor(color);
		// Prefab 4 receives the element list, and prefabs 2 and 7 to 10 receive the four direction
		// lengths.
		if (i == 4)
		{
			Spawner script = effect.GetComponent<Spawner>();
			script.Init(els);
		}
		if (i == 2 || i == 7 || i == 8 || i == 9 || i == 10)
		{
			effect.ChangeTime(r,l,t,d);
		}
	}

}
