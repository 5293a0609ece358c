/*
 * Drives one booster button in the level UI. Init decides from saved PlayerPrefs progress whether
 * the button is locked, and for ids 3 and 4 also whether the current board holds anything to use
 * it on, then sets the collider, background sprite and colour. Refresh switches between a plus
 * icon and a count label based on GlobalConfig.booster, and does nothing while the button is
 * locked. Init must run after LevelController.main.squares is filled, since ids 3 and 4 scan it.
 */
using UnityEngine;

public class Booster : MonoBehaviour
{
    public GameObject plusGO;
    public UILabel countLbl;
    public Collider col;
    public UISprite bg;
    public GameObject boosterCircle;
    public int boosterId;
    public bool close;
    public string spriteName;

    public void Init(bool active)
    {
        bool hasTarget = false;

        // Reset on each call so that a button locked earlier can unlock on a later Init. Each id
        // below is locked while its PlayerPrefs key ("Level_" plus a fixed number) holds 0 or is
        // absent.
        close = false;
        if(boosterId == 0 && PlayerPrefs.GetInt("Level_"+18, 0) == 0)
            close = true;
        if (boosterId == 1 && PlayerPrefs.GetInt("Level_" + 13, 0) == 0)
            close = true;
        if (boosterId == 2 && PlayerPrefs.GetInt("Level_" + 28, 0) == 0)
            close = true;
        if (boosterId == 3)
        {
            if (PlayerPrefs.GetInt("Level_" + 45, 0) == 0)
                close = true;

            if (!close)
            {
                // Any square whose top obstacle is Chocolate counts as a target. If there is none,
                // the button is greyed and disabled, and the method returns before the sprite,
                // circle or count are set.
                foreach (Square sq in LevelController.main.squares)
                {
                    if (sq.obstacleTop.obstacleType == ObstacleType.Chocolate)
                        hasTarget = true;
                }
                if (!hasTarget)
                {
                    col.enabled = false;
                    bg.color = Color.gray;
                    return;
                }
            }
        }
        if (boosterId == 4)
        {
            if (PlayerPrefs.GetInt("Level_" + 23, 0) == 0)
                close = true;

            if (!close)
            {
                foreach (Square sq in LevelController.main.squares)
                {
                    if (sq.obstacleTop.obstacleType != ObstacleType.None)
                        hasTarget = true;
                    if(sq.element != null)
                        if(sq.element.elementColor == ElementColor.BlackGrille)
                            hasTarget = true;
                }
                if (!hasTarget)
                {
                    col.enabled = false;
                    bg.color = Color.gray;
                    return;
                }
            }
        }
        if (close)
        {
            bg.spriteName = "lock";
            col.enabled = false;
            boosterCircle.SetActive(false);
            return;
        }
        else
        {
            bg.spriteName = spriteName;
            boosterCircle.SetActive(true);
            Refresh();
            // When active is true the button is grey and not clickable; when false it is white and
            // clickable.
            col.enabled = !active;
        }
        if (!active)
            bg.color = Color.white;
        else
            bg.color = Color.gray;
    }

    public void Refresh()
    {
        if (close)
            return;
        // The result of GlobalConfig.booster is compared with zero and shown as text, so here it
        // is treated as the count: 0 shows the plus icon, anything else shows the number.
        if (GlobalConfig.booster(boosterId, 0) == 0)
        {
            plusGO.SetActive(true);
            countLbl.gameObject.SetActive(false);
        }
        else
        {
            plusGO.SetActive(false);
            countLbl.gameObject.SetActive(true);
            countLbl.text = "" + GlobalConfig.booster(boosterId, 0);
        }
    }
}
