/*
 * A minimal ILoginController that signs into the gamer service only. Initialize makes the first
 * instance the static Instance and starts that login. A successful result goes through
 * CallUserChanged, which stores the profile, connects the inventory to its id and raises
 * UserChanged. The player-login members answer at once: IsLoginTime is always true and
 * LaunchLoginProcess reports success immediately.
 */
using System;
using UnityEngine;
using EldeTo.Gamer;

namespace EldeTo
{
    public class LoginGamerService : MonoBehaviour, ILoginController
    {
        //------------------------------------------------------------------
        #region Selected Gamer Service
        public enum GameService { LocalGamerService = 0, SocialGameService = 1 }
        /// <summary>
        /// The member name is passed to GamerService.SelectService as the service key.
        /// </summary>
        public GameService GamerServiceName;
        #endregion
        //------------------------------------------------------------------
        #region Singleton / UserChanged Event
        // INSTANCE
        public static LoginGamerService Instance { get; private set; }

        public IUserProfile GamerProfile { get; private set; }

        public static event EldeTo.Gamer.UserChanged UserChanged;

        /// <summary>
        /// Null profiles are ignored. Instance must be set by Initialize first, because the profile
        /// is stored through it.
        /// </summary>
        public static void CallUserChanged(IUserProfile profile)
        {
            if (profile != null)
            {
                Instance.GamerProfile = profile;
                Inventory.Connect(profile.UserId);

                if (UserChanged != null) UserChanged(profile);
            }
        }
        #endregion
        //------------------------------------------------------------------
        #region ILoginController Implementation
        public void ConfirmPermissions(Action<bool> callback)
        {
            if (callback != null) callback(true);
        }

        public bool HasConfirmed()
        {
            return false;
        }

        public void Initialize()
        {
            if (Instance == null)
            {
                Instance = this;
                LoginGamerServiceWithoutCloud();
            }
        }

        public bool IsLoginTime()
        {
            return true;
        }

        public void LaunchLoginProcess(Action<bool> callback)
        {
            if (callback != null) callback(true);
        }

        public void Logout()
        {

        }

        private int mLoginProcessing = 0;
        private void LoginGamerServiceWithoutCloud()
        {
            GamerService.SelectService(GamerServiceName.ToString());

            mLoginProcessing++;
            GamerService.Login(
                result =>
                {
                    CallUserChanged(result.Profile);
                    mLoginProcessing--;
                },
                error =>
                {
                    // A failed login leaves GamerProfile null and raises no event.
                    GamerProfile = null;
                    mLoginProcessing--;
                }
            );
        }
        #endregion
        //------------------------------------------------------------------
    }
}
