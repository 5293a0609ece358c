/*
 * Pop-up whose two methods each show one assigned pop-up through that pop-up's own PopUpQueue.
 */
using UnityEngine;

public class MessagesPopUp : PopUp
{
    public SendLivesPopUp sendLivesPopUp;
    public InviteFriendsPopUp inviteFriendsPopUp;

    public void SendLives()
    {
        sendLivesPopUp.Show();
    }

    public void InviteFriends()
    {
        inviteFriendsPopUp.Show();
    }
}
