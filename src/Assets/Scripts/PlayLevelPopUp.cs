/*
 * Builds the pre-level popup and then starts the level. Init shows the global level number, stars
 * from the saved best score, the goal icons and the booster buttons. On level 12 it may start a
 * tutorial that grants 3 of each booster the first time. The booster buttons only toggle three
 * flags and spend nothing. Play checks lives, copies the current level's data into the static
 * LevelConfig lists, and puts each selected booster on a random plain cell. It spends one of each
 * booster placed, starts LevelController and swaps the main menu for the HUD. RefreshBooster
 * redraws the buttons from the stored counts and flags, and CheckForBooster decides which cells
 * are plain.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayLevelPopUp : PopUp
{
	public static PlayLevelPopUp main;
    public RatingSystem ratingSystem;
    public GetLivesPopup getLivesPopup;
    public BoosterShopPopUp boosterShopPopUp;

    public LevelController levelController;
    public UILabel levelLabel;
    public UISprite oneStarSpr;
    public UISprite twoStarSpr;
    public UISprite threeStarSpr;
    public UIGrid goalGrid;
    public List<UISprite> goalSprites;
    public List<UILabel> goalLabels;

    public GameObject Main;
    public GameObject HUD;

    /// <summary>
    /// Set by the toggle methods and read by Play. Init clears them, and RefreshBooster clears any
    /// whose stored count is zero.
    /// </summary>
    public bool strippedBooster = false;
    public bool packageBooster = false;
    public bool bombBooster = false;
    /// <summary>
    /// The five booster lists are indexed 0 to 2 for stripped, package and bomb. These match
    /// booster ids 5, 6 and 7.
    /// </summary>
    public List<GameObject> boosterCheck;
    public List<GameObject> boosterPlus;
    public List<UILabel> boosterValue;
    public List<UISprite> boosterIcon;
    public List<GameObject> boosterCircle;

    public void Init()
    {
        Debug.LogError(popUpQueue.fader.fadeAlpha.value);
        ClearShow();
        // Flags are cleared before RefreshBooster so every unlocked booster with a count shows its
        // number again.
        strippedBooster = false;
        packageBooster = false;
        bombBooster = false;
        RefreshBooster();
        // Chapters hold 15 levels each, so chapter 3 level 1 is shown as LEVEL 31.
        levelLabel.text = "LEVEL " + ((GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);

        // Stars compare the best score of map level lastLevelId against that level's thresholds,
        // while the goals below come from GlobalConfig.currentLevel.
        if (MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].bestScore >= MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].level.data.oneStarScore)
        {
            oneStarSpr.spriteName = "star_full_1";
        }
        else
        {
            oneStarSpr.spriteName = "star_empty_1";
        }

        if (MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].bestScore >= MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].level.data.twoStarsScore)
        {
            twoStarSpr.spriteName = "star_full_2";
        }
        else
        {
            twoStarSpr.spriteName = "star_empty_2";
        }

        if (MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].bestScore >= MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].level.data.threeStarsScore)
        {
            threeStarSpr.spriteName = "star_full_3";
        }
        else
        {
            threeStarSpr.spriteName = "star_empty_3";
        }

        // Assumes goalSprites and goalLabels have at least as many entries as there are tasks.
        // Tasks whose rule is None hide their slot.
        for (int i = 0; i < GlobalConfig.currentLevel.data.tasks.Count; i++)
        {
            if (GlobalConfig.currentLevel.data.tasks[i].winRule != WinRule.None)
            {
                goalSprites[i].gameObject.SetActive(true);
                goalSprites[i].spriteName = "Task" + Help.ChangeTaskSprite(GlobalConfig.currentLevel.data.tasks[i]);
                goalLabels[i].text = GlobalConfig.currentLevel.data.tasks[i].count.ToString();
            }
            else
            {
                goalSprites[i].gameObject.SetActive(false);
            }
        }

        goalGrid.enabled = true;

        float delay = 0;

        // The tutorial waits 0.7 s when the fader is fully clear and 1.2 s otherwise.
        if (popUpQueue.fader.fadeAlpha.value == 0)
        {
            delay = 0.7f;
        }
        else
        {
            delay = 1.2f;
        }

        // Show runs only for global level 12, because the && stops at the level check. Masks are
        // hidden only when Show returns true.
        if ((GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level == 12 && levelController.turorController.Show(9912, delay))
        {
            levelController.squaresController.borderController.ShowMasks(false);

            // GlobalConfig.booster is called with 0 elsewhere to read a count. Here it gets 3 for
            // ids 5 to 7, but only while level 12 has no stored score.
            if (PlayerPrefs.GetInt("Level_" + 12, 0) == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    GlobalConfig.booster(i + 5, 3);
                }
                RefreshBooster();
            }
        }
    }

    public void Play()
    {
        // With no lives, the lives popup opens and nothing in LevelConfig changes.
        if (GlobalConfig.lifecount == 0)
        {
            getLivesPopup.Show();
            return;
        }

        LevelConfig.squareSize = new Vector2(100f, 100f);
        LevelConfig.oneStarScore = GlobalConfig.currentLevel.data.oneStarScore;
        LevelConfig.twoStarsScore = GlobalConfig.currentLevel.data.twoStarsScore;
        LevelConfig.threeStarsScore = GlobalConfig.currentLevel.data.threeStarsScore;
        LevelConfig.turns = GlobalConfig.currentLevel.data.turns;
        LevelConfig.columns = GlobalConfig.currentLevel.data.columns;
        LevelConfig.rows = GlobalConfig.currentLevel.data.rows;
        // At least 6 colours are enabled: a level set to 4 plays with 6, and one set to 7 keeps 7.
        LevelConfig.enableColors = Mathf.Max(6, GlobalConfig.currentLevel.data.enableColors);
        LevelConfig.squareSize = new Vector2(100f, 100f);
        LevelConfig.elementColors = new List<string>();
        LevelConfig.matchShapes = new List<string>();
        LevelConfig.squareTypes = new List<string>();
        LevelConfig.obstacleTypesDown = new List<string>();
        LevelConfig.obstacleTypesTop = new List<string>();
        LevelConfig.tasks = new List<Task>();

        // Rows are the outer loop and columns the inner, so each LevelConfig list ends up
        // row-major with rows*columns entries taken through Help.getXY.
        for (int r = 0; r < GlobalConfig.currentLevel.data.rows; r++)
        {
            for (int c = 0; c < GlobalConfig.currentLevel.data.columns; c++)
            {
                LevelConfig.elementColors.Add(GlobalConfig.currentLevel.data.elementColors[Help.getXY(c, r)]);

                LevelConfig.matchShapes.Add(GlobalConfig.currentLevel.data.matchShapes[Help.getXY(c, r)]);

                LevelConfig.squareTypes.Add(GlobalConfig.currentLevel.data.squareTypes[Help.getXY(c, r)]);

                LevelConfig.obstacleTypesDown.Add(GlobalConfig.currentLevel.data.obstacleTypesDown[Help.getXY(c, r)]);

                LevelConfig.obstacleTypesTop.Add(GlobalConfig.currentLevel.data.obstacleTypesTop[Help.getXY(c, r)]);
            }
        }

        // Every cell index is a candidate. The list is rebuilt before each booster so one
        // booster's rejections don't shrink the next booster's pool.
        int count = GlobalConfig.currentLevel.data.columns * GlobalConfig.currentLevel.data.rows;
        List<int> idsbox = new List<int>();
        for (int i = 0; i < count; i++)
        {
            idsbox.Add(i);
        }

        int n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];

        if (strippedBooster)
        {
            // Random cells that fail CheckForBooster are removed and another is drawn. If every
            // cell fails, the list empties and this booster is neither placed nor spent.
            while (CheckForBooster(n))
            {
                idsbox.Remove(n);
                if (idsbox.Count == 0)
                    break;
                n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];
            }

            if (idsbox.Count != 0)
            {
                // A stripped booster becomes a HorizontalStripped shape, is logged with the level
                // number, and takes one from booster id 5.
                LevelConfig.matchShapes[n] = MatchShape.HorizontalStripped.ToString();
                DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
                parameters.AddParam("Booster_Name", "Stripped");
                parameters.AddParam("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
                DevToDev.Analytics.CustomEvent("Booster_Used", parameters);
                GlobalConfig.booster(5, -1);
            }

        }


        idsbox = new List<int>();

        for (int i = 0; i < count; i++)
        {
            idsbox.Add(i);
        }

        n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];

        if (packageBooster)
        {

            // CheckForBooster rejects any cell that already has a shape, so the package can't land
            // on the stripped cell.
            while (CheckForBooster(n))
            {
                idsbox.Remove(n);
                if (idsbox.Count == 0)
                    break;
                n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];
            }

            if (idsbox.Count != 0)
            {
                LevelConfig.matchShapes[n] = MatchShape.Package.ToString();
                DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
                parameters.AddParam("Booster_Name", "Package");
                parameters.AddParam("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
                DevToDev.Analytics.CustomEvent("Booster_Used", parameters);
                GlobalConfig.booster(6, -1);
            }


        }

        idsbox = new List<int>();

        for (int i = 0; i < count; i++)
        {
            idsbox.Add(i);
        }

        n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];

        if (bombBooster)
        {
            while (CheckForBooster(n))
            {
                idsbox.Remove(n);
                if (idsbox.Count == 0)
                    break;
                n = idsbox[UnityEngine.Random.Range(0, idsbox.Count)];
            }

            if (idsbox.Count != 0)
            {
                LevelConfig.matchShapes[n] = MatchShape.Bomb.ToString();
                // A bomb also sets its cell's colour to DontMatch, on top of the Bomb shape.
                LevelConfig.elementColors[n] = ElementColor.DontMatch.ToString();
                DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
                parameters.AddParam("Booster_Name", "Bomb");
                parameters.AddParam("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
                DevToDev.Analytics.CustomEvent("Booster_Used", parameters);
                GlobalConfig.booster(7, -1);
            }
        }

        // Tasks are copied after the grid. Score is reset and shown as 0 before
        // LevelController.Init builds the level.
        LevelConfig.tasks.AddRange(GlobalConfig.currentLevel.data.tasks);
        levelController.score = 0;
        levelController.UpdateScore(0);
        levelController.Init();
        levelController.DragBlocked = false;

        Main.SetActive(false);
        HUD.SetActive(true);
        Hide();
    }

    public void ClearHide()
    {
        // Goes back to the main menu with the HUD hidden, without starting the level.
        Main.SetActive(true);
        HUD.SetActive(false);
        Hide();
    }

    public void RefreshBooster()
    {

        // Boosters are locked while a tutorial level's tutorial is pending or level key 10 has no
        // score. All three icons show a lock with colliders, counts, checks, plus signs and
        // circles off.
        if (checkForTutor() || PlayerPrefs.GetInt("Level_" + 10, 0) == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                boosterIcon[i].spriteName = "lock";
                boosterIcon[i].GetComponent<Collider>().enabled = false;
                boosterValue[i].gameObject.SetActive(false);
                boosterCheck[i].SetActive(false);
                boosterPlus[i].SetActive(false);
                boosterCircle[i].SetActive(false);
            }
            return;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                boosterIcon[i].spriteName = "icon_" + (i + 1);
                boosterIcon[i].GetComponent<Collider>().enabled = true;
                boosterCircle[i].SetActive(true);
            }
        }

        for (int i = 0; i < 3; i++)
        {

            // With a nonzero count, the number shows but is hidden while that booster is selected.
            // With a zero count, the plus sign shows and the flag is cleared so Play never places
            // a booster that isn't owned.
            if (GlobalConfig.booster(i + 5, 0) != 0)
            {
                boosterPlus[i].SetActive(false);
                boosterValue[i].gameObject.SetActive(true);
                boosterCheck[i].SetActive(false);
                boosterValue[i].text = "" + GlobalConfig.booster(5 + i, 0);

                if (i == 0)
                {
                    if (strippedBooster)
                    {
                        boosterValue[i].gameObject.SetActive(false);
                    }
                }

                else if (i == 1)
                {
                    if (packageBooster)
                    {
                        boosterValue[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (bombBooster)
                    {
                        boosterValue[i].gameObject.SetActive(false);
                    }
                }


            }
            else
            {
                boosterValue[i].gameObject.SetActive(false);
                boosterCheck[i].SetActive(false);
                boosterPlus[i].SetActive(true);

                if (i == 0)
                {
                    strippedBooster = false;
                }
                else if (i == 1)
                {
                    packageBooster = false;
                }
                else
                {
                    bombBooster = false;
                }

            }
        }
    }

    /// <summary>
    /// Global levels 1 to 6, 8 and 11 have tutorials. This returns true while that level's
    /// Tutorial_ key is still 0.
    /// </summary>
    public bool checkForTutor()
    {
        int q = ((GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
        if (q == 1 || q == 2 || q == 3 || q == 4 || q == 5 || q == 6 || q == 8 || q == 11)
        {
            if (PlayerPrefs.GetInt("Tutorial_" + q, 0) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs a connection. With stock, a tap flips the flag and swaps the check mark and the count.
    /// With none, the shop opens, and its last argument matches booster id 5.
    /// </summary>
    public void Stripped()
    {
        if (!EventSender.main.checkConnection())
        {
            EventSender.main.connectionLost.Show();
            return;
        }

        if (GlobalConfig.booster(5, 0) != 0)
        {
            if (strippedBooster)
            {
                strippedBooster = false;
                boosterCheck[0].SetActive(false);
                boosterValue[0].gameObject.SetActive(true);

            }
            else
            {
                strippedBooster = true;
                boosterCheck[0].SetActive(true);
                boosterValue[0].gameObject.SetActive(false);
            }
        }
        else
        {
            boosterShopPopUp.Init("Icecream", "Start the level with a Icecream.", 10, 5);
            boosterShopPopUp.Show();
        }
    }

    /// <summary>
    /// Works like Stripped for booster id 6 and list index 1.
    /// </summary>
    public void Package()
    {
        if (!EventSender.main.checkConnection())
        {
            EventSender.main.connectionLost.Show();
            return;
        }

        if (GlobalConfig.booster(6, 0) != 0)
        {

            if (packageBooster)
            {
                packageBooster = false;
                boosterCheck[1].SetActive(false);
                boosterValue[1].gameObject.SetActive(true);
            }
            else
            {
                packageBooster = true;
                boosterCheck[1].SetActive(true);
                boosterValue[1].gameObject.SetActive(false);
            }
        }
        else
        {
            boosterShopPopUp.Init("Lollipop", "Start the level with a Lollipop.", 15, 6);
            boosterShopPopUp.Show();
        }
    }

    /// <summary>
    /// Works like Stripped for booster id 7 and list index 2.
    /// </summary>
    public void Bomb()
    {
        if (!EventSender.main.checkConnection())
        {
            EventSender.main.connectionLost.Show();
            return;
        }

        if (GlobalConfig.booster(7, 0) != 0)
        {
            if (bombBooster)
            {
                bombBooster = false;
                boosterCheck[2].SetActive(false);
                boosterValue[2].gameObject.SetActive(true);
            }
            else
            {
                bombBooster = true;
                boosterCheck[2].SetActive(true);
                boosterValue[2].gameObject.SetActive(false);
            }
        }
        else
        {
            boosterShopPopUp.Init("Colored Lollipop", "Start the level with\na Colored Lollipop.", 20, 7);
            boosterShopPopUp.Show();
        }
    }

    /// <summary>
    /// A cell can't take a booster if its colour is BlackGrille, DontMatch or None, or if it has
    /// any top obstacle, shape or square type. Bottom obstacles are not checked.
    /// </summary>
    public bool CheckForBooster(int n)
    {
        return LevelConfig.elementColors[n] == ElementColor.BlackGrille.ToString() || LevelConfig.elementColors[n] == ElementColor.DontMatch.ToString() || LevelConfig.elementColors[n] == ElementColor.None.ToString() || LevelConfig.obstacleTypesTop[n] != ObstacleType.None.ToString() || LevelConfig.matchShapes[n] != MatchShape.None.ToString() || LevelConfig.squareTypes[n] != SquareType.None.ToString();
    }

}
