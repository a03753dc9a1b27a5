/*
 * Decides when to prompt the player to rate the game and records the answer in PlayerPrefs. A
 * single persistent instance counts sessions, once at startup and once per resume. When
 * AutomaticOpen is set, it tries to show the dialog at Start and whenever the app pauses.
 * IsItRateTime compares the days since a stored date against HowManyDays and the session count
 * against HowManySessions, and the dialog's answer moves that stored date. A change in
 * Application.version clears the date, which restarts the wait.
 */
using UnityEngine;

namespace GameRateLibrary
{
    public class GameRateBox : MonoBehaviour
    {
        public static GameRateBox Instance { get; private set; }

        private void Awake()
        {
            // Later copies destroy their own GameObject, so only the first instance counts
            // sessions.
            if (Instance!=null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;

                DontDestroyOnLoad(gameObject);

                // Initialize the game rate box
                Initialize();
            }
        }

        private void Start()
        {
            if (GameRateSettings.OpenRateBox())
            {
                ShowRateBox();
            }
        }
        public void Initialize()
        {
            // GetInt returns 0 when the key is absent, so the first launch stores 1.
            int SessionCount = PlayerPrefs.GetInt("GameRateBoxSessions");

            SessionCount += 1;

            PlayerPrefs.SetInt("GameRateBoxSessions", SessionCount);
        }

        private void OnApplicationPause(bool paused)
        {
            // Resuming counts as another session, and pausing is when an automatic prompt is
            // attempted.
            if (!paused)
            {
                int SessionCount = PlayerPrefs.GetInt("GameRateBoxSessions");

                SessionCount += 1;

                PlayerPrefs.SetInt("GameRateBoxSessions", SessionCount);
            }
            else
            {
                if (GameRateSettings.OpenRateBox())
                {
                    ShowRateBox();
                }
            }
        }
        public string GetGameVersion()
        {
            return Application.version;
        }
        public void ShowRateBox(bool forced = false)
        {
            if (CyveTix.Game.UI.UIModalDialog.IsOpen == false)
            {

                // IsItRateTime runs even when forced is true, so its date bookkeeping still
                // happens. An open modal dialog blocks even a forced prompt.
                if (IsItRateTime() || forced)
                {
                    OpenRateBox();
                }
            }
        }

        private void OpenRateBox()
        {
            if (GameRateSettings.Settings != null)
            {
                GameRateBoxDialog.Show(
                    buttonIndex =>
                    {

                        switch (buttonIndex)
                        {
                            case 0:
                                // Yes and No both push the stored date a year ahead, so the prompt
                                // stays away for about 365 plus HowManyDays days.
                                System.DateTime rateDate = System.DateTime.Now;
                                rateDate += System.TimeSpan.FromDays(365);
                                PlayerPrefs.SetString("GameRateBoxDate", rateDate.ToString("yyyy-MM-dd"));
                                OpenRateLink();
                                break;
                            case -1:
                            case 1:
                                rateDate = System.DateTime.Now;
                                // Example: with HowOftenDays 7 and HowManyDays 2, this stores
                                // today plus 5. IsItRateTime then needs 2 more days past that
                                // date, so the next prompt comes 7 days from now. With the
                                // defaults of 2 and 2, it stores today.
                                rateDate += System.TimeSpan.FromDays(GameRateSettings.Settings.HowOftenDays - GameRateSettings.Settings.HowManyDays);
                                PlayerPrefs.SetString("GameRateBoxDate", rateDate.ToString("yyyy-MM-dd"));
                                break;
                            case 2:
                                rateDate = System.DateTime.Now;
                                rateDate += System.TimeSpan.FromDays(365);
                                PlayerPrefs.SetString("GameRateBoxDate", rateDate.ToString("yyyy-MM-dd"));
                                break;
                        }
                    });
            }
        }

        public bool IsItRateTime()
        {
            if (PlayerPrefs.HasKey("GameRateBoxVersion"))
            {
                // verificar se não houve atualização do versão, se houve atualizar as datas
                if (PlayerPrefs.GetString("GameRateBoxVersion") != GetGameVersion())
                {
                    PlayerPrefs.SetString("GameRateBoxVersion", GetGameVersion());
                    if (PlayerPrefs.HasKey("GameRateBoxDate"))
                    {
                        PlayerPrefs.DeleteKey("GameRateBoxDate");
                    }
                }
            }
            else
            {
                PlayerPrefs.SetString("GameRateBoxVersion", GetGameVersion());
            }



            System.DateTime currentDate = System.DateTime.Now;

            // With no stored date or an unparsable one, the difference is zero. The first check
            // after install or update therefore returns false unless HowManyDays is 0 or less.
            System.DateTime lastShowDate = currentDate;

            if (PlayerPrefs.HasKey("GameRateBoxDate"))
            {
                string savedDate = PlayerPrefs.GetString("GameRateBoxDate");

                if (System.DateTime.TryParse(savedDate, out System.DateTime parsedDate))
                {
                    lastShowDate = parsedDate;
                }
            }
            else
            {
                PlayerPrefs.SetString("GameRateBoxDate", currentDate.ToString("yyyy-MM-dd"));
            }


            // Dates are saved without a time of day, so the stored day counts from midnight. A
            // date saved today and checked at 18:00 gives 0.75 days.
            System.TimeSpan dateDifference = currentDate - lastShowDate;

            int sessionCount = PlayerPrefs.GetInt("GameRateBoxSessions");

            if (dateDifference.TotalDays >= GameRateSettings.Settings.HowManyDays && sessionCount >= GameRateSettings.Settings.HowManySessions)
            {
                // The session count is not reset here; only the date restarts the wait.
                PlayerPrefs.SetString("GameRateBoxDate", currentDate.ToString("yyyy-MM-dd"));
                return true;
            }

            return false;
        }

        public static void OpenRateLink()
        {
            if (GameRateSettings.Settings != null)
                GameRateSettings.Settings.OpenRateLink();
        }
    }
}
