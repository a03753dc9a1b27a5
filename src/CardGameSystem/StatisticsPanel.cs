/*
 * Builds a statistics screen from the view layout in GameStatisticViewMenu.ViewMenu. Awake loads
 * stored statistics, creates one button per game entry, fills the content panel for the first game
 * and shows the user's name. Choosing a game, clearing statistics or a successful cloud load all
 * rebuild the content the same way: destroy every child of contentPanel, then add, for each mode,
 * a title, one row per configured value and a separator. Cloud load and save are throttled by two
 * cooldown timers that Update counts down. The static Instance refers to whichever panel ran Awake
 * last.
 */
using System;
using System.Collections.Generic;
using EldeTo;
using EldeTo.Social;
using ZalveTia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem {
    public class StatisticsPanel : MonoBehaviour {
        [SerializeField]
        public TextMeshProUGUI textGameName;
        [SerializeField]
        public TextMeshProUGUI textUserName;
        [SerializeField]
        public Image userImage;
        [SerializeField]
        public StatisticItemPanel statPrefab;
        [SerializeField]
        public StatisticTitlePanel titlePrefab;
        [SerializeField]
        public GameObject separatorPrefab;
        [SerializeField]
        public StatisticGameButton gameButtonPrefab;
        [SerializeField]
        public Transform contentPanel;
        [SerializeField]
        public RectTransform buttonsViewport;
        [SerializeField]
        public Transform buttonsPanel;

        /// <summary>
        /// Kept in ViewData order, so position i here matches ViewData[i] and the index passed to
        /// SelectGame.
        /// </summary>
        List<StatisticGameButton> buttonList = new List<StatisticGameButton>();

        /// <summary>
        /// When null, Awake builds no buttons and no content.
        /// </summary>
        GameStatisticViewMenu StatisticMenu;

        /// <summary>
        /// Index into StatisticMenu.ViewData of the game whose statistics are shown; it starts at
        /// 0.
        /// </summary>
        int Selected;
        /// <summary>
        /// Seconds left before another cloud save or load is allowed. Both start at 0, so the first
        /// request goes through, and a request is accepted whenever the value is 0 or below.
        /// </summary>
        float saveTime;
        float loadTime;

        public static StatisticsPanel Instance { get; private set; }

        /// <summary>
        /// LoadData runs before CreateGameStatistics so the first rows show stored values, and
        /// StatisticMenu is set before CreateGameButtons, which does nothing while it is null.
        /// </summary>
        void Awake() {
            Instance = this;

            GameStatisticsManager.Instance.LoadData();
            StatisticMenu = GameStatisticViewMenu.ViewMenu;

            CreateGameButtons();
            CreateGameStatistics();
            UpdateUserImage();

            // Applies only when a CanvasScaler sits on this same GameObject.
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler != null) {
                scaler.referenceResolution = new Vector2(1024f, 768f);
            }
        }

        void OnEnable() {
        }

        void OnDisable() {
        }

        void UpdateUserData() {
            GameStatisticsManager.Instance.LoadData();
        }

        void LoginManager_ProfileUpdated() {
            UpdateUserImage();
            UpdateUserData();
        }

        /// <summary>
        /// When logged in, the image is tinted white with its sprite left as is, and the name falls
        /// back to "No name" if there is no profile. When logged out, the sprite is cleared and the
        /// image is tinted black.
        /// </summary>
        void UpdateUserImage() {

            if (BaseService<ISocialService>.Current != null && BaseService<ISocialService>.Current.IsLoggedIn) {
                IUserProfile user = LoginController2.Instance.Profile;
                if (user != null && userImage != null) {
                    userImage.color = Color.white;
                }
                textUserName.text = user != null ? user.Name : "No name";
            }
            else {
                textUserName.text = "No name";
                if (userImage != null) {
                    userImage.color = new Color(0.0f, 0.0f, 0.0f, 128.0f);
                    userImage.sprite = null;
                }
            }
        }

        /// <summary>
        /// Only the Hours component is printed, so whole days are dropped: 1 day 2 h 3 min 4 s
        /// gives "02:03:04".
        /// </summary>
        string TimeToString(TimeSpan time) {
            return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Reads ViewData[0] after the loop, so ViewData needs at least one entry. The forced
        /// layout rebuild sizes the button strip in this frame rather than the next.
        /// </summary>
        void CreateGameButtons() {
            if (StatisticMenu != null) {
                for (int i = 0; i < StatisticMenu.ViewData.Length; i++) {
                    StatisticGameButton button = Instantiate(gameButtonPrefab);
                    button.Setup(i, StatisticMenu.ViewData[i].Name);
                    button.transform.SetParent(buttonsPanel, false);
                    button.Select(i == 0);
                    buttonList.Add(button);
                }
                Selected = 0;
                textGameName.text = StatisticMenu.ViewData[Selected].Name;
                LayoutRebuilder.ForceRebuildLayoutImmediate(buttonsViewport);
            }
        }

        /// <summary>
        /// Selecting the game already shown does nothing. The index must be valid for ViewData,
        /// because it is used without a range check.
        /// </summary>
        public void SelectGame(int index) {
            if (index != Selected) {
                Selected = index;
                for (int i = 0; i < buttonList.Count; i++) {
                    buttonList[i].Select(i == Selected);
                }
                textGameName.text = StatisticMenu.ViewData[Selected].Name;
                ClearContent();
                CreateGameStatistics();
            }
        }

        /// <summary>
        /// Destroy takes effect only at the end of the frame, so the old children stay under
        /// contentPanel until then, and rows added in the same frame are appended after them.
        /// </summary>
        void ClearContent() {
            int count = contentPanel.transform.childCount;
            for (int i = count - 1; i >= 0; i--) {
                Destroy(contentPanel.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// When the manager holds no statistics for a mode's ModeId, the title is followed directly
        /// by its separator with no rows in between.
        /// </summary>
        void CreateGameStatistics() {
            if (StatisticMenu != null) {
                GameStatisticViewMode[] modes = StatisticMenu.ViewData[Selected].Modes;
                foreach (var mode in modes) {
                    AddTitle(mode.Name);
                    GameStatistics stat = GameStatisticsManager.Instance.Get(mode.ModeId);
                    if (stat != null) {
                        foreach (var value in mode.Values) {
                            StatisticItemPanel panel = Instantiate(statPrefab);
                            panel.Text = value.Name;
                            // A value type not handled here leaves the row's Value as the prefab
                            // set it.
                            switch (value.Type) {
                                case GameStatisticViewValue.ValueType.Integer:
                                    panel.Value = stat.GetInteger(value.ValueId()).ToString();
                                    break;
                                case GameStatisticViewValue.ValueType.Time:
                                    panel.Value = TimeToString(stat.GetTime(value.ValueId()));
                                    break;
                                case GameStatisticViewValue.ValueType.String:
                                    panel.Value = stat.GetString(value.ValueId());
                                    break;
                            }
                            panel.transform.SetParent(contentPanel, false);
                        }
                    }
                    AddSeparator();
                }
            }
        }

        void AddTitle(string title) {
            StatisticTitlePanel panel = Instantiate(titlePrefab);
            panel.Text = title;
            panel.transform.SetParent(contentPanel, false);
        }

        void AddSeparator() {
            GameObject panel = Instantiate(separatorPrefab);
            panel.transform.SetParent(contentPanel, false);
        }

        public void GoHome() {
            CyveTix.Game.UI.UIScene.GoBack();
        }

        /// <summary>
        /// Answer index 0 is "YES". Every mode of every game is reset, not just the selected one,
        /// and then the data is saved and the visible list is rebuilt.
        /// </summary>
        public void ClearStats() {
            ChooseMessageBox.Show("CLEAR STATISTICS", "Do you want to clear all your statistics. Are you sure?", new string[] { "YES", "NO" }, index => {
                if (index == 0) {
                    foreach (GameStatisticViewData data in StatisticMenu.ViewData) {
                        foreach (GameStatisticViewMode mode in data.Modes) {
                            GameStatistics stat = GameStatisticsManager.Instance.Get(mode.ModeId);
                            if (stat != null) {
                                stat.Reset();
                            }
                        }
                    }
                    GameStatisticsManager.Instance.SaveData();
                    ClearContent();
                    CreateGameStatistics();
                }
            });
        }

        /// <summary>
        /// When logged in, the choice index follows the button order: 0 CLEAR, 1 LOAD, 2 SAVE.
        /// CANCEL (3) matches no case and does nothing.
        /// </summary>
        public void CloudSelection() {
            SoundPlayer.PlaySound(0, 1.0f);
            if (!SocialService.IsLoggedIn) {
                MessageDialog.Show(null, "Gamer Error", "You are not logged in gamer service do you want to do that now?", new string[] { "Yes", "No" }, result => {
                });
            }
            else {
                ChooseBox.Show("CLOUD STATISTICS", new string[] { "CLEAR", "LOAD", "SAVE", "CANCEL" }, index => {
                    switch (index) {
                        case 0:
                            ClearStats();
                            break;
                        case 1:
                            // A successful load rebuilds the list and blocks loading for 60 s, and
                            // a failure blocks it for 15 s. The remaining time is shown truncated,
                            // so 42.7 s reads as "42".
                            if (loadTime <= 0) {
                                GameStatisticsManager.Instance.LoadUserData(success => {
                                    if (success) {
                                        ClearContent();
                                        CreateGameStatistics();
                                        loadTime = 60f;
                                        NotifyPanel.Show("Statistics loaded succesfully!", NotifyPanel.Position, 3f, null);
                                    }
                                    else {
                                        loadTime = 15f;
                                        NotifyPanel.Show("Statistics load failed!", NotifyPanel.Position, 3f, null);
                                    }
                                });
                            }
                            else {
                                MessageBox.Show("Load Error", "You can try to load again after " + ((int)loadTime).ToString() + " seconds!", new string[] { "OK" }, ri => {

                                });
                            }
                            break;
                        case 2:
                            // A successful save blocks saving for 60 s, and a failure blocks it
                            // for 15 s.
                            if (saveTime <= 0) {
                                GameStatisticsManager.Instance.SaveUserData(success => {
                                    if (success) {
                                        saveTime = 60f;
                                        NotifyPanel.Show("Statistics saved succesfully!", NotifyPanel.Position, 3f, null);
                                    }
                                    else {
                                        saveTime = 15f;
                                        NotifyPanel.Show("Statistics save failed!", NotifyPanel.Position, 3f, null);
                                    }
                                });
                            }
                            else {
                                MessageBox.Show("Save Error", "You can try to save again after " + ((int)saveTime).ToString() + " seconds!", new string[] { "OK" }, ri => {

                                });
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Both timers keep falling below zero without limit. Unity does not call Update while the
        /// component is disabled or inactive, so the cooldowns pause then.
        /// </summary>
        void Update() {
            loadTime -= Time.deltaTime;
            saveTime -= Time.deltaTime;
        }
    }
}
