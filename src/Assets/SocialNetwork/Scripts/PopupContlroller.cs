/*
 * On Start, stores the assigned PlayLevelPopUp in the static PlayLevelPopUp.main.
 */
using UnityEngine;

public class PopupContlroller : MonoBehaviour
{
    public PopUp test;
    public PlayLevelPopUp playLevelPopUp;

    public void Start()
    {
        PlayLevelPopUp.main = playLevelPopUp;
    }
}
