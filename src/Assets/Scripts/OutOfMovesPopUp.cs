/*
 * Handles the out-of-moves popup, which offers 5 extra moves for 25 gold or 3 extra moves for a
 * rewarded video. adsused says whether the video reward is spent. Only ad results change it here:
 * Finished sets it and Skipped clears it. Every frame, Update brings the ad button's colour,
 * collider, label and the hide object in line with that flag. It also polls for ad readiness while
 * adswatch is set and gives up after five seconds. When the popup hides, the sound leaves its wait
 * state and the lose popup is initialised.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class OutOfMovesPopUp : PopUp
{
    public LosePopUp losePopUp;
    public DonateShopPopUp donateShopPopUp;

    public UILabel goldCount;
    public UISprite adsbg;
    public bool adswatch = false;
    public bool adsused = false;
    public UILabel watchAdLbl;
    /// <summary>
    /// This id goes to Advertisement.Initialize in InitAdMob.
    /// </summary>
    string gameId = "YOUR_UNITY_ADS_GAME_ID";

    public EventSender eventSender;

    public GameObject fader;
    /// <summary>
    /// Deadline for waiting on a ready ad. PlayForFree sets it and Update checks it.
    /// </summary>
    DateTime adstimer;

    public GameObject hide;

    public void OnEnable()
    {
        SoundController.main.StartWait();
        // When the reward is spent, the ad button is greyed to 77 and its collider is turned off
        // so it cannot be tapped.
        if (adsused == false)
        {
            adsbg.color = new Color32(255, 255, 255, 255);
            adsbg.GetComponent<BoxCollider>().enabled = true;
            watchAdLbl.text = "Free Moves";
        }
        else
        {
            adsbg.color = new Color32(77, 77, 77, 255);
            adsbg.GetComponent<BoxCollider>().enabled = false;
            watchAdLbl.text = "Once at level";
        }
    }

    public void Start()
    {

        if (!Advertisement.isInitialized)
        {
            InitAdMob();
        }
    }

    public void ShowScreen()
    {
        Show();
        SoundController.main.Init(17);
    }

    public void OnHide()
    {
        SoundController.main.EndWait();
        losePopUp.Init();
    }

    public void PlayForGold()
    {
        // With no connection, the connection-lost popup opens and no gold is spent.
        if (!EventSender.main.checkConnection())
        {
            EventSender.main.connectionLost.Show();
            return;
        }
        Debug.Log("test");
        // With 25 or more gold, the player gets 5 moves, dragging is unblocked, the popup hides,
        // and the cost is charged and logged as a -25 event. With less gold, the shop opens with
        // this popup passed in.
        if (GlobalConfig.gold >= 25)
        {
            LevelController.main.moves += 5;
            LevelController.main.DragBlocked = false;
            LevelController.main.UpdateMove();
            Hide();
            GlobalConfig.GoldMinus(25, "add_moves_5");
            eventSender.AddEvent((int)EventType.GOLD, "{\"amount\": " + (-25) + ", \"date\": \"" + DateTime.UtcNow.ToString("yyyy-MM-dd") + "\"}");
            SoundController.main.StartGame();
        }
        else
        {
            donateShopPopUp.Init(this);
        }
    }

    public void PlayForFree()
    {
        // The fader stays up until the ad reports a result or the five-second wait in Update runs
        // out.
        fader.SetActive(true);
        adswatch = true;

        // Initialisation is retried only when the placement is neither Ready nor Waiting.
        if (Advertisement.GetPlacementState() != PlacementState.Ready && Advertisement.GetPlacementState() != PlacementState.Waiting)
        {
            InitAdMob();
        }

        Debug.LogError(Advertisement.GetPlacementState().ToString());
        adstimer = DateTime.UtcNow.AddSeconds(5f);
    }

    public void Update()
    {
        // Colour and collider are changed only when they disagree with adsused. The label is
        // rewritten every frame.
        if (adsused)
        {
            if (adsbg.GetComponent<BoxCollider>().enabled)
            {
                adsbg.color = new Color32(77, 77, 77, 255);
                adsbg.GetComponent<BoxCollider>().enabled = false;
            }
            watchAdLbl.text = "Once at level";
        }
        else
        {
            if (adsbg.GetComponent<BoxCollider>().enabled == false)
            {
                adsbg.color = new Color32(255, 255, 255, 255);
                adsbg.GetComponent<BoxCollider>().enabled = true;
            }
            watchAdLbl.text = "Free Moves";
        }

        // The hide object follows the ad collider, so it shows only while a free ad can still be
        // watched.
        if (adsbg.GetComponent<BoxCollider>().enabled)
        {
            hide.SetActive(true);
        }
        else
        {
            hide.SetActive(false);
        }

        // If PlayForFree is called at time t and the ad becomes ready at t+2, it is shown. If it
        // is still not ready at t+5, the fader closes and nothing is granted.
        if (adswatch)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                // The flag is cleared before Show so later frames don't start the video a second
                // time.
                adswatch = false;
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
            else
            {
                if (adstimer < DateTime.UtcNow)
                {
                    adswatch = false;
                    fader.SetActive(false);
                }
            }
        }

        goldCount.text = GlobalConfig.gold.ToString();
    }

    public void InitAdMob()
    {

        Advertisement.Initialize(gameId);
    }

    private void HandleShowResult(ShowResult result)
    {
        fader.SetActive(false);
        switch (result)
        {
            case ShowResult.Finished:
                {
                    DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
                    // The level number sent is (chapter-1)*15+level, so chapter 2 level 3 reports
                    // 18.
                    parameters.AddParam("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
                    DevToDev.Analytics.CustomEvent("Ad_Watch", parameters);
                    // A finished ad marks the reward as used, adds 3 moves, resumes play and hides
                    // the popup.
                    adsused = true;
                    WatchAdAnalitic();
                    LevelController.main.moves += 3;
                    LevelController.main.DragBlocked = false;
                    LevelController.main.UpdateMove();
                    SoundController.main.StartGame();
                    Hide();
                    break;
                }

            case ShowResult.Skipped:
                {
                    // A skipped ad leaves the reward available. A failed ad only changes the
                    // label, and the fader is already off either way.
                    adsused = false;
                    break;
                }
            case ShowResult.Failed:
                {
                    watchAdLbl.text = "Not available";
                    break;
                }
        }

    }

    void WatchAdAnalitic()
    {
        // The WatchAd event fires at most once per rolling 24 hours, measured from lastwatchAd.
        if (GlobalConfig.lastwatchAd <= DateTime.UtcNow.AddDays(-1))
        {
            GlobalConfig.lastwatchAd = DateTime.UtcNow;
            UnityEngine.Analytics.Analytics.CustomEvent("WatchAd");
        }
    }
}
