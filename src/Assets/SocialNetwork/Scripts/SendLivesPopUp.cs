/*
 * Pop-up whose Start and Update do nothing, so it behaves as the base PopUp.
 */
using UnityEngine;

public class SendLivesPopUp : PopUp
{
    void Start()
    {

    }

    void Update()
    {
    }
}
