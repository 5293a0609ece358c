/*
 * Pop-up whose Quit only calls Init on the assigned LosePopUp.
 */
using UnityEngine;

public class QuitLevelPopUp : PopUp
{
    public LosePopUp losePopUp;

    public void Quit()
    {
        losePopUp.Init();
    }
}
