/*
 * In-game shop for buying one booster in packs of 3, 6 or 9 with gold. Init fills the labels and
 * picks the icon and prices for booster ids 0 to 4. Each Buy method checks the connection, charges
 * gold, logs a gold event and grants the boosters; when gold is short it opens the donate shop
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterShopIngamePopUp : PopUp
{
	public DonateShopPopUp donateShopPopUp;
	public HudController hud;
	public UILabel name;
	public UILabel name2;
	public UILabel description;
	public UISprite icon;
	public List<int> prices;
	public UILabel x3price;
	public UILabel x6price;
	public UILabel x9price;
	public int boosterId;
	public EventSender eventSender;

	public void Init(string n, string d, int c)
	{
		Show ();
		name.text = n;
		name2.text = n;
		description.text = d;
		boosterId = c;

		// Prices grow linearly with pack size: booster 0 costs 60, 120 and 180. An id outside 0 to
		// 4 keeps the icon and prices left over from the previous call or the inspector.
		switch (c) 
		{
		case 0:
			icon.spriteName = "icon_swap2";
			prices[0] = 60;
			prices[1] = 120;
			prices[2] = 180;
			break;
		case 1:
			icon.spriteName = "icon_shovel";
			prices[0] = 45;
			prices[1] = 90;
			prices[2] = 135;
			break;
		case 2:
			icon.spriteName = "icon_swap";
			prices[0] = 75;
			prices[1] = 150;
			prices[2] = 225;
			break;
		case 3:
			icon.spriteName = "icon_dryer";
			prices[0] = 90;
			prices[1] = 180;
			prices[2] = 270;
			break;
		case 4:
			icon.spriteName = "icon_claws";
			prices[0] = 90;
			prices[1] = 180;
			prices[2] = 270;
			break;
		}

		x3price.text = string.Empty + prices [0];
		x6price.text = string.Empty + prices [1];
		x9price.text = string.Empty + prices [2];
	}

	public void BuyFirstPackage()
	{
		// Without a connection the purchase stops before any gold is spent.
		if (!EventSender.main.checkConnection ()) 
		{
			EventSender.main.connectionLost.Show ();
			return;
		}

		// The comparison allows spending all remaining gold: a price of 60 with 60 gold succeeds
		// and leaves 0.
		if (prices [0] <= GlobalConfig.gold) 
		{
			GlobalConfig.GoldMinus (prices [0], "booster_id_" + boosterId + "_x3");
			// The event records a negative amount, for example -60, together with today's UTC date
			// as yyyy-MM-dd.
			eventSender.AddEvent ((int)EventType.GOLD, "{" +
			"\"amount\": " + -prices [0] + ", " +
			"\"date\": \"" + System.DateTime.UtcNow.ToString ("yyyy-MM-dd") + "\"" +
			"}");
			GlobalConfig.booster (boosterId, 3);
			hud.RefreshBooster ();
			Hide ();
		} 
		else
		{
			donateShopPopUp.Init (this);
		}

	}

	public void BuySecondPackage()
	{
		if (!EventSender.main.checkConnection ()) 
		{
			EventSender.main.connectionLost.Show ();
			return;
		}

		if (prices [1] <= GlobalConfig.gold) 
		{
			GlobalConfig.GoldMinus (prices [1], "booster_id_" + boosterId + "_x6");
			eventSender.AddEvent ((int)EventType.GOLD, "{" +
			"\"amount\": " + -prices [1] + ", " +
			"\"date\": \"" + System.DateTime.UtcNow.ToString ("yyyy-MM-dd") + "\"" +
			"}");
			GlobalConfig.booster (boosterId, 6);
			hud.RefreshBooster ();
			Hide ();
		} 
		else
		{
			donateShopPopUp.Init (this);
		}

	}

	public void BuyThirdPackage()
	{
		if (!EventSender.main.checkConnection ()) 
		{
			EventSender.main.connectionLost.Show ();
			return;
		}

		if (prices [2] <= GlobalConfig.gold) 
		{
			GlobalConfig.GoldMinus (prices [2], "booster_id_" + boosterId + "_x9");
			eventSender.AddEvent ((int)EventType.GOLD, "{" +
			"\"amount\": " + -prices [2] + ", " +
			"\"date\": \"" + System.DateTime.UtcNow.ToString ("yyyy-MM-dd") + "\"" +
			"}");
			GlobalConfig.booster (boosterId, 9);
			hud.RefreshBooster ();
			Hide ();
		} 
		else
		{
			donateShopPopUp.Init (this);
		}

	}
}
