// Stand-in for the Facebook SDK (sign-in service): one local test user signs in, and stays signed in between starts
// (a file in Application.persistentDataPath, as the SDK keeps its login); app events are logged.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<in T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult { string Error { get; } bool Cancelled { get; } string RawResult { get; } }
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled => false;
		public string RawResult { get; set; }
		public Texture2D Texture { get; set; }
	}

	public static class AppEventName { public const string SpentCredits = "fb_mobile_spent_credits"; }
	public static class AppEventParameterName
	{
		public const string ContentID = "fb_content_id", Description = "fb_description", ContentType = "fb_content_type";
	}

	public static class FB
	{
		public static string testUserId = "10000000000001", testUserEmail = "tester@example.com", testUserFirstName = "Test", testUserLastName = "Player";
		public static bool IsInitialized, IsLoggedIn;
		static string LoginFile => Path.Combine(Application.persistentDataPath, "facebookLogin");

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			IsLoggedIn = File.Exists(LoginFile);
			onInitComplete?.Invoke();
		}
		public static void LogOut()
		{
			IsLoggedIn = false;
			File.Delete(LoginFile);
		}
		/// <summary>
		/// Permissions are ignored and no dialog appears, so login always succeeds and the callback
		/// runs at once; the SDK asks the user and may report a cancel or an error.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			IsLoggedIn = true;
			File.WriteAllText(LoginFile, testUserId);
			callback(new Result { RawResult = $$"""{"access_token":"local-{{testUserId}}","user_id":"{{testUserId}}"}""" });
		}
		/// <summary>
		/// The HTTP method is ignored, and /me/picture gives a blank 1x1 texture instead of a Graph
		/// API request.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			var r = new Result();
			if (!IsLoggedIn) r.Error = "Not logged in";
			else if (query.StartsWith("/me/picture")) r.Texture = new Texture2D(1, 1);
			else if (query.StartsWith("/me")) r.RawResult = $$"""{"id":"{{testUserId}}","email":"{{testUserEmail}}","first_name":"{{testUserFirstName}}","last_name":"{{testUserLastName}}"}""";
			else r.Error = "Unsupported query " + query;
			callback(r);
		}
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
			Debug.Log("FB event " + logEvent + " " + valueToSum + " " + (parameters == null ? "" : string.Join(", ", parameters)));
	}
}
