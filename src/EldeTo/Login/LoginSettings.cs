/*
 * Defines the serializable login configuration. A LoginSettings asset, loaded from Resources,
 * lists login methods, and each method has a fallback name and a list of services. Both lookups
 * scan their list in order and return the first exact match, or null when nothing matches.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace EldeTo.Login
{
    [Serializable]
    public class LoginService
    {
        public string Service;

        public string ServiceName;
    }

    [Serializable]
    public class LoginServiceMethod
    {
        public string LoginMethod;

        public string FallbackMethod;

        [SerializeField]
        public List<LoginService> LoginServices = new List<LoginService> ();

        /// <summary>
        /// Compares Service with an exact string match and returns null when no entry matches.
        /// </summary>
        public LoginService GetService(string service)
        {
            foreach (LoginService loginService in LoginServices)
            {
                if (loginService.Service == service)
                {
                    return loginService;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class LoginSettings : ScriptableObject
    {
        public string LaunchMethod = string.Empty;

        [SerializeField]
        public List<LoginServiceMethod> LoginMethods = new List<LoginServiceMethod>();

        public LoginServiceMethod GetLoginMethod(string method)
        {
            // A null or empty name returns null without scanning the list.
            if (!string.IsNullOrEmpty(method))
            {
                foreach (LoginServiceMethod loginMethod in LoginMethods)
                {
                    if (loginMethod.LoginMethod == method)
                    {
                        return loginMethod;
                    }
                }
            }
            return null;
        }

        private static LoginSettings settings = null;
        public static LoginSettings Settings
        {
            get
            {
                // The asset is cached only after a load returns non-null, so a missing asset is
                // looked up again on every access and callers still receive null.
                if (settings == null)
                {
                    try
                    {
                        settings = Resources.Load<LoginSettings>("GCLoginSettings");
                    }
                    catch
                    {
                        Debug.Log("EldeTo gamer settings are missing!");
                    }
                }
                return settings;
            }
        }
    }
}
