/*
 * Lists, in a UIPopupList, the loaded levels whose chapter and level match the editor's fields.
 * Picking an entry loads every level with that name.
 */
using System.Collections.Generic;using UnityEngine;using System.Collections;public class LevelConstructorLoadSelection : MonoBehaviour
{	
	private UIPopupList mList;	
	public LevelConstructor levelConstructor;	
	void Awake ()	{		
		mList = GetComponent<UIPopupList>();		
		Refresh();	
	}	
	void Start ()	{		
		EventDelegate.Add(mList.onChange, delegate() {			
			Select(UIPopupList.current.value);		});	
	}	
	public void Refresh ()	{		
		if (mList != null)		{			
		mList.Clear();			
			for (int i = 0; i < levelConstructor.levels.Count; i++)			{				
				if(levelConstructor.levels[i].chapter == levelConstructor.chapter && levelConstructor.levels[i].level == levelConstructor.level)				{	   
					mList.items.Add(levelConstructor.levels[i].name.ToString());				}			}		}	
	}	
	public void Select (string str)	{				
		// Load yields before it replaces levels. The loop below therefore still searches the
		// existing list.
		StartCoroutine(levelConstructor.Load());				
		for (int i = 0; i < levelConstructor.levels.Count; i++)		{						
			if(levelConstructor.levels[i].name.ToString() == str)
			{
				levelConstructor.LoadLevel(levelConstructor.levels[i]);
			}			
		}			
	}}
