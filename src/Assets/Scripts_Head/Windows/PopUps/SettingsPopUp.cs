/*
 * Shows notificationsCross only while notifications are off, refreshing on enable and after each
 * NotificationsOnOff flip.
 */
using UnityEngine;

public class SettingsPopUp : PopUp
{
	public GameObject notificationsCross;

	public void OnEnable()
	{
		notificationsCross.SetActive(!GlobalConfig.notifications);
	}

	public void NotificationsOnOff()
	{
		GlobalConfig.notifications = !GlobalConfig.notifications;
		OnEnable();
	}
}
