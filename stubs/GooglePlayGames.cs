// Stand-in for the Google Play Games plugin: Activate makes the engine stand-in's Social sign-in the active platform.
namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static void Activate() { UnityEngine.Social.Activate("Google Play Games"); }
    }
}
