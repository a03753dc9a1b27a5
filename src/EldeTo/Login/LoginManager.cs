/*
 * Lazily creates one shared LoginManager the first time Instance is read and returns that same
 * object afterwards.
 */
using UnityEngine;

namespace EldeTo.Login
{
    public class LoginManager
    {
        private static LoginManager instance = null;

        public static LoginManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginManager();
                }
                return instance;
            }
        }
    }
}
