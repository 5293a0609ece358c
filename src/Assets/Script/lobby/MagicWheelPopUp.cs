/*
 * A PopUp subclass holding one serialized reference of its own type.
 */
using UnityEngine;

public class MagicWheelPopUp : PopUp
{
	public MagicWheelPopUp magicWheelPopUp;
}
