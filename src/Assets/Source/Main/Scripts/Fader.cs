/*
 * Dims or clears the screen by re-aiming one TweenAlpha between alpha 0 and 0.6 and restarting it
 * from the beginning; fade is set true only by Show.
 */
using UnityEngine;

public class Fader : MonoBehaviour
{
    public UIPanel panel;
    public bool fade;
    public TweenAlpha fadeAlpha;

    public void Awake()
    {
    }


    public void Show()
    {
        fadeAlpha.from = 0f;
        fadeAlpha.to = 0.6f;
        fadeAlpha.ResetToBeginning();
        fadeAlpha.PlayForward();
        fade = true;
    }

    public void Hide()
    {
        fadeAlpha.from = 0.6f;
        fadeAlpha.to = 0f;
        fadeAlpha.ResetToBeginning();
        fadeAlpha.PlayForward();
        fade = false;
    }
    public void HideIcon()
    {
        fadeAlpha.from = 0.6f;
        fadeAlpha.to = 0.004f;
        fadeAlpha.ResetToBeginning();
        fadeAlpha.PlayForward();
        fade = false;
        // The fade goes down to 0.004 rather than 0. After GlobalConfig.iconspeed seconds, Invoke
        // calls ShowAfterIcon by its string name to return to 0.6, so renaming that method breaks
        // the call.
        Invoke("ShowAfterIcon", GlobalConfig.iconspeed);
    }

    public void ShowAfterIcon()
    {
        fadeAlpha.from = 0.004f;
        fadeAlpha.to = 0.6f;
        fadeAlpha.ResetToBeginning();
        fadeAlpha.PlayForward();
        fade = false;
    }
}
