/*
 * Edits the Google Sheets URLs for the service, material and budget classifiers, starting from the
 * values stored in application settings. On continue, all three texts are written back to settings
 * and saved together, and the window closes with a true dialog result. Otherwise an error box
 * appears, nothing is saved and the window stays open.
 */
using BrataVan.Properties;
using BrataVan.Utils.UI;
using System.Windows;

namespace BrataVan.Commands.UserAccountControl.View
{
   public partial class SelectClassifierView : Window
   {
      public string WindowTitle { get; set; }
      public SelectClassifierView()
      {
         InitializeComponent();

         WindowTitle = LanguageManager.GetMessageByLanguage("Додайте URL-адресу класифікаторів із Google Таблиць",
            "Add the URL of classifiers from Google Sheets");
         DataContext = this;

         UrlServiceTextBox.Text = Settings.Default.UrlClassifierServerServiceFromGoogle;
         UrlMaterialTextBox.Text = Settings.Default.UrlClassifierServerMaterialFromGoogle;

         UrlBudgetTextBox.Text = Settings.Default.UrlClassifierServerBudgetFromGoogle;
      }

      private void ContinueButton_Click(object sender, RoutedEventArgs e)
      {
        string urlClassifierServerServiceFromGoogle = UrlServiceTextBox.Text;
        string urlClassifierServerMaterialFromGoogle = UrlMaterialTextBox.Text;
        string urlClassifierServerBudgetFromGoogle = UrlBudgetTextBox.Text;

         // Only the service or material URL must be non-empty; the budget text is never checked.
         // For example, service filled and material and budget blank still stores all three as
         // typed.
         if (!string.IsNullOrEmpty(urlClassifierServerServiceFromGoogle) ||
             !string.IsNullOrEmpty(urlClassifierServerMaterialFromGoogle))
         {
            Settings.Default.UrlClassifierServerServiceFromGoogle = urlClassifierServerServiceFromGoogle;
            Settings.Default.UrlClassifierServerMaterialFromGoogle = urlClassifierServerMaterialFromGoogle;
            Settings.Default.UrlClassifierServerBudgetFromGoogle = urlClassifierServerBudgetFromGoogle;

            Settings.Default.Save();

            DialogResult = true;

            Close();
         }
         else
         {
            MessageBox.Show("Будь ласка, введіть дійсний URL.", "Помилка", MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }

   }
}
