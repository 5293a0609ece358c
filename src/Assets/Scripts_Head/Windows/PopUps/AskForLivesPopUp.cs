/*
 * A pop-up type with no behavior beyond what PopUp provides.
 */
using UnityEngine;

public class AskForLivesPopUp : PopUp
{

}
