/*
 * Keeps the player's persistent state in PlayerPrefs: lives, gold, booster counts, settings and ad
 * and free-life timestamps, plus a cached profile photo loaded from disk. Lives are not stored as
 * a count. They come from lastlifedate, the moment all lives are full again, and each life takes
 * timeforlife minutes. PlusLife and MinusLife move that moment and keep one pending Android
 * notification in step with it. Its id is stored under "LifeNotification", and -1 means none is
 * pending. Setting notifications schedules or cancels both the life reminder and a daily repeating
 * bonus reminder.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Assets.SimpleAndroidNotifications;
using Facebook.Unity;


public static class GlobalConfig  {
	public static int lastLevelId;
	/// <summary>
	/// Minutes needed to restore one life; the life, timer and notification math all derive their
	/// 1800-second step from it.
	/// </summary>
	public static int timeforlife = 30;
	public static int maxlevel = 135;
	public static Level currentLevel;
	public static TokenInfo tokenInfo;
	public static ConectInfo conectInfo;
	public static string serverurl = "http://game-server.example";
	public static Texture2D profilePhoto;
	public static float iconspeed=1.4f;
	
	#region life
	public static int lifecount {
		get{
			// Whole lives still recharging are subtracted from 4 by integer division, e.g. 2500 s
			// left gives 2500/1800 = 1, so 3 lives; anything under 1800 s left but at least 1 s
			// gives 4.
			int res =  4-(int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds/(60*timeforlife);
			// Once the full-lives moment has passed the player has the maximum of 5, so any
			// pending reminder is stale and is cancelled.
			if((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds<1){
				if(PlayerPrefs.GetInt("LifeNotification",-1)!=-1){
					NotificationManager.Cancel(PlayerPrefs.GetInt("LifeNotification"));
					PlayerPrefs.SetInt("LifeNotification",-1);
				}
				return 5;
			}
			return res;
		}
		set{
			PlayerPrefs.SetInt("lifecount",value);
		}
	}

	/// <summary>
	/// Returns the scheduled notification id, or -1 when notifications are off, which matches the
	/// "none pending" value stored under "LifeNotification".
	/// </summary>
	public static int CreateLifeNotification(int seconds){
		if(notifications){
		return NotificationManager.Send(TimeSpan.FromSeconds(seconds),Application.productName, "Your lives are fully restored. Come back and play!",
				                                 new Color(0, 0.6f, 1), NotificationIcon.Bell);}
		return -1;
	}

	public static void CancelLifeNotification(){
		Dictionary<string,string> list = new Dictionary<string, string>();
		list.Add("id","100");
	}

	/// <summary>
	/// Seconds until the next single life, e.g. 2500 s to full gives 2500 % 1800 = 700.
	/// </summary>
	public static int lifetimer{
		get{
			return (int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds%(60*timeforlife);
		}
	}

	public static DateTime lastlifedate{
		get{
			// A missing key is seeded with the current time, so a fresh install reads as full
			// lives.
			if(PlayerPrefs.GetString("lastlifedate",String.Empty)==String.Empty){
				PlayerPrefs.SetString("lastlifedate",DateTime.UtcNow.ToString());
			}
			return DateTime.Parse(PlayerPrefs.GetString("lastlifedate"));
		}
		set{
			PlayerPrefs.SetString("lastlifedate",value.ToString());
		}
	}

	public static int liferechargetimer{
		get{
			// Counts against a 4-hour (14400 s) cycle; C# % keeps the dividend's sign, so the
			// default of one minute ago yields -60.
			return (int)(GlobalConfig.lastrechargefreelife - DateTime.UtcNow).TotalSeconds%(14400);
		}
	}

	public static DateTime lastrechargefreelife {
		get{
			return DateTime.Parse( PlayerPrefs.GetString("lastrechargefreelife",DateTime.UtcNow.AddMinutes(-1).ToString()));
		}
		set{
			PlayerPrefs.SetString("lastrechargefreelife",value.ToString());
		}
	}

	public static DateTime lastwatchAd{
		get{
			// With no stored value the last ad reads as two days ago.
			return DateTime.Parse( PlayerPrefs.GetString("lastwatchAd",DateTime.UtcNow.AddDays(-2).ToString()));
		}
		set{
			PlayerPrefs.SetString("lastwatchAd",value.ToString());
		}
	}
	
	public static void PlusLife(){
		// Less than one life's time left means the extra life fills up, so full time becomes now;
		// otherwise the full moment moves 30 minutes earlier, e.g. 3000 s left becomes 1200 s.
		if((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds<60*timeforlife){
		GlobalConfig.lastlifedate = DateTime.UtcNow;
		}else{
		GlobalConfig.lastlifedate = GlobalConfig.lastlifedate.AddMinutes(-timeforlife);
		}
		// The reminder is only rescheduled while lives are still recharging, and the old one is
		// cancelled first so just one is ever pending.
		if((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds>1){
			if(PlayerPrefs.GetInt("LifeNotification",-1)!=-1){
			NotificationManager.Cancel(PlayerPrefs.GetInt("LifeNotification"));
				 PlayerPrefs.SetInt("LifeNotification",-1);
		}
			Debug.LogError((int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds);
		 int id =CreateLifeNotification((int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds);
		 PlayerPrefs.SetInt("LifeNotification",id);
		}
		}
	public static void MinusLife(){
		if(PlayerPrefs.GetInt("LifeNotification",-1)!=-1){
			NotificationManager.Cancel (PlayerPrefs.GetInt("LifeNotification"));
			PlayerPrefs.SetInt("LifeNotification",-1);
		}
		// A full-time in the past is first reset to now, so the lost life takes exactly one
		// period; otherwise the period is added to the time still outstanding.
		if((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds<0){
			GlobalConfig.lastlifedate = DateTime.UtcNow.AddMinutes(timeforlife);
		}else{
			GlobalConfig.lastlifedate = GlobalConfig.lastlifedate.AddMinutes(timeforlife);
		}
			Debug.LogError((int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds);
		 // The new id is stored even when it is -1, which marks that no reminder is pending.
		 int id =CreateLifeNotification((int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds);
		PlayerPrefs.SetInt("LifeNotification",id);
	}
	
	#endregion
	
	
	#region gold
	public static int gold {
		get{
			// New players start with 120 gold.
			return PlayerPrefs.GetInt("gold", 120);
		}
		set{
			PlayerPrefs.SetInt("gold",value);
		}
	}
	
	/// <summary>
	/// Deducts first, then reports the amount and reason e as a Facebook SpentCredits app event.
	/// </summary>
	public static void GoldMinus(int n,string e){
		gold -=n;
		LogSpentCreditsEvent(n,e);
	}
	
	public static void LogSpentCreditsEvent(int n,string e){
		var parameters = new Dictionary<string, object>();
		parameters[AppEventParameterName.ContentID] = "Gold_spent_"+e;
		parameters[AppEventParameterName.Description] ="Gold spent for "+e;
		parameters[AppEventParameterName.ContentType] = e;
		FB.LogAppEvent(AppEventName.SpentCredits, n, parameters);
	}
	#endregion
	
	#region boosters
	public static int superHandCount {
		get{
			return PlayerPrefs.GetInt("superHandCount", 0);
		}
		set{
			PlayerPrefs.SetInt("superHandCount",value);
		}
	}
	
	public static int lollipopCount {
		get{
			return PlayerPrefs.GetInt("lollipopCount", 0);
		}
		set{
			PlayerPrefs.SetInt("lollipopCount",value);
		}
	}
	
	public static int fanCount {
		get{
			return PlayerPrefs.GetInt("fanCount", 0);
		}
		set{
			PlayerPrefs.SetInt("fanCount",value);
		}
	}
	
	public static int gumTrollCount {
		get{
			return PlayerPrefs.GetInt("gumTrollCount", 0);
		}
		set{
			PlayerPrefs.SetInt("gumTrollCount",value);
		}
	}
	
	public static int teethCount {
		get{
			return PlayerPrefs.GetInt("teethCount", 0);
		}
		set{
			PlayerPrefs.SetInt("teethCount",value);
		}
	}
	
	public static int boosterStrippedCount {
		get{
			return PlayerPrefs.GetInt("boosterStrippedCount", 0);
		}
		set{
			PlayerPrefs.SetInt("boosterStrippedCount",value);
		}
	}
	
	public static int boosterPackageCount {
		get{
			return PlayerPrefs.GetInt("boosterPackageCount", 0);
		}
		set{
			PlayerPrefs.SetInt("boosterPackageCount",value);
		}
	}
	
	public static int boosterBombCount {
		get{
			return PlayerPrefs.GetInt("boosterBombCount", 0);
		}
		set{
			PlayerPrefs.SetInt("boosterBombCount",value);
		}
	}
	
	/// <summary>
	/// Maps index 0–7 to a booster counter, adds count and returns the new total, so the default
	/// count of 0 just reads it and a negative count spends, e.g. booster(2, -1) lowers fanCount by
	/// one; any other index writes nothing and returns 0.
	/// </summary>
	public static int booster(int n, int count = 0){
		switch(n){
		case 0:
			superHandCount += count;
			return superHandCount;
		case 1:
			lollipopCount += count;
			return lollipopCount;
		case 2:
			fanCount += count;
			return fanCount;
		case 3:
			gumTrollCount += count;
			return gumTrollCount;
		case 4:
			teethCount += count;
			return teethCount;
		case 5:
			boosterStrippedCount += count;
			return boosterStrippedCount;
		case 6:
			boosterPackageCount += count;
			return boosterPackageCount;
		case 7:
			boosterBombCount += count;
			return boosterBombCount;
		}
		return 0;
	}
	
	public  static void ResetData () {
		// Wipes every key, including the life timer, gold, boosters and settings, so all getters
		// fall back to their defaults.
		PlayerPrefs.DeleteAll();
	}
	#endregion


	#region settings
	/// <summary>
	/// Stored inverted: 0 means on, so a missing key defaults to enabled; sound and notifications
	/// follow the same pattern.
	/// </summary>
	public static bool music {
			get{ 
				if(PlayerPrefs.GetInt("music", 0) == 0) {
					return true;
				} else {
					return false;
				}
			}
			set {
					if(value) {
						PlayerPrefs.SetInt("music", 0);
					} else { 
						PlayerPrefs.SetInt("music", 1);
					}
				}
			}

	public static bool notifications {
		get{ 
			if(PlayerPrefs.GetInt("notifications", 0) == 0) {
				return true;
			} else {
				return false;
			}
		}
		set {
			if(value) {
				// The flag is written before CreateLifeNotification runs, because that method
				// checks notifications and would otherwise return -1.
				PlayerPrefs.SetInt("notifications", 0);
				int id1 =CreateLifeNotification((int)(GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds);
				PlayerPrefs.SetInt("LifeNotification",id1);
				Assets.SimpleAndroidNotifications.NotificationParams notificationParams = new Assets.SimpleAndroidNotifications.NotificationParams
				{
					Id = NotificationIdHandler.GetNotificationId(),
						Delay = TimeSpan.FromSeconds(((new DateTime(DateTime.Now.AddDays(1).Year,DateTime.Now.AddDays(1).Month,DateTime.Now.AddDays(1).Day,9,0,0))
						                              	-DateTime.Now).TotalSeconds),
						Title =Application.productName,
						Message = "Daily bonus is waiting for you. Come back and try your luck!",
						Ticker = "This is repeated message ticker!",
						Sound = true,
						CustomSound="win",
						Vibrate = false,
						Light = true,
						LightOnMs = 1000,
						LightOffMs = 1000,
						LightColor = Color.magenta,
						SmallIcon = NotificationIcon.Crown,
						SmallIconColor = new Color(0, 0.5f, 0),
						LargeIcon = "app_icon",
						ExecuteMode = NotificationExecuteMode.Inexact,
						Repeat = true,
						RepeatInterval = TimeSpan.FromDays(1)
				};
				int id =  NotificationManager.SendCustom(notificationParams);
				PlayerPrefs.SetInt("Bonus_day_Notification",id);
			} else {
				// Both stored ids are reset to -1 and every scheduled notification is cancelled.
				PlayerPrefs.SetInt("notifications", 1);
				PlayerPrefs.SetInt("LifeNotification",-1);
				PlayerPrefs.SetInt("Bonus_day_Notification",-1);
				NotificationManager.CancelAll();
			}
		}
	}

	public static bool sound {
		get{ 
			if(PlayerPrefs.GetInt("sound", 0) == 0) {
				return true;
			} else {
				return false;
			}
		}
		set {
			if(value) {
				PlayerPrefs.SetInt("sound", 0);
			} else { 
				PlayerPrefs.SetInt("sound", 1);
			}
		}
	}

	#endregion

	#region profilephoto
	/// <summary>
	/// Lazily loads the photo from the persistent data folder on first call and caches it; returns
	/// null if no file exists.
	/// </summary>
	public static Texture2D GetProfilePhoto(){
		if(profilePhoto==null){
			string filePath = Application.persistentDataPath + "/"+"profilePhoto";
			if(File.Exists(filePath)){
				// The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
				// image.
				Texture2D tempTexture = new Texture2D(2,2);
				tempTexture.LoadImage(File.ReadAllBytes(filePath));
				profilePhoto = tempTexture;}}
		return profilePhoto;
	 }


	public static void RemoveProfilePhoto(){
		string filePath = Application.persistentDataPath + "/"+"profilePhoto";
		// File.Delete does not throw when the file is absent, and clearing the cache makes the
		// next GetProfilePhoto read disk again.
		File.Delete(filePath);
		profilePhoto =null;
	}
	#endregion

}
