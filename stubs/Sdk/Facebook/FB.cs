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

		public static void Init()
		{
			Debug.Log("FB.Init");
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Debug.Log("FB.LogInWithPublishPermissions(" + (permissions == null ? "" : string.Join(",", permissions)) + ")");
			var token = new AccessToken("standin-access-token", "10000000001");
			AccessToken.CurrentAccessToken = token;
			if (callback != null)
				callback(new Result(new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } }, token));
		}

		/// <summary>
		/// The callback is never called here; the Facebook SDK sends the Graph request and calls
		/// back with its result.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Debug.Log("FB.API " + method + " " + query + (formData == null ? "" : " {" + string.Join(",", formData.Select(f => f.Key + "=" + f.Value)) + "}"));
		}

		class Result : ILoginResult
		{
			public Result(IDictionary<string, object> result, AccessToken token)
			{
				ResultDictionary = result;
				AccessToken = token;
			}

			public string Error { get { return null; } }
			public IDictionary<string, object> ResultDictionary { get; }
			public string RawResult { get { return JsonConvert.SerializeObject(ResultDictionary); } }
			public bool Cancelled { get { return false; } }
			public AccessToken AccessToken { get; }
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
