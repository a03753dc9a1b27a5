// Stand-in for the Google Play Games plugin's namespaces GooglePlayGames.BasicApi and GooglePlayGames.BasicApi.SavedGame:
// src imports both but calls nothing in them; one status type of each keeps the namespace.
namespace GooglePlayGames.BasicApi
{
    public enum SignInStatus
    {
        Success,
        InternalError,
        Canceled
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }
}
