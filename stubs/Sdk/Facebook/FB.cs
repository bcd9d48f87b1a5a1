// SDK stand-in: Facebook SDK for Unity, FB and AccessToken (no network: login completes with a stand-in token, Graph calls are logged).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Debug.Log("FB.Init");
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("FB.LogInWithPublishPermissions(" + (permissions == null ? "" : string.Join(",", permissions)) + ")");
			var token = new AccessToken("standin-access-token", "10000000001");
			AccessToken.CurrentAccessToken = token;
			if (callback != null)
				callback(new Result(null, new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } }, token));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Debug.Log("FB.API " + method + " " + query + (formData == null ? "" : " {" + string.Join(",", formData.Select(f => f.Key + "=" + f.Value)) + "}"));
			string error = IsLoggedIn ? null : "An active access token must be used to query information about the current user.";
			if (callback != null)
				callback(new Result(error, new Dictionary<string, object> { { "success", error == null } }, null));
		}

		class Result : ILoginResult, IGraphResult
		{
			public Result(string error, IDictionary<string, object> result, AccessToken token)
			{
				Error = error;
				ResultDictionary = result;
				AccessToken = token;
			}

			public string Error { get; }
			public IDictionary<string, object> ResultDictionary { get; }
			public string RawResult { get { return JsonConvert.SerializeObject(ResultDictionary); } }
			public bool Cancelled { get { return false; } }
			public AccessToken AccessToken { get; }
			public IList<object> ResultList { get { return null; } }
			public Texture2D Texture { get { return null; } }
		}
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; }
		public string UserId { get; }
	}

	// The SDK's platform callbacks; only FacebookTypes.cs's mobile handler extends it.
	internal interface IFacebookCallbackHandler
	{
	}
}
