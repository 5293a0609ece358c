/*
 * Shows a popup offering one free booster. Init sets the name, description, id and an icon chosen
 * by id. GetFreeBooster calls GlobalConfig.booster with that id and 1, then hides the popup.
 */
using UnityEngine;

public class FreeBoosterPopUp : PopUp
{
    public UISprite icon;
    public UILabel boosterName;
    public UILabel description;
    public int boosterId;

    public void Init(string n, string d, int c)
    {
        // Ids outside 0–4 leave the icon sprite unchanged but are still stored in boosterId.
        switch (c)
        {
            case 0:
                icon.spriteName = "icon_swap2";
            break;
            case 1:
                icon.spriteName = "icon_shovel";
            break;
            case 2:
                icon.spriteName = "icon_swap";
            break;
            case 3:
                icon.spriteName = "icon_dryer";
            break;
            case 4:
                icon.spriteName = "icon_claws";
            break;
        }
        boosterName.text = n;
        description.text = d;
        boosterId = c;
    }

    public void GetFreeBooster()
    {
        GlobalConfig.booster(boosterId, 1);
        Hide();
    }
}
