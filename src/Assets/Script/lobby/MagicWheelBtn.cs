/*
 * Re-enables the linked magic wheel button when DailyReset is called.
 */
using UnityEngine;

public class MagicWheelBtn : MonoBehaviour
{
	public GameObject magicWheelBtn;

	public void DailyReset()
	{
		magicWheelBtn.SetActive(true);
	}

}
