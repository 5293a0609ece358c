/*
 * Runs the main menu screen: when enabled it shows the bakery button only once PlayerPrefs holds a
 * score for level key 14, and shows the magic wheel button only while the stored bonus day differs
 * from today's day of the month. Update calls Init every frame, so the gold, lives and life timer
 * labels follow GlobalConfig with no events. The Show-style methods only open their popups. The
 * rest are direct tools that write level scores, send a gold event, or wipe local and server data
 * and then quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
    public SettingsPopUp settingsPopUp;
    public MessagesPopUp messagesPopUp;
    public GetLivesPopup getLivesPopup;
    public DonateShopPopUp donateShopPopUp;
    public GameObject bakery;
    public UILabel liveTimer;
    public UILabel liveCount;
    public BoxCollider livesAddBtn;
    public UILabel goldCount;
    public GameObject bakeryBtn;
    public GameObject magicWhellBtn;
    public PopUp magicWheell;

    public void OnEnable()
    {
        // A missing key reads as 0, which hides the bakery button until level key 14 has a stored
        // score.
        if (PlayerPrefs.GetInt("Level_" + 14, 0) == 0)
        {
            bakeryBtn.SetActive(false);
        }
        else
        {
            bakeryBtn.SetActive(true);
        }

        // Only the day of the month is compared, in local time. A stored 5 keeps the button hidden
        // on the 5th and shows it again on the 6th.
        if (DateTime.Now.Day != PlayerPrefs.GetInt("Bonus_day", 0))
        {
            magicWhellBtn.SetActive(true);
        }
        else
        {
            magicWhellBtn.SetActive(false);
        }
    }

    public void ShowSettings()
    {
        settingsPopUp.Show();
    }

    public void ShowMessages()
    {
        messagesPopUp.Show();
    }

    public void GetLives()
    {
        getLivesPopup.Show();
    }

    public void DonateShop()
    {
        donateShopPopUp.Show();
    }

    public void MagicWhellShow()
    {
        magicWheell.Show();
    }

    public void Bakery()
    {
        LevelController.main.turorController.Hide();
        bakery.SetActive(true);

        // Tutor 9915 opens only on chapter 1 level 15, and only while the tutor entry at index 14
        // holds exactly one object.
        if (GlobalConfig.currentLevel != null && GlobalConfig.currentLevel.chapter == 1 && GlobalConfig.currentLevel.level == 15 && LevelController.main.turorController.tutors[14].obj.Count == 1)
        {
            LevelController.main.turorController.Show(9915, 0f);
        }
    }

    public void Init(int l)
    {
        goldCount.text = GlobalConfig.gold.ToString();

        // A count of exactly 5 counts as full: the timer shows FULL and the add-lives collider is
        // switched off.
        if (GlobalConfig.lifecount == 5)
        {
            liveTimer.text = "FULL";
            livesAddBtn.enabled = false;
        }
        else
        {
            liveTimer.text = CalculateTime();
            livesAddBtn.enabled = true;
        }

        liveCount.text = "" + l;
    }

    /// <summary>
    /// Turns GlobalConfig.lifetimer seconds into MM:SS, padding each part to two digits. For
    /// example, 125 gives "02:05". Minutes are not capped, so 6000 gives "100:00".
    /// </summary>
    public string CalculateTime()
    {
        string t = string.Empty;
        int q = GlobalConfig.lifetimer;
        if (q / 60 < 10)
        {
            t = "0" + q / 60;
        }
        else
        {
            t = "" + q / 60;
        }

        if (q % 60 < 10)
        {
            t += ":0" + q % 60;
        }
        else
        {
            t += ":" + q % 60;
        }

        return t;
    }

    public void Update()
    {
        Init(GlobalConfig.lifecount);

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space and W change lives straight away through GlobalConfig on any frame while this
            // menu is active.
            GlobalConfig.MinusLife();
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            GlobalConfig.PlusLife();
        }
    }

    public void MinusLife()
    {
        // If the next-life time has already passed, the wait restarts from now. Otherwise another
        // timeforlife minutes is added to the pending date, so waits stack.
        if ((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds < 0)
        {
            GlobalConfig.lastlifedate = DateTime.UtcNow.AddMinutes(GlobalConfig.timeforlife);
        }
        else
        {
            GlobalConfig.lastlifedate = GlobalConfig.lastlifedate.AddMinutes(GlobalConfig.timeforlife);
        }
    }

    public void AddAllLevels()
    {
        for (int i = 0; i < GlobalConfig.maxlevel; i++)
        {
            // 100000 is written as the score of every level index from 0 to maxlevel-1.
            PlayerPrefs.SetInt("Level_" + i, 100000);
        }
    }

    public void AddGold()
    {
        // The payload is hand-built JSON holding amount 10000 and the UTC date as yyyy-MM-dd.
        EventSender.main.AddEvent((int)EventType.GOLD, "{\"amount\": " + 10000 + ", \"date\": \"" + DateTime.UtcNow.ToString("yyyy-MM-dd") + "\"}");
    }

    public void WinOneLevel()
    {
        // Scores the last played level, rebuilds the map, then moves the player icon forward, but
        // only if a next level exists and has no best score yet.
        PlayerPrefs.SetInt("Level_" + GlobalConfig.lastLevelId, 100000);
        MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId].bestScore = 100000;
        MapLevelsController.main.Init();
        if (GlobalConfig.lastLevelId + 1 < MapLevelsController.main.mapLevels.Count && MapLevelsController.main.mapLevels[GlobalConfig.lastLevelId + 1].bestScore == 0)
        {
            MapLevelsController.main.iconMovement.MoveIcon(GlobalConfig.lastLevelId + 1);
        }
    }

    public void ReserData()
    {
        // Local data is cleared before the server request starts, so a failed request still leaves
        // local progress wiped.
        GlobalConfig.ResetData();
        StartCoroutine(ResetServerData());
    }

    IEnumerator ResetServerData()
    {
        string url = GlobalConfig.serverurl + "/api/players/truncateMe?access_token=" + GlobalConfig.tokenInfo.id;
        WWWForm form = new WWWForm();
        var www = UnityEngine.Networking.UnityWebRequest.Post(url, form);

        // Waits for the POST, logs the response body, and quits the app whatever the result.
        yield return www.Send();
        Debug.LogError(www.downloadHandler.text);
        Application.Quit();
    }

    public void Add120Levels()
    {
        // Runs 119 times, so it covers indices 0 through 118.
        for (int i = 0; i < 119; i++)
        {
            PlayerPrefs.SetInt("Level_" + i, 100000);
        }
    }
}
