/*
 * Authenticates this device with the server and then loads the player's data. TryTakeToken posts
 * the device identifier, a device type of 1 and the model and OS to the auth endpoint. It stores
 * the returned token in GlobalConfig.tokenInfo, then calls GetPlayerInfo, whose Load coroutine
 * uses that token to fill conectInfo. If the reply is not authorized, Load requests a new token,
 * so the two coroutines keep cycling for as long as the server answers unauthorized.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

[System.Serializable]
public class TokenInfo
{
    public string id;
    public string ttl;
    public string created;
    public int playerCredentialId;
    public int playerId;
}

[System.Serializable]
public class ConectInfo
{
	public bool authorized;
	public Player player;
}
 
[System.Serializable]
public class Player
{
	public string firstname;
	public string lastname;
	public string gender;
	public string country;
	public string email;

	public int level;
    public int chapter;
    public int moneyHard;
    public int moneySoft;
	public string lastLogin;
	public bool isDev;

	public int adViews;
	public int paymentCount;
	public int paymentAmount;

	public int[] levelPoints;
	public bool isRemoved;
	public int id;
	public int parentId;
	public int[] deviceIds;
} 

public class Client: MonoBehaviour
{
    public ConectInfo conectInfo;

    public void TryTakeToken(string func)
    {
        StartCoroutine(TakeToken(func));

    }
    // Coroutine that conects with the server and takes the token to access the server.
    IEnumerator TakeToken(string func)
    {
        string url = GlobalConfig.serverurl + "/api/players/authDevice";

        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
        form.AddField("deviceTypeId", 1);
        form.AddField("deviceInfo", "{\"deviceModel\" : \"" + SystemInfo.deviceModel + "\", \"operatingSystem\" : \"" + SystemInfo.operatingSystem + "\"}");

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url, form);
        yield return www.Send();

        // The reply is parsed with SimpleJSON and turned back into text so that JsonUtility can
        // map it onto TokenInfo.
        JSONNode n = JSON.Parse(www.downloadHandler.text);
        GlobalConfig.tokenInfo = JsonUtility.FromJson<TokenInfo>(n.ToString());

        // GetPlayerInfo is invoked by name with no delay, and that request uses the token stored
        // just above.
        Invoke("GetPlayerInfo", 0);
    }

    public void GetPlayerInfo()
    {
        StartCoroutine(Load());
    }

    public IEnumerator Load()
    {
        // Without a token the request cannot be authenticated, so the coroutine ends and
        // conectInfo is left as it was.
        if (GlobalConfig.tokenInfo == null)
            yield break;
        string url = GlobalConfig.serverurl + "/api/players/playerInfo?access_token=" + GlobalConfig.tokenInfo.id;
        WWW www = new WWW(url);
        yield return www;
        Debug.Log(www.text);
        JSONNode n = JSON.Parse(www.text);

        conectInfo = JsonUtility.FromJson<ConectInfo>(n.ToString());
        // authorized is set again, read from the parsed node as a bool.
        conectInfo.authorized = n["authorized"].AsBool;
        if (!conectInfo.authorized)
        {
            // The new token request ends by calling GetPlayerInfo again, which repeats this check.
            TryTakeToken("GetPlayerInfo");
        }
    }
}
