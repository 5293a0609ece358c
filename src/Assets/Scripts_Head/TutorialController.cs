/*
 * Shows one-time tutorial steps for certain levels. Show maps a level number to a tutorial index,
 * and Init turns on the fader and starts a coroutine. After a delay, the coroutine activates the
 * next queued step object and removes it from the list. When that list empties, analytics are sent
 * and a Tutorial_<level> flag stops the tutorial from showing again. Hide turns off the current
 * step and the fader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tutorial
{
    public List<GameObject> obj;
}

public class TutorialController : MonoBehaviour
{
    public List<Tutorial> tutors;
    public GameObject fader;
    public GameObject activeTutor;

    public bool Show(int level, float t = 0)
    {
        // This flag is set to 1 by ShowTutorStage once that level's step list has emptied.
        if (PlayerPrefs.GetInt("Tutorial_" + level, 0) == 1)
            return false;


        // Levels 1 to 6, 8 and 11 map to index level - 1; e.g. level 8 uses tutors[7].
        if (level == 6 || level == 1 || level == 2 || level == 3 || level == 4 || level == 5 || level == 8 || level == 11)
        {
            return Init(level - 1, level, t);
        }
        else if (level == 9912)
        {
            return Init(6, level, t);
        }
        else if (level == 31)
        {
            return Init(11, level, t);
        }
        else if (level == 46)
        {
            return Init(12, level, t);
        }
        else if (level == 61)
        {
            return Init(13, level, t);
        }
        else if (level == 9915 && PlayerPrefs.GetInt("Level_20", 0) == 0)
        {
            return Init(14, level, t);
        }

        return false;
    }

    public bool Init(int i, int l, float t)
    {
        if (tutors[i].obj.Count == 0)
            return false;

        fader.SetActive(true);
        StartCoroutine(ShowTutorStage(i, l, t));
        return true;
    }

    private IEnumerator ShowTutorStage(int i, int l, float t)
    {
        yield return new WaitForSeconds(t);
        activeTutor = tutors[i].obj[0];

        tutors[i].obj[0].SetActive(true);
        // Each call uses up one step, so repeated Show calls for the same level walk through the
        // list in order.
        tutors[i].obj.Remove(tutors[i].obj[0]);

        if (tutors[i].obj.Count == 0)
        {
            DevToDev.Analytics.Tutorial(i + 1);
            if (i == 10)
            {
                LogCompletedTutorialEvent();
            }
            PlayerPrefs.SetInt("Tutorial_" + l, 1);
        }
    }


    public void LogCompletedTutorialEvent()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["fb_content_id"] = "Basic_Tutorial_End";
        dict["fb_description"] = "User end basic tutorial";
        dict["fb_success"] = "1";


        string eventName = "fb_mobile_tutorial_completion";

        Facebook.Unity.FB.LogAppEvent(eventName, null, dict);
    }

    public void Hide()
    {
        if (activeTutor != null)
            activeTutor.SetActive(false);
        fader.SetActive(false);
    }
}
