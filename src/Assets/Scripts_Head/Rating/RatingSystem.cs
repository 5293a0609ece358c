/*
 * Builds a four-row level leaderboard and slides it into view. Three fixed rivals are scored at
 * the current level's three-, two- and one-star thresholds, and the fourth row is the player's
 * saved score. The rows are sorted highest first and pushed into the RatingSlot rows, and Hide
 * slides the panel off below.
 */
using System.Collections.Generic;
using UnityEngine;

public class RatingSystem : MonoBehaviour
{
    public List<RatingSlot> ratingSlot;
    public List<Texture> iconsPac;
    public List<PlayerStats> playerStats;
    public UIPanel ratingPanel;

    public void Init()
    {
        gameObject.SetActive(true);
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.linear));
        ratingPanel.transform.localPosition = new Vector3(0, -840, 0);
        ratingPanel.clipOffset = new Vector2(0, 0);

        playerStats = new List<PlayerStats>();
        AddPlayer("Oliver", GlobalConfig.currentLevel.data.threeStarsScore, iconsPac[0]);
        AddPlayer("Pete", GlobalConfig.currentLevel.data.twoStarsScore, iconsPac[1]);
        AddPlayer("Nicholas", GlobalConfig.currentLevel.data.oneStarScore, iconsPac[2]);
        AddPlayer("Me", PlayerPrefs.GetInt("Level_" + GlobalConfig.lastLevelId), iconsPac[3]);

        // The parameters are swapped (s2, s1), so the comparison is reversed and the order is
        // descending; e.g. scores 300, 500, 0 become 500, 300, 0.
        playerStats.Sort(delegate (PlayerStats s2, PlayerStats s1) { return s1.score.CompareTo(s2.score); });

        // ratingSlot must hold at least as many rows as playerStats, which is four here.
        for (int i = 0; i < playerStats.Count; i++)
        {
            // Zero scores sort last, so hidden rows sit at the bottom and the visible places stay
            // consecutive. A zero comes from PlayerPrefs.GetInt when no score was saved.
            if (playerStats[i].score == 0)
            {
                ratingSlot[i].gameObject.SetActive(false);
            }
            else
            {
                ratingSlot[i].gameObject.SetActive(true);
                ratingSlot[i].Init(playerStats[i].tex, playerStats[i].name, playerStats[i].score + string.Empty, string.Empty + (i + 1));
            }
        }
    }

    private void AddPlayer(string name, int score, Texture tex)
    {
        PlayerStats st = new PlayerStats();
        st.score = score;
        st.name = name;
        st.tex = tex;
        playerStats.Add(st);
    }

    public void Hide()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, -1920, 0), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.linear));
    }
}

public class PlayerStats
{
    public string name;
    public int score;
    public Texture tex;
}
