// Stand-in for Google Play Games plugin for Unity (GooglePlayGames.BasicApi, GPGS <= 0.10): the
// client configuration made by its Builder. The game sets no options, so it carries none.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
