/*
 * Shows the logged-in user's name and picture. Start subscribes to the static UserChanged event
 * and draws the current profile. OnDestroy unsubscribes so that the event no longer calls a
 * destroyed view.
 */
using EldeTo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileView : MonoBehaviour
{
    public TextMeshProUGUI textName;
    public Image imageUser;

    private void Start()
    {
        // Subscribe to User changes
        LoginController2.UserChanged += LoginController_UserChanged;

        UpdateProfile(LoginController2.Instance.Profile);
    }

    private void OnDestroy()
    {
        LoginController2.UserChanged -= LoginController_UserChanged;
    }

    private void UpdateProfile(IUserProfile profile)
    {
        if (profile != null)
        {
            // Name is shown first, with UserName as the fallback when Name is null. A profile
            // without a sprite leaves the previous picture in place.
            textName.text  = profile.Name != null ? profile.Name : profile.UserName;
            if (imageUser != null && profile.UserSprite != null)
                imageUser.sprite = profile.UserSprite;
        }
        else
        {
            textName.text = "None";
        }
    }

    private void LoginController_UserChanged(IUserProfile profile)
    {
        UpdateProfile(profile);
    }
}
