// Stand-in for the Facebook SDK (Facebook.Unity): no one is logged in; a login comes back cancelled on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			// Unlike the Facebook SDK, which shows a login dialog, this stub ignores the
			// permissions and always answers cancelled, with no access token.
			StandInAnswers.Post(() => { if (callback != null) callback(new LoginResult()); });
		}

		class LoginResult : ILoginResult
		{
			public string Error { get { return null; } }
			public bool Cancelled { get { return true; } }
			public string RawResult { get { return "{\"cancelled\":true}"; } }
			public AccessToken AccessToken { get { return null; } }
		}
	}
}
