/*
 * Pre-level shop for a single booster sold as a pack of three; Buy charges gold, logs the spend
 * and refreshes the level pop-up.
 */
using UnityEngine;

public class BoosterShopPopUp : PopUp
{
    public DonateShopPopUp donateShopPopUp;
    public PlayLevelPopUp playLevelPopUp;
    public UISprite icon;
    public UILabel boosterName;
    public UILabel description;
    public UILabel price;
    public int boosterPrice;
    public int boosterId;
	public EventSender eventSender;

    public void Init(string bn, string d, int p, int i)
    {
		// Ids 5 and 6 get their own icons; every other id shows icon_3.
		if (i == 5) 
		{
			icon.spriteName = "icon_1";
		}
		else if (i == 6) 
		{
			icon.spriteName = "icon_2";
		}
		else 
		{
			icon.spriteName = "icon_3";
		}

        boosterName.text = bn;
        description.text = d;
        // p is a per-unit price, so the pack costs three times as much: p of 20 gives 60.
        price.text = string.Empty + p*3;
        boosterPrice = p*3;
        boosterId = i;
    }

    public void Buy()
    {
		if (!EventSender.main.checkConnection ()) 
		{
			EventSender.main.connectionLost.Show ();
			return;
		}

        if (GlobalConfig.gold < boosterPrice)
        {
            donateShopPopUp.Init(this);
        }
        else
        {
			GlobalConfig.GoldMinus(boosterPrice, "booster_id_" + boosterId + "_x3");
			eventSender.AddEvent((int)EventType.GOLD, "{" +
			"\"amount\": " + -boosterPrice + ", " +
				"\"date\": \"" + System.DateTime.UtcNow.ToString("yyyy-MM-dd") + "\"" +
			"}");
            // Grants exactly three boosters, matching the tripled price.
            GlobalConfig.booster(boosterId, 3);
            playLevelPopUp.RefreshBooster();
            Hide();
        }
    }
}
