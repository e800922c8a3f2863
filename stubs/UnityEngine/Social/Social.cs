// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): no account is signed in; signing in comes back cancelled on a later frame.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	// The platform a device has when no game service is active.
	internal class NoSocialPlatform : ISocialPlatform
	{
		private readonly ILocalUser user = new SignedOutUser();
		public ILocalUser localUser { get { return user; } }
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			StandInAnswers.Post(() => { if (callback != null) callback(false); });
		}
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			StandInAnswers.Post(() => { if (callback != null) callback(false); });
		}

		class SignedOutUser : ILocalUser
		{
			public string userName { get { return ""; } }
			public string id { get { return ""; } }
			public bool authenticated { get { return false; } }
			/// <summary>
			/// Sign-in always reports false here, whereas Unity's built-in local platform signs a
			/// local user in.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				StandInAnswers.Post(() => { if (callback != null) callback(false); });
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform active;
		public static ISocialPlatform Active
		{
			get { return active ?? (active = new NoSocialPlatform()); }
			set { active = value; }
		}
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}
	}
}
