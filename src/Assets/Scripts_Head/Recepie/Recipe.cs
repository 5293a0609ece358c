/*
 * A PopUp that adds only a public integer number field.
 */
using UnityEngine;

public class Recipe : PopUp
{
    public int number;
}
