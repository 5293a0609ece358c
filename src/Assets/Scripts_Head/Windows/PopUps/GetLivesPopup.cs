using UnityEngine;

/// <summary>
/// Adds nothing to PopUp; all behaviour is inherited.
/// </summary>
public class GetLivesPopup : PopUp
{
}
