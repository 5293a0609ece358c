using UnityEngine;

/// <summary>
/// Declares no members, so it shows and hides purely as a PopUp.
/// </summary>
public class ConnectionLost : PopUp
{
}
