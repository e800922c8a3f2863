// Stand-in for the Google Play Games plugin (GooglePlayGames): never signed in, so signing out leaves Social.Active's user signed out.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
		public static PlayGamesPlatform Instance { get { return instance; } }
		public void SignOut() { }
	}

	public class PlayGamesUserProfile
	{
		private readonly string displayName, playerId, avatarUrl;
		internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			this.displayName = displayName;
			this.playerId = playerId;
			this.avatarUrl = avatarUrl;
		}
		public string userName { get { return displayName; } }
		public string id { get { return playerId; } }
		public string AvatarURL { get { return avatarUrl; } }
	}
}
