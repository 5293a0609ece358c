using UnityEngine;

public class DonateShopPopUp : PopUp
{
	/// <summary>
	/// Opening the shop through Init shows it at once.
	/// </summary>
	public void Init(PopUp from)
	{
		Show();
	}
}
