/*
 * Edits one task of a LevelConstructor through two popup lists and a count input. Enabling fills
 * the first list with every WinRule name. Picking a rule stores it, writes currentTask back into
 * levelConstructor.tasks at index, shows or hides the count and second-choice widgets, and refills
 * the second list with colors or match shapes. UpdateTaskVision goes the other way and loads
 * tasks[index] into the widgets.
 */
using System;
using UnityEngine;


public class LevelConstructorTask : MonoBehaviour {

	public LevelConstructor levelConstructor;

	public Task currentTask;

	public UIPopupList firstTaskList;
	public UIPopupList secondTaskList;
	public UIInput countInput;

	public GameObject secondTaskGO;
	public GameObject countGO;


	public int index;


	public void OnEnable()
	{
		InitFirstTask ();
	}



	public void InitFirstTask()
	{
		firstTaskList.Clear ();
		firstTaskList.value = currentTask.winRule.ToString ();
		foreach (var item in Enum.GetValues(typeof(WinRule)))
		{
			firstTaskList.items.Add( item.ToString());
		}

	}

	public void SelectFirstTask(string str)
	{
		// An empty selection leaves the rule unchanged; any other string must be a WinRule name,
		// or Enum.Parse throws.
		if (str == string.Empty) return;
		currentTask.winRule =  (WinRule)Enum.Parse (typeof(WinRule),str);

		UpdateTask ();
		if (currentTask.winRule == WinRule.None){
			countGO.SetActive(false);

		}else{
			countGO.SetActive(true);
		}
		if (currentTask.winRule == WinRule.Color || currentTask.winRule == WinRule.SpecialElement){
			secondTaskGO.SetActive(true);
		}else{
			secondTaskGO.SetActive(false);
		}

		InitSecondTask ();


	}

	public void InitSecondTask()
	{

		secondTaskList.Clear ();
		if (currentTask.winRule == WinRule.Color) 
		{
			Array aColor = Enum.GetValues (typeof(ElementColor));
			// Offers six values, positions 2 through 7 of Enum.GetValues, which orders them by
			// underlying value.
			for (int i = 2; i < 8; i++)
			{
				secondTaskList.items.Add(aColor.GetValue(i).ToString ());
			}
			secondTaskList.value = currentTask.elementColor.ToString ();
		}
		if (currentTask.winRule == WinRule.SpecialElement) 
		{
			Array aMatch = Enum.GetValues (typeof(MatchShape));
			for (int i = 2; i < 8; i++)
			{
				secondTaskList.items.Add(aMatch.GetValue(i).ToString ());
			}
			secondTaskList.value = currentTask.matchShape.ToString ();
		}


	}

	public void SelectSecondTask(string str)
	{
		if (str == string.Empty) return;
		// Choosing one kind of target resets the other, so a task carries either a color or a
		// shape.
		if (currentTask.winRule == WinRule.Color) 
		{
			currentTask.elementColor = (ElementColor)Enum.Parse (typeof(ElementColor),str);
			currentTask.matchShape = MatchShape.None;
		}
		if (currentTask.winRule == WinRule.SpecialElement) 
		{
			currentTask.matchShape = (MatchShape)Enum.Parse (typeof(MatchShape),str);
			currentTask.elementColor = ElementColor.None;
		}
		
		UpdateTask ();
	}

	public void InitCount()
	{

	}

	public void ChangeCount(string s)
	{
		if (s != string.Empty) 
		{
			// int.Parse throws on text that is not a whole number.
			currentTask.count = int.Parse (s);
		}
	}

	public void UpdateTask()
	{
		// index must lie within tasks, or this throws.
		levelConstructor.tasks [index] = currentTask;
	}

	public void UpdateTaskVision()
	{
		currentTask = levelConstructor.tasks [index];
		firstTaskList.value = currentTask.winRule.ToString ();
		if (currentTask.winRule == WinRule.Color) 
		{
			secondTaskList.value = currentTask.elementColor.ToString ();
		}
		if (currentTask.winRule == WinRule.SpecialElement) 
		{
			secondTaskList.value = currentTask.matchShape.ToString ();
		}
		countInput.value = currentTask.count.ToString ();
	}



}
