/*
 * Keeps a lazily created singleton that links a coin balance, stored as a string under "Ain1Money"
 * in PlayerPrefs and the cloud key store, to the economy service's "CO" currency. Construction
 * initializes the cloud key store and subscribes to its updates, which are only logged.
 * GrantAccountMoney adds the stored amount to the currency once, guarded by a persisted flag.
 * Store writes the current currency back to both stores.
 */
using UnityEngine;
using System;
using EldeTo;
using EldeTo.Economy;
using EldeTo.Cloud;

public class MoneyManager
{
    // Singleton instance
    static MoneyManager _Instance = null;

    /// <summary>
    /// The constructor is private, so Instance is the only way to build the object.
    /// </summary>
    private MoneyManager()
    {
        Debug.Log("MoneyManager()");
            
        CloudKeyStore.Initialize("com.syderix.SolitairePackFree");
        CloudKeyStore.ValueUpdated += CloudKeyStore_ValueUpdated;

        // Do we have a stored money value - we'll parse it.
        int money = PreviousMoney;
    }

    /// <summary>
    /// The manager is created on first access and reused for every later call.
    /// </summary>
    public static MoneyManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Create instance if it is null.
                _Instance = new MoneyManager();
            }

            return _Instance;
        }
    }

    private void CloudKeyStore_ValueUpdated(string key, object value)
    {
        Debug.Log("MoneyManager.CloudKeyStore_ValueUpdated()");

        if(key == "Ain1Money" && value is string)
        {
            Debug.Log("Key: " + key + " Value: " + value);
        }
    }

    /// <summary>
    /// Returns 0 when the key is missing or its string does not parse. For example, "150" gives
    /// 150, while "abc" gives 0.
    /// </summary>
    public int PreviousMoney
    {
        get
        {
            int money = 0;
            if (PlayerPrefs.HasKey("Ain1Money"))
            {
                if (Int32.TryParse(PlayerPrefs.GetString("Ain1Money"), out money))
                {
                    Debug.Log("MoneyManager() - Money: " + money);
                }
                else
                {
                    Debug.Log("MoneyManager() - Money not defined!");
                }
            }

            return money;
        }
    }

    /// <summary>
    /// The flag is saved as the int 1 or 0. A missing key reads as false.
    /// </summary>
    public bool MoneyGranted
    {
        get
        {
            return PlayerPrefs.GetInt("Ain1MoneyGranted", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Ain1MoneyGranted", value ? 1 : 0);
        }
    }

    public void GrantAccountMoney()
    {
        Debug.Log("MoneyManager.GrantAccountMoney()");

        // The persisted flag keeps repeat calls from adding the amount twice. For example, a
        // stored 150 with a current 20 coins gives 170 once, and later calls change nothing.
        if (!MoneyGranted)
        {
            Debug.Log("MoneyManager.GrantAccountMoney() - Money granted: " + PreviousMoney);

            Money += PreviousMoney;

            MoneyGranted = true;
        }
        else
        {
            Debug.Log("MoneyManager.GrantAccountMoney() - Already granted");
        }
    }

    #region Money Balance

    public int MoneyBest
    {
        get
        {
            return PlayerPrefs.GetInt("Ain1MoneyBest", 0);
        }
        set
        {
            // The setter only ever raises the best value. A value equal to or lower than the
            // stored best is ignored.
            if (value > MoneyBest)
                PlayerPrefs.SetInt("Ain1MoneyBest", value);
        }
    }

    public int Money
    {
        get
        {
            return EconomyService.GetCurrency("CO");
        }
        set
        {
            EconomyService.SetCurrency("CO", value);
        }
    }

    public void Store()
    {
        PlayerPrefs.SetString("Ain1Money", Money.ToString());

        CloudKeyStore.SetString("Ain1Money", Money.ToString());
    }

    #endregion
}
