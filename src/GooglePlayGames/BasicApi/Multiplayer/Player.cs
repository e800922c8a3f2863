namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Read-only snapshot of information about a player.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Internal, so only the plugin creates players. All data is held by the base profile.
        /// </summary>
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
