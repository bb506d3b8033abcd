using System;
using BrataVan.Commands.UserAccountControl.Model;
using BrataVan.Commands.UserAccountControl.Utils;
using BrataVan.Properties;
using BrataVan.Utils.UI;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
            Title = LanguageManager.GetMessageByLanguage("Вхід", "Log in");
        }
        /// <summary>
        /// Sends the email and password as JSON to the login endpoint. A success status stores the
        /// returned account and closes the window with DialogResult true, which LogIn_Click in
        /// SettingsPanel checks. 401 Unauthorized means a wrong email or password.
        /// </summary>
        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var uri = new Uri(Settings.Default.ClassifierServerUrl.TrimEnd('/') + "/api/v1/auth/login");
                    var content = new StringContent(
                        JsonConvert.SerializeObject(new
                        {
                            email = EmailTextBox.Text.Trim(),
                            password = PasswordBox.Password
                        }),
                        Encoding.UTF8,
                        "application/json"
                    );
                    var response = await client.PostAsync(uri, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        var authResponse = JsonConvert.DeserializeObject<UserResponse>(responseContent);
                        UserAuthManager.SaveCredentials(authResponse.user?.name, authResponse.user?.email, authResponse.user?.role, authResponse.token, PasswordBox.Password);

                        // Setting DialogResult closes the window opened with ShowDialog.
                        this.DialogResult = true;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        DialogManager.ShowErrorMessage(this, LanguageManager.GetMessageByLanguage(
                            "Невірна електронна адреса або пароль!",
                            "Wrong email or password!"));
                    }
                    else
                    {
                        DialogManager.ShowErrorMessage(this, LanguageManager.GetMessageByLanguage(
                            "Сталася помилка. Спробуйте пізніше.",
                            "An error occurred. Please try again later."));
                    }
                }
            }
            catch (Exception ex)
            {
                // The server could not be reached (or sent something unreadable).
                DialogManager.ShowErrorMessage(this, ex.Message);
            }
        }
    }
}
