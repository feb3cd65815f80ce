// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GPGS <= 0.10) and its Android
// bridge (Com.Google.Android.Gms): the types that the declarations in the game's
// src/Com/Google/Android/Gms/Games/Stats/csharp-all-combined_.cs name in their signatures
// (IEventsClient, MatchDelegate, InvitationReceivedDelegate, IDiscoveryListener, IClientImpl,
// Stats, Result). No game code calls any of these, so they carry no members.
namespace GooglePlayGames
{
    public interface TokenClient
    {
    }

    namespace BasicApi
    {
        public enum CommonStatusCodes
        {
        }

        public enum ResponseStatus
        {
        }

        public class PlayerStats
        {
        }

        namespace Events
        {
            public interface IEvent
            {
            }
        }

        namespace Multiplayer
        {
            public class Invitation
            {
            }

            public class TurnBasedMatch
            {
            }
        }

        namespace Nearby
        {
            public struct EndpointDetails
            {
            }
        }
    }

    namespace Native.PInvoke
    {
        public class PlatformConfiguration
        {
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }

    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
