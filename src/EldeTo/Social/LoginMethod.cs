/*
 * Holds login method names as string constants whose values equal their field names.
 */
namespace EldeTo.Social
{
    public static class LoginMethod
    {
        public const string Facebook = "Facebook";
        public const string Twitter = "Twitter";
        public const string LocalUser = "LocalUser";
        public const string GamerUser = "GamerUser";
    }
}
