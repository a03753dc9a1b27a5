// Stand-in for the PlayFab SDK's PlayFab.PlayFabSettings: keeps the title id only.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
