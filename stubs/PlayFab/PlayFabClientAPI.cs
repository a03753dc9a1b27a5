// Stand-in for the PlayFab SDK's PlayFab.PlayFabClientAPI: the client calls the game makes, answered at once
// through their callbacks from the in-memory server in PlayFabStandIn.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private const string CustomIdLink = "CustomId";
        private const string GameCenterLink = "GameCenterId";
        private const string FacebookLink = "FacebookId";

        public static bool IsClientLoggedIn()
        {
            return PlayFabStandIn.Current != null;
        }

        #region Accounts

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request,
            Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool both = request.RequireBothUsernameAndEmail ?? true;
            if (string.IsNullOrEmpty(request.Username) && (both || string.IsNullOrEmpty(request.Email)))
            {
                InvalidParam(errorCallback, "Username", "The Username field is required.");
                return;
            }
            if (both && string.IsNullOrEmpty(request.Email))
            {
                InvalidParam(errorCallback, "Email", "The Email field is required.");
                return;
            }
            if (!CheckNewCredentials(request.Username, request.Email, request.Password, errorCallback)
                || (request.DisplayName != null && !CheckDisplayName(request.DisplayName, null, errorCallback)))
            {
                return;
            }
            var account = PlayFabStandIn.CreateAccount();
            account.Username = request.Username;
            account.Email = request.Email;
            account.Password = request.Password;
            account.DisplayName = request.DisplayName;
            Answer(resultCallback, new RegisterPlayFabUserResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = StartSession(account),
                Username = account.Username
            });
        }

        /// <summary>
        /// TitleId in the login and register requests is never read here, whereas the SDK sends it
        /// and takes PlayFabSettings' TitleId when the request has none.
        /// </summary>
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            var account = PlayFabStandIn.Accounts.Find(a => Same(a.Username, request.Username));
            if (account == null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found");
            }
            else if (account.Password != request.Password)
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            else
            {
                SignIn(account, false, request.InfoRequestParameters, resultCallback);
            }
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            LoginWithLink(CustomIdLink, request.CustomId, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback);
        }

        // No Facebook here: the access token stands for the Facebook user it was issued to.
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            LoginWithLink(FacebookLink, request.AccessToken, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            LoginWithLink(GameCenterLink, request.PlayerId, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback);
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request,
            Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (PlayFabStandIn.Accounts.Find(a => Same(a.Email, request.Email)) == null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "No account with this email address");
                return;
            }
            // No mail is sent here. The call only checks that some account has the address,
            // whereas PlayFab mails a recovery link to it.
            Answer(resultCallback, new SendAccountRecoveryEmailResult());
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request,
            Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (string.IsNullOrEmpty(request.Username) || string.IsNullOrEmpty(request.Email)
                || string.IsNullOrEmpty(request.Password))
            {
                InvalidParam(errorCallback, "Username", "Username, Email and Password are required.");
                return;
            }
            var account = PlayFabStandIn.Current;
            if (account.Username != null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountAlreadyLinked, "The account already has a username");
                return;
            }
            if (!CheckNewCredentials(request.Username, request.Email, request.Password, errorCallback))
            {
                return;
            }
            account.Username = request.Username;
            account.Email = request.Email;
            account.Password = request.Password;
            Answer(resultCallback, new AddUsernamePasswordResult { Username = account.Username });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request,
            Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback) || !CheckDisplayName(request.DisplayName, PlayFabStandIn.Current, errorCallback))
            {
                return;
            }
            PlayFabStandIn.Current.DisplayName = request.DisplayName;
            Answer(resultCallback, new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            var account = Player(request.PlayFabId, errorCallback);
            if (account != null)
            {
                Answer(resultCallback, new GetAccountInfoResult { AccountInfo = AccountInfo(account) });
            }
        }

        /// <summary>
        /// customData is not read and the result carries none, whereas the SDK hands it back to the
        /// callback in the result's CustomData.
        /// </summary>
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request,
            Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null)
        {
            var account = Player(request.PlayFabId, errorCallback);
            if (account != null)
            {
                Answer(resultCallback, new GetPlayerCombinedInfoResult
                {
                    PlayFabId = account.PlayFabId,
                    InfoResultPayload = Payload(account, request.InfoRequestParameters)
                });
            }
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            Link(CustomIdLink, request.CustomId, false, new LinkCustomIDResult(), resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request,
            Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(FacebookLink, request.AccessToken, request.ForceLink == true, new LinkFacebookAccountResult(),
                resultCallback, errorCallback);
        }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request,
            Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Link(GameCenterLink, request.GameCenterId, false, new LinkGameCenterAccountResult(), resultCallback,
                errorCallback);
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            Unlink(CustomIdLink, new UnlinkCustomIDResult(), resultCallback, errorCallback);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request,
            Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Unlink(FacebookLink, new UnlinkFacebookAccountResult(), resultCallback, errorCallback);
        }

        public static void UnlinkGameCenterAccount(UnlinkGameCenterAccountRequest request,
            Action<UnlinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Unlink(GameCenterLink, new UnlinkGameCenterAccountResult(), resultCallback, errorCallback);
        }

        #endregion

        #region Title and player data

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            if (LoggedIn(errorCallback))
            {
                Answer(resultCallback, new GetTitleDataResult { Data = TitleData(request.Keys) });
            }
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            var news = new List<TitleNewsItem>(PlayFabStandIn.News);
            news.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
            int count = Math.Min(request.Count ?? 10, news.Count);
            Answer(resultCallback, new GetTitleNewsResult { News = news.GetRange(0, Math.Max(count, 0)) });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            GetData(request, a => a.UserData, resultCallback, errorCallback);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            GetData(request, a => a.ReadOnlyData, resultCallback, errorCallback);
        }

        public static void GetUserPublisherData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            GetData(request, a => a.PublisherData, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            UpdateData(request, PlayFabStandIn.Current?.UserData, resultCallback, errorCallback);
        }

        public static void UpdateUserPublisherData(UpdateUserDataRequest request,
            Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            UpdateData(request, PlayFabStandIn.Current?.PublisherData, resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request,
            Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            var statistics = new List<StatisticValue>();
            foreach (var pair in PlayFabStandIn.Current.Statistics)
            {
                statistics.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
            }
            Answer(resultCallback, new GetPlayerStatisticsResult { Statistics = statistics });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request,
            Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            foreach (var update in request.Statistics)
            {
                // Each value simply replaces the stored one. PlayFab applies the statistic's
                // aggregation method, such as max or sum, and by default refuses client updates
                // unless the title allows clients to post statistics.
                PlayFabStandIn.Current.Statistics[update.StatisticName] = update.Value;
            }
            Answer(resultCallback, new UpdatePlayerStatisticsResult());
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request,
            Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Func<string, object, object> handler;
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (request.FunctionName == null || !PlayFabStandIn.CloudScripts.TryGetValue(request.FunctionName, out handler))
            {
                Fail(errorCallback, PlayFabErrorCode.CloudScriptNotFound, "Cloud script function not found");
                return;
            }
            // An exception thrown by the handler reaches the caller of this method here, whereas
            // PlayFab reports a failing script in the result's Error.
            var result = handler(PlayFabStandIn.Current.PlayFabId, request.FunctionParameter);
            Answer(resultCallback, new ExecuteCloudScriptResult
            {
                FunctionResult = result,
                Revision = PlayFabStandIn.CloudScriptRevision
            });
        }

        #endregion

        #region Economy

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            if (LoggedIn(errorCallback))
            {
                var account = PlayFabStandIn.Current;
                Answer(resultCallback, new GetUserInventoryResult
                {
                    Inventory = CopyItems(account.Inventory),
                    VirtualCurrency = new Dictionary<string, int>(account.Currencies)
                });
            }
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            CatalogEntry entry;
            uint price;
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            var account = PlayFabStandIn.Current;
            if (request.ItemId == null || !PlayFabStandIn.Catalog.TryGetValue(request.ItemId, out entry))
            {
                Fail(errorCallback, PlayFabErrorCode.ItemNotFound, "Item not found in the catalog");
                return;
            }
            // The price always comes from the catalog entry, even when StoreId names a store, and
            // CatalogVersion and CharacterId are not read. PlayFab uses the store's price when a
            // store is given and grants to the character when one is named.
            if (request.VirtualCurrency == null || !entry.Prices.TryGetValue(request.VirtualCurrency, out price))
            {
                Fail(errorCallback, PlayFabErrorCode.WrongVirtualCurrency, "Item is not sold for this currency");
                return;
            }
            if (request.Price != price)
            {
                Fail(errorCallback, PlayFabErrorCode.WrongPrice, "Price does not match the catalog");
                return;
            }
            if (Balance(account, request.VirtualCurrency) < price)
            {
                Fail(errorCallback, PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                return;
            }
            account.Currencies[request.VirtualCurrency] = Balance(account, request.VirtualCurrency) - (int)price;
            ItemInstance item = null;
            if (entry.UsageCount.HasValue)
            {
                item = account.Inventory.Find(i => i.ItemId == request.ItemId);
            }
            if (item == null)
            {
                item = new ItemInstance
                {
                    ItemId = request.ItemId,
                    ItemInstanceId = PlayFabStandIn.NewId(),
                    ItemClass = entry.ItemClass,
                    RemainingUses = entry.UsageCount
                };
                account.Inventory.Add(item);
            }
            else
            {
                item.RemainingUses += entry.UsageCount;
            }
            Answer(resultCallback, new PurchaseItemResult { Items = CopyItems(new List<ItemInstance> { item }) });
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            var account = PlayFabStandIn.Current;
            var item = account.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
            if (item == null)
            {
                Fail(errorCallback, PlayFabErrorCode.ItemNotFound, "Item instance not found");
                return;
            }
            if (!item.RemainingUses.HasValue || item.RemainingUses.Value < request.ConsumeCount)
            {
                Fail(errorCallback, PlayFabErrorCode.NoRemainingUses, "Not enough remaining uses");
                return;
            }
            item.RemainingUses -= request.ConsumeCount;
            if (item.RemainingUses.Value == 0)
            {
                account.Inventory.Remove(item);
            }
            Answer(resultCallback, new ConsumeItemResult
            {
                ItemInstanceId = item.ItemInstanceId,
                RemainingUses = item.RemainingUses.Value
            });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request,
            Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Any logged-in player can add currency here, whereas PlayFab refuses this client call
            // unless the title allows clients to add virtual currency.
            ChangeCurrency(request.VirtualCurrency, request.Amount, resultCallback, errorCallback);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request,
            Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ChangeCurrency(request.VirtualCurrency, -request.Amount, resultCallback, errorCallback);
        }

        // No store here to ask: a receipt is taken as valid when it is given and was not used before.
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request,
            Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ValidateReceipt(request.ReceiptData, new ValidateIOSReceiptResult(), resultCallback, errorCallback);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request,
            Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ValidateReceipt(request.ReceiptJson, new ValidateGooglePlayPurchaseResult(), resultCallback, errorCallback);
        }

        public static void ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest request,
            Action<ValidateAmazonReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            ValidateReceipt(request.ReceiptId, new ValidateAmazonReceiptResult(), resultCallback, errorCallback);
        }

        #endregion

        #region Helpers

        private static void Answer<T>(Action<T> resultCallback, T result)
        {
            if (resultCallback != null)
            {
                resultCallback(result);
            }
        }

        private static void Fail(Action<PlayFabError> errorCallback, PlayFabErrorCode code, string message)
        {
            if (errorCallback != null)
            {
                errorCallback(new PlayFabError { Error = code, ErrorMessage = message });
            }
        }

        private static void InvalidParam(Action<PlayFabError> errorCallback, string field, string message)
        {
            if (errorCallback != null)
            {
                errorCallback(new PlayFabError
                {
                    Error = PlayFabErrorCode.InvalidParams,
                    ErrorMessage = "Invalid input parameters",
                    ErrorDetails = new Dictionary<string, List<string>> { { field, new List<string> { message } } }
                });
            }
        }

        private static bool LoggedIn(Action<PlayFabError> errorCallback)
        {
            if (PlayFabStandIn.Current == null)
            {
                Fail(errorCallback, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                return false;
            }
            return true;
        }

        private static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // The logged-in player when no id is given, else the player with that id.
        private static PlayFabAccount Player(string playFabId, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return null;
            }
            var account = string.IsNullOrEmpty(playFabId) ? PlayFabStandIn.Current : PlayFabStandIn.Find(playFabId);
            if (account == null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return account;
        }

        private static bool CheckNewCredentials(string username, string email, string password,
            Action<PlayFabError> errorCallback)
        {
            if (username != null && (username.Length < 3 || username.Length > 20))
            {
                InvalidParam(errorCallback, "Username", "Username must be between 3 and 20 characters.");
            }
            else if (password == null || password.Length < 6 || password.Length > 100)
            {
                InvalidParam(errorCallback, "Password", "Password must be between 6 and 100 characters.");
            }
            else if (email != null && email.IndexOf('@') <= 0)
            {
                InvalidParam(errorCallback, "Email", "Email address is not valid.");
            }
            else if (PlayFabStandIn.Accounts.Exists(a => Same(a.Username, username)))
            {
                Fail(errorCallback, PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            }
            else if (PlayFabStandIn.Accounts.Exists(a => Same(a.Email, email)))
            {
                Fail(errorCallback, PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
            else
            {
                return true;
            }
            return false;
        }

        private static bool CheckDisplayName(string name, PlayFabAccount owner, Action<PlayFabError> errorCallback)
        {
            if (name == null || name.Length < 3 || name.Length > 25)
            {
                InvalidParam(errorCallback, "DisplayName", "Display name must be between 3 and 25 characters.");
                return false;
            }
            if (PlayFabStandIn.Accounts.Exists(a => a != owner && Same(a.DisplayName, name)))
            {
                Fail(errorCallback, PlayFabErrorCode.NameNotAvailable, "Name not available");
                return false;
            }
            return true;
        }

        private static string StartSession(PlayFabAccount account)
        {
            PlayFabStandIn.Current = account;
            return account.PlayFabId + "-" + PlayFabStandIn.NewId();
        }

        private static void SignIn(PlayFabAccount account, bool created, GetPlayerCombinedInfoRequestParams info,
            Action<LoginResult> resultCallback)
        {
            Answer(resultCallback, new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = StartSession(account),
                NewlyCreated = created,
                InfoResultPayload = info == null ? null : Payload(account, info)
            });
        }

        private static PlayFabAccount FindLinked(string link, string id)
        {
            string linked;
            return PlayFabStandIn.Accounts.Find(a => a.Links.TryGetValue(link, out linked) && linked == id);
        }

        private static void LoginWithLink(string link, string id, bool? createAccount,
            GetPlayerCombinedInfoRequestParams info, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (string.IsNullOrEmpty(id))
            {
                InvalidParam(errorCallback, link, "The " + link + " field is required.");
                return;
            }
            var account = FindLinked(link, id);
            bool created = account == null;
            if (created)
            {
                if (createAccount != true)
                {
                    Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found");
                    return;
                }
                account = PlayFabStandIn.CreateAccount();
                account.Links[link] = id;
            }
            SignIn(account, created, info, resultCallback);
        }

        private static void Link<T>(string link, string id, bool force, T result, Action<T> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            string mine;
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (string.IsNullOrEmpty(id))
            {
                InvalidParam(errorCallback, link, "The " + link + " field is required.");
                return;
            }
            var account = PlayFabStandIn.Current;
            if (account.Links.TryGetValue(link, out mine) && mine != id)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountAlreadyLinked, "The account is already linked to another " + link);
                return;
            }
            var other = FindLinked(link, id);
            if (other != null && other != account)
            {
                if (!force)
                {
                    Fail(errorCallback, PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This " + link + " is linked to another account");
                    return;
                }
                other.Links.Remove(link);
            }
            account.Links[link] = id;
            Answer(resultCallback, result);
        }

        private static void Unlink<T>(string link, T result, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (!PlayFabStandIn.Current.Links.Remove(link))
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotLinked, "No " + link + " is linked to the account");
                return;
            }
            Answer(resultCallback, result);
        }

        private static string Linked(PlayFabAccount account, string link)
        {
            string id;
            return account.Links.TryGetValue(link, out id) ? id : null;
        }

        private static UserAccountInfo AccountInfo(PlayFabAccount account)
        {
            string customId = Linked(account, CustomIdLink);
            string gameCenterId = Linked(account, GameCenterLink);
            string facebookId = Linked(account, FacebookLink);
            return new UserAccountInfo
            {
                PlayFabId = account.PlayFabId,
                Username = account.Username,
                TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName },
                CustomIdInfo = customId == null ? null : new UserCustomIdInfo { CustomId = customId },
                GameCenterInfo = gameCenterId == null ? null : new UserGameCenterInfo { GameCenterId = gameCenterId },
                FacebookInfo = facebookId == null ? null : new UserFacebookInfo { FacebookId = facebookId }
            };
        }

        private static GetPlayerCombinedInfoResultPayload Payload(PlayFabAccount account,
            GetPlayerCombinedInfoRequestParams info)
        {
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info.GetUserAccountInfo)
            {
                payload.AccountInfo = AccountInfo(account);
            }
            if (info.GetPlayerProfile)
            {
                payload.PlayerProfile = new PlayerProfileModel
                {
                    PlayerId = account.PlayFabId,
                    DisplayName = account.DisplayName
                };
            }
            if (info.GetUserInventory)
            {
                payload.UserInventory = CopyItems(account.Inventory);
            }
            if (info.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(account.Currencies);
            }
            if (info.GetUserData)
            {
                payload.UserData = account.UserData.Get(null);
                payload.UserDataVersion = account.UserData.Version;
            }
            if (info.GetUserReadOnlyData)
            {
                payload.UserReadOnlyData = account.ReadOnlyData.Get(null);
                payload.UserReadOnlyDataVersion = account.ReadOnlyData.Version;
            }
            if (info.GetTitleData)
            {
                payload.TitleData = TitleData(null);
            }
            return payload;
        }

        private static Dictionary<string, string> TitleData(List<string> keys)
        {
            var data = new Dictionary<string, string>();
            foreach (var pair in PlayFabStandIn.TitleData)
            {
                if (keys == null || keys.Contains(pair.Key))
                {
                    data[pair.Key] = pair.Value;
                }
            }
            return data;
        }

        private static void GetData(GetUserDataRequest request, Func<PlayFabAccount, PlayFabDataStore> store,
            Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Given another player's id, every record of that player comes back here, whereas
            // PlayFab returns only the records marked public.
            var account = Player(request.PlayFabId, errorCallback);
            if (account != null)
            {
                var data = store(account);
                Answer(resultCallback, new GetUserDataResult { Data = data.Get(request.Keys), DataVersion = data.Version });
            }
        }

        private static void UpdateData(UpdateUserDataRequest request, PlayFabDataStore store,
            Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (LoggedIn(errorCallback))
            {
                store.Merge(request.Data ?? new Dictionary<string, string>());
                Answer(resultCallback, new UpdateUserDataResult { DataVersion = store.Version });
            }
        }

        private static List<ItemInstance> CopyItems(List<ItemInstance> items)
        {
            return items.ConvertAll(i => new ItemInstance
            {
                ItemId = i.ItemId,
                ItemInstanceId = i.ItemInstanceId,
                ItemClass = i.ItemClass,
                RemainingUses = i.RemainingUses
            });
        }

        private static int Balance(PlayFabAccount account, string currency)
        {
            int balance;
            return account.Currencies.TryGetValue(currency, out balance) ? balance : 0;
        }

        private static void ChangeCurrency(string currency, int change,
            Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (string.IsNullOrEmpty(currency))
            {
                InvalidParam(errorCallback, "VirtualCurrency", "The VirtualCurrency field is required.");
                return;
            }
            var account = PlayFabStandIn.Current;
            int balance = Balance(account, currency) + change;
            if (balance < 0)
            {
                Fail(errorCallback, PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                return;
            }
            account.Currencies[currency] = balance;
            Answer(resultCallback, new ModifyUserVirtualCurrencyResult
            {
                PlayFabId = account.PlayFabId,
                VirtualCurrency = currency,
                BalanceChange = change,
                Balance = balance
            });
        }

        private static void ValidateReceipt<T>(string receipt, T result, Action<T> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            if (!LoggedIn(errorCallback))
            {
                return;
            }
            if (string.IsNullOrEmpty(receipt))
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidReceipt, "Receipt is not valid");
                return;
            }
            if (!PlayFabStandIn.UsedReceipts.Add(receipt))
            {
                Fail(errorCallback, PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt already used");
                return;
            }
            // Nothing is granted here, whereas PlayFab adds the catalog item for the receipt's
            // product to the player's inventory on a valid receipt.
            Answer(resultCallback, result);
        }

        #endregion
    }
}
