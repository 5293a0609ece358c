/*
 * Declares an empty MonoBehaviour component with no behavior.
 */
using UnityEngine;

public class PopUpV2 : MonoBehaviour
{
}
