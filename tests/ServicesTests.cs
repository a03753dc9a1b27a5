/*
 * Starts the launch scene's services object as the game does and answers its login dialogs through
 * PointerInput, waiting on conditions rather than fixed delays. RunUntil advances the engine in
 * 0.1 s frames until a condition holds, and Shown and Click build on it to wait for a dialog to
 * appear or close. Restart ends the run and resets the engine while saved data stays, so the tests
 * can check what a later start reads back. The constructor resets PlayFabStandIn so accounts and
 * news never carry over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Gamer;
using EldeTo.Login;
using EldeTo.News;
using EldeTo.Services;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Login, profiles and the online services, started as the launch scene's services object starts them.
    public class ServicesTests : EngineTest
    {
        /// <summary>
        /// A coarser step than the screen tests use, because waits here poll a condition each
        /// frame: five seconds take about 50 frames at most.
        /// </summary>
        const float Step = 0.1f;

        public ServicesTests()
        {
            PlayFabStandIn.Reset();
        }

        static bool RunUntil(Func<bool> condition, float seconds)
        {
            // The condition is checked before every frame, so no frame runs once it already holds;
            // the last call reports the state after the final frame.
            for (float time = 0f; time < seconds && !condition(); time += Step)
            {
                EngineLoop.Frame(Step);
            }
            return condition();
        }

        // The services object of the launch scene: the services, the manager that starts them, the login controller.
        static LoginController2 StartServices(LoginController2.LoginGamerService gamer = LoginController2.LoginGamerService.LocalGamerService)
        {
            // CreateServices returns the launch scene's services object, and its login controller
            // is taken from it.
            var login = GameHost.Program.CreateServices().GetComponent<LoginController2>();
            // The gamer service is chosen before any frame has run.
            login.SelectedGamerService = gamer;
            return login;
        }

        // A new start of the game: what was saved stays, the engine begins again.
        static void Restart()
        {
            // Quitting and resetting the engine leaves saved files and preferences in place for
            // the next StartServices.
            Application.Quit();
            EngineLoop.Reset();
        }

        static T Shown<T>() where T : Component
        {
            T dialog = null;
            // The dialog is captured inside the condition, so the object that was found is the one
            // returned; after five seconds the test fails with the type's name.
            Assert.True(RunUntil(() => (dialog = Object.FindObjectOfType<T>()) != null, 5f), typeof(T).Name + " was not shown");
            return dialog;
        }

        // Clicks the control through the pointer; with a dialog, runs frames until it has closed.
        static void Click(Component control, Component dialog = null)
        {
            // The frame after the click lets the control's handler take effect.
            PointerInput.Click(control.gameObject);
            EngineLoop.Frame(Step);
            if (dialog != null)
            {
                // Unity reports a destroyed dialog as null, so this waits up to two seconds for
                // the dialog to be destroyed.
                Assert.True(RunUntil(() => dialog == null, 2f), dialog.name + " did not close");
            }
        }

        /// <summary>
        /// Answers the login question with local play; remembering the choice lets the next start
        /// skip the question.
        /// </summary>
        static void PlayLocally(bool remember)
        {
            var choice = Shown<PFLoginOrPlay>();
            if (remember)
            {
                Click(choice.rememberToggle);
            }
            Click(choice.buttons[0], choice);
        }

        static PFLoginPanel OpenAccountPanel()
        {
            var choice = Shown<PFLoginOrPlay>();
            // The second button of the login question opens the account panel in place of local
            // play.
            Click(choice.buttons[1], choice);
            return Shown<PFLoginPanel>();
        }

        /// <summary>
        /// Plays locally with the choice remembered, then checks that the next start logs the same
        /// user in without asking.
        /// </summary>
        [Fact]
        public void FirstStart_PlaysLocallyAndCreatesTheProfile_AndTheNextStartRemembersIt()
        {
            LoginController2 login = StartServices();
            PlayLocally(true);

            IUserProfile profile = login.Profile;
            Assert.Equal("LocalUserService", profile.ServiceName);
            Assert.Equal("Player", profile.Name);
            Assert.Equal(profile.UserId, UserProfile.LastUser);
            // The local profile is saved as a pro_*.json file in the data path holding the user
            // id.
            Assert.Contains(Directory.GetFiles(dataPath, "pro_*.json"), f => File.ReadAllText(f).Contains(profile.UserId));
            Assert.True(CloudService.IsUserLoggedIn(profile));
            // Once logged in, the service manager keeps calling UpdateInventory repeatedly.
            Assert.True(ServiceManager.Instance.IsInvoking("UpdateInventory"));

            Restart();
            login = StartServices();
            Assert.True(RunUntil(() => login.Profile != null, 5f));
            // No login question appears, because the remembered choice is used.
            Assert.Null(Object.FindObjectOfType<PFLoginOrPlay>());
            Assert.Equal(profile.UserId, login.Profile.UserId);
            Assert.True(RunUntil(() => CloudService.IsUserLoggedIn(login.Profile), 1f));
        }

        /// <summary>
        /// Signs up an account, renames it, and after a restart fails and then succeeds at logging
        /// in.
        /// </summary>
        [Fact]
        public void Account_IsRegisteredAndRenamedOnTheServer_AndALaterLoginRefusesAWrongPassword()
        {
            LoginController2 login = StartServices();
            PFLoginPanel panel = OpenAccountPanel();
            // The sign-up button switches the panel to registration, which also takes an email.
            Click(panel.signUpButton);
            panel.username.text = "alice";
            panel.password.text = "secret1";
            panel.email.text = "alice@example.com";
            Click(panel.submitButton, panel);
            Assert.Equal("PlayFabService", login.Profile.ServiceName);
            Assert.Equal("alice", login.Profile.Name);

            var view = new GameObject("Profile", typeof(RectTransform));
            var name = new GameObject("Name", typeof(RectTransform), typeof(TextMeshProUGUI));
            name.transform.SetParent(view.transform);
            var profileView = view.AddComponent<ProfileView>();
            profileView.textName = name.GetComponent<TextMeshProUGUI>();
            // A profile view created after the login shows the current name after one frame.
            EngineLoop.Frame(Step);
            Assert.Equal("alice", profileView.textName.text);

            login.OpenOptions();
            var options = Shown<PFSelectionPanel>();
            // The first option opens the rename panel, filled with the current name.
            Click(options.buttons[0], options);
            var rename = Shown<PFNamePanel>();
            Assert.Equal("alice", rename.nameField.text);
            rename.nameField.text = "Alice Liddell";
            Click(rename.okButton, rename);
            // The rename reaches both the profile and the view that is already showing it.
            Assert.Equal("Alice Liddell", login.Profile.Name);
            Assert.Equal("Alice Liddell", profileView.textName.text);

            Restart();
            login = StartServices();
            panel = OpenAccountPanel();
            panel.username.text = "alice";
            panel.password.text = "wrong";
            // No dialog is passed here, because a refused login leaves the panel open behind the
            // error.
            Click(panel.submitButton);
            var error = Shown<PFMessagePanel>();
            Assert.Equal("Login Error", error.title.text);
            Assert.Null(login.Profile);
            Click(error.buttons[0], error);

            panel.password.text = "secret1";
            Click(panel.submitButton, panel);
            Assert.Equal("PlayFabService", login.Profile.ServiceName);
            string serverName = null;
            // The display name is read back from the server account to show that the rename was
            // stored there.
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), r => serverName = r.AccountInfo.TitleInfo.DisplayName, null);
            Assert.Equal("Alice Liddell", serverName);
        }

        /// <summary>
        /// The local gamer service accepts reports, while the social service, which is not signed
        /// in, refuses them but still counts play.
        /// </summary>
        [Fact]
        public void GamerService_ReportsThroughTheLocalService_WhileThePlayGamesServiceNotSignedInRefusesAndCounts()
        {
            LoginController2 login = StartServices();
            EngineLoop.Frame(Step);
            Assert.Equal("LocalGamerService", GamerService.ServiceName);
            Assert.Equal("PlayerName", login.GamerProfile.Name);
            bool? score = null;
            bool? progress = null;
            GamerService.ReportScore(Leaderboards.Klondike_Draw1, 1200, ok => score = ok);
            GamerService.ReportProgress(Achievements.solved10, 10f, ok => progress = ok);
            // The local service has answered both reports within the same call.
            Assert.True(score);
            Assert.True(progress);

            Restart();
            login = StartServices(LoginController2.LoginGamerService.SocialGameService);
            EngineLoop.Frame(Step);
            Assert.Equal("SocialGameService", GamerService.ServiceName);
            // The social service has no gamer profile while it is not signed in.
            Assert.Null(login.GamerProfile);
            GamerService.ReportScore(Leaderboards.Klondike_Draw1, 1200, ok => score = ok);
            GamerService.ReportProgress(Achievements.solved10, 10f, ok => progress = ok);
            Assert.False(score);
            Assert.False(progress);

            GamerService.PlayGame();
            GamerService.StopGame();
            GamerService.PlayGame();
            // Two starts of play are counted, but they count once towards the days played.
            Assert.Equal(2, SocialGameService.Instance.GameStarts);
            Assert.Equal(1, SocialGameService.Instance.DaysPlayed);
        }

        /// <summary>
        /// Serves one news item before the login and follows it from the button's mark to the page
        /// that shows it.
        /// </summary>
        [Fact]
        public void News_AreLoadedAfterTheLogin_ShownOnTheNewsPage_AndThenNoLongerNew()
        {
            var date = new DateTime(2024, 5, 1);
            // The news item is added before the services start, so it is loaded along with the
            // login.
            PlayFabStandIn.AddNews("Tournament", "Play the weekend tournament.", date);
            StartServices();
            PlayLocally(false);
            EngineLoop.Frame(Step);
            Assert.True(GameNews.Instance.HasNews);

            var image = new GameObject("NewsButton", typeof(RectTransform), typeof(Image));
            var button = image.AddComponent<NewsButton>();
            button.image = image.GetComponent<Image>();
            EngineLoop.Frame(Step);
            // The button's image is shown while there is unread news.
            Assert.True(button.image.enabled);

            var page = new GameObject("NewsPage", typeof(RectTransform)).AddComponent<NewsPage>();
            // The news panel prefab is loaded from Resources and copied once for each item.
            page.newsPanelPrefab = Resources.Load<NewsPanel>("UI/NewsPanel");
            page.content = new GameObject("Content", typeof(RectTransform)).transform;
            EngineLoop.Frame(Step);
            Assert.Equal(1, page.content.childCount);
            NewsPanel panel = page.content.GetChild(0).GetComponent<NewsPanel>();
            // A panel's title is the item's date in short form followed by its title.
            Assert.Equal(date.ToShortDateString() + " Tournament", panel.Title);
            Assert.Equal("Play the weekend tournament.", panel.Message);
            Assert.False(panel.button.gameObject.activeSelf);
            // After the page has shown the news, nothing counts as new any more.
            Assert.False(GameNews.Instance.HasNews);
        }

        /// <summary>
        /// Saves a cloud value, refused before the login and accepted after it, then reads it back
        /// after a restart.
        /// </summary>
        [Fact]
        public void CloudValue_IsRefusedBeforeTheLogin_SavedForThePlayer_AndReadBackOnTheNextStart()
        {
            StartServices();
            ServiceError refused = null;
            CloudService.SetUserData(new Dictionary<string, string> { { "best", "42" } }, null, e => refused = e);
            // Before the login the error callback gets NotLoggedIn and nothing is saved.
            Assert.Equal(ServiceErrorCode.NotLoggedIn, refused.ErrorCode);

            PlayLocally(true);
            UserDataResult saved = null;
            CloudService.SetUserData(new Dictionary<string, string> { { "best", "42" } }, r => saved = r, null);
            Assert.NotNull(saved);

            Restart();
            StartServices();
            // The remembered local login brings the cloud service back without any dialog.
            Assert.True(RunUntil(() => CloudService.IsLoggedIn, 5f));
            string value = null;
            CloudService.GetUserData(new List<string> { "best" }, r => value = r.Data["best"], null);
            Assert.Equal("42", value);
        }
    }
}
