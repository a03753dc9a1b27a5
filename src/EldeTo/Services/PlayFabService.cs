/*
 * Adapts the PlayFab client SDK to the game's service interfaces, so login, account linking,
 * economy, player data, statistics, news, promotions, receipt validation and Cloud Script calls
 * all go through one Unity component. Initialize must run first: it sets the static Instance and
 * PlayFabSettings.TitleId, marks the service ready and raises the initialize-succeeded
 * notification for the cloud, news and promotion interfaces. A successful login stores the
 * signed-in UserProfile in currentProfile, together with the combined-info payload under the
 * "login_data" key. The data methods then read that profile's CloudId or that cached payload.
 * Nearly every request is asynchronous and answers through optional result and error callbacks,
 * with SDK failures mapped by ToServiceError, which also starts a silent re-login when the session
 * has expired.
 */
using System;
using System.Collections.Generic;
using EldeTo.Cloud;
using EldeTo.News;
using EldeTo.Promotion;
using EldeTo.Validation;
using EldeTo.Social;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace EldeTo.Services
{
	/// <summary>
	/// A MonoBehaviour so it can sit in a scene and be configured in the inspector through TitleId,
	/// UserImage and LoginWillFail. One instance implements seven service interfaces, several
	/// members explicitly, which is why IPromotionService.Count and the public news Count can
	/// coexist on the same class.
	/// </summary>
	public class PlayFabService : MonoBehaviour, IBaseService, ILoginService, ICloudService, INewsService,
		IPromotionService, IValidationService, ISocialService
	{
		/// <summary>
		/// Matched against IUserProfile.ServiceName in LoginWithProfile, LinkProfile and
		/// UnlinkProfile to recognise profiles belonging to this service, and written into the
		/// profiles that Login and Register create.
		/// </summary>
		public const string Name = "PlayFabService";

		/// <summary>
		/// Set to true together with isInitialized in Initialize and not reset anywhere in this
		/// class; AddCurrency and SubCurrency refuse to run until it is true.
		/// </summary>
		private bool isReady;
		/// <summary>
		/// Guards Initialize, so a second call leaves Instance, the title id and the notifications
		/// untouched.
		/// </summary>
		private bool isInitialized;
		/// <summary>
		/// The signed-in player's profile, set by the login and register success paths and cleared
		/// to null when a login attempt fails. The link, unlink, user-data and rename paths
		/// dereference it, so they need a successful login first.
		/// </summary>
		private UserProfile currentProfile;
		private bool mAuthenticating;

		/// <summary>
		/// Assigned in Initialize rather than in a Unity lifecycle method, so it stays null until
		/// Initialize has run on this component.
		/// </summary>
		public static PlayFabService Instance { get; private set; }

		/// <summary>
		/// Copied into PlayFabSettings.TitleId by Initialize and also sent explicitly in every
		/// login, register and recovery request, so it has to be set in the inspector before those
		/// calls.
		/// </summary>
		[Header("PlayFab Properties")] public string TitleId = "<Your title id here>";

		/// <summary>
		/// Sprite applied to the profile by LoadUserImage after Login or Register; when it is left
		/// empty, no profile-updated notification is raised.
		/// </summary>
		[Header("Player properties")] public Sprite UserImage;

		/// <summary>
		/// When set, LoginWithProfile clears currentProfile and reports ServiceNotAvailable for any
		/// non-null profile without contacting the server, so the login failure path can be
		/// exercised on demand.
		/// </summary>
		[Header("Test Properties")] public bool LoginWillFail;

		/// <summary>
		/// Rebuilt on each successful LoadPromotions and read by the IPromotionService accessors;
		/// it only holds entries for the store passed to the most recent load.
		/// </summary>
		private List<Promotion.PromotionItem> promoItems = new List<Promotion.PromotionItem>();
		/// <summary>
		/// Grows across LoadNews calls and is not cleared in this class; FindNewsItem keeps its
		/// entries unique by NewsId.
		/// </summary>
		public List<News.NewsItem> newsList = new List<News.NewsItem>();

		public PlayFabService()
		{
		}

		public string ServiceName
		{
			get { return Name; }
		}

		public bool IsReady
		{
			get { return isReady; }
		}

		public bool IsInitialized
		{
			get { return isInitialized; }
		}

		/// <summary>
		/// The casts to object force a reference comparison, so a different profile instance
		/// carrying the same ids counts as not logged in. The four-argument LoginWithPlayFab relies
		/// on this to skip the network only for the exact profile object already stored.
		/// </summary>
		public bool IsUserLoggedIn(IUserProfile profile)
		{
			return profile != null && ((object) currentProfile == (object) profile);
		}

		/// <summary>
		/// False whenever currentProfile is null, whatever the SDK session state, so a failed login
		/// that cleared the profile makes SetDisplayName, AddUsernamePassword and Rename refuse to
		/// run.
		/// </summary>
		public bool IsLoggedIn
		{
			get { return currentProfile != null && PlayFabClientAPI.IsClientLoggedIn(); }
		}

		public IUserProfile Profile
		{
			get { return currentProfile; }
		}

		bool ILoginService.Authenticating
		{
			get { return mAuthenticating; }
		}

		/// <summary>
		/// Instance and the title id are assigned before the three CallInitializeSucceeded
		/// notifications, so anything those notifications trigger already sees a configured
		/// service. Only the cloud, news and promotion interfaces are notified, and a repeat call
		/// does nothing.
		/// </summary>
		public void Initialize(Type type, Dictionary<string, string> setup = null)
		{
			if (!isInitialized)
			{
				Instance = this;
				isInitialized = true;
				isReady = true;
				PlayFabSettings.TitleId = TitleId;
				BaseService<ICloudService>.CallInitializeSucceeded(this);
				BaseService<INewsService>.CallInitializeSucceeded(this);
				BaseService<IPromotionService>.CallInitializeSucceeded(this);
			}
		}

		/// <summary>
		/// On success the server-confirmed display name is written to the stored profile, saved and
		/// passed to resultCallback. Without a login it fails at once with NotLoggedIn and sends no
		/// request.
		/// </summary>
		public void SetDisplayName(string displayName, Action<string> resultCallback, Action<ServiceError> errorCallback)
		{
			if (IsLoggedIn)
			{
				var request = new UpdateUserTitleDisplayNameRequest()
				{
					DisplayName = displayName
				};

				PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
				{
					// The name lands on the record that UserProfile.Get returns for the current
					// UserId, and that record is the one saved.
					var copy = UserProfile.Get(currentProfile.UserId);
					copy.Name = result.DisplayName;
					copy.Save();

					if (resultCallback != null)
					{
						resultCallback(result.DisplayName);
					}
				}, errorx =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(errorx, "SetDisplayName"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "User not logged in"
					});
				}
			}
		}

		/// <summary>
		/// Attaches a username, password and optional email to the logged-in account, then records
		/// the server-returned username on the stored profile for the current UserId. An empty
		/// email is sent as null rather than as an empty string.
		/// </summary>
		public void AddUsernamePassword(string username, string password, string email, Action<string> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (IsLoggedIn)
			{
				PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest
				{
					Username = username,
					Email = String.IsNullOrEmpty(email) ? null : email,
					Password = password
				}, result =>
				{
					var copy = UserProfile.Get(currentProfile.UserId);
					copy.UserName = result.Username;
					copy.Save();

					if (resultCallback != null)
					{
						resultCallback(result.Username);
					}
				}, errorx =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(errorx, "AddUsernamePassword"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "User not logged in"
					});
				}
			}
		}

		/// <summary>
		/// Translates SDK error codes one by one into the game's ServiceErrorCode, and any code
		/// without a case falls out of the switch to Unknown. For example,
		/// PlayFabErrorCode.ServiceUnavailable becomes ServiceNotAvailable and
		/// AmazonValidationError becomes ValidationError. A new SDK code only surfaces as something
		/// other than Unknown once a case is added here.
		/// </summary>
		private ServiceErrorCode ConvertToServiceErrorCode(PlayFabErrorCode code)
		{
			switch (code)
			{
				case PlayFabErrorCode.Success:
					return ServiceErrorCode.Success;
				case PlayFabErrorCode.Unknown:
					return ServiceErrorCode.Unknown;
				case PlayFabErrorCode.AccountAlreadyLinked:
					return ServiceErrorCode.AccountAlreadyLinked;
				case PlayFabErrorCode.AccountBanned:
					return ServiceErrorCode.AccountBanned;
				case PlayFabErrorCode.AccountNotFound:
					return ServiceErrorCode.AccountNotFound;
				case PlayFabErrorCode.AccountNotLinked:
					return ServiceErrorCode.AccountNotLinked;
				case PlayFabErrorCode.AmazonValidationError:
					return ServiceErrorCode.ValidationError;
				case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
					return ServiceErrorCode.RateLimitExceeded;
				case PlayFabErrorCode.DeviceAlreadyLinked:
					return ServiceErrorCode.DeviceAlreadyLinkded;
				case PlayFabErrorCode.DeviceNotLinked:
					return ServiceErrorCode.DeciveNotLinked;
				case PlayFabErrorCode.DuplicateEmail:
					return ServiceErrorCode.DuplicateEmail;
				case PlayFabErrorCode.DuplicateUsername:
					return ServiceErrorCode.DuplicateUsername;
				case PlayFabErrorCode.EmailAddressNotAvailable:
					return ServiceErrorCode.EmailAddressNotAvailable;
				case PlayFabErrorCode.ExpiredAuthToken:
					return ServiceErrorCode.ExpiredAuthToken;
				case PlayFabErrorCode.FacebookAPIError:
					return ServiceErrorCode.FacebookAPIError;
				case PlayFabErrorCode.FailedByPaymentProvider:
					return ServiceErrorCode.FailedByPaymentProvider;
				case PlayFabErrorCode.FailedToConsumeEntitlement:
					return ServiceErrorCode.FailedToConsumeEntitlement;
				case PlayFabErrorCode.FailedToGetEntitlements:
					return ServiceErrorCode.FailedToGetEntitlements;
				case PlayFabErrorCode.FileNotFound:
					return ServiceErrorCode.FileNotFound;
				case PlayFabErrorCode.FreeTierCannotHaveVirtualCurrency:
					return ServiceErrorCode.FreeTierCannotHaveVirtualCurrency;
				case PlayFabErrorCode.InsufficientFunds:
					return ServiceErrorCode.InsufficientFunds;
				case PlayFabErrorCode.InternalServerError:
					return ServiceErrorCode.InternalServerError;
				case PlayFabErrorCode.InvalidAccount:
					return ServiceErrorCode.InvalidAccount;
				case PlayFabErrorCode.InvalidBundleID:
					return ServiceErrorCode.InvalidBundleID;
				case PlayFabErrorCode.InvalidBuyerInfo:
					return ServiceErrorCode.InvalidBuyerInfo;
				case PlayFabErrorCode.InvalidContainerItem:
					return ServiceErrorCode.InvalidContainerItem;
				case PlayFabErrorCode.InvalidContentType:
					return ServiceErrorCode.InvalidContentType;
				case PlayFabErrorCode.InvalidCurrencyCode:
					return ServiceErrorCode.InvalidCurrencyCode;
				case PlayFabErrorCode.InvalidDeveloper:
					return ServiceErrorCode.InvalidDeveloper;
				case PlayFabErrorCode.InvalidDeviceID:
					return ServiceErrorCode.InvalidDeviceID;
				case PlayFabErrorCode.InvalidEmailAddress:
					return ServiceErrorCode.InvalidEmailAddress;
				case PlayFabErrorCode.InvalidEmailOrPassword:
					return ServiceErrorCode.InvalidEmailOrPassword;
				case PlayFabErrorCode.InvalidFacebookToken:
					return ServiceErrorCode.InvalidFacebookToken;
				case PlayFabErrorCode.InvalidItemId:
					return ServiceErrorCode.InvalidItemId;
				case PlayFabErrorCode.InvalidItemProperties:
					return ServiceErrorCode.InvalidItemProperties;
				case PlayFabErrorCode.InvalidJSONContent:
					return ServiceErrorCode.InvalidJSONContent;
				case PlayFabErrorCode.InvalidParams:
					return ServiceErrorCode.InvalidParams;
				case PlayFabErrorCode.InvalidPassword:
					return ServiceErrorCode.InvalidPassword;
				case PlayFabErrorCode.InvalidPaymentProvider:
					return ServiceErrorCode.InvalidPaymentProvider;
				case PlayFabErrorCode.InvalidPlatform:
					return ServiceErrorCode.InvalidPlatform;
				case PlayFabErrorCode.InvalidPublisherId:
					return ServiceErrorCode.InvalidPublisherId;
				case PlayFabErrorCode.InvalidPurchaseTransactionStatus:
					return ServiceErrorCode.InvalidPurchaseTransactionStatus;
				case PlayFabErrorCode.InvalidReceipt:
					return ServiceErrorCode.InvalidReceipt;
				case PlayFabErrorCode.InvalidRegion:
					return ServiceErrorCode.InvalidRegion;
				case PlayFabErrorCode.InvalidReportDate:
					return ServiceErrorCode.InvalidReportDate;
				case PlayFabErrorCode.InvalidRequest:
					return ServiceErrorCode.InvalidRequest;
				case PlayFabErrorCode.InvalidSessionTicket:
					return ServiceErrorCode.InvalidSessionTicket;
				case PlayFabErrorCode.InvalidTicket:
					return ServiceErrorCode.InvalidTicket;
				case PlayFabErrorCode.InvalidTitleForDeveloper:
					return ServiceErrorCode.InvalidTitleForDeveloper;
				case PlayFabErrorCode.InvalidTitleId:
					return ServiceErrorCode.InvalidTitleId;
				case PlayFabErrorCode.InvalidUsername:
					return ServiceErrorCode.InvalidUsername;
				case PlayFabErrorCode.InvalidUsernameOrPassword:
					return ServiceErrorCode.InvalidUsernameOrPassword;
				case PlayFabErrorCode.InvalidUserStatistics:
					return ServiceErrorCode.InvalidUserStatistics;
				case PlayFabErrorCode.InvalidVirtualCurrency:
					return ServiceErrorCode.InvalidVirtualCurrency;
				case PlayFabErrorCode.ItemNotFound:
					return ServiceErrorCode.ItemNotFound;
				case PlayFabErrorCode.ItemNotOwned:
					return ServiceErrorCode.ItemNotOwned;
				case PlayFabErrorCode.KeyNotOwned:
					return ServiceErrorCode.KeyNotOwned;
				case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
					return ServiceErrorCode.LinkedAccountAlreadyClaimed;
				case PlayFabErrorCode.LinkedDeviceAlreadyClaimed:
					return ServiceErrorCode.LinkedDeviceAlreadyClaimed;
				case PlayFabErrorCode.LinkedIdentifierAlreadyClaimed:
					return ServiceErrorCode.LinkedIdentifierAlreadyClaimed;
				case PlayFabErrorCode.NameNotAvailable:
					return ServiceErrorCode.LinkedAccountNotSupported;
				case PlayFabErrorCode.NoRealMoneyPriceForCatalogItem:
					return ServiceErrorCode.NoRealMoneyPriceForCatalogItem;
				case PlayFabErrorCode.NoRemainingUses:
					return ServiceErrorCode.NoRemainingUses;
				case PlayFabErrorCode.NotAuthenticated:
					return ServiceErrorCode.NotAuthenticated;
				case PlayFabErrorCode.NotAuthorized:
					return ServiceErrorCode.NotAuthorized;
				case PlayFabErrorCode.NotAuthorizedByTitle:
					return ServiceErrorCode.NotAuthorizedByTitle;
				case PlayFabErrorCode.PlayerNotInGame:
					return ServiceErrorCode.PlayerNotInGame;
				// These two cases return the current values of this class's PurchaseDoesNotExist
				// and PurchaseInitializationFailure properties rather than enum members.
				case PlayFabErrorCode.PurchaseDoesNotExist:
					return PurchaseDoesNotExist;
				case PlayFabErrorCode.PurchaseInitializationFailure:
					return PurchaseInitializationFailure;
				case PlayFabErrorCode.ReceiptAlreadyUsed:
					return ServiceErrorCode.ReceiptAlreadyUsed;
				case PlayFabErrorCode.ReceiptCancelled:
					return ServiceErrorCode.ReceiptCancelled;
				case PlayFabErrorCode.ReceiptContainsMultipleInAppItems:
					return ServiceErrorCode.ReceiptContainsMultipleInAppItems;
				case PlayFabErrorCode.ReceiptDoesNotContainInAppItems:
					return ServiceErrorCode.ReceiptDoesNotContainInAppItems;
				case PlayFabErrorCode.RegistrationIncomplete:
					return ServiceErrorCode.RegistrationIncomplete;
				case PlayFabErrorCode.RegistrationSessionNotFound:
					return ServiceErrorCode.RegistrationSessionNotFound;
				case PlayFabErrorCode.ServerFailedToStart:
					return ServiceErrorCode.ServerFailedToStart;
				case PlayFabErrorCode.ServiceUnavailable:
					return ServiceErrorCode.ServiceNotAvailable;
				case PlayFabErrorCode.StatisticCountLimitExceeded:
					return ServiceErrorCode.StatisticCountLimitExceeded;
				case PlayFabErrorCode.StatisticNameConflict:
					return ServiceErrorCode.StatisticNameConflict;
				case PlayFabErrorCode.StatisticNotFound:
					return ServiceErrorCode.StatisticNotFound;
				case PlayFabErrorCode.StatisticVersionInvalid:
					return ServiceErrorCode.StatisticVersionInvalid;
				case PlayFabErrorCode.TitleNameConflicts:
					return ServiceErrorCode.TitleNameConflicts;
				case PlayFabErrorCode.TitleNotActivated:
					return ServiceErrorCode.TitleNotActivated;
				case PlayFabErrorCode.TooManyKeys:
					return ServiceErrorCode.TooManyKeys;
				case PlayFabErrorCode.UnableToConnectToDatabase:
					return ServiceErrorCode.UnableToConnectToDatabase;
				case PlayFabErrorCode.UnknownError:
					return ServiceErrorCode.UnknownError;
				case PlayFabErrorCode.UsernameNotAvailable:
					return ServiceErrorCode.UsernameNotAvailable;
				case PlayFabErrorCode.UsersAlreadyFriends:
					return ServiceErrorCode.UsersAreAlreadyFriends;
				case PlayFabErrorCode.ValueAlreadyExists:
					return ServiceErrorCode.ValueAlreadyExist;
				case PlayFabErrorCode.VersionNotFound:
					return ServiceErrorCode.VersionNotFound;
				case PlayFabErrorCode.WrongPrice:
					return ServiceErrorCode.WrongPrice;
				case PlayFabErrorCode.WrongVirtualCurrency:
					return ServiceErrorCode.WrongVirtualCurrency;
			}
			return ServiceErrorCode.Unknown;
		}

		/// <summary>
		/// Treats ExpiredAuthToken, NotAuthenticated and NotAuthorized as a lost session. It works
		/// on the converted codes, while ToServiceError makes its own narrower check on the raw SDK
		/// codes.
		/// </summary>
		private bool IsSessionExpired(ServiceError error)
		{
			return (error.ErrorCode == ServiceErrorCode.ExpiredAuthToken ||
			        error.ErrorCode == ServiceErrorCode.NotAuthenticated || error.ErrorCode == ServiceErrorCode.NotAuthorized);
		}

		/// <summary>
		/// Converting also has a side effect: for NotAuthenticated or ExpiredAuthToken it raises
		/// CloudService.UserNotAuthenticated and then starts a fire-and-forget re-login of
		/// currentProfile, with createAccount false and no callbacks. If currentProfile is null at
		/// that moment, LoginWithProfile only logs. The returned error still carries the original
		/// code, message and details, so the caller sees the failure while the re-login runs.
		/// </summary>
		private ServiceError ToServiceError(PlayFabError error, string caller)
		{
			Debug.Log("PlayFabService.ToServiceError() - caller: " + caller + " error: " + error.ErrorMessage);
			bool isSessionExpired = (error.Error == PlayFabErrorCode.NotAuthenticated ||
			                         error.Error == PlayFabErrorCode.ExpiredAuthToken);
			if (isSessionExpired)
			{
				if (CloudService.UserNotAuthenticated != null)
				{
					CloudService.UserNotAuthenticated();
				}
				// The re-login goes through the same service dispatch as the original login; the
				// request that produced this error is not retried.
				LoginWithProfile(currentProfile, false, null, null);
			}
			return new ServiceError()
			{
				ErrorCode = ConvertToServiceErrorCode(error.Error),
				ErrorMessage = error.ErrorMessage,
				ErrorDetails = error.ErrorDetails
			};
		}

		/// <summary>
		/// Linear scan of the promotions kept by the last LoadPromotions; it returns false before
		/// any load, and also when the store filter dropped the matching item.
		/// </summary>
		bool HasPromotionItemWithStoreId(string storeId)
		{
			foreach (var item in promoItems)
			{
				if (item.StoreId == storeId)
					return true;
			}
			return false;
		}

		#region IPromotionService implementation

		/// <summary>
		/// Counts promotions, not news; the public Count further down counts news items.
		/// </summary>
		int IPromotionService.Count
		{
			get { return promoItems.Count; }
		}

		/// <summary>
		/// Fetches the single title-data key "promo", parses it as PromotionData and keeps only
		/// entries whose Store equals the store argument. When the client is not logged in, nothing
		/// is requested and neither callback runs.
		/// </summary>
		void IPromotionService.LoadPromotions(DravodoreStore store, Action<Promotion.PromotionResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var keys = new List<string>();
			keys.Add("promo");
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				PlayFabClientAPI.GetTitleData(new GetTitleDataRequest() {Keys = keys},
					(result) =>
					{
						try
						{
							// The list is cleared before parsing, so a missing key, a null parse
							// or an exception leaves it empty or partly filled, and that is what
							// resultCallback receives. For example, if the loop throws on the
							// third of five entries, the matching entries among the first two stay
							// in the list.
							promoItems.Clear();
							if (result.Data.ContainsKey("promo"))
							{
								var promoData = JsonUtility.FromJson<Promotion.PromotionData>(result.Data["promo"]);
								if (promoData != null)
								{
									foreach (var item in promoData.promos)
									{
										if (item.Store == store)
											promoItems.Add(item);
									}
								}
							}
						}
						catch (System.Exception ex)
						{
							Debug.Log("LoadPromotions failed for reason: " + ex.Message);
						}
						// Runs after the try/catch, so the success callback fires whether or not
						// parsing worked; a payload that fails to parse and an empty payload look
						// the same to the caller.
						if (resultCallback != null)
						{
							resultCallback(new Promotion.PromotionResult()
							{
								promos = promoItems.ToArray()
							});
						}
					}, (error) =>
					{
						if (errorCallback != null)
						{
							errorCallback(ToServiceError(error, "LoadPromotions"));
						}
					});
			}
		}

		/// <summary>
		/// Returns null for an index at or past the end. Only the upper bound is checked, so the
		/// index must be non-negative.
		/// </summary>
		Promotion.PromotionItem IPromotionService.GetPromotionItem(int index)
		{
			if (index < promoItems.Count)
			{
				return promoItems[index];
			}
			return null;
		}

		/// <summary>
		/// Copies the matching promotions into a new array, so callers can change the result
		/// without touching promoItems; a type with no matches yields an empty array, not null.
		/// </summary>
		Promotion.PromotionItem[] IPromotionService.GetPromotionItems(Promotion.PromotionItemType type)
		{
			var result = new List<Promotion.PromotionItem>();
			foreach (var item in promoItems)
			{
				if (item.Type == type)
					result.Add(item);
			}
			return result.ToArray();
		}

		#endregion

		#region ICloudService

		/// <summary>
		/// Passes the SDK's title-data dictionary straight through for the requested keys. When the
		/// client is not logged in, neither callback is invoked.
		/// </summary>
		void ICloudService.GetGameData(List<string> keys, Action<GameDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				PlayFabClientAPI.GetTitleData(new GetTitleDataRequest() {Keys = keys},
					result =>
					{
						if (resultCallback != null)
						{
							resultCallback(new GameDataResult()
							{
								GameData = result.Data
							});
						}
					}, error =>
					{
						if (errorCallback != null)
						{
							errorCallback(ToServiceError(error, "LoadData"));
						}
					});
			}
		}

		/// <summary>
		/// Linear search by NewsId that LoadNews uses to skip items it already holds; returns null
		/// when the id is absent.
		/// </summary>
		public News.NewsItem FindNewsItem(string newsId)
		{
			foreach (var news in newsList)
			{
				if (newsId == news.NewsId)
					return news;
			}
			return null;
		}

		/// <summary>
		/// Number of cached news items. The promotion count is reachable only through
		/// IPromotionService.
		/// </summary>
		public int Count
		{
			get { return newsList.Count; }
		}

		/// <summary>
		/// ConvertToServiceErrorCode returns this property's value for
		/// PlayFabErrorCode.PurchaseDoesNotExist, and the companion property below for
		/// PurchaseInitializationFailure; both setters are private to this class.
		/// </summary>
		public ServiceErrorCode PurchaseDoesNotExist { get; private set; }

		public ServiceErrorCode PurchaseInitializationFailure { get; private set; }

		/// <summary>
		/// Requests up to limit title news items and appends only those whose NewsId is not cached
		/// yet, so repeated calls merge results rather than replace them. No callback reports
		/// completion, failures are only logged, and nothing happens when the client is not logged
		/// in. Example: with A and B cached, a response holding B and C adds only C.
		/// </summary>
		public void LoadNews(int limit)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var req = new GetTitleNewsRequest();
				req.Count = limit;
				PlayFabClientAPI.GetTitleNews(req, result =>
				{
					foreach (var item in result.News)
					{
						if (FindNewsItem(item.NewsId) == null)
						{
							newsList.Add(new News.NewsItem()
							{
								NewsId = item.NewsId,
								Title = item.Title,
								Body = item.Body,
								Timestamp = item.Timestamp
							});
						}
					}
				}, error =>
				{
					Debug.Log("PlayFabService.LoadNews() failed: " + error.ErrorMessage);
				});
			}
		}

		/// <summary>
		/// Indexes newsList in the order items were appended across LoadNews calls. It returns null
		/// at or past the end, and the index must be non-negative.
		/// </summary>
		public News.NewsItem GetNewsItem(int index)
		{
			if (index < newsList.Count)
			{
				return newsList[index];
			}
			return null;
		}

		#endregion

		#region ILoginService

		/// <summary>
		/// Dispatches on the profile's ServiceName to the matching PlayFab login: stored username
		/// and password, a Facebook token, a custom id for local users, or a Game Center id for
		/// both gamer services. The LoginWillFail flag short-circuits before any dispatch. A null
		/// profile reports Unknown, while an unrecognised service name clears currentProfile and
		/// reports ServiceNotAvailable.
		/// </summary>
		public void LoginWithProfile(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (userProfile != null)
			{
				if (LoginWillFail)
				{
					currentProfile = null;
					if (errorCallback != null)
					{
						errorCallback(new ServiceError
						{
							ErrorCode = ServiceErrorCode.ServiceNotAvailable,
							ErrorMessage = "Login service not found!"
						});
					}
				}
				else
				{
					switch (userProfile.ServiceName)
					{
						case PlayFabService.Name:
							LoginWithPlayFab(userProfile, createAccount, resultCallback, errorCallback);
							break;
						case "FacebookService":
							LoginWithFacebook(userProfile, createAccount, resultCallback, errorCallback);
							break;
						// LoginWithTwitter has an empty body, so a Twitter profile gets neither
						// callback.
						case "TwitterService":
							LoginWithTwitter(userProfile, createAccount, resultCallback, errorCallback);
							break;
						case "LocalUserService":
							LoginWithCustomId(userProfile, createAccount, resultCallback, errorCallback);
							break;
						case "SocialGameService":
							LoginWithGamerAccount(userProfile, createAccount, resultCallback, errorCallback);
							break;
						case "LocalGamerService":
							LoginWithGamerAccount(userProfile, createAccount, resultCallback, errorCallback);
							break;
						// LocalAutoService profiles leave the switch without a request or any
						// callback.
						case "LocalAutoService":
							break;
						default:
							Debug.Log("PlayFabService.LoginWithProfile() - Service " + userProfile.ServiceName +
							          " not supported!");
							currentProfile = null;
							if (errorCallback != null)
							{
								errorCallback(new ServiceError
								{
									ErrorCode = ServiceErrorCode.ServiceNotAvailable,
									ErrorMessage = "Login service not found!"
								});
							}
							break;
					}
				}
			}
			else
			{
				Debug.Log("PlayFabService.LoginWithProfile() - profile not exists");
				if (errorCallback != null)
				{
					errorCallback(new ServiceError
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "User profile not found!"
					});
				}
			}
		}

		/// <summary>
		/// Normalises null to an empty string, so SetupAccountInfo can use IsNullOrEmpty alone and
		/// the identity fields it assigns never hold null.
		/// </summary>
		private static string StringToValue(string value)
		{
			return value ??  string.Empty;
		}

		/// <summary>
		/// Looks up the profile stored under profileId and copies up.UserId into the identity field
		/// that up.ServiceName selects, saving only when the value actually changed. Nothing
		/// happens when no profile is stored under that id, when up is null, or when the service
		/// name is unknown. Example: for up with ServiceName "FacebookService" and UserId "u1", a
		/// stored FacebookId of "" becomes "u1" and is saved; a second call finds the values equal
		/// and skips the save.
		/// </summary>
		private static void LinkProfile(string profileId, IUserProfile up)
		{
			if (UserProfile.HasProfile(profileId) && up != null)
			{
				var isChanged = false;
				var copy = UserProfile.Get(profileId);
				switch (up.ServiceName)
				{
					case PlayFabService.Name:
						if (copy.PFUserId != up.UserId)
						{
							copy.PFUserId = up.UserId;
							isChanged = true;
						}
						break;
					case "FacebookService":
						if (copy.FacebookId != up.UserId)
						{
							copy.FacebookId = up.UserId;
							isChanged = true;
						}
						break;
					case "TwitterService":
						if (copy.TwitterId != up.UserId)
						{
							copy.TwitterId = up.UserId;
							isChanged = true;
						}
						break;
					case "LocalUserService":
						if (copy.LocalId != up.UserId)
						{
							copy.LocalId = up.UserId;
							isChanged = true;
						}
						break;
					case "SocialGameService":
						if (copy.GamerId != up.UserId)
						{
							copy.GamerId = up.UserId;
							isChanged = true;
						}
						break;
					// Both gamer services share GamerId, and LocalAutoService shares LocalId with
					// LocalUserService, so each pair writes the same field.
					case "LocalGamerService":
						if (copy.GamerId != up.UserId)
						{
							copy.GamerId = up.UserId;
							isChanged = true;
						}
						break;
					case "LocalAutoService":
						if (copy.LocalId != up.UserId)
						{
							copy.LocalId = up.UserId;
							isChanged = true;
						}
						break;
				}
				if (isChanged)
				{
					copy.Save();
				}
			}
		}

		/// <summary>
		/// Mirror of LinkProfile. It sets the identity field chosen by up.ServiceName, on the
		/// profile stored under profileId, to an empty string, and saves only if that field's Has
		/// check reported a value. A missing profile, a null up or an unknown service name leaves
		/// everything untouched.
		/// </summary>
		private static void UnlinkProfile(string profileId, IUserProfile up)
		{
			if (UserProfile.HasProfile(profileId) && up != null)
			{
				var isChanged = false;
				var copy = UserProfile.Get(profileId);
				switch (up.ServiceName)
				{
					case PlayFabService.Name:
						if (copy.HasPFUserId())
						{
							copy.PFUserId = string.Empty;
							isChanged = true;
						}
						break;
					case "FacebookService":
						if (copy.HasFacebookId())
						{
							copy.FacebookId = string.Empty;
							isChanged = true;
						}
						break;
					case "TwitterService":
						if (copy.HasTwitterId())
						{
							copy.TwitterId = string.Empty;
							isChanged = true;
						}
						break;
					case "LocalUserService":
						if (copy.HasLocalId())
						{
							copy.LocalId = string.Empty;
							isChanged = true;
						}
						break;
					case "SocialGameService":
						if (copy.HasGamerId())
						{
							copy.GamerId = string.Empty;
							isChanged = true;
						}
						break;
					case "LocalGamerService":
						if (copy.HasGamerId())
						{
							copy.GamerId = string.Empty;
							isChanged = true;
						}
						break;
					case "LocalAutoService":
						if (copy.HasLocalId())
						{
							copy.LocalId = string.Empty;
							isChanged = true;
						}
						break;
				}
				if (isChanged)
				{
					copy.Save();
				}
			}
		}

		/// <summary>
		/// Copies the PlayFab display name into Name and the PlayFab player id into UserId, without
		/// saving. In Login it runs before SetupAccountInfo, whose final Save persists these
		/// values; in the three-argument LoginWithPlayFab it runs after that Save.
		/// </summary>
		private static void SetupProfileInfo(PlayFab.ClientModels.PlayerProfileModel model, UserProfile userProfile)
		{
			if (model != null && userProfile != null)
			{
				userProfile.Name = model.DisplayName;
				userProfile.UserId = model.PlayerId;
				if (!string.IsNullOrEmpty(model.AvatarUrl))
				{

				}
			}
		}

		/// <summary>
		/// Reconciles each identity in the account payload (custom id, Game Center id, PlayFab id,
		/// Facebook id, Android and iOS device ids) with the stored profiles. For each identity, an
		/// empty value unlinks using the id the profile held before, and a non-empty value links
		/// the profile stored under the new id; only then is the field overwritten, because
		/// unlinking needs the old id to find the stored profile. In both helpers the field touched
		/// on the stored profile is chosen by userProfile.ServiceName, not by which identity is
		/// being processed. A single Save at the end persists everything.
		/// </summary>
		private static void SetupAccountInfo(PlayFab.ClientModels.UserAccountInfo account, UserProfile userProfile)
		{
			if (account != null && userProfile != null)
			{
				userProfile.UserName = account.Username;

				// Example: with no CustomIdInfo the id is "", so UnlinkProfile runs against the
				// previously stored LocalId and LocalId is then set to "". With CustomId "abc",
				// the profile stored under "abc", if one exists, receives this profile's UserId in
				// the field its ServiceName selects.
				var localId = (account.CustomIdInfo != null) ? StringToValue(account.CustomIdInfo.CustomId) : "";
				if (string.IsNullOrEmpty(localId))
				{
					UnlinkProfile(userProfile.LocalId, userProfile);
				}
				else
				{
					LinkProfile(localId, userProfile);
				}
				userProfile.LocalId = localId;

				var gamerId = (account.GameCenterInfo != null) ? StringToValue(account.GameCenterInfo.GameCenterId) : "";
				if (string.IsNullOrEmpty(gamerId))
				{
					UnlinkProfile(userProfile.GamerId, userProfile);
				}
				else
				{
					LinkProfile(gamerId, userProfile);
				}
				userProfile.GamerId = gamerId;

				var pfId = (account.PlayFabId != null) ? StringToValue(account.PlayFabId) : "";
				if (string.IsNullOrEmpty(pfId))
				{
					UnlinkProfile(userProfile.PFUserId, userProfile);
				}
				else
				{
					LinkProfile(pfId, userProfile);
				}
				userProfile.PFUserId = pfId;

				if (!string.IsNullOrEmpty(account.Username))
				{
					userProfile.UserName = account.Username;
				}

				var facebookId = (account.FacebookInfo != null) ? StringToValue(account.FacebookInfo.FacebookId) : "";
				if (string.IsNullOrEmpty(facebookId))
				{
					UnlinkProfile(userProfile.FacebookId, userProfile);
				}
				else
				{
					LinkProfile(facebookId, userProfile);
				}
				userProfile.FacebookId = facebookId;

				var deviceIdAndroid = (account.AndroidDeviceInfo != null)
					? StringToValue(account.AndroidDeviceInfo.AndroidDeviceId)
					: "";
				if (string.IsNullOrEmpty(deviceIdAndroid))
				{
					UnlinkProfile(userProfile.DeviceIdAndroid, userProfile);
				}
				else
				{
					LinkProfile(deviceIdAndroid, userProfile);
				}
				userProfile.DeviceIdAndroid = deviceIdAndroid;

				var deviceIdIos = (account.IosDeviceInfo != null) ? StringToValue(account.IosDeviceInfo.IosDeviceId) : "";
				if (string.IsNullOrEmpty(deviceIdIos))
				{
					UnlinkProfile(userProfile.DeviceIdIos, userProfile);
				}
				else
				{
					LinkProfile(deviceIdIos, userProfile);
				}
				userProfile.DeviceIdIos = deviceIdIos;

				userProfile.Save();
			}
		}

		/// <summary>
		/// Fetches account info for the current CloudId and copies the title display name into
		/// UserName without saving. It needs currentProfile to be set, and its error handler is
		/// empty, so failures leave the profile unchanged.
		/// </summary>
		private void GetAccountInfo()
		{
			var req = new GetAccountInfoRequest();
			req.PlayFabId = currentProfile.CloudId;
			PlayFabClientAPI.GetAccountInfo(req, result =>
			{
				currentProfile.UserName = result.AccountInfo.TitleInfo.DisplayName;
			}, error =>
			{
			});
		}

		/// <summary>
		/// Performs the actual username/password login, using the credentials saved on the stored
		/// profile for userProfile.UserId rather than fields of the passed object. The response
		/// fills that profile with the payload, PlayFab id and session ticket, and then applies
		/// account info and profile info. Because SetupProfileInfo runs last, its Name and UserId
		/// changes are not covered by SetupAccountInfo's Save.
		/// </summary>
		private void LoginWithPlayFab(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			// These flags choose which parts arrive in InfoResultPayload. GetUserItems,
			// GetGameData, GetUserData, GetUserDataReadOnly and GetCurrencies later read exactly
			// these parts from "login_data", so clearing a flag leaves that part of the cached
			// payload unfilled.
			var request = new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};
			UserProfile loginProfile = UserProfile.Get(userProfile.UserId);
			var loginRequest = new LoginWithPlayFabRequest
			{
				TitleId = TitleId,
				Username = loginProfile.UserName,
				Password = loginProfile.Password,
				InfoRequestParameters = request
			};
			PlayFabClientAPI.LoginWithPlayFab(loginRequest, result =>
			{
				if (resultCallback != null)
				{
					currentProfile = loginProfile;
					// The whole payload is kept on the profile so the synchronous Get readers
					// further down can serve inventory, title data, user data and currencies
					// without another request.
					currentProfile["login_data"] = result.InfoResultPayload;
					currentProfile.CloudId = result.PlayFabId;
					currentProfile.SessionId = result.SessionTicket;
					SetupAccountInfo(result.InfoResultPayload.AccountInfo, currentProfile);
					SetupProfileInfo(result.InfoResultPayload.PlayerProfile, currentProfile);
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
				}
			}, error =>
			{
				currentProfile = null;
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LoginWithPlayFab"));
				}
			});
		}

		/// <summary>
		/// Skips the server when this exact profile object is already the logged-in one: it copies
		/// the profile's UserId into CloudId, saves and reports success. Otherwise it delegates to
		/// the three-argument overload for a real login.
		/// </summary>
		private void LoginWithPlayFab(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};
			if (IsUserLoggedIn(userProfile))
			{
				currentProfile.CloudId = userProfile.UserId;
				currentProfile.Save();
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
				}
			}
			else
			{
				LoginWithPlayFab(userProfile, resultCallback, errorCallback);
			}
		}

		/// <summary>
		/// Logs in with the token stored on the profile under "AccessToken", which is sent as null
		/// if that value is not a string. createAccount lets the server create an account for an
		/// unknown Facebook user. On success the stored profile for userProfile.UserId becomes
		/// currentProfile and gets account info, but not profile info.
		/// </summary>
		private void LoginWithFacebook(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};
			PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest
			{
				TitleId = TitleId,
				CreateAccount = createAccount,
				AccessToken = userProfile["AccessToken"] as string,
				InfoRequestParameters = request
			}, result =>
			{
				if (resultCallback != null)
				{
					currentProfile = UserProfile.Get(userProfile.UserId);
					currentProfile["login_data"] = result.InfoResultPayload;
					currentProfile.CloudId = result.PlayFabId;
					currentProfile.SessionId = result.SessionTicket;
					SetupAccountInfo(result.InfoResultPayload.AccountInfo, currentProfile);
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
				}
			}, error =>
			{
				currentProfile = null;
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LoginWithFacebook"));
				}
			});
		}

		private void LoginWithTwitter(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
		}

		/// <summary>
		/// Serves both gamer services and sends the profile's UserId as the Game Center player id.
		/// It is the only login path that reports NewUser, taken from the server's NewlyCreated
		/// flag, so callers can tell when an account was just created.
		/// </summary>
		private void LoginWithGamerAccount(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};
			PlayFabClientAPI.LoginWithGameCenter(new LoginWithGameCenterRequest
			{
				TitleId = TitleId,
				CreateAccount = createAccount,
				PlayerId = userProfile.UserId,
				InfoRequestParameters = request
			}, result =>
			{
				Debug.Log("PlayFabService.LoginWithSocialGame() - success");
				if (resultCallback != null)
				{
					currentProfile = UserProfile.Get(userProfile.UserId);
					currentProfile["login_data"] = result.InfoResultPayload;
					currentProfile.CloudId = result.PlayFabId;
					currentProfile.SessionId = result.SessionTicket;
					SetupAccountInfo(result.InfoResultPayload.AccountInfo, currentProfile);
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
						NewUser = result.NewlyCreated
					});
				}
			}, error =>
			{
				Debug.Log("PlayFabService.LoginWithSocialGame() - failed for reason: " + error.ErrorMessage);
				currentProfile = null;
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LoginWithSocialGame"));
				}
			});
		}

		/// <summary>
		/// Sends the profile's UserId as the PlayFab custom id, creating the account when
		/// createAccount is true and the id is unknown. A failure clears currentProfile, so
		/// IsLoggedIn turns false even when an earlier login had succeeded.
		/// </summary>
		private void LoginWithCustomId(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};
			PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
			{
				TitleId = TitleId,
				CreateAccount = createAccount,
				CustomId = userProfile.UserId,
				InfoRequestParameters = request
			}, result =>
			{
				if (resultCallback != null)
				{
					currentProfile = UserProfile.Get(userProfile.UserId);
					currentProfile["login_data"] = result.InfoResultPayload;
					currentProfile.CloudId = result.PlayFabId;
					currentProfile.SessionId = result.SessionTicket;
					SetupAccountInfo(result.InfoResultPayload.AccountInfo, currentProfile);
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
				}
			}, error =>
			{
				currentProfile = null;
				Debug.Log("PlayFabService.LoginWithCustomId() - failed for reason: " + error.ErrorMessage);
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LoginWithCustomId"));
				}
			});
		}

		/// <summary>
		/// Attaches another identity to the PlayFab account that is already logged in. Supported
		/// services return straight after dispatch; Twitter, LocalAutoService and unknown names
		/// break out of the switch and get LinkedAccountNotSupported. A null profile gets Unknown.
		/// </summary>
		public void LinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (userProfile != null)
			{
				switch (userProfile.ServiceName)
				{
					case "FacebookService":
						LinkWithFacebook(userProfile, resultCallback, errorCallback);
						return;
					case "TwitterService":
						break;
					case "LocalUserService":
						LinkWithLocalUser(userProfile, resultCallback, errorCallback);
						return;
					case "SocialGameService":
						LinkWithGamerAccount(userProfile, resultCallback, errorCallback);
						return;
					case "LocalGamerService":
						LinkWithGamerAccount(userProfile, resultCallback, errorCallback);
						return;
					case "LocalAutoService":
						break;
					default:
						break;
				}
				if (errorCallback != null)
				{
					errorCallback(new ServiceError
					{
						ErrorCode = ServiceErrorCode.LinkedAccountNotSupported,
						ErrorMessage = "Not support account link!"
					});
				}
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "Social service not ready!"
					});
				}
			}
		}

		/// <summary>
		/// With ForceLink false, a Facebook account already tied to another player is not moved,
		/// and that case comes back through the error callback. On success currentProfile takes the
		/// Facebook UserId and is saved, and LinkProfile then writes currentProfile's UserId into
		/// the stored profile kept under that Facebook id.
		/// </summary>
		private void LinkWithFacebook(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest
			{
				ForceLink = false,
				AccessToken = userProfile["AccessToken"] as string
			}, result =>
			{
				currentProfile.FacebookId = userProfile.UserId;
				currentProfile.Save();
				LinkProfile(currentProfile.FacebookId, currentProfile);
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
						Profile = currentProfile
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LinkWithFacebook"));
				}
			});
		}

		/// <summary>
		/// Same pattern as LinkWithFacebook, with the profile's UserId sent as the custom id.
		/// currentProfile must already hold the logged-in profile, because the success handler
		/// writes to it.
		/// </summary>
		private void LinkWithLocalUser(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest
			{
				CustomId = userProfile.UserId
			}, result =>
			{
				currentProfile.LocalId = userProfile.UserId;
				currentProfile.Save();
				LinkProfile(currentProfile.LocalId, currentProfile);
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
						Profile = currentProfile
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LinkWithLocalUser"));
				}
			});
		}

		/// <summary>
		/// Same pattern again, with the profile's UserId sent as the Game Center id and stored in
		/// GamerId, the field both gamer services share.
		/// </summary>
		private void LinkWithGamerAccount(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.LinkGameCenterAccount(new LinkGameCenterAccountRequest
			{
				GameCenterId = userProfile.UserId
			}, result =>
			{
				currentProfile.GamerId = userProfile.UserId;
				currentProfile.Save();
				LinkProfile(currentProfile.GamerId, currentProfile);
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
						Profile = currentProfile
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "LinkWithSocialGame"));
				}
			});
		}

		/// <summary>
		/// Unlike LinkWithProfile, unsupported names (Twitter, LocalAutoService and unknown ones)
		/// return silently with no callback; only a null profile reports an error. The passed
		/// profile is used only to choose the service, and the unlink helpers act on
		/// currentProfile.
		/// </summary>
		public void UnlinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (userProfile != null)
			{
				switch (userProfile.ServiceName)
				{
					case "FacebookService":
						UnLinkWithFacebook(userProfile, resultCallback, errorCallback);
						break;
					case "TwitterService":
						break;
					case "LocalUserService":
						UnLinkWithCustomId(userProfile, resultCallback, errorCallback);
						break;
					case "SocialGameService":
						UnLinkWithGamerAccount(userProfile, resultCallback, errorCallback);
						break;
					case "LocalGamerService":
						UnLinkWithGamerAccount(userProfile, resultCallback, errorCallback);
						break;
					case "LocalAutoService":
						break;
					default:
						break;
				}
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "User profile not found!"
					});
				}
			}
		}

		/// <summary>
		/// The request is empty because the SDK unlinks whatever Facebook account the session's
		/// player has. UnlinkProfile must run before FacebookId is cleared, since it needs the old
		/// id to find the stored profile to detach. The LoginResult sent back carries no profile.
		/// </summary>
		private void UnLinkWithFacebook(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest
			{
			}, result =>
			{
				UnlinkProfile(currentProfile.FacebookId, currentProfile);
				currentProfile.FacebookId = string.Empty;
				currentProfile.Save();
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "UnLinkWithFacebook"));
				}
			});
		}

		/// <summary>
		/// Same order as the Facebook unlink: detach the stored profile under the old GamerId, then
		/// clear GamerId and save; the result carries no profile.
		/// </summary>
		private void UnLinkWithGamerAccount(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.UnlinkGameCenterAccount(new UnlinkGameCenterAccountRequest
			{
			}, result =>
			{
				UnlinkProfile(currentProfile.GamerId, currentProfile);
				currentProfile.GamerId = string.Empty;
				currentProfile.Save();
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "UnLinkWithGamerAccount"));
				}
			});
		}

		/// <summary>
		/// Same order for the custom id: detach the stored profile under the old LocalId, then
		/// clear LocalId and save; the result carries no profile.
		/// </summary>
		private void UnLinkWithCustomId(IUserProfile userProfile, Action<LoginResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			PlayFabClientAPI.UnlinkCustomID(new UnlinkCustomIDRequest(), result =>
			{
				UnlinkProfile(currentProfile.LocalId, currentProfile);
				currentProfile.LocalId = string.Empty;
				currentProfile.Save();
				if (resultCallback != null)
				{
					resultCallback(new LoginResult
					{
					});
				}
			}, error =>
			{
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "UnLinkWithCustomId"));
				}
			});
		}
		#endregion
		#region ICLoudService implementation
		/// <summary>
		/// Buys a catalog item with virtual currency, taking the store-specific item id and the
		/// price for that currency from the local economy settings. The catalog lookup happens
		/// before the login check, so it runs even when the purchase is then refused. The catalog
		/// version is fixed at "1".
		/// </summary>
		public void PurchaseItem(string itemId, string virtualCurrency, Action<PurchaseResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var citem = EconomySettings.Settings.FindItemWithItemId(itemId, string.Empty);
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var services = new PlayFab.ClientModels.PurchaseItemRequest()
				{
					CatalogVersion = "1",
					ItemId = citem.GetStoreId(EconomySettings.Settings.Store),
					StoreId = null,
					VirtualCurrency = virtualCurrency,
					CharacterId = null,
					Price = citem.GetPriceTag(virtualCurrency)
				};
				PlayFabClientAPI.PurchaseItem(services, result =>
				{
					// Each granted instance becomes one PurchasedItem with Count 1: the SDK's
					// ItemClass is reported as ItemId and its ItemId as StoreId, while
					// PurchaseType comes from the local catalog item, not the response. A bundle
					// that grants three instances therefore yields three entries.
					var list = new List<PurchasedItem>();
					foreach (var item in result.Items)
					{
						list.Add(new PurchasedItem()
						{
							ItemId = item.ItemClass,
							StoreId = item.ItemId,
							Count = 1,
							PurchaseType = citem.PurchaseType.ToString()
						});
					}
					if (resultCallback != null)
					{
						resultCallback(new PurchaseResult()
						{
							PurchaseData = list
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "PurchaseItem"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		public void RevokeItem()
		{
		}

		/// <summary>
		/// Requires IsReady as well as a live session, and reports a missing one as Unknown rather
		/// than NotLoggedIn. On success the result copies the player id, new balance, applied
		/// change and currency code exactly as the server reports them.
		/// </summary>
		public void AddCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (IsReady && PlayFabClientAPI.IsClientLoggedIn())
			{
				var credits = new PlayFab.ClientModels.AddUserVirtualCurrencyRequest()
				{
					VirtualCurrency = currency,
					Amount = amount
				};
				PlayFabClientAPI.AddUserVirtualCurrency(credits, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new CloudUserCurrencyResult()
						{
							UserId = result.PlayFabId,
							Balance = result.Balance,
							BalanceChange = result.BalanceChange,
							VirtualCurrency = result.VirtualCurrency,
						});
					}
				}, error =>
				{
					Debug.Log("PlayFabService.AddCurrency(" + currency + ") failed: " + error.ErrorMessage);
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "AddCurrency"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFabService not ready or user is not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Same readiness checks, error codes and result mapping as AddCurrency, but through the
		/// subtract request.
		/// </summary>
		public void SubCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (IsReady && PlayFabClientAPI.IsClientLoggedIn())
			{
				PlayFabClientAPI.SubtractUserVirtualCurrency(new PlayFab.ClientModels.SubtractUserVirtualCurrencyRequest()
				{
					VirtualCurrency = currency,
					Amount = amount
				}, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new CloudUserCurrencyResult()
						{
							UserId = result.PlayFabId,
							Balance = result.Balance,
							BalanceChange = result.BalanceChange,
							VirtualCurrency = result.VirtualCurrency,
						});
					}
				}, error =>
				{
					Debug.Log("PlayFabService.AddCurrency(" + currency + ") failed: " + error.ErrorMessage);
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "SubCurrency"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFabService not ready or user is not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Grants a catalog item through a purchase at price 0 in the fixed currency code below,
		/// then maps the granted instances exactly as PurchaseItem does, with PurchaseType again
		/// taken from the local catalog entry.
		/// </summary>
		public void UnlockItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
		{
			var citem = EconomySettings.Settings.FindItemWithItemId(itemId, string.Empty);
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new PlayFab.ClientModels.PurchaseItemRequest()
				{
					CatalogVersion = "1",
					ItemId = citem.GetStoreId(EconomySettings.Settings.Store),
					StoreId = null,
					VirtualCurrency = "D0",
					CharacterId = null,
					Price = 0
				};
				PlayFabClientAPI.PurchaseItem(request, result =>
				{
					var list = new List<PurchasedItem>();
					foreach (var item in result.Items)
					{
						list.Add(new PurchasedItem()
						{
							ItemId = item.ItemClass,
							StoreId = item.ItemId,
							Count = 1,
							PurchaseType = citem.PurchaseType.ToString()
						});
					}
					if (resultCallback != null)
					{
						resultCallback(new PurchaseResult()
						{
							PurchaseData = list
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "UnlockItem"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// itemId is sent as an item instance id, not a catalog item id, and the result reports
		/// that instance id with its remaining uses. When the client is not logged in, neither
		/// callback runs.
		/// </summary>
		public void ConsumeItem(string itemId, int amount, Action<CloudConsumeResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new PlayFab.ClientModels.ConsumeItemRequest()
				{
					ConsumeCount = amount,
					ItemInstanceId = itemId,
				};
				PlayFabClientAPI.ConsumeItem(request, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new CloudConsumeResult()
						{
							ItemId = result.ItemInstanceId,
							RemainingUses = result.RemainingUses,
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "ConsumeItem"));
					}
				});
			}
		}

		/// <summary>
		/// Maps each inventory instance like GetUserItems: ItemClass becomes ItemId, ItemId becomes
		/// StoreId, and Count is RemainingUses or 1. Example: an instance with 3 remaining uses
		/// gives Count 3, and one without a uses value gives 1. Currency balances pass through
		/// unchanged, and no callback runs when the client is not logged in.
		/// </summary>
		public void GetUserInventory(Action<CloudInventoryResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new PlayFab.ClientModels.GetUserInventoryRequest();
				PlayFabClientAPI.GetUserInventory(request, result =>
				{
					if (resultCallback != null)
					{
						var items = new List<CloudItem>();
						foreach (var item in result.Inventory)
						{
							items.Add(new CloudItem()
							{
								ItemId = item.ItemClass,
								StoreId = item.ItemId,
								Count = (item.RemainingUses.HasValue) ? item.RemainingUses.Value : 1
							});
						}
						resultCallback(new CloudInventoryResult()
						{
							VirtualCurrencies = result.VirtualCurrency,
							Items = items.ToArray()
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "GetUserInventory"));
					}
				});
			}
		}

		/// <summary>
		/// Flattens the statistics list into a name-to-value dictionary; Dictionary.Add throws if
		/// the response holds the same statistic name twice.
		/// </summary>
		void ICloudService.GetUserStatistics(Action<UserStatisticsResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new GetPlayerStatisticsRequest();
				PlayFabClientAPI.GetPlayerStatistics(request, (result) =>
				{
					if (resultCallback != null)
					{
						var statistics = new Dictionary<string, int>();
						foreach (var item in result.Statistics)
						{
							statistics.Add(item.StatisticName, item.Value);
						}
						resultCallback(new UserStatisticsResult()
						{
							UserStatistics = statistics
						});
					}
				}, (error) =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "GetUserStatistics"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Sends each dictionary entry as one statistic update, and on success the callback echoes
		/// the caller's own dictionary rather than values read back from the server. A null
		/// dictionary throws in the loop before any request is made.
		/// </summary>
		void ICloudService.SetUserStatistics(Dictionary<string, int> UserStatistics, Action<UserStatisticsResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var statistics = new List<StatisticUpdate>();
				foreach(var item in UserStatistics)
				{
						statistics.Add(new StatisticUpdate ()
						{
							StatisticName = item.Key,
							Value = item.Value
					});
				}
				var request = new UpdatePlayerStatisticsRequest() { Statistics = statistics };
				PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new UserStatisticsResult()
						{
							UserStatistics = UserStatistics
						});
					}
				},
				error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "SetUserStatistics"));
					}
				});
			}
			else
			{
				if(errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Reads the player's read-only data for the given keys by currentProfile.CloudId, so a
		/// login must have set it. Each record is reduced to its Value string, and the unsigned
		/// DataVersion is cast to int for Version.
		/// </summary>
		public void GetUserReadOnlyData(List<string> keys, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new GetUserDataRequest() {PlayFabId = currentProfile.CloudId, Keys = keys};
				PlayFabClientAPI.GetUserReadOnlyData(request, (result) =>
				{
					if (resultCallback != null)
					{
						var data = new Dictionary<string, string>();
						foreach (var key in result.Data.Keys)
						{
							data.Add(key, result.Data[key].Value);
						}
						resultCallback(new UserDataResult()
						{
							Version = (int) result.DataVersion,
							Data = data
						});
					}
				}, (error) =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "GetUserReadOnlyData"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Synchronous read from the payload cached under "login_data", so it reflects inventory as
		/// of that login, not later purchases. It returns null when the profile is null, lacks the
		/// field, or holds something other than a combined-info payload.
		/// </summary>
		public CloudItem[] GetUserItems(IUserProfile profile)
		{
			if (profile != null && profile.HasField("login_data"))
			{
				var info = profile["login_data"] as GetPlayerCombinedInfoResultPayload;
				if (info != null)
				{
					var items = new List<CloudItem>();
					foreach (var item in info.UserInventory)
					{
						items.Add(new CloudItem()
						{
							ItemId = item.ItemClass,
							StoreId = item.ItemId,
							Count = (item.RemainingUses.HasValue) ? item.RemainingUses.Value : 1
						});
					}
					return items.ToArray();
				}
			}
			return null;
		}

		/// <summary>
		/// Copies the title data cached at login into a new dictionary; it returns null under the
		/// same conditions as GetUserItems.
		/// </summary>
		public GameDataResult GetGameData(IUserProfile profile)
		{
			if (profile != null && profile.HasField("login_data"))
			{
				var info = profile["login_data"] as GetPlayerCombinedInfoResultPayload;
				if (info != null)
				{
					var gameData = new Dictionary<string, string>();
					foreach (var key in info.TitleData.Keys)
					{
						gameData.Add(key, info.TitleData[key]);
					}
					return new GameDataResult()
					{
						GameData = gameData
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Copies the cached user data, reduced to Value strings, along with the cached version
		/// cast to int; it returns null when no payload is cached.
		/// </summary>
		public UserDataResult GetUserData(IUserProfile profile)
		{
			if (profile != null && profile.HasField("login_data"))
			{
				var info = profile["login_data"] as GetPlayerCombinedInfoResultPayload;
				if (info != null)
				{
					var userData = new Dictionary<string, string>();
					foreach (var key in info.UserData.Keys)
					{
						userData.Add(key, info.UserData[key].Value);
					}
					return new UserDataResult()
					{
						Version = (int) info.UserDataVersion,
						Data = userData
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Same as GetUserData(profile) but over the cached read-only data and its version.
		/// </summary>
		public UserDataResult GetUserDataReadOnly(IUserProfile profile)
		{
			if (profile != null && profile.HasField("login_data"))
			{
				var info = profile["login_data"] as GetPlayerCombinedInfoResultPayload;
				if (info != null)
				{
					var userData = new Dictionary<string, string>();
					foreach (var key in info.UserReadOnlyData.Keys)
					{
						userData.Add(key, info.UserReadOnlyData[key].Value);
					}
					return new UserDataResult()
					{
						Version = (int) info.UserReadOnlyDataVersion,
						Data = userData
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike the other cached readers, it returns an empty dictionary rather than null when no
		/// payload is available.
		/// </summary>
		public Dictionary<string, int> GetCurrencies(IUserProfile profile)
		{
			var result = new Dictionary<string, int>();
			if (profile != null && profile.HasField("login_data"))
			{
				var info = profile["login_data"] as GetPlayerCombinedInfoResultPayload;
				if (info != null)
				{
					foreach (var key in info.UserVirtualCurrency.Keys)
					{
						result.Add(key, info.UserVirtualCurrency[key]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same request shape and mapping as GetUserReadOnlyData, but for the player's
		/// client-writable data, again looked up by currentProfile.CloudId.
		/// </summary>
		public void GetUserData(List<string> keys, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new GetUserDataRequest() {PlayFabId = currentProfile.CloudId, Keys = keys};
				PlayFabClientAPI.GetUserData(request, (result) =>
				{
					if (resultCallback != null)
					{
						var data = new Dictionary<string, string>();
						foreach (var key in result.Data.Keys)
						{
							data.Add(key, result.Data[key].Value);
						}
						resultCallback(new UserDataResult()
						{
							Version = (int) result.DataVersion,
							Data = data
						});
					}
				}, (error) =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "GetUserData"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Writes the given pairs to the player's data. On success the callback echoes the same
		/// dictionary, with Version left at its default.
		/// </summary>
		public void SetUserData(Dictionary<string, string> UserData, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new PlayFab.ClientModels.UpdateUserDataRequest()
				{
					Data = UserData
				};
				PlayFabClientAPI.UpdateUserData(request, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new UserDataResult()
						{
							Data = UserData
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "SetUserData"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Same flow as GetUserData, applied to publisher-level user data for the current CloudId.
		/// </summary>
		public void GetUserPublisherData(List<string> keys, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new GetUserDataRequest() {PlayFabId = currentProfile.CloudId, Keys = keys};
				PlayFabClientAPI.GetUserPublisherData(request, (result) =>
				{
					if (resultCallback != null)
					{
						var data = new Dictionary<string, string>();
						foreach (var key in result.Data.Keys)
						{
							data.Add(key, result.Data[key].Value);
						}
						resultCallback(new UserDataResult()
						{
							Version = (int) result.DataVersion,
							Data = data
						});
					}
				}, (error) =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "GetUserPublisherData"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Same flow as SetUserData, applied to publisher-level user data; the callback echoes the
		/// input with no Version.
		/// </summary>
		public void SetUserPublisherData(Dictionary<string, string> UserData, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var request = new PlayFab.ClientModels.UpdateUserDataRequest()
				{
					Data = UserData
				};
				PlayFabClientAPI.UpdateUserPublisherData(request, result =>
				{
					if (resultCallback != null)
					{
						resultCallback(new UserDataResult()
						{
							Data = UserData
						});
					}
				}, error =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(error, "SetUserPublisherData"));
					}
				});
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.Unknown,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		/// <summary>
		/// Runs the "addBit" Cloud Script function with KeyName, DataIndex and DataLength, and
		/// expects a JSON object back containing KeyName and KeyValue. Success returns that single
		/// pair with the script revision as Version, and a missing key sends ItemNotFound to the
		/// error callback. Unlike the data methods, it makes no login check before the call.
		/// </summary>
		public void AddBit(string key, int bitIndex, int bitLenght, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new Dictionary<string, object>();
			request.Add("KeyName", key);
			request.Add("DataIndex", bitIndex);
			request.Add("DataLength", bitLenght);

			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "addBit", // Arbitrary function name (must exist in your uploaded cloud.js file)
				FunctionParameter = request, // The parameter provided to the function
				GeneratePlayStreamEvent = true, // Optional - Shows this event in PlayStream
			}, result =>
			{
				Debug.Log("PlayFabService.AddBit() - success");
				// The cast requires the script to return a JSON object; any other result shape
				// throws inside the callback.
				var jsonResult = (JsonObject) result.FunctionResult;
				object messageValue;
				object messageValue2;
				var f = jsonResult.TryGetValue("KeyName", out messageValue);
				var f2 = jsonResult.TryGetValue ("KeyValue", out messageValue2);
				if (f && f2) {
					var data = new Dictionary<string, string> ();
					data.Add (messageValue as string, messageValue2 as string);
					Debug.Log ("AddBit.Key: " + messageValue.ToString());
					Debug.Log ("AddBit.Val: " + messageValue2.ToString());
					if (resultCallback != null) {
						resultCallback (new UserDataResult {
							Data = data,
							Version = result.Revision
						});
					}
				} else {
					if (errorCallback != null) {
						errorCallback (new ServiceError {
							ErrorCode = ServiceErrorCode.ItemNotFound,
							ErrorMessage = "Invalid result key or value."
						});
					}
				}
			}, error =>
			{
				Debug.Log("PlayFabService.AddBit() - failed for reason: " + error.ErrorMessage);
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "AddBit"));
				}
			});
		}

		/// <summary>
		/// Counterpart of AddBit that calls "delBit" with the same three parameters and handles the
		/// response the same way, minus the logging of the pair.
		/// </summary>
		void ICloudService.DelBit(string key, int bitIndex, int bitLenght, Action<UserDataResult> resultCallback,	Action<ServiceError> errorCallback)
		{
			var request = new Dictionary<string, object>();
			request.Add("KeyName", key);
			request.Add("DataIndex", bitIndex);
			request.Add("DataLength", bitLenght);

			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "delBit", // Arbitrary function name (must exist in your uploaded cloud.js file)
				FunctionParameter = request, // The parameter provided to the function
				GeneratePlayStreamEvent = true, // Optional - Shows this event in PlayStream
			}, result =>
			{
				Debug.Log("PlayFabService.DelBit() - success");
				var jsonResult = (JsonObject) result.FunctionResult;
				object messageValue;
				object messageValue2;
				var f = jsonResult.TryGetValue("KeyName", out messageValue);
				var f2 = jsonResult.TryGetValue ("KeyValue", out messageValue2);
				if (f && f2) {
					var data = new Dictionary<string, string> ();
					data.Add (messageValue as string, messageValue2 as string);

					if (resultCallback != null) {
						resultCallback (new UserDataResult {
							Data = data,
							Version = result.Revision
						});
					}
				} else {
					if (errorCallback != null) {
						errorCallback (new ServiceError {
							ErrorCode = ServiceErrorCode.ItemNotFound,
							ErrorMessage = "Invalid result key or value."
						});
					}
				}
			}, error =>
			{
				Debug.Log("PlayFabService.DelBit() - failed for reason: " + error.ErrorMessage);
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "AddBit"));
				}
			});
		}

		/// <summary>
		/// Calls "initBits" with a key and its starting value, and handles the response as AddBit
		/// does.
		/// </summary>
		public void InitBits(string key, string value, Action<UserDataResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			var request = new Dictionary<string, object>();
			request.Add("KeyName", key);
			request.Add("KeyValue", value);

			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "initBits", // Arbitrary function name (must exist in your uploaded cloud.js file)
				FunctionParameter = request, // The parameter provided to the function
				GeneratePlayStreamEvent = true, // Optional - Shows this event in PlayStream
			}, result =>
			{
				Debug.Log("PlayFabService.InitBits() - success");
				var jsonResult = (JsonObject) result.FunctionResult;
				object messageValue;
				object messageValue2;
				var f = jsonResult.TryGetValue("KeyName", out messageValue);
				var f2 = jsonResult.TryGetValue ("KeyValue", out messageValue2);
				if (f && f2) {
					var data = new Dictionary<string, string> ();
					data.Add (messageValue as string, messageValue2 as string);
					Debug.Log ("InitBits.Key: " + messageValue.ToString());
					Debug.Log ("InitBits.Val: " + messageValue2.ToString());
					if (resultCallback != null) {
						resultCallback (new UserDataResult {
							Data = data,
							Version = result.Revision
						});
					}
				} else {
					if (errorCallback != null) {
						errorCallback (new ServiceError {
							ErrorCode = ServiceErrorCode.ItemNotFound,
							ErrorMessage = "Invalid result key or value."
						});
					}
				}
			}, error =>
			{
				Debug.Log("PlayFabService.InitBits() - failed for reason: " + error.ErrorMessage);
				if (errorCallback != null)
				{
					errorCallback(ToServiceError(error, "AddBit"));
				}
			});
		}

		#endregion

		#region IValidationService implementation

		/// <summary>
		/// Reads TransactionId, ItemId, CurrencyCode, Price and Payload from data, each with a
		/// default when absent, then picks the receipt check for the configured store. The success
		/// callbacks echo the caller's TransactionId and ItemId rather than anything from the
		/// server. data must not be null.
		/// </summary>
		public void Validate(Dictionary<string, string> data, Action<Validation.ValidationResult> resultCallback,
			Action<ServiceError> errorCallback)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var TransactionId = (data.ContainsKey("TransactionId")) ? data["TransactionId"] : string.Empty;
				var ItemId = (data.ContainsKey("ItemId")) ? data["ItemId"] : string.Empty;
				var CurrencyCode = (data.ContainsKey("CurrencyCode")) ? data["CurrencyCode"] : string.Empty;
				var Price = 0;
				// A missing or non-integer price leaves Price at 0: "199" parses to 199, while
				// "1.99" fails and gives 0.
				if (data.ContainsKey("Price"))
				{
					int.TryParse(data["Price"], out Price);
				}
				var Payload = (data.ContainsKey("Payload")) ? data["Payload"] : string.Empty;
				switch (EconomySettings.Settings.Store)
				{
					// The whole Payload string is sent as the receipt data.
					case DravodoreStore.AppleStore:
					{
						var services = new PlayFab.ClientModels.ValidateIOSReceiptRequest()
						{
							CurrencyCode = CurrencyCode,
							PurchasePrice = Price,
							ReceiptData = Payload
						};
						PlayFabClientAPI.ValidateIOSReceipt(services, result =>
						{
							if (resultCallback != null)
							{
								resultCallback(new Validation.ValidationResult()
								{
									TransactionId = TransactionId,
									ItemId = ItemId
								});
							}
						}, error =>
						{
							if (errorCallback != null)
							{
								errorCallback(ToServiceError(error, "Validate"));
							}
						});
					}
						break;
					// Payload is parsed as JSON holding "json" and "signature" fields, and a
					// missing field is sent as an empty string.
					case DravodoreStore.GooglePlay:
					{
						var services = new JSON(Payload);
						PlayFabClientAPI.ValidateGooglePlayPurchase(new PlayFab.ClientModels.ValidateGooglePlayPurchaseRequest()
						{
							CurrencyCode = CurrencyCode,
							PurchasePrice = (uint)Price,
							ReceiptJson = services.HasField("json") ? services["json"] as string : string.Empty,
							Signature = services.HasField("signature") ? services["signature"] as string : string.Empty
						}, result =>
							{
								if (resultCallback != null)
								{
									resultCallback(new Validation.ValidationResult()
									{
										TransactionId = TransactionId,
										ItemId = ItemId
									});
								}
							}, error =>
							{
								if (errorCallback != null)
								{
									errorCallback(ToServiceError(error, "Validate"));
								}
							});
					}
						break;
					// Payload is parsed for "ReceiptId" and "UserId", and a missing field is sent
					// as an empty string.
					case DravodoreStore.Amazon:
					{
						var services = new JSON(Payload);
						PlayFabClientAPI.ValidateAmazonIAPReceipt(new PlayFab.ClientModels.ValidateAmazonReceiptRequest()
						{
							CurrencyCode = CurrencyCode,
							PurchasePrice = Price,
							ReceiptId = services.HasField("ReceiptId") ? services["ReceiptId"] as string : string.Empty,
							UserId = services.HasField("UserId") ? services["UserId"] as string : string.Empty
						}, result =>
							{
								if (resultCallback != null)
								{
									resultCallback(new Validation.ValidationResult()
									{
										TransactionId = TransactionId,
										ItemId = ItemId
									});
								}
							}, error =>
							{
								if (errorCallback != null)
								{
									errorCallback(ToServiceError(error, "Validate"));
								}
							});
					}
						break;
					// Windows and WP8 report success at once without any server check.
					case DravodoreStore.Windows:
					{
						if (resultCallback != null)
						{
							resultCallback(new Validation.ValidationResult()
							{
								TransactionId = TransactionId,
								ItemId = ItemId
							});
						}
					}
						break;
					case DravodoreStore.WP8:
					{
						if (resultCallback != null)
						{
							resultCallback(new Validation.ValidationResult()
							{
								TransactionId = TransactionId,
								ItemId = ItemId
							});
						}
					}
						break;
					// Any other store fails with ServiceNotAvailable.
					default:
					{
						if (errorCallback != null)
						{
							errorCallback(new ServiceError()
							{
								ErrorCode = ServiceErrorCode.ServiceNotAvailable,
								ErrorMessage = "Validation not supported."
							});
						}
					}
						break;
				}
			}
			else
			{
				if (errorCallback != null)
				{
					errorCallback(new ServiceError()
					{
						ErrorCode = ServiceErrorCode.NotLoggedIn,
						ErrorMessage = "PlayFab client not logged in."
					});
				}
			}
		}

		#endregion

		/// <summary>
		/// Username/password login that creates or reuses the stored profile keyed by the returned
		/// PlayFab id and records the payload, password and session. It applies profile info and
		/// then account info, whose Save persists all of it, then registers the id and applies the
		/// inspector sprite. resultCallback is invoked without a null check, so it must be
		/// supplied.
		/// </summary>
		public void Login(string username, string password, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			var request = new GetPlayerCombinedInfoRequestParams {
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true,
			};

			var loginRequest = new LoginWithPlayFabRequest { 
				TitleId = TitleId,
				Username = username,
				Password = password,
				InfoRequestParameters = request 
			};

			PlayFabClientAPI.LoginWithPlayFab (loginRequest, result =>
				{
					var copy = UserProfile.Get(result.PlayFabId);
					copy["login_data"] = result.InfoResultPayload;
					copy.ServiceName = PlayFabService.Name;
					copy.Password = password;
					copy.PFUserId = result.PlayFabId;
					copy.SessionId = result.SessionTicket;
					copy.IsLocal = false;
					SetupProfileInfo(result.InfoResultPayload.PlayerProfile, copy);
					SetupAccountInfo(result.InfoResultPayload.AccountInfo, copy);
					// SetUserId receives the UserId that SetupProfileInfo has just replaced with
					// the PlayFab player id.
					UserProfile.SetUserId(ServiceName, copy.UserId);
					currentProfile = copy;
					LoadUserImage();
					resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
				}, error => {
					if (errorCallback != null) {
						errorCallback(ToServiceError(error, "Login"));
					}
				
			});
		}

		/// <summary>
		/// Creates an account that uses the username as display name and includes the email only
		/// when one is given; RequireBothUsernameAndEmail false allows registering without one. On
		/// success the new profile is filled from the response and saved before it becomes
		/// currentProfile. As with Login, resultCallback must be non-null.
		/// </summary>
		public void Register(string username, string password, string email, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			Debug.Log ("PlayFabService.Register() - username: " + username + " email: " + email);
			PlayFabClientAPI.RegisterPlayFabUser (new RegisterPlayFabUserRequest{
				TitleId = TitleId,
				Username = username,
				Password = password,
				DisplayName = username,
				Email = String.IsNullOrEmpty(email) ? null : email,
				RequireBothUsernameAndEmail = false
			} , result => {
				var copy = UserProfile.Get(result.PlayFabId);
				copy.PFUserId = result.PlayFabId;
				copy.UserName = result.Username;
				copy.Name = username;
				copy.Password = password;
				copy.SessionId = result.SessionTicket;
				copy.Email = email;
				copy.ServiceName = PlayFabService.Name;
				copy.IsLocal = false;
				copy.Save();

				currentProfile = copy;
				UserProfile.SetUserId(ServiceName, copy.UserId);
				LoadUserImage();
				resultCallback(new LoginResult
					{
						Profile = currentProfile,
					});
			}, error => {
					if (errorCallback != null) {
						errorCallback(ToServiceError(error, "Register"));
					}
			} );
		}

		/// <summary>
		/// Sends a recovery email and shows the outcome in a message panel. resultCallback fires
		/// only after the player dismisses the panel, with true when the request was sent and false
		/// on error, whose message is shown as-is.
		/// </summary>
		public void ForgetPassword(string email, Action<bool> resultCallback)
		{
			PlayFabClientAPI.SendAccountRecoveryEmail (new SendAccountRecoveryEmailRequest { TitleId = this.TitleId, Email = email },
				result => {
					EldeTo.Login.PFMessagePanel.Show("Reset Password", "Request has sended! You should get email shortly.", 
						new string[]{"OK"}, (int response) => {
						if(resultCallback != null)
						{
							resultCallback(true);
						}
					});
				},
				error => {
					EldeTo.Login.PFMessagePanel.Show("Reset Password", error.ErrorMessage, 
						new string[]{"OK"}, (int response) => {
							if(resultCallback != null)
							{
								resultCallback(false);
							}
						});
				});
		}

		/// <summary>
		/// Applies the inspector sprite to the current profile and raises the profile-updated
		/// notification; it does nothing without both a profile and a sprite.
		/// </summary>
		private void LoadUserImage()
		{
			if(currentProfile != null && UserImage != null)
			{
				currentProfile.UserSprite = UserImage;
				EldeTo.Social.SocialService.CallProfileUpdated(currentProfile);
			}
		}

		#region ISocialService implementation

		void Social.ISocialService.Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
		}

		void Social.ISocialService.Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
		}

		#endregion

		/// <summary>
		/// Like SetDisplayName, but writes to currentProfile itself and raises the profile-updated
		/// notification after the callback. When not logged in, nothing is sent and neither
		/// callback runs.
		/// </summary>
		void ILoginService.Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
		{
			if (IsLoggedIn)
			{
				var request = new UpdateUserTitleDisplayNameRequest()
				{
					DisplayName = name
				};

				PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
				{
					currentProfile.Name = result.DisplayName;
					currentProfile.Save();

					if (resultCallback != null)
					{
						resultCallback(name);
					}
					EldeTo.Social.SocialService.CallProfileUpdated(currentProfile);
				}, errorx =>
				{
					if (errorCallback != null)
					{
						errorCallback(ToServiceError(errorx, "Rename"));
					}
				});
			}
		}

		void ILoginService.Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
		}

		void ILoginService.Logout()
		{
		}
	}
}
