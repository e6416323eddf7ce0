// Stand-in for the Steamworks sign-in SDK (Steamworks.NET and its SteamManager): signs in one local player.
namespace Steamworks
{
    public static class SteamUser
    {
    }

    public static class SteamFriends
    {
    }
}

public class SteamManager
{
}
