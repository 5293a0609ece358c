using UnityEngine;

public class LosePopUp : PopUp
{
	public void Init()
	{
		GlobalConfig.MinusLife();
		ClearShow();
	}
}
