/*
 * Click erases every PlayerPrefs entry and then quits the application.
 */
using UnityEngine;

public class ClearData : MonoBehaviour
{	
    private void Click()
    {
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }
}
