/*
 * Declares login-panel callbacks, help and button identifiers, and a flags enum that chooses which
 * panel fields show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace EldeTo
{
	// Delegates -----------------------------------------------
	public delegate void GSClosePanelCallback();
	public delegate void GSOptionalLoginCallback();
	public delegate void GSSecurityPanelCallback(bool success, string code);
	public delegate void GSSignupPanelCallback();

    // Enums ---------------------------------------------------
    public enum GSLoginHelp
	{
		LogIn,
		SignUp
	}
	public enum GSLoginButton
	{
		Forget,
		SignUp,
		LoginFacebook,
		LoginTwitter,
		LoginOptional,
		Info,
		Close
	}
	[Flags]
	public enum GSLoginPanelFields
	{
		Empty  = 0,
		Title  = 1,
		LoginFacebook = 2,
		LoginTwitter  = 4,
		LoginOptional = 8,
		SignUp = 16,
		ForgetEmail = 32,
		Info = 64,
		Close = 128,
		/// <summary>
		/// Presets combine Title with login options, e.g. LoginWithOptional = 1+8+16 = 25, meaning
		/// Title, LoginOptional and SignUp; All = 255 sets all eight bits.
		/// </summary>
		LoginWithFacebook = 1+2,
		LoginWithTwitter  = 1+4,
		LoginWithOptional = 1+8+16,
		All	= 255
	}


}
