/*
 * Queues game events as JSON text and uploads them to the server, keeping a copy in eventsData.dat
 * under the persistent data path so unsent events survive a restart. Start registers the static
 * main instance, loads any saved text and, if the network is reachable, sends it. AddEvent appends
 * an event, saves it and starts SendData. SendData first needs a token; without one it runs
 * TakeToken, which authenticates the device and starts SendData again. A successful upload empties
 * the file and the in-memory text, then updates GlobalConfig's player and gold from the reply. A
 * reply marked as an error gets a new token and a retry.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SimpleJSON;


public class EventSender : MonoBehaviour
{
    public static EventSender main;
    /// <summary>
    /// JSON objects joined by commas with no brackets; SendData wraps them in [ ] before posting.
    /// </summary>
    public string events; 
    public ConectInfo conectInfo;
    public Player p;
    public ConnectionLost connectionLost;

    void Start()
	{
        main = this;
		events = "";
        LoadEventsFromFile();
    }


    // Добавляет новые события
    public void AddEvent(int t, string p)
    {
        SaveEventsToFile(t, p);
        StartCoroutine(SendData());
    }

    // Можно вызвать в любой момент, когда кажется, что канал может быть открыт
    private void LoadEventsFromFile()
    {
        if (!File.Exists(Application.persistentDataPath + "/eventsData.dat"))
            return;
        events = File.ReadAllText(Application.persistentDataPath + "/eventsData.dat");
        Debug.LogError(events);
        checkConnection();
    }

    // Добавляет строку для отправки в файл
    void SaveEventsToFile(int t, string p)
    {
        // A StreamWriter given only a path overwrites the file, so the whole queue is rewritten
        // each time instead of appended.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/eventsData.dat");
        string save = events;
        // A comma goes only between entries: after two events the text is "\n{...},\n{...}".
        if (events != "")
            save += ",";
        // p is inserted as is, so the caller must pass a valid JSON value.
        save += "\n{\n\"type\": " + t + ",\n\"props\": " + p + "\n}";
        Debug.Log(save);
        events = save;
        sw.WriteLine(save);
        sw.Close();
    }

    IEnumerator SendData()
    {
         if (GlobalConfig.tokenInfo == null)
         {
             StartCoroutine(TakeToken());
             yield break;
         }

        Debug.LogError("2");
        string url = GlobalConfig.serverurl + "/api/players/syncEventLog?access_token=" + GlobalConfig.tokenInfo.id;

        WWWForm form = new WWWForm();
        form.AddField("eventLog", "[" + events + "]");

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url, form);
        yield return www.Send();

        // On a network error the queue stays in memory and on disk, and checkConnection can send
        // it later.
        if (www.error != null)
        {
            yield break;
        }

        Debug.LogError("------\n------\n------\n------\n------\n------\neventLog     [" + events + "]" + "------\n------\n------\n------\n------\n------\n" + www.downloadHandler.text + "------\n------\n------\n------\n------\n------\n");
        // Characters 2 to 6 are checked, so a reply beginning {"error" counts as a failure.
        if (www.downloadHandler.text.Substring(2,5) != "error")
        {
        // Opening and then closing the writer leaves the file empty.
        StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/eventsData.dat");
        events = "";
        sw.Close();
            // GlobalConfig.conectInfo must already exist, since only its player field is replaced.
            GlobalConfig.conectInfo.player = JsonUtility.FromJson<Player>(www.downloadHandler.text);
            Debug.LogError(GlobalConfig.conectInfo.player.moneyHard);
            GlobalConfig.gold = GlobalConfig.conectInfo.player.moneyHard;
        }
        else
        {
            StartCoroutine(TakeToken());
            yield break;
        }
    }

    IEnumerator TakeToken()
    {
        string url = GlobalConfig.serverurl + "/api/players/authDevice";

        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("deviceTypeId", 1);
        form.AddField("deviceInfo", "{\"deviceModel\" : \"" + SystemInfo.deviceModel + "\", \"operatingSystem\" : \"" + SystemInfo.operatingSystem + "\"}");

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url, form);
        yield return www.Send();

        JSONNode n = JSON.Parse(www.downloadHandler.text);
        GlobalConfig.tokenInfo = JsonUtility.FromJson<TokenInfo>(n.ToString());

        Debug.LogError("1");
        StartCoroutine(SendData());
    }


	/// <summary>
	/// Fills this component's conectInfo. If no token exists, TakeToken runs, but it goes on to
	/// SendData rather than back here.
	/// </summary>
	IEnumerator TakePlayerInfo()
	{
		if (GlobalConfig.tokenInfo == null)
        {
            StartCoroutine(TakeToken());
            yield break;
        }

		string url = GlobalConfig.serverurl + "/api/players/playerInfo?access_token=" + GlobalConfig.tokenInfo.id;
		WWW www = new WWW(url);
		yield return www;
		Debug.Log(www.text);
		JSONNode n = JSON.Parse(www.text);

		conectInfo = JsonUtility.FromJson<ConectInfo>(n.ToString());
		conectInfo.authorized = n["authorized"].AsBool;
    }

    public bool checkConnection()
    {
        // Returns false without sending when there is no network, and true otherwise, even when
        // nothing is queued.
        if(Application.internetReachability == NetworkReachability.NotReachable)
            return false;
        Debug.Log("Its ok");
        if (events != "")
            StartCoroutine("SendData");
        return true;
    }
}
