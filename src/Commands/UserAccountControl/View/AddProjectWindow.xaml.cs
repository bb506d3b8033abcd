/*
 * Dialog that sends a new project, holding only the title the user typed, to the classifier
 * server. The click handler first checks that a saved auth token exists, then awaits AddProject.
 * AddProject builds the project, posts it as JSON with the token in a bearer header, and reports
 * the outcome in the UI language. Any exception thrown along the way is caught by the handler and
 * shown in a message box.
 */
using BrataVan.Commands.AddProject.Models;
using BrataVan.Properties;
using BrataVan.Utils.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class AddProjectWindow : Window
    {
        public AddProjectWindow()
        {
            InitializeComponent();
        }
        private async void AddProjectButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops before any request when no token is stored, since the bearer header needs one.
            if (string.IsNullOrEmpty(Settings.Default.AuthToken))
            {
                MessageBox.Show("Please enter a valid token.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                await AddProject(Settings.Default.AuthToken);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Creates an empty project (the title only, no rows) on the classifier server, as
        /// WorkAnaMaterialView sends a filled one.
        /// </summary>
        private async Task AddProject(string token)
        {
            // Uses empty lists rather than null, so the JSON carries empty arrays for the row
            // collections.
            var project = new ProjectModel
            {
                Title = NameProjectTextBox.Text,
                Materials = new List<ProjectMaterials>(),
                Services = new List<ProjectServices>()
            };

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                var jsonContent = new StringContent(JsonConvert.SerializeObject(project), Encoding.UTF8, "application/json");

                // TrimEnd removes trailing slashes from the configured base, so a base with or
                // without a final slash gives exactly one slash before the API path.
                var url = new Uri(Settings.Default.ClassifierServerUrl.TrimEnd('/') + "/api/v1/projects");

                var response = await client.PostAsync(url, jsonContent);

                // A non-success status is shown as an error dialog and is not thrown; only
                // failures such as network or URI errors propagate to the click handler's catch.
                if (response.IsSuccessStatusCode)
                {
                    DialogManager.ShowSuccessMessage(this, LanguageManager.GetMessageByLanguage(
                        "Проєкт успішно додано!",
                        "Project added successfully!"));
                }
                else
                {
                    DialogManager.ShowErrorMessage(this, LanguageManager.GetMessageByLanguage(
                        "Не вдалося додати проєкт. Спробуйте пізніше.",
                        "Failed to add project. Please try again later."));
                }
            }
        }

        
    }
}
