/*
 * Static front for whichever ISocialService BaseService holds as Current. Properties fall back to
 * "None", false or null when no service is selected. Login, Rename, Invite and Share then report
 * ServiceNotAvailable through errorCallback instead, and do nothing if that callback is null;
 * Logout without a service does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Social
{
	public class SocialService : BaseService<ISocialService>
	{
		public static event ProfileUpdated ProfileUpdated;

		/// <summary>
		/// Fires ProfileUpdated only when it has at least one subscriber; being internal, only code
		/// in this assembly can raise it.
		/// </summary>
		internal static void CallProfileUpdated(UserProfile profile)
		{
			if (ProfileUpdated!=null) ProfileUpdated(profile);
		}

		public static string ServiceName {
			get{
				return (Current==null) ? "None" : Current.ServiceName;
			}
		}
		
		public static bool IsLoggedIn { 
			get {
				return (Current==null) ? false : Current.IsLoggedIn;
			}
		}
		
		public static bool Authenticating {
			get {
				return (Current==null) ? false : Current.Authenticating;
			}
		}
		
		public static void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// The failure callback runs at once, before returning, when no service is selected.
			if (Current!=null) Current.Login(resultCallback, errorCallback);
			else if (errorCallback!=null) errorCallback(new ServiceError()
				{ 
					ErrorCode = ServiceErrorCode.ServiceNotAvailable, 
					ErrorMessage = "Service not selected." 
				});
		}

		public static void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
		{
			if (Current!=null) Current.Rename(name, resultCallback, errorCallback);
			else if (errorCallback!=null) errorCallback(new ServiceError()
			                                            { 
				ErrorCode = ServiceErrorCode.ServiceNotAvailable, 
				ErrorMessage = "Service not selected." 
			});
		}

		public static void Logout()
		{
			if (Current!=null) Current.Logout();
		}
		
		public static IUserProfile Profile {
			get {
				return (Current==null) ? null : Current.Profile;
			}
		}
		
		public static string UserId {
			get {
				return (Current==null) ? null : Current.Profile.UserId;
			}
		}
		
		public static void Invite(Dictionary<string,string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			if (Current!=null) Current.Invite(data, resultCallback, errorCallback);
			else if (errorCallback!=null) errorCallback(new ServiceError()
				{ 
					ErrorCode = ServiceErrorCode.ServiceNotAvailable, 
					ErrorMessage = "Service not selected." 
				});
		}
		
		public static void Share(Dictionary<string,string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			if (Current!=null) Current.Share(data, resultCallback, errorCallback);
			else if (errorCallback!=null) errorCallback(new ServiceError()
				{ 
					ErrorCode = ServiceErrorCode.ServiceNotAvailable, 
					ErrorMessage = "Service not selected." 
				});
		}
	}
}
