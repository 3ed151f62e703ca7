/*
 * Drives the Creator's login window against the shared test server: a wrong password is refused, a
 * real login opens the project explorer, and About opens and closes. The change-password window is
 * then run through four server answers in a fixed order, and logging off brings the login window
 * back and clears the token.
 */
using UnityEngine;
using Xunit;
using ZenneTra;

namespace Tests
{
    // Log in (and a refused password), log off, change the password, About.
    [Collection("server")]
    public class LoginTests
    {
        readonly ServerFixture server;
        public LoginTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void LogInLogOffAndChangeThePassword()
        {
            MainManager main = CreatorApp.Start(server);
            LoginWindow login = LoginWindow.instance;

            login.username.text = ServerFixture.User;
            login.password.text = "wrong";
            login.loginButton.onClick.Invoke();
            // The server's answer comes back asynchronously, so the test waits for the alert
            // before reading its text.
            CreatorApp.Run(() => CreatorApp.Alert() != null, "no error for a wrong password");
            Assert.Equal("The user name or password is incorrect.", CreatorApp.Alert());
            Assert.True(CreatorApp.Shown(login) && login.loginButton.interactable);
            CreatorApp.CloseAlert();

            CreatorApp.LogIn();
            Assert.False(CreatorApp.Shown(login));
            Assert.True(CreatorApp.Shown(OMap.Get<ProjectExplorer>()));
            Assert.EndsWith(" " + ServerFixture.User, main.welcomeUserText.text);

            OMap.Get<MainMenus>().OpenAbout();
            Assert.True(CreatorApp.Shown(OMap.Get<AboutWindow>()));
            OMap.Get<AboutWindow>().Close();

            // A stale session and a wrong current password are refused by the server; then the password is changed and changed back.
            var window = OMap.Get<ChangePasswordWindow>();
            OMap.Get<MainMenus>().OpenChangePasswordWindow();
            // The real token is kept so the cases after the stale one can put it back.
            string access = main.communicationManager.token.access_token;
            // Order matters: the fourth case uses newsecret as its current password, so it depends
            // on the third succeeding. Ending on ServerFixture.Password leaves the shared server's
            // user as later logins expect.
            foreach (var (token, current, next, message) in new[] { ("stale", ServerFixture.Password, "newsecret", "401 Unauthorized"), (access, "bad", "newsecret", "Incorrect password."),
                (access, ServerFixture.Password, "newsecret", "Password changed succesfully"), (access, "newsecret", ServerFixture.Password, "Password changed succesfully") })
            {
                // The token is replaced in place, so the stale case is sent with a token the
                // server refuses with 401.
                main.communicationManager.token.access_token = token;
                ((UnityEngine.UI.InputField)CreatorStart.Get(window, "_currentPasswordField")).text = current;
                ((UnityEngine.UI.InputField)CreatorStart.Get(window, "_newPasswordField")).text = next;
                ((UnityEngine.UI.InputField)CreatorStart.Get(window, "_confirmPasswordField")).text = next;
                window.OnChangePasswordButtonClick();
                CreatorApp.Run(() => CreatorApp.Alert() != null, "no answer to the password change");
                Assert.Equal(message, CreatorApp.Alert());
                CreatorApp.CloseAlert();
                // The window can close after an answer, so it is reopened when hidden, ready for
                // the next case.
                if (!CreatorApp.Shown(window)) OMap.Get<MainMenus>().OpenChangePasswordWindow();
            }

            OMap.Get<MainMenus>().OnLogoutClick();
            Assert.True(CreatorApp.Shown(login));
            Assert.Null(main.communicationManager.token);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
