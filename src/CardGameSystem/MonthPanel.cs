/*
 * Daily-challenge calendar screen with a 42-cell month grid, details of the selected day, jewels
 * for the month's solved count and a trophy for the selected day. Awake, PrevMonth, NextMonth and
 * SelectDay run the same refresh steps in order: redraw the grid, write SelectedDate back to
 * ChallengeManager, pick the day's challenge game, update the selection labels, recount solved
 * days, set the jewels and set the trophy (SelectDay skips the grid and jewel steps). Month, Year,
 * Day and SelectedDate must change together, because the grid cell, the labels and the trophy art
 * are all derived from them. PlayChallenge launches the chosen game's scene with a seed from the
 * date, unless an unfinished saved challenge must be handled first.
 */
namespace CardGameSystem
{
    using CyveTix.Game.Data;
    using CyveTix.Game.IO;
    using CyveTix.Game.UI;
    using EldeTo;
    using EldeTo.Economy;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class MonthPanel : MonoBehaviour
    {
        /// <summary>
        /// Cloned 42 times by CreateSlots. The cells are later found by child index 0–41 under
        /// slotContent, so they must be its first children.
        /// </summary>
        public DaySlot daySlotPrefab;

        public Transform slotContent;

        /// <summary>
        /// Highlight that Update moves onto the selected cell each frame.
        /// </summary>
        public Transform slotSelected;

        public TextMeshProUGUI dateText;

        public TextScaleY gameNameScale;

        public TextMeshProUGUI gameNameText;

        public TextMeshProUGUI weekdayText;

        public TextMeshProUGUI solveText;

        public TextMeshProUGUI totalAttemptsText;

        /// <summary>
        /// Awake enables this from UseRewardedAds, but SetSelection then overrides that, depending
        /// on whether an unfinished challenge is saved.
        /// </summary>
        public TextMeshProUGUI freeAttemptsText;

        /// <summary>
        /// The three jewels light up in SetJewels at 10, 15 and 20 solved days in the shown month.
        /// </summary>
        public JewelAnimation jewel1;

        public JewelAnimation jewel2;

        public JewelAnimation jewel3;

        public GameObject jewel1Particle;

        public GameObject jewel2Particle;

        public GameObject jewel3Particle;

        public Sprite jewelEmptySprite;

        /// <summary>
        /// Lit sprites for jewels one to three at indices 0 to 2, so at least three entries are
        /// needed.
        /// </summary>
        public List<Sprite> jewelList = new List<Sprite>();

        public Image grassImage;

        public Image shieldImage;

        public Image swordImage;

        public Image crownImage;

        public Image pushImage;

        public GameObject circleEffect;

        public GameObject shadowEffect;

        public GameObject sparcleEffect;

        /// <summary>
        /// SetTrophy indexes shieldList by day modulo 31, so it needs 31 sprites; swordList and
        /// crownList are indexed by day modulo 6 and need 6 each.
        /// </summary>
        public List<Sprite> shieldList = new List<Sprite>();

        public List<Sprite> swordList = new List<Sprite>();

        public List<Sprite> crownList = new List<Sprite>();

        public bool UseRewardedAds;

        /// <summary>
        /// 1-based month (1–12), as DateTime uses it.
        /// </summary>
        private int Month;

        private int Year;

        /// <summary>
        /// Day of month of the selection; it is reset to 1 whenever the month changes.
        /// </summary>
        private int Day;

        private int CompletedChallengesOnMonth;

        /// <summary>
        /// Grid cell of the selected day: the weekday offset of the 1st plus Day − 1.
        /// </summary>
        private int SelectedSlot;

        private DateTime SelectedDate;

        /// <summary>
        /// Black at 25% alpha, used to dim the trophy parts of an unsolved day.
        /// </summary>
        private Color alphaColor = new Color(0f, 0f, 0f, 0.25f);

        private string[] months = new string[]
     {
     "JANUARY",
     "FEBRUARY",
     "MARCH",
     "APRIL",
     "MAY",
     "JUNE",
     "JULY",
     "AUGUST",
     "SEPTEMPER",
     "OCTOBER",
     "NOVEMBER",
     "DECEMBER"
     };

        /// <summary>
        /// Modes that qualify on SelectedDate, sorted by ChallengeId. challengeGame is the one
        /// picked from them with the date seed, or null when none qualify.
        /// </summary>
        private GameMode[] challengeGames;

        private GameMode challengeGame;

        public static MonthPanel Instance { get; private set; }

        /// <summary>
        /// Order matters here: the cells must exist before CreateMonth reads them, and SelectedDate
        /// must be set before SelectChallengeGame and SetSelection read it.
        /// </summary>
        private void Awake()
        {
            MonthPanel.Instance = this;
            this.CreateSlots();
            DateTime selectedDate = ChallengeManager.SelectedDate;
            this.Month = selectedDate.Month;
            this.Year = selectedDate.Year;
            this.Day = selectedDate.Day;
            this.freeAttemptsText.enabled = this.UseRewardedAds;
            this.CreateMonth(this.Month, this.Year);
            // Rebuilding the date from its parts drops any time of day before it is written back
            // to ChallengeManager.
            this.SelectedDate = new DateTime(this.Year, this.Month, this.Day);
            ChallengeManager.SelectedDate = this.SelectedDate;
            this.SelectChallengeGame();
            this.SetSelection();
            this.CompletedChallengesOnMonth = this.CalculateMonthSolvedChallenges(this.Month, this.Year);
            this.SetJewels(this.CompletedChallengesOnMonth);
            // The same Day is passed for shield, sword and crown, so all the trophy art follows
            // the day of month.
            this.SetTrophy(ChallengeManager.Instance.HasCompleted(this.SelectedDate), this.Day, this.Day, this.Day);
        }

        private void OnDestroy()
        {
            // Clears the singleton so no caller reaches a destroyed panel.
            MonthPanel.Instance = null;
        }

        private DateTime FirstDay(int mont, int year)
        {
            return new DateTime(year, mont, 1);
        }

        /// <summary>
        /// Gives a Monday-first column index 0–6 for the grid. Sunday, which DayOfWeek numbers 0,
        /// becomes 6. Example: a month starting on a Wednesday puts day 1 in cell 2.
        /// </summary>
        private int WeekDay(DateTime dt)
        {
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return 0;
                case DayOfWeek.Tuesday:
                    return 1;
                case DayOfWeek.Wednesday:
                    return 2;
                case DayOfWeek.Thursday:
                    return 3;
                case DayOfWeek.Friday:
                    return 4;
                case DayOfWeek.Saturday:
                    return 5;
                case DayOfWeek.Sunday:
                    return 6;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Localized weekday name with a trailing comma; SetSelection appends a space and the day
        /// number.
        /// </summary>
        private string WeekDayString(DateTime dt)
        {
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return I2.Loc.ScriptLocalization.Monday + ",";
                case DayOfWeek.Tuesday:
                    return I2.Loc.ScriptLocalization.Tuesday + ",";
                case DayOfWeek.Wednesday:
                    return I2.Loc.ScriptLocalization.Wednesday + ",";
                case DayOfWeek.Thursday:
                    return I2.Loc.ScriptLocalization.Thursday + ",";
                case DayOfWeek.Friday:
                    return I2.Loc.ScriptLocalization.Friday + ",";
                case DayOfWeek.Saturday:
                    return I2.Loc.ScriptLocalization.Saturday + ",";
                case DayOfWeek.Sunday:
                    return I2.Loc.ScriptLocalization.Sunday + ",";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the 42 cells once (six rows of seven, enough for any month with Monday-first
        /// columns); CreateMonth reuses them for every month.
        /// </summary>
        private void CreateSlots()
        {
            for (int i1 = 0; i1 < 42; i1++)
            {
                DaySlot daySlot = UnityEngine.Object.Instantiate(daySlotPrefab);
                daySlot.transform.SetParent(slotContent, false);
            }
        }

        /// <summary>
        /// Takes a 0-based month index; any value outside 0–11 gives an empty string.
        /// </summary>
        private string GetMonthName(int index)
        {
            string result = string.Empty;
            switch (index)
            {
                case 0:
                    result = I2.Loc.ScriptLocalization.January;
                    break;
                case 1:
                    result = I2.Loc.ScriptLocalization.February;
                    break;
                case 2:
                    result = I2.Loc.ScriptLocalization.March;
                    break;
                case 3:
                    result = I2.Loc.ScriptLocalization.April;
                    break;
                case 4:
                    result = I2.Loc.ScriptLocalization.May;
                    break;
                case 5:
                    result = I2.Loc.ScriptLocalization.June;
                    break;
                case 6:
                    result = I2.Loc.ScriptLocalization.July;
                    break;
                case 7:
                    result = I2.Loc.ScriptLocalization.August;
                    break;
                case 8:
                    result = I2.Loc.ScriptLocalization.Septemper;
                    break;
                case 9:
                    result = I2.Loc.ScriptLocalization.October;
                    break;
                case 10:
                    result = I2.Loc.ScriptLocalization.November;
                    break;
                case 11:
                    result = I2.Loc.ScriptLocalization.December;
                    break;

                default:
                    break;
            }
            return result;
        }

        private string MonthYearString(DateTime dt)
        {
            // dt.Month − 1 turns the 1-based month into GetMonthName's 0-based index.
            return GetMonthName(dt.Month - 1) + " " + dt.Year.ToString();
        }

        /// <summary>
        /// Asks ChallengeManager about each day from the 1st to the last, so the count ranges from
        /// 0 to the month's length.
        /// </summary>
        private int CalculateMonthSolvedChallenges(int month, int year)
        {
            int days = DateTime.DaysInMonth(year, month);
            int counter = 0;
            for (int d = 0; d < days; d++)
            {
                if (ChallengeManager.Instance.HasCompleted(new DateTime(year, month, d + 1)))
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Cell i shows day i − wd + 1. Cells before wd or after the last day are marked as outside
        /// the month. Example: a 30-day month starting on a Wednesday (wd = 2) fills cells 2 to 31
        /// with days 1 to 30 and leaves cells 0, 1 and 32–41 inactive.
        /// </summary>
        private void CreateMonth(int month, int year)
        {
            int days = DateTime.DaysInMonth(year, month);
            DateTime firstDay = this.FirstDay(month, year);
            int wd = this.WeekDay(firstDay);

            DateTime currentTime = DateTime.Now;
            // today is really midnight at the start of tomorrow, so slotDate >= today marks only
            // days after the current one as Future, and the current day stays playable.
            DateTime today = new DateTime(
                currentTime.Year,
                currentTime.Month,
                currentTime.Day).AddDays(1);

            this.dateText.text = this.MonthYearString(firstDay);
            for (int i = 0; i < 42; ++i)
            {
                DaySlot slot = this.slotContent.GetChild(i).gameObject.GetComponent<DaySlot>();
                if (i < wd || i > days + wd - 1)
                {
                    slot.SetState(0, DaySlotState.NotActiveMonth);
                }
                else
                {
                    DateTime slotDate = new DateTime(year, month, (i - wd) + 1);
                    // Future is checked before Solved, and Solved before plain active, so a later
                    // day never shows as solved.
                    if (slotDate >= today)
                    {
                        slot.SetState((i - wd) + 1, DaySlotState.Future);
                    }
                    else if (ChallengeManager.Instance.HasCompleted(slotDate))
                    {
                        slot.SetState((i - wd) + 1, DaySlotState.Solved);
                    }
                    else
                    {
                        slot.SetState((i - wd) + 1, DaySlotState.ActiveMonth);
                    }
                }
            }
        }

        /// <summary>
        /// Picks trophy sprites by the wrapped indices below. An unsolved day dims every part,
        /// hides the effects and stops the pulse; a solved day shows them at full colour with
        /// effects and starts the pulse.
        /// </summary>
        private void SetTrophy(bool solved, int shield, int sword, int crown)
        {
            // Wraps the values into the list ranges: day 31 gives shield 0, sword 1, crown 1; day
            // 12 gives 12, 0, 0.
            shield %= 31;
            sword %= 6;
            crown %= 6;

            shieldImage.sprite = shieldList[shield];
            swordImage.sprite = swordList[sword];
            crownImage.sprite = crownList[crown];

            if (!solved)
            {
                // ShieldScale keeps its angle in a static field, so 0 stops the pulse on every
                // instance at once.
                ShieldScale.SetAnimation(0f);

                shieldImage.color = alphaColor;
                swordImage.color = alphaColor;
                crownImage.color = alphaColor;
                pushImage.color = alphaColor;

                circleEffect.SetActive(false);
                shadowEffect.SetActive(false);
                sparcleEffect.SetActive(false);
                grassImage.gameObject.SetActive(false);
            }
            else
            {
                // 360 gives ShieldScale an angle of 720, which it counts down by 360 per second,
                // so the pulse lasts about two seconds.
                ShieldScale.SetAnimation(360f);

                shieldImage.color = Color.white;
                swordImage.color = Color.white;
                crownImage.color = Color.white;
                pushImage.color = Color.white;

                circleEffect.SetActive(true);
                shadowEffect.SetActive(true);
                sparcleEffect.SetActive(true);
                grassImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Decodes one digit of the per-year jewel string: '0' to '3' map to 0 to 3, and anything
        /// else maps to 0.
        /// </summary>
        private int ConvertToInt(char c)
        {
            switch (c)
            {
                case '0':
                    return 0;
                case '1':
                    return 1;
                case '2':
                    return 2;
                case '3':
                    return 3;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of ConvertToInt; a value outside 0–3 is stored as '0'.
        /// </summary>
        private char ConvertToChar(int v)
        {
            switch (v)
            {
                case 0:
                    return '0';
                case 1:
                    return '1';
                case 2:
                    return '2';
                case 3:
                    return '3';

                default:
                    return '0';
            }
        }

        /// <summary>
        /// Highest jewel already announced for Month of Year. It is kept as one digit per month in
        /// a PlayerPrefs string whose key is "Jewel" plus the four-digit year. The character at
        /// index Month is used, so index 0 is never written.
        /// </summary>
        private int JewelCount
        {
            get
            {
                string pref = PlayerPrefs.GetString("Jewel" + Year.ToString("0000"), "000000000000");
                // Pads a short stored string so that index Month exists; for Month 12 the
                // 12-character default grows to 13 characters.
                pref = pref.PadRight(Month + 1, '0');
                return ConvertToInt(pref[Month]);
            }
            set
            {
                string pref = PlayerPrefs.GetString("Jewel" + Year.ToString("0000"), "000000000000");
                pref = pref.PadRight(Month + 1, '0');

                StringBuilder builder = new StringBuilder(pref);
                // Only this month's digit changes; the other months' digits are written back as
                // they were read.
                builder[Month] = ConvertToChar(value);

                PlayerPrefs.SetString("Jewel" + Year.ToString("0000"), builder.ToString());
            }
        }

        /// <summary>
        /// Resets all three jewels to empty with their particles off, then lights each threshold
        /// reached. Example: 16 solved days light jewels one and two.
        /// </summary>
        private void SetJewels(int count)
        {
            jewel1Particle.SetActive(false);
            jewel2Particle.SetActive(false);
            jewel3Particle.SetActive(false);

            jewel1.GetComponent<Image>().sprite = jewelEmptySprite;
            jewel2.GetComponent<Image>().sprite = jewelEmptySprite;
            jewel3.GetComponent<Image>().sprite = jewelEmptySprite;

            if (count >= 10)
            {
                jewel1Particle.SetActive(true);
                jewel1.GetComponent<Image>().sprite = jewelList[0];
                jewel1.SetAnimation(true);

                // A jewel is announced only while the stored level is below it. The level is
                // written only in the dialog callback, so 20 solved days with nothing stored open
                // three dialogs in one call.
                if (JewelCount < 1)
                {
                    JewelDialog.Show(I2.Loc.ScriptLocalization.Congratulation, 0, new string[] { I2.Loc.ScriptLocalization.OK }, (index) =>
                    {
                        JewelCount = 1;
                    });
                }
            }

            if (count >= 15)
            {
                jewel2Particle.SetActive(true);
                jewel2.GetComponent<Image>().sprite = jewelList[1];
                jewel2.SetAnimation(true);

                if (JewelCount < 2)
                {
                    JewelDialog.Show(I2.Loc.ScriptLocalization.Congratulation, 1, new string[] { I2.Loc.ScriptLocalization.OK }, (index) =>
                    {
                        JewelCount = 2;
                    });
                }
            }

            if (count >= 20)
            {
                jewel3Particle.SetActive(true);
                jewel3.GetComponent<Image>().sprite = jewelList[2];
                jewel3.SetAnimation(true);

                if (JewelCount < 3)
                {
                    JewelDialog.Show(I2.Loc.ScriptLocalization.Congratulation, 2, new string[] { I2.Loc.ScriptLocalization.OK }, (index) =>
                    {
                        JewelCount = 3;
                    });
                }
            }
        }

        private void SetSelection()
        {
            int days = DateTime.DaysInMonth(this.Year, this.Month);
            DateTime dt = FirstDay(this.Month, this.Year);
            // Example: if the 1st falls on a Wednesday (2) and Day is 5, the selected cell is 6.
            this.SelectedSlot = this.WeekDay(dt) + this.Day - 1;

            this.weekdayText.text = this.WeekDayString(this.SelectedDate) + " " + this.Day;
            this.solveText.text = ChallengeManager.Instance.HasCompleted(this.SelectedDate) ? I2.Loc.ScriptLocalization.SOLVED : I2.Loc.ScriptLocalization.UNSOLVED;

            // The total-attempts label is shown only for a solved day.
            this.totalAttemptsText.gameObject.SetActive(ChallengeManager.Instance.HasCompleted(this.SelectedDate));

            // With an unfinished challenge saved, the label is forced on with the unlock text,
            // whatever UseRewardedAds says.
            if (GameStateManager.Instance.HasSavedChallengeGame())
            {
                freeAttemptsText.enabled = true;
                this.freeAttemptsText.text = I2.Loc.ScriptLocalization.UNLOCK_CHALLENCE;
            }
            else
            {
                this.freeAttemptsText.enabled = false;
            }
        }

        /// <summary>
        /// Moves to the 1st of the previous month when ChallengeManager accepts the date, then
        /// reruns the refresh steps. The check shifts the current selected day back a month
        /// (AddMonths clamps a 31st to the last day of a shorter month), while the new selection is
        /// always the 1st. January wraps to December of the previous year.
        /// </summary>
        public void PrevMonth()
        {
            SoundPlayer.PlaySound("menu", 1f);
            if (ChallengeManager.Instance.IsValidDate(this.SelectedDate.AddMonths(-1)))
            {
                Month--;
                if (Month < 1)
                {
                    Month = 12;
                    Year--;
                }

                CreateMonth(Month, Year);
                // Day must be 1 before SetSelection, which derives SelectedSlot and the label from
                // it.
                Day = 1;
                this.SelectedDate = new DateTime(Year, Month, 1);
                ChallengeManager.SelectedDate = this.SelectedDate;
                this.SelectChallengeGame();

                SetSelection();

                CompletedChallengesOnMonth = CalculateMonthSolvedChallenges(Month, Year);
                SetJewels(CompletedChallengesOnMonth);
                SetTrophy(ChallengeManager.Instance.HasCompleted(this.SelectedDate), Day, Day, Day);
            }
        }

        /// <summary>
        /// Mirror of PrevMonth: it checks the selected day one month ahead, wraps December to
        /// January of the next year and selects the 1st.
        /// </summary>
        public void NextMonth()
        {
            SoundPlayer.PlaySound("menu", 1f);
            if (ChallengeManager.Instance.IsValidDate(this.SelectedDate.AddMonths(1)))
            {
                Month++;
                if (Month > 12)
                {
                    Month = 1;
                    Year++;
                }

                CreateMonth(Month, Year);
                Day = 1;
                this.SelectedDate = new DateTime(Year, Month, 1);
                ChallengeManager.SelectedDate = this.SelectedDate;
                this.SelectChallengeGame();

                SetSelection();

                CompletedChallengesOnMonth = CalculateMonthSolvedChallenges(Month, Year);
                SetJewels(CompletedChallengesOnMonth);
                SetTrophy(ChallengeManager.Instance.HasCompleted(this.SelectedDate), Day, Day, Day);
            }
        }

        /// <summary>
        /// Handler for a day cell. day must exist in the current Month and Year, or the DateTime
        /// constructor throws. Jewels are not recounted, because the month is unchanged.
        /// </summary>
        public void SelectDay(int day)
        {
            SoundPlayer.PlaySound("menu", 1f);
            Day = day;

            this.SelectedDate = new DateTime(Year, Month, day);
            ChallengeManager.SelectedDate = this.SelectedDate;
            this.SelectChallengeGame();

            SetSelection();
            SetTrophy(ChallengeManager.Instance.HasCompleted(this.SelectedDate), Day, Day, Day);
            // Runs after SelectChallengeGame has set the new game name.
            this.gameNameScale.Set();
        }

        /// <summary>
        /// A mode qualifies when it is enabled, has a non-empty ChallengeId, and has a
        /// ChallengeInstallDate in yyyy-MM-dd format on or before dateTime. A date that cannot be
        /// parsed excludes the mode.
        /// </summary>
        public GameMode[] GetChallengeGamesForDate(DateTime dateTime)
        {
            List<GameMode> modes = GameSystem.FindModes((mode) =>
            {
                if (mode.Enabled && mode.HasKey("ChallengeId") && mode.HasKey("ChallengeInstallDate"))
                {
                    string install = mode["ChallengeInstallDate"];
                    string idStr = mode["ChallengeId"];

                    if (!string.IsNullOrEmpty(install) && !string.IsNullOrEmpty(idStr))
                    {
                        DateTime date = DateTime.Now;
                        if (DateTime.TryParseExact(mode["ChallengeInstallDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        {
                            if (date <= dateTime)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            });

            // Sorting by ChallengeId gives the seeded pick below a fixed order, whatever order
            // FindModes returns.
            modes.Sort((a, b) =>
            {
                int aid = a.ToInt("ChallengeId");
                int bid = b.ToInt("ChallengeId");

                if (aid < bid)
                {
                    return -1;
                }
                else if (aid > bid)
                {
                    return 1;
                }

                return 0;
            });

            return modes.ToArray();
        }

        /// <summary>
        /// Seeds Unity's global random generator from the date, so the same date and set of modes
        /// give the same game. This also resets the random state for any later caller.
        /// </summary>
        public void SelectChallengeGame()
        {
            challengeGames = GetChallengeGamesForDate(SelectedDate);
            if (challengeGames.Length > 0)
            {
                UnityEngine.Random.InitState(GameUtil.DateTimeToSeed(SelectedDate));
                int index = UnityEngine.Random.Range(0, challengeGames.Length);
                challengeGame = challengeGames[index];
                gameNameText.text = challengeGame.Game.Name.ToUpper();
            }
            else
            {
                // With challengeGame null, PlayChallenge shows its selection error.
                gameNameText.text = "NO GAME";
                challengeGame = null;
            }
        }

        /// <summary>
        /// Reads the state CreateMonth gave the selected cell; SelectedSlot must be within 0–41.
        /// </summary>
        private bool NotFuture()
        {
            DaySlot slot = this.slotContent.GetChild(this.SelectedSlot).GetComponent<DaySlot>();
            return slot.State != DaySlotState.Future;
        }

        /// <summary>
        /// Each frame puts the highlight just above the selected cell, or hides it when that day is
        /// in the future.
        /// </summary>
        private void Update()
        {
            if (SelectedSlot != -1 && NotFuture())
            {
                this.slotSelected.gameObject.SetActive(true);
                Transform slot = this.slotContent.GetChild(this.SelectedSlot);
                this.slotSelected.position = slot.position + new Vector3(0, 0.015f, 0);
            }
            else
            {
                this.slotSelected.gameObject.SetActive(false);
            }
        }

        public void UpdateFreeAttempts()
        {
            this.SetSelection();
        }

        /// <summary>
        /// Returns true, and opens a choice box, when an unfinished challenge save exists, so
        /// PlayChallenge stops there. Choice 0 deletes the save and reloads the daily challenge
        /// scene. Choice 1 resumes in the saved mode's scene. Cancel does nothing.
        /// </summary>
        private bool HasChallenge()
        {
            if (GameStateManager.Instance.HasSavedChallengeGame())
            {
                ChooseBox.Show(I2.Loc.ScriptLocalization.DAILY_CHALLENGE_NOT_FINISHED, new string[] { I2.Loc.ScriptLocalization.ABORT_CHALLENGE, I2.Loc.ScriptLocalization.RESUME_CHALLENGE, I2.Loc.ScriptLocalization.CANCEL },
                (index) =>
                {
                    switch (index)
                    {
                        case 0:
                            GameStateManager.Instance.DeleteSavedChallengeGame(true);
                            UIScene.LoadScene("CGS_DailyChallenge");
                            break;
                        case 1:
                            GameMode mode = GameSystem.GetModeWithId(GameStateManager.Instance.GetSavedChallengeGameId());
                            if (mode != null)
                            {
                                GameManager.IsChallengeMode = true;
                                UIScene.LoadScene(mode["Scene"]);
                            }
                            else
                            {
                                // If the saved mode id no longer resolves, only the abort path is
                                // left: after OK the save is deleted and the challenge scene is
                                // reloaded.
                                ZalveTia.MessageBox.Show(I2.Loc.ScriptLocalization.LOADING_ERROR, "Invalid save game data. Need to abort challenge.", new string[] { "OK" }, (choice) =>
                                {
                                    GameStateManager.Instance.DeleteSavedChallengeGame(false);
                                    UIScene.LoadScene("CGS_DailyChallenge");
                                });                                
                            }
                            break;
                    }
                });
                return true;
            }

            return false;
        }

        public void PlayChallenge()
        {
            if (challengeGame != null)
            {
                if (!HasChallenge())
                {
                    SoundPlayer.PlaySound("menu", 1f);

                    int attempts = 1;
                    if (EconomyService.IsItemOwned("Premium") || attempts > 0 || !UseRewardedAds)
                    {
                        GameManager.IsChallengeMode = true;
                        // The game receives the same date seed that picked it in
                        // SelectChallengeGame.
                        GameManager.ChallengeSeed = GameUtil.DateTimeToSeed(this.SelectedDate);
                        // A mode without a Scene entry leaves the challenge flags set but loads
                        // nothing.
                        if (challengeGame.HasKey("Scene"))
                        {
                            UIScene.LoadScene(challengeGame["Scene"]);
                        }
                    }
                    else
                    {
                        if (!NotFuture())
                        {
                            ZalveTia.MessageBox.Show("Future Days", "These days are playable in future.", new string[] { "OK" }, null);
                        }
                        else
                        {
                            ChooseBox.Show(I2.Loc.ScriptLocalization.UNLOCK_CHALLENCE, new string[] { I2.Loc.ScriptLocalization.WATCH_A_VIDEO, I2.Loc.ScriptLocalization.BECOME_PREMIUM, I2.Loc.ScriptLocalization.CANCEL }, (index) =>
                            {
                                switch (index)
                                {
                                    case 0:
                                        if (AdMediator.Mediator.IsLoaded("main_reward"))
                                        {
                                            AdMediator.Mediator.Show("main_reward", "daily_challenge_" + GameUtil.DateTimeToSeed(this.SelectedDate).ToString());
                                        }
                                        else
                                        {
                                            ZalveTia.MessageBox.Show(I2.Loc.ScriptLocalization.REWARD_ERROR, I2.Loc.ScriptLocalization.NO_REWARD_VIDEOS, new string[] { I2.Loc.ScriptLocalization.OK }, null);
                                        }
                                        break;
                                    case 1:
                                        GameSettings.PremiumUser((success) =>
                                        {
                                            SetSelection();
                                        });
                                        break;
                                }
                            });
                        }
                    }
                }
            }
            else
            {
                ZalveTia.MessageBox.Show("Selection Error", "Something went wrong there is no game selected!", new string[] { "OK" }, null);
            }
        }

        /// <summary>
        /// Marks the selected date as solved if it is not already; the grid, jewels and trophy are
        /// not redrawn here.
        /// </summary>
        public void CompleteChallengeTest()
        {
            if (!ChallengeManager.Instance.HasCompleted(this.SelectedDate))
            {
                ChallengeManager.Instance.Complete(this.SelectedDate);
            }
        }
    }
}
