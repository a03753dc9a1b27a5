/*
 * Asks PlayFab for a player's combined info (profile, title data, account, inventory, virtual
 * currency, user data, read-only data and statistics) and keeps the returned payload in the info
 * field.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class UserAccount : MonoBehaviour
{
    public static UserAccount instance;

    GetPlayerCombinedInfoResultPayload info;

    #region Get Account Info
    public void GetAccountInfo(string userId)
    {
        GetPlayerCombinedInfoRequestParams requestParams = new GetPlayerCombinedInfoRequestParams
        {
            GetPlayerProfile = true,
            GetTitleData = true,
            GetUserAccountInfo = true,
            GetUserInventory = true,
            GetUserVirtualCurrency = true,
            GetUserData = true,
            GetPlayerStatistics = true,
            GetUserReadOnlyData = true
        };

        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest
        {
            PlayFabId = userId,
            InfoRequestParameters = requestParams
        };
        // No error callback is passed here, so a failed request leaves info as it was.
        PlayFabClientAPI.GetPlayerCombinedInfo(request, OnGotAccountInfo, null, null);
    }

    void OnGotAccountInfo(GetPlayerCombinedInfoResult result)
    {
        Debug.Log("UserAccount.OnGotAccountInfo()");
        // Each response replaces the previously stored payload.
        info = result.InfoResultPayload;
    }
    #endregion

    private void PurchaseItem()
    {
        var reg = new PurchaseItemRequest();
        reg.ItemId = "";
        PlayFabClientAPI.PurchaseItem(
            reg,
            result => {
            },
            error => {
            });
    }
}
