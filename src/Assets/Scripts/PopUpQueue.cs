/*
 * Keeps popups in a stack so only the newest is on screen. Show appends a popup, slides the
 * previous top down off screen and the new one in from above, with each iTween move taking 0.5
 * seconds. Hide slides the top popup down, deactivates it, removes it, then shows the next
 * remaining one again. The fader appears when the first popup is queued and hides when the last
 * one is dismissed. Popups named PlayLevel, Win or Lose also show or hide the rating system.
 */
using System.Collections;
 using System.Collections.Generic;
using System;using UnityEngine;public class PopUpQueue : MonoBehaviour
{
 public Fader fader;
 public List<PopUp> popupQueue;
 public RatingSystem ratingSystem;
 public void Show(PopUp popUp, bool clear = false)
 {
     // The fader is shown only when the queue was empty.
     if (popupQueue.Count == 0)
        fader.Show();
     popupQueue.Add(popUp);
     StartCoroutine(ShowPopUp(clear));
 }
 public void Hide(PopUp popUp, bool clear = false)
 {
     if(clear)
      {
         // After a clearing Hide the queue holds only this popup. HidePopUp then hides the fader
         // and finds nothing left to reshow.
         popupQueue = new List<PopUp>();
         popupQueue.Add(popUp);
      }
     StartCoroutine(HidePopUp());
 }
 private IEnumerator ShowPopUp(bool clear = false)
 {
	// When a popup was already up, the one under the new top is slid away first. The new one
	// enters only after that 0.5 second move.
	if(popupQueue.Count!=1)     {         StartCoroutine(HidePopUp(false));
        yield return new WaitForSeconds(0.5f);
     }
     if(clear)
     {
         // Clearing keeps only the newest popup, so earlier ones never come back when it is
         // hidden.
         PopUp lastPopUp = popupQueue[popupQueue.Count - 1];
         popupQueue = new List<PopUp>();
         popupQueue.Add(lastPopUp);
     }
     popupQueue[popupQueue.Count - 1].gameObject.SetActive(true);
     // The popup starts 1920 units above the centre and keeps its own z.
     popupQueue[popupQueue.Count - 1].transform.localPosition = new Vector3(0, 1920, popupQueue[popupQueue.Count - 1].transform.localPosition.z);
     iTween.MoveTo(
         popupQueue[popupQueue.Count - 1].gameObject,
         iTween.Hash(
             "position", new Vector3(0, 0, popupQueue[popupQueue.Count - 1].transform.localPosition.z),
             "islocal", true,
             "time", 0.5f,
             "easetype", iTween.EaseType.linear
         ));
     if (popupQueue[popupQueue.Count - 1].gameObject.name == "PlayLevel" ||
       popupQueue[popupQueue.Count - 1].gameObject.name == "Win" ||
       popupQueue[popupQueue.Count - 1].gameObject.name == "Lose")
     {         ratingSystem.Init();
     }
     yield return new WaitForSeconds(0.5f);
 }
 private IEnumerator HidePopUp(bool hide = true)
 {
     if(!hide)
     {
         iTween.MoveTo(
             popupQueue[popupQueue.Count - 2].gameObject,
             iTween.Hash(
                 "position", new Vector3(0, -1920, popupQueue[popupQueue.Count - 2].gameObject.transform.localPosition.z),
                 "islocal", true,
                 "time", 0.5f,
                 "easetype", iTween.EaseType.linear
             ));
         if (popupQueue[popupQueue.Count - 2].gameObject.name == "PlayLevel" ||
       popupQueue[popupQueue.Count - 2].gameObject.name == "Win" ||
       popupQueue[popupQueue.Count - 2].gameObject.name == "Lose")
			{            ratingSystem.Hide();
            }
     }

     else
     {
         iTween.MoveTo(
             popupQueue[popupQueue.Count - 1].gameObject,
             iTween.Hash(
                 "position", new Vector3(0, -1920, popupQueue[popupQueue.Count - 1].gameObject.transform.localPosition.z),
                 "islocal", true,
                 "time", 0.5f,
                 "easetype", iTween.EaseType.linear
             ));
         if (popupQueue[popupQueue.Count - 1].gameObject.name == "PlayLevel" ||
       popupQueue[popupQueue.Count - 1].gameObject.name == "Win" ||
       popupQueue[popupQueue.Count - 1].gameObject.name == "Lose")
         {
            ratingSystem.Hide();
         }         if (popupQueue.Count == 1)
         fader.Hide();
     }     yield return new WaitForSeconds(0.5f);
     if (!hide)
     {
         popupQueue[popupQueue.Count - 2].gameObject.SetActive(false);
     }
     else
     {
         popupQueue[popupQueue.Count - 1].gameObject.SetActive(false);
     }
     if(hide)
     {
         // After the top popup is removed, the one now on top is slid back in.
         popupQueue.Remove(popupQueue[popupQueue.Count - 1]);
         if (popupQueue.Count != 0)
             StartCoroutine(ShowPopUp());
     }
  }
 public void HideFader()
 {
     fader.HideIcon();
 }
}
