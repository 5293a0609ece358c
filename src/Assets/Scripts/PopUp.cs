/*
 * Base pop-up that forwards every show, hide and fader request to its assigned PopUpQueue, passing
 * itself along; the Clear variants differ only by passing true instead of false.
 */
using UnityEngine;

public class PopUp : MonoBehaviour
{
    public PopUpQueue popUpQueue;

    public void Show()
    {
        popUpQueue.Show(this, false);
    }

    public void Hide()
    {
        popUpQueue.Hide(this, false);
    }

    public void ClearShow()
    {
        popUpQueue.Show(this, true);
    }

    public void ClearHide()
    {
        popUpQueue.Hide(this, true);
    }

    public void HideFader()
    {
        popUpQueue.HideFader();
    }
}
