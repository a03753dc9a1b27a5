/*
 * Runs the player login flow as a Unity component behind ILoginController. Initialize signs into
 * the gamer service, and LaunchLoginProcess either resumes the remembered last user or opens
 * panels to play locally or to sign in or sign up with PlayFab. Successful sign-ins of the player
 * profile end in ConnectInventory or ConnectAndMergeInventory, which attach the inventory, raise
 * UserChanged, start the cloud login and report success through the one stored callback.
 * IsLoginTime is gated by the mLoginProcessing counter and the loginAccepted flag. Initialize must
 * run before anything calls CallUserChanged, because CallUserChanged writes through the static
 * Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;
using System.Collections.Generic;

using EldeTo;
using EldeTo.Cloud;
using EldeTo.Gamer;
using EldeTo.Social;
using EldeTo.Services;

namespace EldeTo
{
    public class LoginController2 : MonoBehaviour, ILoginController
    {
        /// <summary>
        /// Name of the scene where IsLoginTime starts the delayed login; it is compared exactly
        /// with the active scene's name.
        /// </summary>
        public string LoginScene = string.Empty;

        // PUBLIC
        public IUserProfile Profile;
        /// <summary>
        /// Set by the gamer-service login: the result profile on success, null on failure.
        /// </summary>
        public IUserProfile GamerProfile;

        // PRIVATE
        bool waitLogin = false;
        /// <summary>
        /// Set true by LoginPanelAccess one second after IsLoginTime first runs in the login scene;
        /// nothing here sets it back to false.
        /// </summary>
        bool loginAccepted = false;
        /// <summary>
        /// Number of login requests still waiting for a reply. Each request adds one before it
        /// starts, and both its success and error callbacks subtract one, so IsLoginTime waits for
        /// zero.
        /// </summary>
        int mLoginProcessing = 0;
        /// <summary>
        /// Written by StartLoginProcess and consumed once by NotifyLogin.
        /// </summary>
        Action<bool> mLoginCallback;

        //------------------------------------------------------------------
        #region Selected Gamer Service
        public enum LoginGamerService { LocalGamerService = 0, SocialGameService = 1 }

        /// <summary>
        /// The member name, taken through ToString, is the key passed to
        /// GamerService.SelectService, so renaming a member changes which service gets selected.
        /// </summary>
        [Header("Selected Gamer Service")]
        public LoginGamerService SelectedGamerService;
        #endregion
        //------------------------------------------------------------------

        // TESTING
        [Header("Testing Properties")]
        public bool RemoveUsers;

        //------------------------------------------------------------------
        #region Singleton / UserChanged Event
        // INSTANCE
        public static LoginController2 Instance { get; private set; }

        public static event EldeTo.Gamer.UserChanged UserChanged;

        /// <summary>
        /// Null profiles are ignored. Otherwise the profile is stored on the static Instance and
        /// UserChanged is raised, so Instance must already be set by Initialize or the write throws
        /// a NullReferenceException.
        /// </summary>
        public static void CallUserChanged(IUserProfile profile)
        {
            if (profile != null)
            {
                Instance.Profile = profile;
                if (UserChanged != null) UserChanged(profile);
            }
        }
        #endregion
        //------------------------------------------------------------------
        #region ILoginController Implementation
        bool ILoginController.HasConfirmed()
        {
            // Always reports no confirmation; ConfirmPermissions answers true without asking.
            return false;
        }

        bool ILoginController.IsLoginTime()
        {
            // This check is polled. Outside the login scene it keeps returning false. The first
            // call made inside that scene schedules LoginPanelAccess one second later and returns
            // false. Later calls return true only after that has fired and no request is
            // outstanding: with counter 1 and accepted true the result is false, and once the
            // counter drops to 0 it is true.
            if (!waitLogin)
            {
                if (SceneManager.GetActiveScene().name == LoginScene)
                {
                    // Set before the Invoke so the delay is scheduled once rather than on every
                    // poll.
                    waitLogin = true;

                    // Delay for open login panel (Case Daily Word first install)
                    Invoke("LoginPanelAccess", 1f);
                }
                return false;
            }
            return (mLoginProcessing == 0 && loginAccepted);
        }

        void ILoginController.Initialize()
        {
            // Only the first controller to initialize becomes Instance and starts the gamer login;
            // later calls do nothing.
            if (Instance == null)
            {
                Instance = this;
                LoginGamerServiceWithoutCloud();
            }
        }

        void Awake()
        {
            // The RemoveUsers test flag deletes the stored local and PlayFab profiles and clears
            // the remembered last user. The cloud service is then selected in every case.
            if (RemoveUsers)
            {
                UserProfile.DelUserProfile("LocalUserService");
                UserProfile.DelUserProfile("PlayFabService");
                UserProfile.LastUser = string.Empty;
            }
            CloudService.SelectService("PlayFabService");
        }

        void ILoginController.Logout()
        {
            
        }
        #endregion
        //------------------------------------------------------------------
        #region GamerService Setup
        void LoginGamerServiceWithoutCloud()
        {
            // The enum member name is the service key, e.g. SocialGameService selects
            // "SocialGameService".
            GamerService.SelectService(SelectedGamerService.ToString());

            // Incremented before the call so IsLoginTime stays false until one of the callbacks
            // below decrements it.
            mLoginProcessing++;
            GamerService.Login(
                result =>
                {
                    Debug.Log("LoginController.LoginGamerServiceWithoutCloud() - success");
                    GamerProfile = result.Profile;

                    mLoginProcessing--;
                },
                error =>
                {
                    Debug.Log("LoginController.LoginGamerServiceWithoutCloud() - failed for reason: " + error.ErrorMessage);
                    GamerProfile = null;

                    mLoginProcessing--;
                }
            );
        }
        #endregion
        //------------------------------------------------------------------

        void LoginPanelAccess()
        {
            loginAccepted = true;
        }

        void ILoginController.LaunchLoginProcess(Action<bool> callback)
        {
            StartLoginProcess(callback);
        }

        void ILoginController.ConfirmPermissions(Action<bool> callback)
        {
            if (callback != null) callback(true);
        }

        void StartLoginProcess(Action<bool> loginCallback)
        {
            // A later call replaces a callback that has not fired yet.
            mLoginCallback = loginCallback;
            // IF (login settings Remember last user) - check last login
            if (UserProfile.RememberLast && UserProfile.HasLastUser)
            {
                // LastUser Exists?
                if (UserProfile.HasProfile(UserProfile.LastUser))
                {
                    // The remembered user, found in the cache or on disk, is resumed by its
                    // ServiceName. If the name matches neither check below, no login starts and
                    // the stored callback is not called.
                    Profile = UserProfile.Get(UserProfile.LastUser);
                    // Local Service?
                    if (Profile.ServiceName == "LocalUserService")
                    {
                        LoginLocalService();
                    }
                    // PlayFab Service?
                    if (Profile.ServiceName == "PlayFabService")
                    {
                        LoginRemoteService();
                    }
                }
                else
                {
                    // OTHERWISE - Launch login scene
                    OpenLoginPanel(loginCallback);
                }
            }
            else
            {
                // NOT Remember last user - Launch login scene
                OpenLoginPanel(loginCallback);
            }
        }

        void NotifyLogin(bool success)
        {
            // The field is cleared before the callback runs, so each stored callback fires at most
            // once, even if it starts another login.
            var callback = mLoginCallback;
            mLoginCallback = null;
            if (callback != null) callback(success);
        }

        public void OpenOptions()
        {
            // With a profile, this offers rename, sign up or cancel; without one it goes straight
            // to the login-or-play panel.
            if (Profile != null)
            {
                Login.PFSelectionPanel.Show(I2.Loc.ScriptLocalization.OPTIONS, new[] { I2.Loc.ScriptLocalization.RENAME_PLAYER, I2.Loc.ScriptLocalization.SIGN_UP, I2.Loc.ScriptLocalization.CANCEL },
                    (selected) =>
                    {
                        // Index 0 re-raises UserChanged when the name panel finishes, and 1 opens
                        // the login panel. Index 2 (cancel) or any other index does nothing.
                        switch (selected)
                        {
                            case 0:
                                Login.PFNamePanel.Show((done) =>
                                {
                                    CallUserChanged(Profile);
                                });
                                break;
                            case 1:
                                OpenLoginPanel(null);
                                break;
                        }
                    }
                );
            }
            else
            {
                OpenLoginPanel(null);
            }
        }

        /// <summary>
        /// Signs in with the username and password stored in the profile for that id. Both outcomes
        /// go on: success uses the profile the service returns, while an error keeps the stored
        /// profile, so a failed remote login still connects the inventory and reports success.
        /// </summary>
        void LoginWithPlayFab(IUserProfile profile)
        {
            var userProfile = UserProfile.Get(profile.UserId);

            PlayFabService.Instance.Login(userProfile.UserName, userProfile.Password,
                result =>
                {
                    Profile = result.Profile;
                    UserProfile.LastUser = Profile.UserId;
                    ConnectInventory(Profile);
                },
                error =>
                {
                    Profile = userProfile;
                    UserProfile.LastUser = Profile.UserId;
                    ConnectInventory(Profile);
                }
            );
        }

        void OpenRealLoginPanel(Action<bool> loginCallback)
        {
            SocialService.SelectService("PlayFabService");
            // Passed to the panel and read by the handlers under "username", "password" and
            // "email", so the panel must fill those entries before it invokes a handler; a missing
            // key throws KeyNotFoundException.
            var data = new Dictionary<string, string>();

            // Show receives handlers for login, sign up, password reset and close, in that order,
            // followed by the shared data.
            Login.PFLoginPanel.Show(
                (loginCB) =>
                {
                    // On success the panel's callback runs before the panel closes with 1. On
                    // error it runs only after the message is dismissed.
                    PlayFabService.Instance.Login(data["username"], data["password"],
                        (result) =>
                        {
                            Profile = result.Profile;
                            UserProfile.LastUser = Profile.UserId;
                            if (loginCB != null) loginCB();
                            Login.PFLoginPanel.Instance.Close(1);
                            ConnectInventory(Profile);
                        },
                        (error) =>
                        {
                            Login.PFMessagePanel.Show("Login Error", error.ErrorMessage, new[] { "OK" },
                                (response) =>
                                {
                                    if (loginCB != null) loginCB();
                                }
                            );
                        }
                    );
                },
                (signCB) =>
                {
                    // If a local profile id is mapped, registering merges that profile's inventory
                    // into the new account; otherwise a plain registration runs.
                    if (UserProfile.HasUserProfile("LocalUserService"))
                    {
                        RegisterAndMergeInventory(data, signCB);
                    }
                    else
                    {
                        Register(data, signCB);
                    }
                },
                (forgetCB) =>
                {
                    PlayFabService.Instance.ForgetPassword(data["email"],
                         (success) =>
                         {
                             // The reset result is ignored; the login view is shown again either
                             // way.
                             Login.PFLoginPanel.Instance.ShowLoginPanel();
                         }
                     );
                },
                (selected) =>
                {
                    // When the panel reports -1 and no profile has been set yet, play falls back
                    // to a local login.
                    if (selected == -1 && Profile == null)
                    {
                        LoginLocalService();
                    }
                },
                data
            );
        }

        void OpenLoginPanel(Action<bool> loginCallback)
        {
            Login.PFLoginOrPlay.Show((selected) =>
                {
                    // Option 1 opens the full sign-in panel, and any other option plays with the
                    // local service.
                    if (selected == 1)
                    {
                        OpenRealLoginPanel(loginCallback);
                    }
                    else
                    {
                        LoginLocalService();
                    }
                }
            );
        }

        /// <summary>
        /// True only when a local profile id is mapped and that profile has a non-empty CloudId.
        /// </summary>
        bool IsLocalProfileConnectedToCloudService()
        {
            if (UserProfile.HasUserProfile("LocalUserService"))
            {
                IUserProfile localProfile = UserProfile.GetUserProfile("LocalUserService");
                return localProfile.HasCloudId();
            }
            return false;
        }

        /// <summary>
        /// Creates a PlayFab account from the panel data. On success it becomes the last user and
        /// its inventory is connected. On error the message is shown, and the panel callback runs
        /// once the message is dismissed.
        /// </summary>
        void Register(Dictionary<string, string> data, UnityEngine.Events.UnityAction callback)
        {
            PlayFabService.Instance.Register(data["username"], data["password"], data["email"],
                (result) =>
                {
                    Profile = result.Profile;
                    UserProfile.LastUser = Profile.UserId;
                    if (callback != null) callback();
                    Login.PFLoginPanel.Instance.Close(1);
                    ConnectInventory(Profile);
                },
                (error) =>
                {
                    Login.PFMessagePanel.Show("Signup Error", error.ErrorMessage, new string[] { "OK" },
                        (response) =>
                        {
                            if (callback != null) callback();
                        }
                    );
                }
            );
        }

        /// <summary>
        /// Same as Register, but it ends in ConnectAndMergeInventory so the mapped local profile's
        /// inventory is folded into the new account.
        /// </summary>
        void RegisterAndMergeInventory(Dictionary<string, string> data, UnityEngine.Events.UnityAction callback)
        {
            PlayFabService.Instance.Register(data["username"], data["password"], data["email"],
                (result) =>
                {
                    Profile = result.Profile;
                    UserProfile.LastUser = Profile.UserId;
                    if (callback != null) callback();
                    Login.PFLoginPanel.Instance.Close(1);
                    ConnectAndMergeInventory(Profile);
                },
                (error) =>
                {
                    Login.PFMessagePanel.Show("Signup Error", error.ErrorMessage, new string[] { "OK" },
                        (response) =>
                        {
                            if (callback != null) callback();
                        }
                    );
                }
            );
        }

        /// <summary>
        /// Adds credentials to the account behind the current Profile. On success Profile is kept
        /// as it is and its inventory is connected again.
        /// </summary>
        void AddUsernameAndPassword(Dictionary<string, string> data, UnityEngine.Events.UnityAction callback)
        {
            PlayFabService.Instance.AddUsernamePassword(data["username"], data["password"], data["email"],
                (result) =>
                {
                    if (callback != null) callback();
                    Login.PFLoginPanel.Instance.Close(1);

                    ConnectInventory(Profile);
                },
                (error) =>
                {
                    Login.PFMessagePanel.Show("Register Error", error.ErrorMessage, new string[] { "OK" },
                        (response) =>
                        {
                            if (callback != null) callback();
                        }
                    );
                }
            );
        }

        IEnumerator IELogin(string username, string password, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback, UnityEngine.Events.UnityAction callback)
        {
            yield return new WaitForSeconds(5);
        }

        IEnumerator IERegister(string username, string password, string email, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            yield return new WaitForSeconds(5);
        }

        IEnumerator IEForgetPassword(string email, Action<bool> resultCallback)
        {
            yield return new WaitForSeconds(5);
        }

        void ConnectAndMergeInventory(IUserProfile profile)
        {
            // A null profile does nothing, and no result is reported to the stored callback.
            if (profile != null)
            {
                // Save local profile before it gets overwritten
                IUserProfile localProfile = UserProfile.GetUserProfile("LocalUserService");

                // Pause Inventory file saving
                Inventory.Paused = true;

                // Load or create inventory using cloud Id
                Inventory.Connect(profile.UserId);

                // Merge local inventory with profile local inventory
                if (localProfile != null && Inventory.HasInventory(localProfile.UserId))
                {
                    // Fetched before Inventory.Remove drops the local inventory, so its user data
                    // can still be read below.
                    Inventory localInventory = Inventory.Get(localProfile.UserId);
                    Inventory.Merge(localProfile.UserId);

                    //Special : Merge Bits
                    EldeTo.Economy.EconomyService.InitBits("GCDaily2010to2020", localInventory.GetUserData("GCDaily2010to2020"));
                    // Each key's value is copied from the local inventory's user data into the
                    // economy service under the same key.
                    EldeTo.Economy.EconomyService.InitBits("GCDaily2020to2030", localInventory.GetUserData("GCDaily2020to2030"));
                    EldeTo.Economy.EconomyService.InitBits("GCDaily2030to2040", localInventory.GetUserData("GCDaily2030to2040"));
                    EldeTo.Economy.EconomyService.InitBits("GCDaily2040to2050", localInventory.GetUserData("GCDaily2040to2050"));

                    // After removal HasInventory is false for the local id, so this block does not
                    // run again for it.
                    Inventory.Remove(localProfile.UserId);
                }

                // Raised while saving is still paused and before the local profile mapping and
                // file are deleted.
                CallUserChanged(profile);

                // Delete local profile
                UserProfile.DelUserProfile("LocalUserService");

                // Resume Inventory file saving
                Inventory.Paused = false;

                LoginCloudService(profile);
                // Success is reported whatever the cloud login's outcome, since its callbacks
                // never call NotifyLogin.
                NotifyLogin(true);
            }
        }

        void ConnectInventory(IUserProfile profile)
        {
            // Saving stays paused while the inventory is switched and the Premium and AdRemover
            // items are reset, and UserChanged is raised during the pause. Saving then resumes,
            // the cloud login starts and success is reported; a null profile does nothing.
            if (profile != null)
            {
                // Pause Inventory file saving
                Inventory.Paused = true;

                // Load or create inventory using Profile cloud Id
                Inventory.Connect(profile.UserId);

                //Init default / local item
                EldeTo.Economy.EconomyService.ResetItem("Premium");
                EldeTo.Economy.EconomyService.ResetItem("AdRemover");

                CallUserChanged(profile);
                // Resume Inventory file saving
                Inventory.Paused = false;

                LoginCloudService(profile);
                NotifyLogin(true);
            }
        }

        void LoginRemoteService()
        {
            // Resumes the remembered user through PlayFab with the credentials stored in its
            // profile.
            SocialService.SelectService("PlayFabService");
            LoginWithPlayFab(Profile);
        }

        void LoginLocalService()
        {
            SocialService.SelectService("LocalUserService");

            // Counted in mLoginProcessing like the gamer login. A failure reports false to the
            // stored callback without touching Profile.
            mLoginProcessing++;
            SocialService.Login(
                (result) =>
                {
                    Debug.Log("LoginController.LoginLocalServiceWithoutCloud() - success");
                    Profile = result.Profile;
                    // Stored before ConnectInventory so a later StartLoginProcess can resume this
                    // profile when RememberLast is on.
                    UserProfile.LastUser = Profile.UserId;

                    ConnectInventory(Profile);

                    mLoginProcessing--;
                },
                (error) =>
                {
                    Debug.Log("LoginController.LoginLocalServiceWithoutCloud() - failed for reason: " + error.ErrorMessage);
                    mLoginProcessing--;
                    NotifyLogin(false);
                }
            );
        }

        void LoginCloudService(IUserProfile profile)
        {
            // On success the profile's login data is saved into the inventory and inventory
            // updates start; on error the updates are stopped.
            CloudService.LoginWithProfile(profile, true,
                (result) =>
                {
                    // Save login data into profile
                    Inventory.UpdateLoginData(profile);

                    // Start Inventory updates
                    ServiceManager.Instance.StartInventoryUpdate();
                },
                (error) =>
                {
                    // Stop Inventory updates
                    ServiceManager.Instance.StopInventoryUpdate();
                }
            );
        }
        //------------------------------------------------------------------
    }
}
