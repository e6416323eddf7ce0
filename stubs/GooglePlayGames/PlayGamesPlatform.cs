// Stand-in for the Google Play Games sign-in SDK: signs in one local player and keeps what the game reports.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus { Success = 1, SuccessWithStale = 2, LicenseCheckFailed = -1, InternalError = -2, NotAuthorized = -3, VersionUpdateRequired = -4, Timeout = -5 }
    public interface OnStateLoadedListener {}
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent {}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation {}
    public class TurnBasedMatch {}
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails {}
}

namespace GooglePlayGames.BasicApi.Quests
{
}

namespace GooglePlayGames.BasicApi.SavedGame
{
}
