/*
 * Registers a new account by posting the form fields as JSON to the classifier server's register
 * endpoint, then acts on the reply's status code. On success it stores the returned user details
 * and token together with the typed password, and closes with a true dialog result, which the
 * opener reads to refresh its account display. A conflict status reports that the email is already
 * taken. Any other failure, including a request that throws, shows a generic error and leaves the
 * form open for another try.
 */
using System;
using BrataVan.Commands.UserAccountControl.Utils;
using BrataVan.Utils.UI;
using System.Net.Http;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using BrataVan.Commands.UserAccountControl.Model;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class RegisterView : Window
    {
        public RegisterView()
        {
            InitializeComponent();
        }
        private void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // A new client is created for each click and disposed when the using block ends, which
            // is after the response has been fully read.
            using (var client = new HttpClient())
            {
                // Trimming trailing slashes keeps the separator from doubling, so a stored base of
                // "base/" and one of "base" both give "base/api/v1/auth/register".
                var uri = new Uri(Properties.Settings.Default.ClassifierServerUrl.TrimEnd('/') + "/api/v1/auth/register");
                // The password is read from the PasswordBox at click time, and the same value is
                // saved again with the credentials after a success.
                var content = new StringContent(
                    JsonConvert.SerializeObject(new UserRegister
                    {
                        name = NameTextBox.Text,
                        lastName = LastNameTextBox.Text,
                        company = CompanyTextBox.Text,
                        jobRole = JobRoleTextBox.Text,
                        phone = PhoneTextBox.Text,
                        email = EmailTextBox.Text,
                        password = PasswordBox.Password
                    }),
                    Encoding.UTF8,
                    "application/json"
                );
                // Both awaits are taken with .Result, so this handler returns only after the
                // server has answered; a server that cannot be reached shows the error message.
                HttpResponseMessage response;
                string responseContent;
                try
                {
                    response = client.PostAsync(uri, content).Result;

                    // The body is read for every status inside the try, so a failure while reading
                    // it also ends in the generic error message; it is parsed only on success.
                    responseContent = response.Content.ReadAsStringAsync().Result;
                }
                catch (Exception)
                {
                    MessageBox.Show("An error occurred. Please try again later.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if(response.IsSuccessStatusCode)
                {
                    string successMessage = LanguageManager.GetMessageByLanguage(
                        "Реєстрація успішна!>",
                        "Registration successful!");

                    string successTitle = LanguageManager.GetMessageByLanguage(
                        "Успіх>",
                        "Success");

                    MessageBox.Show(
                        successMessage,
                        successTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                    // Parsing happens after the success box is dismissed; name, email and role
                    // come from the nested user object, and the token from the top level.
                    var authResponse = JsonConvert.DeserializeObject<UserResponse>(responseContent);
                    UserAuthManager.SaveCredentials(authResponse.user.name, authResponse.user.email, authResponse.user.role, authResponse?.token, PasswordBox.Password);

                    // SettingsPanel checks this value after ShowDialog and reloads settings only
                    // when it is true, so it is set only on this success path.
                    this.DialogResult = true;
                    this.Close();
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    string conflictMessage = LanguageManager.GetMessageByLanguage(
                        "Користувач із цією електронною адресою вже існує!>",
                        "User with this email already exists!");

                    string errorTitle = LanguageManager.GetMessageByLanguage(
                        "Помилка",
                        "Error");

                    MessageBox.Show(
                        conflictMessage,
                        errorTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show("An error occurred. Please try again later.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
