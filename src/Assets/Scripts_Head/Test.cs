/*
 * On Start, stores the first element of PreLoader.levels in the level field.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public Level level;

    public void Start()
    {
        Testing();
    }

    public void Testing()
    {
        level = PreLoader.levels[0];
    }

    public void LoadLevels()
    {
    }
}
