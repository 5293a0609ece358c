// Plain stand-in for the game's server: in-memory HTTP endpoints as the game's code calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		readonly List<JsonObject> levels = new List<JsonObject>();
		readonly List<JsonObject> players = new List<JsonObject>();
		readonly Dictionary<string, int> devices = new Dictionary<string, int>();      // deviceId -> device number
		readonly Dictionary<int, JsonObject> devicePlayer = new Dictionary<int, JsonObject>();
		readonly Dictionary<string, int> tokens = new Dictionary<string, int>();       // token -> device number
		readonly Dictionary<string, JsonObject> facebook = new Dictionary<string, JsonObject>();
		public string Url { get; private set; }

		// playersFile (optional): players kept from before, [{deviceId or facebookId, moneyHard, levelPoints}], handed on
		// when that device signs in or that Facebook id is connected.
		public Server(int port, string levelsFile, string playersFile = null)
		{
			if (levelsFile != null && File.Exists(levelsFile))
				foreach (JsonNode l in JsonNode.Parse(File.ReadAllText(levelsFile)).AsArray())
					levels.Add(l.AsObject());
			if (playersFile != null)
				foreach (JsonNode e in JsonNode.Parse(File.ReadAllText(playersFile)).AsArray())
				{
					JsonObject player = NewPlayer();
					player["moneyHard"] = (int?)e["moneyHard"] ?? 120;
					player["levelPoints"] = e["levelPoints"]?.DeepClone() ?? new JsonArray();
					if (e["deviceId"] != null)
						AddDevice((string)e["deviceId"], player);
					if (e["facebookId"] != null)
						facebook[(string)e["facebookId"]] = player;
				}
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			lock (sync) listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				int status = 200;
				string answer;
				lock (sync)
				{
					try { answer = Handle(ctx.Request, ref status); }
					catch (Exception e) { status = 400; answer = Error(400, e.Message); }
				}
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(answer);
					ctx.Response.StatusCode = status;
					ctx.Response.ContentType = "application/json";
					ctx.Response.ContentLength64 = bytes.Length;
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}
		}

		static string Error(int code, string message)
		{
			return new JsonObject { ["error"] = new JsonObject { ["statusCode"] = code, ["message"] = message } }.ToJsonString();
		}

		static Dictionary<string, string> Form(HttpListenerRequest req)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			if (!req.HasEntityBody)
				return form;
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
		}

		JsonObject NewPlayer()
		{
			JsonObject player = new JsonObject
			{
				["firstname"] = "", ["lastname"] = "", ["gender"] = "", ["country"] = "", ["email"] = "",
				["level"] = 0, ["chapter"] = 0, ["moneyHard"] = 120, ["moneySoft"] = 0, ["lastLogin"] = Now(),
				["isDev"] = false, ["adViews"] = 0, ["paymentCount"] = 0, ["paymentAmount"] = 0,
				["levelPoints"] = new JsonArray(), ["isRemoved"] = false, ["id"] = players.Count + 1,
				["parentId"] = 0, ["deviceIds"] = new JsonArray()
			};
			players.Add(player);
			return player;
		}

		int AddDevice(string deviceId, JsonObject player)
		{
			int device = devices[deviceId] = devices.Count + 1;
			devicePlayer[device] = player;
			player["deviceIds"].AsArray().Add(device);
			return device;
		}

		string Handle(HttpListenerRequest req, ref int status)
		{
			string path = req.Url.AbsolutePath.TrimEnd('/'), token = req.QueryString["access_token"] ?? "";
			bool post = req.HttpMethod == "POST";
			Dictionary<string, string> form = post ? Form(req) : new Dictionary<string, string>();
			JsonObject player = tokens.TryGetValue(token, out int device) ? devicePlayer[device] : null;
			if (post && player == null && path is "/api/players/syncEventLog" or "/api/players/connectFB" or "/api/players/truncateMe")
				return Error(401, "Authorization Required");
			switch (req.HttpMethod + " " + path)
			{
				case "POST /api/players/authDevice":
					string deviceId = form.GetValueOrDefault("deviceId", "");
					if (!devices.TryGetValue(deviceId, out device))
						device = AddDevice(deviceId, NewPlayer());
					player = devicePlayer[device];
					player["lastLogin"] = Now();
					token = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
					tokens[token] = device;
					return new JsonObject
					{
						["id"] = token, ["ttl"] = "1209600", ["created"] = Now(),
						["playerCredentialId"] = device, ["playerId"] = (int)player["id"]
					}.ToJsonString();
				case "GET /api/players/playerInfo":
					return (player == null ? new JsonObject { ["authorized"] = false }
						: new JsonObject { ["authorized"] = true, ["player"] = player.DeepClone() }).ToJsonString();
				case "POST /api/players/syncEventLog":
					foreach (JsonNode e in JsonNode.Parse(form.GetValueOrDefault("eventLog", "[]")).AsArray())
						if (e?["type"]?.ToString() == "4" && e["props"]?["amount"] != null)
							player["moneyHard"] = (int)player["moneyHard"] + (int)double.Parse(e["props"]["amount"].ToString(), CultureInfo.InvariantCulture);
					return player.ToJsonString();
				case "POST /api/players/connectFB":
					string fbId = form.GetValueOrDefault("facebookId", "");
					if (facebook.TryGetValue(fbId, out JsonObject owner) && owner != player)
					{
						JsonArray old = player["deviceIds"].AsArray();
						old.Remove(old.First(d => (int)d == device));
						owner["deviceIds"].AsArray().Add(device);
						devicePlayer[device] = player = owner;
					}
					facebook[fbId] = player;
					JsonNode profile = JsonNode.Parse(form.GetValueOrDefault("profile", "{}"));
					player["firstname"] = profile["first_name"]?.ToString() ?? "";
					player["lastname"] = profile["last_name"]?.ToString() ?? "";
					player["email"] = profile["email"]?.ToString() ?? "";
					return player.ToJsonString();
				case "POST /api/players/truncateMe":
					player["levelPoints"] = new JsonArray();
					player["moneyHard"] = 120;
					return "{\"count\":1}";
				case "GET /api/GameLevels/list":
					return new JsonArray(levels.Where(l => (bool?)l["isSandbox"] != true && (bool?)l["isRemoved"] != true).Select(l => l.DeepClone()).ToArray()).ToJsonString();
				case "GET /api/GameLevels/listSandbox":
					return new JsonArray(levels.Select(l => l.DeepClone()).ToArray()).ToJsonString();
				case "POST /api/GameLevels/createNew":
				case "POST /api/GameLevels/updateExisting":
					JsonObject level = new JsonObject
					{
						["name"] = form.GetValueOrDefault("name", ""), ["level"] = int.Parse(form.GetValueOrDefault("level", "0")),
						["chapter"] = int.Parse(form.GetValueOrDefault("chapter", "0")), ["data"] = JsonNode.Parse(form.GetValueOrDefault("data", "{}"))
					};
					if (path.EndsWith("createNew"))
					{
						level["id"] = levels.Select(l => (int?)l["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
						level["isSandbox"] = true;
						level["isRemoved"] = false;
						levels.Add(level);
						return level.ToJsonString();
					}
					JsonObject stored = levels.FirstOrDefault(l => l["id"]?.ToString() == form.GetValueOrDefault("id", ""));
					if (stored == null)
					{
						status = 404;
						return Error(404, "Level not found");
					}
					foreach (string key in new[] { "name", "level", "chapter", "data" })
						stored[key] = level[key].DeepClone();
					return stored.ToJsonString();
			}
			status = 404;
			return Error(404, "Not found");
		}

		static string FindLevels()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string f = Path.Combine(d.FullName, "src", "Assets", "Resources", "levelsInfo.json");
					if (File.Exists(f))
						return f;
				}
			return null;
		}

		static void Main(string[] args)
		{
			Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080, args.Length > 1 ? args[1] : FindLevels(), args.Length > 2 ? args[2] : null);
			Console.WriteLine(server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
