/*
 * Boots the game: it resets shared connection state, starts the Facebook SDK, schedules a daily
 * reminder notification and authenticates the device with the game server. TakeToken gets an
 * access token and then triggers Load. Load pulls the player's record into GlobalConfig, merges
 * level points into PlayerPrefs, and retries every five seconds until the server reports the
 * player authorized. Facebook login runs through CallFBLogin, HandleLoginResult, HandleApiResult
 * and SendFbLogin. It ends in StartLoadData, which downloads level definitions or falls back to
 * cached or bundled ones, then opens scene 2.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.IO;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using Assets.SimpleAndroidNotifications;

public class PreLoader : MonoBehaviour {

	/// <summary>
	/// Static so later scenes can read the parsed level list without a reference to this object;
	/// each LoadLevels call replaces the whole list.
	/// </summary>
	public static List<Level> levels;
	/// <summary>
	/// Instance copy of the token response; its id is sent as access_token by Load and SendFbLogin.
	/// </summary>
	public TokenInfo tokenInfo;

    public GameObject playBtn;
    public GameObject facebookBtn;
    public GameObject loading;

    public void OnEnable()
    {
		// With vSyncCount above zero Unity ignores targetFrameRate, so frames are presented every
		// second vertical blank, for example 30 per second on a 60 Hz display.
		QualitySettings.vSyncCount = 2;
		Application.targetFrameRate = -1;
		// Fresh objects are installed before any request, so code reading GlobalConfig finds
		// non-null player and token data until the server answers.
		GlobalConfig.conectInfo = new ConectInfo ();
		GlobalConfig.conectInfo.player = new Player ();
		GlobalConfig.tokenInfo = new TokenInfo ();

        // Initialization finishes asynchronously in OnInitComplete, so FB.IsInitialized can still
        // be false further down this method.
        FB.Init(OnInitComplete, OnHideUnity);

		// Stores the current day of the month only when the key is unset; days run from 1 to 31,
		// so after the first write the key is never 0 again.
		if(PlayerPrefs.GetInt("Bonus_day" ,0) == 0)
			PlayerPrefs.SetInt ("Bonus_day", System.DateTime.Now.Day);

		// The notification id returned below is stored in this key, so it leaves -1 and the
		// reminder is scheduled only once; after that it repeats daily by itself.
		if (GlobalConfig.notifications && PlayerPrefs.GetInt ("Bonus_day_Notification", -1) == -1) 
		{
			// Delay is the time from now until 9:00 on the next day: at 22:30 it is 10.5 hours, or
			// 37800 seconds.
			var notificationParams = new NotificationParams
				{
					Id = NotificationIdHandler.GetNotificationId(),
					Delay = System.TimeSpan.FromSeconds((new DateTime(System.DateTime.Now.AddDays(1).Year, System.DateTime.Now.AddDays(1).Month, System.DateTime.Now.AddDays(1).Day, 9, 0, 0) - System.DateTime.Now).TotalSeconds),
					Title = Application.productName,
					Message = "Daily bonus is waiting for you. Come back and try your luck!",
					Ticker = "This is repeated message ticker!",
					Sound = true,
					CustomSound = "win",
					Vibrate = false,
					Light = true,
					LightOnMs = 1000,
					LightOffMs = 1000,
					LightColor = Color.magenta,
					SmallIcon = NotificationIcon.Bell,
					SmallIconColor = new Color(0, 0.5f, 0),
					LargeIcon = string.Empty,
					ExecuteMode = NotificationExecuteMode.Inexact,
					Repeat = true,
					RepeatInterval = System.TimeSpan.FromDays(1)
				};
		
			PlayerPrefs.SetInt("Bonus_day_Notification", NotificationManager.SendCustom(notificationParams));
		}

		// Starts device authentication, which chains into Load when it succeeds.
		TryTakeToken ("GetPlayerInfo");

        // StartGame is set before the SDK check, so this branch runs once per PlayerPrefs store,
        // and the event is logged only if initialization has already finished by then.
        if (PlayerPrefs.GetInt("StartGame", 0) == 0)
            if (PlayerPrefs.GetInt("Level_1", 0) == 0)
            {
                PlayerPrefs.SetInt("StartGame", 1);
                if (FB.IsInitialized)
                    FB.LogAppEvent ("StartGame");
            }
    }

	/// <summary>
	/// Also used by Load to retry authentication.
	/// </summary>
	public void TryTakeToken(string func)
	{
		StartCoroutine(TakeToken(func));
	}

	public void StartLoadData()
	{
        // Hides the login choices and shows the loading indicator while LoadData runs; it is
        // called when an existing Facebook session is found or after SendFbLogin succeeds.
        playBtn.SetActive(false);
        facebookBtn.SetActive(false);
        loading.SetActive(true);

        StartCoroutine (LoadData());
	}

	private IEnumerator LoadData()
	{
		string url = GlobalConfig.serverurl + "/api/GameLevels/list";

		WWW www = new WWW (url);
		yield return www;

		Debug.Log (Application.persistentDataPath);

		// A failed download leaves the previous cache file in place, so the game starts with the
		// last saved or bundled levels.
		if(www.error == null)
		{
			File.WriteAllText (Application.persistentDataPath + "/levelsInfo.dat", www.text);
		}

		LoadLevels ();
		// Scene index 2 is loaded only after levels has been filled.
		Application.LoadLevel (2);
	}

	/// <summary>
	/// Prefers the cached server copy and falls back to the levelsInfo TextAsset in Resources when
	/// no cache file exists yet.
	/// </summary>
	public void LoadLevels()
	{
		string jsonContent = string.Empty;

		if (!File.Exists (Application.persistentDataPath + "/levelsInfo.dat")) 
		{
			jsonContent = (Resources.Load ("levelsInfo") as TextAsset).text;
		}
		else 
		{
			jsonContent = File.ReadAllText (Application.persistentDataPath + "/levelsInfo.dat");
		}

		Debug.Log (jsonContent);

		JSONNode jsonNode = JSON.Parse (jsonContent);
		levels = new List<Level> ();

		// The root must be a JSON array; each element is serialized back to text and handed to
		// JsonUtility, which fills Level fields by matching names.
		foreach (JSONNode node in jsonNode.AsArray)
		{
			Level l = JsonUtility.FromJson<Level>(node.ToString());

			levels.Add (l);
		}
	}

	/// <summary>
	/// Posts the device identifier, device type 1 and a small JSON string with the device model and
	/// operating system to the auth endpoint.
	/// </summary>
	private IEnumerator TakeToken(string func)
	{
		string url = GlobalConfig.serverurl + "/api/players/authDevice";

		WWWForm form = new WWWForm ();
		form.AddField ("deviceId", SystemInfo.deviceUniqueIdentifier);

		Debug.Log (SystemInfo.deviceUniqueIdentifier);

		form.AddField ("deviceTypeId", 1);

        form.AddField("deviceInfo", "{\"deviceModel\" : \"" + SystemInfo.deviceModel + "\", \"operatingSystem\" : \"" + SystemInfo.operatingSystem + "\"}");

		UnityWebRequest www = UnityWebRequest.Post (url, form);
		yield return www.Send ();

		// On failure nothing follows: no player info is requested and no retry is scheduled from
		// here.
		if(www.error == null)
		{
			JSONNode node = JSON.Parse (www.downloadHandler.text);
			GlobalConfig.tokenInfo = JsonUtility.FromJson<TokenInfo>(node.ToString());
			tokenInfo = JsonUtility.FromJson<TokenInfo>(node.ToString());
			// GetPlayerInfo is reached through Invoke by method name, so renaming that method
			// breaks this chain without a compile error.
			Invoke ("GetPlayerInfo", 0);
		}
	}

	public void GetPlayerInfo()
	{
		StartCoroutine (Load ());
	}

    #region load game
    /// <summary>
    /// Stops when there is no token; otherwise it fetches the player record using the token id.
    /// </summary>
    public IEnumerator Load()
	{
		if (GlobalConfig.tokenInfo == null)
			yield break;

		string url = GlobalConfig.serverurl + "/api/players/playerInfo?access_token=" + tokenInfo.id;

		WWW www = new WWW (url);
		yield return www;

		// A transport error or an empty body ends the attempt and leaves GlobalConfig unchanged.
		if (www.error != null || string.IsNullOrEmpty (www.text))
			yield break;

		GlobalConfig.conectInfo = JsonUtility.FromJson<ConectInfo> (www.text);

		Debug.LogError (www.text);

		// Keeps the higher of the local and server points for each level: local 2 and server 3
		// becomes 3, while local 3 and server 1 stays 3.
		for (int i = 0; i < GlobalConfig.conectInfo.player.levelPoints.Length; i++) 
		{
			if (PlayerPrefs.GetInt ("Level_" + i, 0) < GlobalConfig.conectInfo.player.levelPoints[i]) 
			{
				PlayerPrefs.SetInt ("Level_" + i, GlobalConfig.conectInfo.player.levelPoints[i]);
			}
		}

		// Gold is overwritten with the server's moneyHard value rather than merged.
		GlobalConfig.gold = GlobalConfig.conectInfo.player.moneyHard;

		// While the server reports the player as unauthorized, this waits five seconds and
		// restarts TakeToken, which leads back here and forms a retry loop.
		if (!GlobalConfig.conectInfo.authorized) 
		{
			yield return new WaitForSeconds (5f);
			TryTakeToken ("GetPlayerInfo");
		}
	}

	public void FBLogin()
	{
		CallFBLogin ();
	}

    /// <summary>
    /// If a saved Facebook session already exists, level loading starts at once and the login flow
    /// is skipped.
    /// </summary>
    private void OnInitComplete()
    {
        Debug.Log("Success - Check log for details");
        if (FB.IsLoggedIn)
            StartLoadData();
    }

    private void OnHideUnity(bool isGameShown)
    {
    }


    private void CallFBLogin()
    {
        // Logging out first means each press starts a new login request instead of reusing a
        // session.
        FB.LogOut();
        List<string> perms = new List<string>() { "public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions(perms, HandleLoginResult);
    }


    protected void HandleLoginResult(IResult result)
    {
        if (result == null)
        {
            Debug.Log("Null Response\n");
            return;
        }

        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Error - Check log for details");
            Debug.Log("Error Response:\n" + result.Error);
        }
        else if (result.Cancelled)
        {
            Debug.Log("Cancelled - Check log for details");
            Debug.Log("Cancelled Response:\n" + result.RawResult);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Success - Check log for details");
            Debug.Log("Success Response:\n" + result.RawResult);

            // The profile request feeds HandleApiResult and the picture request feeds
            // ProfilePhotoCallback; they complete independently and in either order.
            FB.API("/me?fields=id,email,first_name,last_name,location,birthday,gender", HttpMethod.GET, HandleApiResult);
            FB.API("/me/picture", HttpMethod.GET, ProfilePhotoCallback);
        }
        else
        {
            Debug.Log("Empty Response\n");
        }

        Debug.Log(result.ToString());
    }

    protected void HandleApiResult(IResult result)
    {
        if (result == null)
        {
            Debug.Log("Null Response\n");
            return;
        }

        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Error - Check log for details");
            Debug.Log("Error Response:\n" + result.Error);
        }
        else if (result.Cancelled)
        {
            Debug.Log("Cancelled - Check log for details");
            Debug.Log("Cancelled Response:\n" + result.RawResult);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Success - Check log for details");
            Debug.Log("Success Response:\n" + result.RawResult);
            
            // On a successful profile fetch, the registration event is logged and the raw profile
            // JSON is sent to the server.
            LogFBRegistrEvent();

            StartCoroutine(SendFbLogin(result.RawResult));
        }
        else
        {
            Debug.Log("Empty Response\n");
        }

        Debug.Log(result.ToString());
    }

    /// <summary>
    /// Sends the Facebook id parsed from the profile along with the full profile text; a response
    /// that starts with an error object is treated as failure.
    /// </summary>
    private IEnumerator SendFbLogin(string profile)
    {
        if (GlobalConfig.tokenInfo == null)
            yield break;

        string url = GlobalConfig.serverurl + "/api/players/connectFB?access_token=" + tokenInfo.id;

        WWWForm form = new WWWForm();
        JSONNode node = JSON.Parse(profile);
        form.AddField("facebookId", node["id"].Value);
        form.AddField("profile", profile);

        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        if (www.error != null || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text.StartsWith("{\"error\""))
            yield break;

        GlobalConfig.conectInfo.player = JsonUtility.FromJson<Player>(www.downloadHandler.text);

        // Points for level indexes below maxlevel are zeroed first, so the next loop copies the
        // account's points instead of keeping higher local values.
        for (int i = 0; i < GlobalConfig.maxlevel; i++)
        {
            PlayerPrefs.SetInt("Level_" + i, 0);
        }

        for (int i = 0; i < GlobalConfig.conectInfo.player.levelPoints.Length; i++)
        {
            if (PlayerPrefs.GetInt("Level_" + i, 0) < GlobalConfig.conectInfo.player.levelPoints[i])
            {
                PlayerPrefs.SetInt("Level_" + i, GlobalConfig.conectInfo.player.levelPoints[i]);
            }
        }

        GlobalConfig.gold = GlobalConfig.conectInfo.player.moneyHard;

        // Level loading starts only after the account data has been applied.
        StartLoadData();
    }

    /// <summary>
    /// Logs the SDK's complete-registration event with a registration-method parameter and no value
    /// to sum.
    /// </summary>
    public void LogFBRegistrEvent()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["fb_registration_method"] = "FB_CompletedRegistration_IOS";

        string eventName = "fb_mobile_complete_registration";

        FB.LogAppEvent(eventName, null, dict);
    }

    /// <summary>
    /// Posts isSandbox true for ids 0 to 999, one request at a time, waiting for each response
    /// before sending the next.
    /// </summary>
    private IEnumerator ResetLevel()
    {
        for (int i = 0; i < 1000; i++)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", i);
            form.AddField("isSandbox", "true");

            UnityWebRequest www = UnityWebRequest.Post("http://levels.example/api/GameLevels/changeSandboxMode", form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// Sends the same request as ResetLevel, but with isSandbox false and only for the listed ids.
    /// </summary>
    private IEnumerator AddLevel()
    {
        int[] levels = {171, 157, 158, 159, 160, 161, 162, 163, 164, 165, 137, 172, 169, 170, 168, 179, 173, 191, 175, 84, 174, 180, 186, 270, 181, 184, 188, 195, 221, 243, 114, 117, 232, 105, 237, 116, 245, 247, 250, 249, 233, 178, 85, 360, 361, 362, 234, 199, 251, 252, 196, 185, 220, 189, 253, 248, 257, 182, 363, 216, 108, 256, 183, 239, 254, 261, 367, 364, 365, 265, 366, 291, 268, 269, 240, 236, 304, 177, 285, 287, 271, 290, 295, 283, 284, 288, 298, 262, 246, 197, 289, 198, 292, 192, 296, 305, 306, 299, 308, 193, 300, 264, 310, 309, 303, 194, 311, 312, 293, 314, 332, 333, 222, 334, 336, 337, 219, 338, 235, 201, 375, 376, 377, 378, 379, 382, 383, 384, 386, 387, 388, 307, 259, 301, 263 }; 

        for (int i = 0; i < levels.Length; i++)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", levels[i]);
            form.AddField("isSandbox", "false");

            UnityWebRequest www = UnityWebRequest.Post("http://levels.example/api/GameLevels/changeSandboxMode", form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
        }
    }

    #endregion

    #region photo facebook
    //Handle the profile photo of the user
    private void ProfilePhotoCallback(IGraphResult result)
    {
        // A result is saved only when it has no error and carries a texture.
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            SaveProfilePhoto(result.Texture);
        }
    }

    private void SaveProfilePhoto(Texture2D tex)
    {
        byte[] bytes = tex.EncodeToPNG();
        // FileMode.Create overwrites any earlier photo at this path with the new PNG bytes.
        FileStream file = File.Open(Application.persistentDataPath + "/" + "profilePhoto", FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(bytes);
        file.Close();
    }

    #endregion
}
