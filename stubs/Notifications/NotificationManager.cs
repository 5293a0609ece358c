// Stand-in for Simple Android Notifications (device notifications): keeps the scheduled notifications in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Crown }
	public enum NotificationExecuteMode { Inexact }

	public class NotificationParams
	{
		public int Id, LightOnMs, LightOffMs;
		public TimeSpan Delay, RepeatInterval;
		public string Title, Message, Ticker, CustomSound, LargeIcon;
		public bool Sound, Vibrate, Light, Repeat;
		public Color LightColor, SmallIconColor;
		public NotificationIcon SmallIcon;
		public NotificationExecuteMode ExecuteMode;
	}

	public static class NotificationIdHandler
	{
		static int lastId;
		public static int GetNotificationId() => ++lastId;
	}

	public static class NotificationManager
	{
		public static List<NotificationParams> scheduled = new List<NotificationParams>();

		public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell) =>
			SendCustom(new NotificationParams { Delay = delay, Title = title, Message = message, Ticker = message, SmallIconColor = smallIconColor, SmallIcon = smallIcon });
		public static int SendCustom(NotificationParams p)
		{
			if (p.Id == 0) p.Id = NotificationIdHandler.GetNotificationId();
			scheduled.Add(p);
			return p.Id;
		}
		public static void Cancel(int id) => scheduled.RemoveAll(p => p.Id == id);
		public static void CancelAll() => scheduled.Clear();
	}
}
