/*
 * Pairs the signed-in profile with a NewUser flag from a login.
 */
namespace EldeTo
{
    public class LoginResult
    {
        public IUserProfile Profile;

        public bool NewUser;
    }
}
