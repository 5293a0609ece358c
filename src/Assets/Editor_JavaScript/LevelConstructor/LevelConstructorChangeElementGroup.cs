using System.Collections;using System.Collections.Generic;using UnityEngine;public class LevelConstructorChangeElementGroup : MonoBehaviour{	public GameObject target;	public UIToggle toggle;	public void OnChange()	{		if(toggle.value)
		{			target.SetActive(true);		}		else
		{			target.SetActive(false);		}	}}
