/*
 * Stops every coroutine on LevelController.main, calls GlobalConfig.MinusLife, then ClearShow, in
 * that order.
 */
using UnityEngine;

public class LosePopUp : PopUp
{
	public void Init()
	{
		LevelController.main.StopAllCoroutines();
		GlobalConfig.MinusLife();
		ClearShow();
	}
}
