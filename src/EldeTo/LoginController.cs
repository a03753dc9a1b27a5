/*
 * Signs the player in through a local user service, a gamer service chosen by name and a social
 * account service, then logs the chosen profile into a cloud service and points the shared
 * Inventory at it. Initialize starts the local and gamer logins in the background and counts them
 * in mLoginProcessing. IsLoginTime reports ready once both have finished and a one-second delay
 * has passed after the login scene became active. The interactive entry points go through social
 * or gamer login and fall back to local login on failure. Cloud steps decide whether to link the
 * remote profile to the local one, and whether to merge, rename or just connect the local
 * inventory. Results reach listeners through CallUserChanged, which also sets the shared Profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using CardGameDef;

namespace EldeTo {

    /// <summary>
    /// Acts as the login controller driven through ILoginController. The explicitly implemented
    /// members can be called only through that interface; the public methods serve UI buttons.
    /// Profile fields are written from asynchronous service callbacks, so their values depend on
    /// which logins have already completed.
    /// </summary>
    public class LoginController : MonoBehaviour, ILoginController {
        [HeaderAttribute("Selected Gamer Service")]
        public string GamerServiceName = "LocalGamerService";
        /// <summary>
        /// Name of the scene in which IsLoginTime starts its delay. With the default empty string,
        /// the delay starts only if the active scene's name is also empty.
        /// </summary>
        public string LoginScene = string.Empty;

        /// <summary>
        /// Set once by the first Initialize call. CallUserChanged dereferences it, so Initialize
        /// must run before any profile change is raised.
        /// </summary>
        public static LoginController Instance { get; private set; }

        /// <summary>
        /// Filled by gamer-service logins, LocalProfile by local-service logins and SocialProfile
        /// by social-service logins. A failed background login sets the matching field back to
        /// null.
        /// </summary>
        public IUserProfile GamerProfile = null;
        public IUserProfile LocalProfile = null;
        public IUserProfile SocialProfile = null;

        /// <summary>
        /// The profile most recently announced through CallUserChanged. OpenOptions and
        /// OpenLoginDialog use it to tell whether a user is already active.
        /// </summary>
        public IUserProfile Profile = null;

        public static event Gamer.UserChanged UserChanged;
        /// <summary>
        /// Ignores a null profile entirely, so neither Profile nor the event changes. Otherwise it
        /// stores the profile on Instance before raising UserChanged, so handlers that read
        /// Instance.Profile see the new value.
        /// </summary>
        public static void CallUserChanged ( IUserProfile profile ) {
            if ( profile != null ) {
                Instance.Profile = profile;
                if ( UserChanged != null ) {
                    UserChanged ( profile );
                }
            }
        }

        /// <summary>
        /// Persisted in PlayerPrefs as 1 or 0. A missing key reads as 0, that is false, so a fresh
        /// install has not granted gamer login.
        /// </summary>
        public bool GamerLoginPermission {
            get {
                return PlayerPrefs.GetInt ( "GamerLoginPermission", 0 ) == 1;
            }
            set {
                PlayerPrefs.SetInt ( "GamerLoginPermission", value ? 1 : 0 );
            }
        }

        /// <summary>
        /// Persisted under its own PlayerPrefs key. An unset key reads back as an empty string.
        /// </summary>
        public string RememberMeUser {
            get {
                return PlayerPrefs.GetString ( "LoginRememberMe", string.Empty );
            }

            set {
                PlayerPrefs.SetString ( "LoginRememberMe", value );
            }
        }


        private int currTick = 0;

        /// <summary>
        /// Becomes true the first time IsLoginTime finds the login scene active, so the delay is
        /// scheduled only once.
        /// </summary>
        private bool waitLogin = false;
        /// <summary>
        /// Set by LoginPanelAccess after the one-second delay. It gates IsLoginTime's true result.
        /// </summary>
        private bool loginAccepted = false;
        /// <summary>
        /// Number of background logins still awaiting a callback. It is incremented before each
        /// Login call and decremented in both its success and failure callbacks, so it returns to 0
        /// once every started login has answered.
        /// </summary>
        private int mLoginProcessing = 0;


        void Update () {
        }

        bool ILoginController.HasConfirmed () {
            return GamerLoginPermission;
        }

        bool ILoginController.IsLoginTime () {
            // Until the login scene is seen, every call rechecks the scene name and returns false.
            // The first call in the right scene sets waitLogin and schedules LoginPanelAccess;
            // that call also returns false.
            if ( false == waitLogin ) {
                if ( SceneManager.GetActiveScene ().name == LoginScene ) {
                    waitLogin = true;
                    // Invoke finds the method by its string name, so renaming LoginPanelAccess
                    // breaks this delay silently.
                    Invoke ( "LoginPanelAccess", 1f );
                }
                return false;
            }

            // True only after the delay has fired and both background logins have reported back.
            // For example, with the delay done but the gamer login pending, the counter is 1 and
            // the result is false.
            return mLoginProcessing == 0 && loginAccepted;
        }

        /// <summary>
        /// Only the first instance claims Instance and starts the background local and gamer
        /// logins; later calls do nothing.
        /// </summary>
        void ILoginController.Initialize () {
            Debug.Log ( "LoginController.Initialize()" );
            // A second Initialize call skips everything here, including the permission reset
            // below.
            if ( Instance == null ) {
                Instance = this;

                // The two logins run concurrently and each adjusts mLoginProcessing, which
                // IsLoginTime waits on.
                LoginLocalServiceWithoutCloud ();
                LoginGamerServiceWithoutCloud ();

                // Clears the persisted permission on each first initialization, so HasConfirmed
                // returns false until the player chooses again in this session.
                GamerLoginPermission = false;
            }
        }

        /// <summary>
        /// Runs one second after IsLoginTime first sees the login scene, through Invoke.
        /// </summary>
        void LoginPanelAccess () {
            loginAccepted = true;
        }

        /// <summary>
        /// Always starts with the social service. That path falls back to local login by itself
        /// when the social login fails or is cancelled.
        /// </summary>
        void ILoginController.LaunchLoginProcess ( Action<bool> callback ) {
            Debug.Log ( "LoginController.LaunchLoginProcess()" );

            LoginSocialService ( callback );
        }

        /// <summary>
        /// Shows a two-option chooser whose second entry, index 1, grants gamer login. Any other
        /// selection leaves the permission as it was.
        /// </summary>
        void ILoginController.ConfirmPermissions ( Action<bool> callback ) {
            CardGameSystem.ChooseBox.Show (
                "Choose Profile",
                new string[] {
                    "Local Profile",
                    "Gamer Profile"
                },
                delegate ( int selection ) {
                    if ( selection == 1 ) {
                        GamerLoginPermission = true;
                    }

                    // Reports true whichever option was picked, because the callback only signals
                    // that the choice was made.
                    if ( callback != null ) {
                        callback ( true );
                    }
                }
            );
        }

        /// <summary>
        /// Shows a three-entry menu when a profile is active, or goes straight to the login dialog
        /// when none is.
        /// </summary>
        public void OpenOptions () {
            if ( Profile != null ) {
                EldeTo.Login.PFSelectionPanel.Show (
                    I2.Loc.ScriptLocalization.OPTIONS,
                    new string[] {
                    I2.Loc.ScriptLocalization.RENAME_PLAYER,
                    I2.Loc.ScriptLocalization.SWITCH_PLAYER,
                    I2.Loc.ScriptLocalization.CANCEL
                },
                    delegate ( int selected ) {
                        // Index 0 is rename, 1 is switch and 2 is cancel. Cancel has no case, so
                        // choosing it does nothing.
                        switch ( selected ) {
                            case 1:
                                OpenLoginDialog ();
                                break;
                            case 0:
                                // After the name panel closes, the same Profile is raised again so
                                // that listeners pick up the new name.
                                EldeTo.Login.PFNamePanel.Show ( delegate ( int done ) {
                                    CallUserChanged ( Profile );
                                } );
                                break;
                        }
                    }
                );
            } else {
                OpenLoginDialog ();
            }
        }

        public void OpenLoginDialog () {
            // Selects the social service by name before Login, because SocialService.Login acts on
            // whichever service was last selected.
            EldeTo.Social.SocialService.SelectService ( "PlayFabService" );

            EldeTo.Social.SocialService.Login (
                delegate ( LoginResult result ) {
                    // Login successful
                    SocialProfile = result.Profile;

                    // Inventory updates are started only when the cloud step reports success, and
                    // stopped otherwise.
                    LoginCloudServiceWithSocialProfile (
                        delegate ( bool success ) {
                            if ( success ) {
                                ServiceManager.Instance.StartInventoryUpdate ();
                            } else {
                                ServiceManager.Instance.StopInventoryUpdate ();
                            }
                        }
                    );
                },
                delegate ( ServiceError error ) {
                    // Login fails
                    if ( Profile == null ) {
                        // Runs only when no profile is active yet. If an earlier social login left
                        // a SocialProfile, the cloud step is retried with it; otherwise the flow
                        // falls back to the local service.
                        if ( SocialProfile != null ) {
                            LoginCloudServiceWithSocialProfile (
                            delegate ( bool success ) {
                                if ( success ) {
                                    ServiceManager.Instance.StartInventoryUpdate ();
                                } else {
                                    ServiceManager.Instance.StopInventoryUpdate ();
                                }
                            }
                            );
                        } else {
                            // Same start-or-stop handling of inventory updates as the success
                            // branch above.
                            LoginLocalService (
                            delegate ( bool success ) {
                                if ( success ) {
                                    ServiceManager.Instance.StartInventoryUpdate ();
                                } else {
                                    ServiceManager.Instance.StopInventoryUpdate ();
                                }
                            }
                            );
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Does nothing once permission is already granted. Choosing the second option grants it
        /// and starts the gamer login, whose result is ignored.
        /// </summary>
        public void OpenConfirmPermissions () {
            if ( false == GamerLoginPermission ) {
                CardGameSystem.ChooseBox.Show (
                    "Choose Profile",
                    new string[] {
                        "Local Profile",
                        "Gamer Profile"
                    },
                    delegate ( int selection ) {
                        if ( selection == 1 ) {
                            GamerLoginPermission = true;

                            LoginGamerService (
                                delegate ( bool succes ) {
                                }
                            );
                        }

                    }
                );
            }
        }

        public void Logout () {
        }


        /// <summary>
        /// The static string.Equals compares ordinally and accepts nulls, so two null ids count as
        /// linked. LocalProfile itself must not be null.
        /// </summary>
        private bool HasLocalLinkedWithSocialProfile ( IUserProfile profile ) {
            return string.Equals ( LocalProfile.PFUserId, profile.UserId );
        }

        /// <summary>
        /// Compares the local profile's stored gamer id with the given profile's id. LocalProfile
        /// must be set.
        /// </summary>
        private bool HasLocalLinkedWithGamerProfile ( IUserProfile profile ) {
            return string.Equals ( LocalProfile.GamerId, profile.UserId );
        }

        /// <summary>
        /// The overloads without a parameter only ask whether any link id is stored at all, not
        /// whether it matches the current remote profile.
        /// </summary>
        private bool HasLocalLinkedWithGamerProfile () {
            return LocalProfile.HasGamerId ();
        }

        private bool HasLocalLinkedWithSocialProfile () {
            return LocalProfile.HasPFUserId ();
        }

        /// <summary>
        /// These gamer- and social-side checks need GamerProfile or SocialProfile to be set, since
        /// they read its LocalId.
        /// </summary>
        private bool HasGamerLinkedWithLocalProfile ( IUserProfile profile ) {
            return string.Equals ( GamerProfile.LocalId, profile.UserId );
        }

        private bool HasGamerLinkedWithLocalProfile () {
            return GamerProfile.HasLocalId ();
        }

        private bool HasSocialLinkedWithLocalProfile ( IUserProfile profile ) {
            return string.Equals ( SocialProfile.LocalId, profile.UserId );
        }

        private bool HasSocialLinkedWithLocalProfile () {
            return SocialProfile.HasLocalId ();
        }

        /// <summary>
        /// Groups the three error codes that mean the session or authorization is no longer valid.
        /// </summary>
        private bool IsSessionExpired ( ServiceError error ) {
            return ( error.ErrorCode == ServiceErrorCode.ExpiredAuthToken || error.ErrorCode == ServiceErrorCode.NotAuthenticated || error.ErrorCode == ServiceErrorCode.NotAuthorized );
        }

        /// <summary>
        /// Background local login used by Initialize. It stores the profile only and does not touch
        /// the cloud or the inventory.
        /// </summary>
        private void LoginLocalServiceWithoutCloud () {
            EldeTo.Social.SocialService.SelectService ( "LocalUserService" );
            // Incremented before Login so that the decrement in a callback cannot run first, even
            // if Login answers synchronously.
            ++mLoginProcessing;

            EldeTo.Social.SocialService.Login (
                delegate ( LoginResult result ) {
                    // Login successful
                    Debug.Log ( "LoginController.LoginLocalServiceWithoutCloud() - success" );

                    LocalProfile = result.Profile;
                    // Decremented in both outcomes so that IsLoginTime is not left waiting on a
                    // failed login.
                    --mLoginProcessing;
                },
                delegate ( ServiceError error ) {
                    // Login fails
                    Debug.Log ( "LoginController.LoginLocalServiceWithoutCloud() - failed for reason: " + error.ErrorMessage );

                    LocalProfile = null;
                    --mLoginProcessing;
                }
            );
        }

        /// <summary>
        /// Same counting pattern as the local login, using the gamer service named by
        /// GamerServiceName.
        /// </summary>
        private void LoginGamerServiceWithoutCloud () {
            Gamer.GamerService.SelectService ( GamerServiceName );
            ++mLoginProcessing;

            Gamer.GamerService.Login (
                delegate ( LoginResult result ) {
                    // Login successful
                    Debug.Log ( "LoginController.LoginGamerServiceWithoutCloud() - success" );

                    GamerProfile = result.Profile;
                    --mLoginProcessing;
                },
                delegate ( ServiceError error ) {
                    // Login fails
                    Debug.Log ( "LoginController.LoginGamerServiceWithoutCloud() - failed for reason: " + error.ErrorMessage );

                    GamerProfile = null;
                    --mLoginProcessing;
                }
            );
        }

        /// <summary>
        /// Local fallback used by the gamer and social paths. It reuses an existing LocalProfile
        /// instead of logging in again, then moves on to the cloud step.
        /// </summary>
        private void LoginLocalService ( Action<bool> callback ) {
            Debug.Log ( "LoginController.LoginLocalService()" );

            EldeTo.Social.SocialService.SelectService ( "LocalUserService" );

            if ( LocalProfile != null ) {
                LoginCloudServiceWithLocalProfile ( callback );
            } else {
                EldeTo.Social.SocialService.Login (
                    delegate ( LoginResult result ) {
                        // Login successful
                        Debug.Log ( "LoginController.LoginLocalService() - success" );

                        LocalProfile = result.Profile;

                        LoginCloudServiceWithLocalProfile ( callback );
                    },
                    delegate ( ServiceError error ) {
                        // Login fails
                        Debug.Log ( "LoginController.LoginLocalService() - failed for reason: " + error.ErrorMessage );

                        // ConnectInventory ignores null, so this connects only if LocalProfile was
                        // set by another login in the meantime. The callback gets false either
                        // way.
                        ConnectInventory ( LocalProfile );

                        if ( callback != null ) {
                            callback ( false );
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Coroutine that waits for any gamer authentication already in progress before starting a
        /// new login.
        /// </summary>
        private IEnumerator LoginWithGamerService ( Action<bool> callback ) {
            // The wait has no time limit. It yields one frame at a time until Authenticating reads
            // false.
            while ( Gamer.GamerService.Authenticating ) {
                yield return null;
            }

            Debug.Log ( "LoginController.LoginWithGamerService() - start process" );

            // Authenticating is read a second time here, so the timeout branch below runs only if
            // that second read returns true.
            if ( false == Gamer.GamerService.Authenticating ) {
                Gamer.GamerService.Login (
                    delegate ( LoginResult result ) {
                        // Login successful
                        Debug.Log ( "LoginController.LoginGamerService() - success" );

                        GamerProfile = result.Profile;

                        LoginCloudServiceWithGamerProfile ( callback );
                    },
                    delegate ( ServiceError error ) {
                        // Login fails
                        Debug.Log ( "LoginController.LoginGamerService() - failed for reason: " + error.ErrorMessage );

                        // The failure is shown first, and the local fallback starts only after the
                        // player dismisses the box. The same callback is passed on, so the caller
                        // hears one result from whichever path finishes.
                        ZalveTia.MessageBox.Show (
                            "Login Error",
                            "Login with Gamer service failed! Login with Locally instead.",
                            new string[] { "OK" },
                            delegate ( int selected ) {
                                LoginLocalService ( callback );
                            }
                        );
                    }
                );
            } else {
                Debug.Log ( "LoginController.LoginGamerService() - failed for reason: Authentication timed out!" );

                ZalveTia.MessageBox.Show (
                    "Login Error",
                    "Login with Gamer service failed! Login with Locally instead.",
                    new string[] { "OK" },
                    delegate ( int selected ) {
                        LoginLocalService ( callback );
                    }
                );
            }
        }

        /// <summary>
        /// Skips a new gamer login when the service already reports a logged-in user and a
        /// GamerProfile is cached, and goes straight to the cloud step.
        /// </summary>
        private void LoginGamerService ( Action<bool> callback ) {
            Debug.Log ( "LoginController.LoginGamerService()" );

            Gamer.GamerService.SelectService ( GamerServiceName );

            if ( Gamer.GamerService.IsLoggedIn && GamerProfile != null ) {
                LoginCloudServiceWithGamerProfile ( callback );
            } else {
                StartCoroutine ( LoginWithGamerService ( callback ) );
            }
        }

        /// <summary>
        /// Social counterpart of LoginWithGamerService, with the same frame-by-frame wait and the
        /// same second read of Authenticating.
        /// </summary>
        private IEnumerator LoginWithSocialService ( Action<bool> callback ) {
            while ( EldeTo.Social.SocialService.Authenticating ) {
                yield return null;
            }

            Debug.Log ( "LoginController.LoginWithSocialService() - start process" );

            if ( false == EldeTo.Social.SocialService.Authenticating ) {
                EldeTo.Social.SocialService.Login (
                    delegate ( LoginResult result ) {
                        // Login successful
                        Debug.Log ( "LoginController.LoginWithSocialService() - success" );

                        SocialProfile = result.Profile;

                        LoginCloudServiceWithSocialProfile ( callback );
                    },
                    delegate ( ServiceError error ) {
                        // Login fails
                        if ( error.ErrorCode != ServiceErrorCode.UserCancelled ) {
                            // Real failures show a message before falling back to local login. A
                            // cancellation by the user, in the branch below, falls back silently.
                            Debug.Log ( "LoginController.LoginWithSocialService() - failed for reason: " + error.ErrorMessage );

                            ZalveTia.MessageBox.Show (
                            "Login Error",
                            "Login with account service failed! Login with Locally instead.",
                            new string[] { "OK" },
                            delegate ( int selected ) {
                                LoginLocalService ( callback );
                            }
                        );
                        } else {
                            LoginLocalService ( callback );
                        }
                    }
                );
            } else {
                // The log and message text name the gamer service, but this branch belongs to the
                // social login.
                Debug.Log ( "LoginController.LoginGamerService() - failed for reason: Authentication timed out!" );

                ZalveTia.MessageBox.Show (
                    "Login Error",
                    "Login with Gamer service failed! Login with Locally instead.",
                    new string[] { "OK" },
                    delegate ( int selected ) {
                        LoginLocalService ( callback );
                    }
                );
            }
        }

        /// <summary>
        /// Reuses an existing social session when both the service and the cached SocialProfile are
        /// present, and otherwise starts the coroutine.
        /// </summary>
        private void LoginSocialService ( Action<bool> callback ) {
            EldeTo.Social.SocialService.SelectService ( "PlayFabService" );

            if ( EldeTo.Social.SocialService.IsLoggedIn && SocialProfile != null ) {
                LoginCloudServiceWithSocialProfile ( callback );
            } else {
                StartCoroutine ( LoginWithSocialService ( callback ) );
            }
        }

        /// <summary>
        /// Cloud login for the plain local profile. It needs LocalProfile to be set, since its
        /// UserId is logged first.
        /// </summary>
        private void LoginCloudServiceWithLocalProfile ( Action<bool> callback ) {
            Debug.Log ( "LoginController.LoginCloudServiceWithLocalProfile() - id: " + LocalProfile.UserId );

            EldeTo.Cloud.CloudService.SelectService ( "PlayFabService" );

            // The boolean argument is true here, as in the other fresh-login calls; the branches
            // for an already linked profile pass false.
            EldeTo.Cloud.CloudService.LoginWithProfile (
                LocalProfile,
                true,
                delegate ( LoginResult result ) {
                    // Login successful
                    Debug.Log ( "LoginController.LoginCloudServiceWithLocalProfile() - success" );

                    // The local inventory is connected whether or not the cloud accepts the login;
                    // only the flag passed to the callback differs.
                    ConnectInventory ( LocalProfile );

                    if ( callback != null ) {
                        callback ( true );
                    }
                },
                delegate ( ServiceError error ) {
                    // Login fails
                    Debug.Log ( "LoginController.LoginCloudServiceWithLocalProfile() - failed for reason: " + error.ErrorMessage );

                    ConnectInventory ( LocalProfile );

                    if ( callback != null ) {
                        callback ( false );
                    }
                }
            );
        }

        /// <summary>
        /// Picks among four outcomes for the social profile: merge into an already linked account,
        /// keep a separate account, link and merge, or simply connect. LocalProfile and
        /// SocialProfile must both be set.
        /// </summary>
        private void LoginCloudServiceWithSocialProfile ( Action<bool> callback ) {
            Debug.Log ( "LoginCloudServiceWithSocialProfile()" );

            EldeTo.Cloud.CloudService.SelectService ( "PlayFabService" );

            // check if has local profile
            if ( Inventory.HasInventory ( LocalProfile.UserId ) ) {
                // A local inventory exists, so the choice depends on how the local profile's
                // stored social id relates to SocialProfile.
                Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalProfile() - YES" );

                // check is local profile was linked on cloud 
                if ( HasLocalLinkedWithSocialProfile ( SocialProfile ) ) { // linked on cloud
                    Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalLinkedWithSocialProfile() - YES" );

                    // The local profile already points at this social account, so the local
                    // inventory is merged into it after the cloud login, whatever its outcome.
                    EldeTo.Cloud.CloudService.LoginWithProfile (
                        SocialProfile,
                        false,
                        delegate ( LoginResult result ) {
                            Debug.Log ( "LoginCloudServiceWithSocialProfile.LoginWithProfile(Gamer) - profile: " + result.Profile );

                            MergeLocalToSocialInventory ();

                            if ( callback != null ) {
                                callback ( true );
                            }
                        },
                        delegate ( ServiceError error ) {
                            Debug.Log ( "LoginCloudServiceWithSocialProfile.LoginWithProfile(Gamer) - failed for reason: " + error.ErrorMessage );

                            MergeLocalToSocialInventory ();

                            if ( callback != null ) {
                                callback ( false );
                            }
                        }
                    );
                } else { // not linked on cloud
                    Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalLinkedWithGamerProfile() - NO" );

                    // The local profile is linked to some other social id. This account is used on
                    // its own, without linking or merging.
                    if ( HasLocalLinkedWithSocialProfile () ) {
                        Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalLinkedWithAnyGamerProfile() - YES" );

                        EldeTo.Cloud.CloudService.LoginWithProfile (
                            SocialProfile,
                            true,
                            delegate ( LoginResult result ) {
                                Debug.Log ( "LoginCloudServiceWithSocialProfile.LoginWithProfile(Gamer) - profile: " + result.Profile );

                                ConnectInventory ( SocialProfile );

                                if ( callback != null ) {
                                    callback ( true );
                                }
                            },
                            delegate ( ServiceError error ) {
                                Debug.Log ( "LoginCloudServiceWithSocialProfile.LoginWithProfile(Gamer) - failed for reason: " + error.ErrorMessage );

                                ConnectInventory ( SocialProfile );

                                if ( callback != null ) {
                                    callback ( false );
                                }
                            }
                        );
                    } else {
                        Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalLinkedWithAnyGamerProfile() - NO" );

                        // No link exists yet. A successful link merges the local inventory into
                        // the social account.
                        LinkSocialProfileWithLocalProfile (
                            delegate ( LoginResult result ) {
                                Debug.Log ( "LoginCloudServiceWithSocialProfile.LinkWithProfile() - profile: " + result.Profile );

                                MergeLocalToSocialInventory ();

                                if ( callback != null ) {
                                    callback ( true );
                                }
                            },
                            delegate ( ServiceError error ) {
                                Debug.Log ( "LoginCloudServiceWithSocialProfile.LinkWithProfile() - failed for reason: " + error.ErrorMessage );

                                // The link error decides the follow-up. For both recognized
                                // conflicts the social profile is logged in and its inventory is
                                // connected without merging; the flag passed to LoginWithProfile
                                // is true for one and false for the other.
                                switch ( error.ErrorCode ) {
                                    case ServiceErrorCode.AccountAlreadyLinked:
                                        EldeTo.Cloud.CloudService.LoginWithProfile (
                                            SocialProfile,
                                            true,
                                            delegate ( LoginResult l_result ) {
                                                ConnectInventory ( SocialProfile );

                                                if ( callback != null ) {
                                                    callback ( true );
                                                }
                                            },
                                            delegate ( ServiceError l_error ) {
                                                ConnectInventory ( SocialProfile );

                                                if ( callback != null ) {
                                                    callback ( false );
                                                }
                                            }
                                        );
                                        break;

                                    case ServiceErrorCode.LinkedAccountAlreadyClaimed:
                                        EldeTo.Cloud.CloudService.LoginWithProfile (
                                            SocialProfile,
                                            false,
                                            delegate ( LoginResult l_result ) {
                                                ConnectInventory ( SocialProfile );

                                                if ( callback != null ) {
                                                    callback ( true );
                                                }
                                            },
                                            delegate ( ServiceError l_error ) {
                                                ConnectInventory ( SocialProfile );

                                                if ( callback != null ) {
                                                    callback ( false );
                                                }
                                            }
                                        );
                                        break;

                                    // Any other link error connects the social inventory at once
                                    // and reports failure without a further cloud call.
                                    default:
                                        ConnectInventory ( SocialProfile );

                                        if ( callback != null ) {
                                            callback ( false );
                                        }
                                        break;
                                }
                            }
                        );
                    }
                }
            } else {
                // With no local inventory there is nothing to merge, so the social profile just
                // logs in and its inventory is connected.
                Debug.Log ( "LoginCloudServiceWithSocialProfile() - HasLocalProfile() - NO" );

                EldeTo.Cloud.CloudService.LoginWithProfile (
                    SocialProfile,
                    true,
                    delegate ( LoginResult result ) {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Social) - profile: " + result.Profile );

                        ConnectInventory ( SocialProfile );

                        if ( callback != null ) {
                            callback ( true );
                        }
                    },
                    delegate ( ServiceError error ) {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Social) - failed for reason: " + error.ErrorMessage );

                        ConnectInventory ( SocialProfile );

                        if ( callback != null ) {
                            callback ( false );
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Gamer counterpart of LoginCloudServiceWithSocialProfile, with the same four-way
        /// decision. It compares LocalProfile's gamer id with GamerProfile, and both must be set.
        /// </summary>
        private void LoginCloudServiceWithGamerProfile ( Action<bool> callback ) {
            Debug.Log ( "LoginCloudServiceWithGamerProfile()" );

            EldeTo.Cloud.CloudService.SelectService ( "PlayFabService" );

            // check if has local profile
            if ( Inventory.HasInventory ( LocalProfile.UserId ) ) {
                Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalProfile() - YES" );

                // check is local profile was linked on cloud 
                if ( HasLocalLinkedWithGamerProfile ( GamerProfile ) ) { // linked on cloud
                    // The link id matches GamerProfile, so the local inventory is merged into the
                    // gamer account after the cloud login, whatever its outcome.
                    Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalLinkedWithGamerProfile() - YES" );

                    EldeTo.Cloud.CloudService.LoginWithProfile (
                        GamerProfile,
                        false,
                        delegate ( LoginResult result ) {
                            Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - profile: " + result.Profile );

                            MergeLocalToGamerInventory ();

                            if ( callback != null ) {
                                callback ( true );
                            }
                        },
                        delegate ( ServiceError error ) {
                            Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - failed for reason: " + error.ErrorMessage );

                            MergeLocalToGamerInventory ();

                            if ( callback != null ) {
                                callback ( false );
                            }
                        }
                    );
                } else { // not linked on cloud
                    Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalLinkedWithGamerProfile() - NO" );

                    // Linked to a different gamer id: connect this gamer inventory on its own,
                    // without merging.
                    if ( HasLocalLinkedWithGamerProfile () ) {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalLinkedWithAnyGamerProfile() - YES" );

                        EldeTo.Cloud.CloudService.LoginWithProfile (
                            GamerProfile,
                            true,
                            delegate ( LoginResult result ) {
                                Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - profile: " + result.Profile );

                                ConnectInventory ( GamerProfile );

                                if ( callback != null ) {
                                    callback ( true );
                                }
                            },
                            delegate ( ServiceError error ) {
                                Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - failed for reason: " + error.ErrorMessage );

                                ConnectInventory ( GamerProfile );

                                if ( callback != null ) {
                                    callback ( false );
                                }
                            }
                        );
                    } else {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalLinkedWithAnyGamerProfile() - NO" );

                        // Unlinked: link first, then merge on success. Link errors branch exactly
                        // as in the social version.
                        LinkGamerProfileWithLocalProfile (
                            delegate ( LoginResult result ) {
                                Debug.Log ( "LoginCloudServiceWithGamerProfile.LinkWithProfile() - profile: " + result.Profile );

                                MergeLocalToGamerInventory ();

                                if ( callback != null ) {
                                    callback ( true );
                                }
                            },
                            delegate ( ServiceError error ) {
                                Debug.Log ( "LoginCloudServiceWithGamerProfile.LinkWithProfile() - failed for reason: " + error.ErrorMessage );

                                // The error code may come from the prerequisite local login inside
                                // LinkGamerProfileWithLocalProfile as well as from the link
                                // itself, since that method forwards both.
                                switch ( error.ErrorCode ) {
                                    case ServiceErrorCode.AccountAlreadyLinked:
                                        EldeTo.Cloud.CloudService.LoginWithProfile (
                                            GamerProfile,
                                            true,
                                            delegate ( LoginResult l_result ) {
                                                ConnectInventory ( GamerProfile );

                                                if ( callback != null ) {
                                                    callback ( true );
                                                }
                                            },
                                            delegate ( ServiceError l_error ) {
                                                ConnectInventory ( GamerProfile );

                                                if ( callback != null ) {
                                                    callback ( false );
                                                }
                                            }
                                        );
                                        break;

                                    case ServiceErrorCode.LinkedAccountAlreadyClaimed:
                                        EldeTo.Cloud.CloudService.LoginWithProfile (
                                            GamerProfile,
                                            false,
                                            delegate ( LoginResult l_result ) {
                                                ConnectInventory ( GamerProfile );

                                                if ( callback != null ) {
                                                    callback ( true );
                                                }
                                            },
                                            delegate ( ServiceError l_error ) {
                                                ConnectInventory ( GamerProfile );

                                                if ( callback != null ) {
                                                    callback ( false );
                                                }
                                            }
                                        );
                                        break;

                                    default:
                                        ConnectInventory ( GamerProfile );

                                        if ( callback != null ) {
                                            callback ( false );
                                        }
                                        break;
                                }
                            }
                        );
                    }
                }
            } else {
                // No local inventory exists, so the gamer inventory is connected directly after
                // the cloud login.
                Debug.Log ( "LoginCloudServiceWithGamerProfile() - HasLocalProfile() - NO" );

                EldeTo.Cloud.CloudService.LoginWithProfile (
                    GamerProfile,
                    true,
                    delegate ( LoginResult result ) {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - profile: " + result.Profile );

                        ConnectInventory ( GamerProfile );

                        if ( callback != null ) {
                            callback ( true );
                        }
                    },
                    delegate ( ServiceError error ) {
                        Debug.Log ( "LoginCloudServiceWithGamerProfile.LoginWithProfile(Gamer) - failed for reason: " + error.ErrorMessage );

                        ConnectInventory ( GamerProfile );

                        if ( callback != null ) {
                            callback ( false );
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Linking needs a cloud session for the local profile. If one exists the link runs at
        /// once; otherwise the local profile logs in first.
        /// </summary>
        private void LinkGamerProfileWithLocalProfile ( Action<LoginResult> resultCallback, Action<ServiceError> errorCallback ) {
            Debug.Log ( "LinkGamerProfileWithLocalProfile() - HasLocalLinkedWithAnyGamerProfile() - NO" );

            if ( EldeTo.Cloud.CloudService.IsUserLoggedIn ( LocalProfile ) ) {
                EldeTo.Cloud.CloudService.LinkWithProfile ( GamerProfile, resultCallback, errorCallback );
            } else {
                EldeTo.Cloud.CloudService.LoginWithProfile (
                    LocalProfile,
                    true,
                    delegate ( LoginResult result ) {
                        Debug.Log ( "LinkGamerProfileWithLocalProfile.LoginWithProfile(Local) - profile: " + result.Profile );

                        EldeTo.Cloud.CloudService.LinkWithProfile ( GamerProfile, resultCallback, errorCallback );
                    },
                    delegate ( ServiceError error ) {
                        Debug.Log ( "LinkGamerProfileWithLocalProfile.LoginWithProfile(Local) - failed for reason: " + error.ErrorMessage );

                        // A failed local login goes to the same errorCallback as a failed link, so
                        // the caller cannot tell the two apart except by error code.
                        if ( errorCallback != null ) {
                            errorCallback ( error );
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Same two-step flow as LinkGamerProfileWithLocalProfile, linking SocialProfile instead.
        /// Its log text names the gamer method.
        /// </summary>
        private void LinkSocialProfileWithLocalProfile ( Action<LoginResult> resultCallback, Action<ServiceError> errorCallback ) {
            Debug.Log ( "LinkGamerProfileWithLocalProfile() - HasLocalLinkedWithAnyGamerProfile() - NO" );

            if ( EldeTo.Cloud.CloudService.IsUserLoggedIn ( LocalProfile ) ) {
                EldeTo.Cloud.CloudService.LinkWithProfile ( SocialProfile, resultCallback, errorCallback );
            } else {
                EldeTo.Cloud.CloudService.LoginWithProfile (
                    LocalProfile,
                    true,
                    delegate ( LoginResult result ) {
                        Debug.Log ( "LinkGamerProfileWithLocalProfile.LoginWithProfile(Local) - profile: " + result.Profile );

                        EldeTo.Cloud.CloudService.LinkWithProfile ( SocialProfile, resultCallback, errorCallback );
                    },
                    delegate ( ServiceError error ) {
                        Debug.Log ( "LinkGamerProfileWithLocalProfile.LoginWithProfile(Local) - failed for reason: " + error.ErrorMessage );

                        if ( errorCallback != null ) {
                            errorCallback ( error );
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Switches Inventory to the profile's id and announces the user change. A null profile is
        /// skipped entirely, without pausing and without raising an event.
        /// </summary>
        private void ConnectInventory ( IUserProfile profile ) {
            Debug.Log ( "LoginController.ConnectInventory() - profile: " + profile );

            if ( profile != null ) {
                // Inventory stays paused across both the switch and the UserChanged handlers, and
                // resumes only after they return.
                Inventory.Paused = true;

                Inventory.Connect ( profile.UserId );

                CallUserChanged ( profile );

                Inventory.Paused = false;
            }
        }

        /// <summary>
        /// Removes the inventory stored under the local profile's id, so LocalProfile must be set.
        /// </summary>
        private void DeleteLocalInventory () {
            Inventory.Remove ( LocalProfile.UserId );
        }

        /// <summary>
        /// Builds a two-bit code: 0x01 if a local inventory exists, 0x02 if the gamer one does. For
        /// example, with only a local inventory the code is 0x01, and with both it is 0x03.
        /// </summary>
        private void MergeLocalToGamerInventory () {
            Debug.Log ( "LoginController.MergeInventories()" );

            int option = 0;
            option |= Inventory.HasInventory ( LocalProfile.UserId ) ? 0x01 : 0x00;
            option |= Inventory.HasInventory ( GamerProfile.UserId ) ? 0x02 : 0x00;

            Inventory.Paused = true;

            // The custom format string prints the code as "0x" followed by two digits, such as
            // "0x03" for 3.
            Debug.Log ( "LoginController.MergeLocalToGamerInventory() - option: " + option.ToString ( "0x00" ) );

            switch ( option ) {
                // Only the local inventory exists: it is renamed to the gamer id, connected, and
                // then the local id is removed.
                case 0x01:
                    Inventory.Rename ( LocalProfile.UserId, GamerProfile.UserId );
                    Inventory.Connect ( GamerProfile.UserId );
                    Inventory.Remove ( LocalProfile.UserId );
                    break;

                // Both exist: Connect switches to the gamer id first, then Merge is given only the
                // local id, and the local id is removed afterwards.
                case 0x03:
                    Inventory.Connect ( GamerProfile.UserId );
                    Inventory.Merge ( LocalProfile.UserId );
                    Inventory.Remove ( LocalProfile.UserId );
                    break;

                // Covers 0x00 and 0x02, where there is no local inventory to move, so the gamer
                // inventory is just connected.
                default:
                    Inventory.Connect ( GamerProfile.UserId );
                    break;
            }

            // Raised while Inventory is still paused, as in ConnectInventory.
            CallUserChanged ( GamerProfile );

            Inventory.Paused = false;
        }

        /// <summary>
        /// Social counterpart of MergeLocalToGamerInventory, using the same two-bit code with
        /// SocialProfile in place of GamerProfile.
        /// </summary>
        private void MergeLocalToSocialInventory () {
            Debug.Log ( "LoginController.MergeInventories()" );

            int option = 0;
            option |= Inventory.HasInventory ( LocalProfile.UserId ) ? 0x01 : 0x00;
            option |= Inventory.HasInventory ( SocialProfile.UserId ) ? 0x02 : 0x00;

            Inventory.Paused = true;

            Debug.Log ( "LoginController.MergeLocalToSocialInventory() - option: " + option.ToString ( "0x00" ) );

            // Same cases: 0x01 renames the local inventory to the social id, 0x03 merges it into
            // the social inventory, and any other code only connects.
            switch ( option ) {
                case 0x01:
                    Inventory.Rename ( LocalProfile.UserId, SocialProfile.UserId );
                    Inventory.Connect ( SocialProfile.UserId );
                    Inventory.Remove ( LocalProfile.UserId );
                    break;

                case 0x03:
                    Inventory.Connect ( SocialProfile.UserId );
                    Inventory.Merge ( LocalProfile.UserId );
                    Inventory.Remove ( LocalProfile.UserId );
                    break;

                default:
                    Inventory.Connect ( SocialProfile.UserId );
                    break;
            }

            CallUserChanged ( SocialProfile );

            Inventory.Paused = false;
        }
    }
}
