using BrataVan.Properties;
using BrataVan.Utils.UI;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Commands.UserAccountControl.View
{
   public partial class SelectClassifieFiles : Window
   {
      public string WindowTitle { get; set; }

      /// <summary>
      /// Per-file status labels are filled from the saved paths before the title is set, so they
      /// show the stored state as soon as the window opens.
      /// </summary>
      public SelectClassifieFiles()
      {
         InitializeComponent();

         SetStatusLabels();

         WindowTitle = LanguageManager.GetMessageByLanguage(
             "Виберіть файли класифікаторів",
             "Select local classifier files"
         );

         DataContext = this;
      }

      /// <summary>
      /// Each label reflects one stored path: service, material and budget, in that order.
      /// </summary>
      private void SetStatusLabels()
      {
         // Визначення стану файлу для Service
         SetStatusLabel(
             ServiceStatusLabel,
             Settings.Default.ClassifierServiceFilePath);

         // Визначення стану файлу для Material
         SetStatusLabel(
             MaterialStatusLabel,
             Settings.Default.ClassifierMaterialFilePath);

         // Визначення стану файлу для Budget
         SetStatusLabel(
             BudgetStatusLabel,
             Settings.Default.ClassifierBudgetFilePath);
      }

      /// <summary>
      /// The label says whether the stored file is there; an empty or missing path counts as not
      /// found.
      /// </summary>
      private void SetStatusLabel(TextBlock statusLabel, string filePath)
      {
         if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
         {
            statusLabel.Text = LanguageManager.GetMessageByLanguage("Файл знайдено: ", "File found: ") + filePath;
         }
         else
         {
            statusLabel.Text = LanguageManager.GetMessageByLanguage("Файл не вибрано або не знайдено", "File not selected or not found");
         }
      }

      // Each button stores the chosen path in its own setting; a cancelled dialog keeps the old one.
      private void SelectServiceFile_Click(object sender, RoutedEventArgs e)
      {
         string filePath = PickClassifierFile(sender, e);
         if (filePath != null)
         {
            Settings.Default.ClassifierServiceFilePath = filePath;
            Settings.Default.Save();
         }
         SetStatusLabel(ServiceStatusLabel, Settings.Default.ClassifierServiceFilePath);
      }

      private void SelectMaterialFile_Click(object sender, RoutedEventArgs e)
      {
         string filePath = PickClassifierFile(sender, e);
         if (filePath != null)
         {
            Settings.Default.ClassifierMaterialFilePath = filePath;
            Settings.Default.Save();
         }
         SetStatusLabel(MaterialStatusLabel, Settings.Default.ClassifierMaterialFilePath);
      }

      private void SelectBudgetFile_Click(object sender, RoutedEventArgs e)
      {
         string filePath = PickClassifierFile(sender, e);
         if (filePath != null)
         {
            Settings.Default.ClassifierBudgetFilePath = filePath;
            Settings.Default.Save();
         }
         SetStatusLabel(BudgetStatusLabel, Settings.Default.ClassifierBudgetFilePath);
      }

      // Обробник для кнопки Вибрати
      private void ContinueButton_Click(object sender, RoutedEventArgs e)
      {
         // Зберегти шляхи до файлів класифікаторів
         Settings.Default.Save();

         // Save runs before Close, so paths stored in settings persist even if the window is
         // closed this way.
         Close();
      }

      private string PickClassifierFile(object sender, RoutedEventArgs e)
      {
         // Open a file dialog to select the local classifier file
         OpenFileDialog fileDialog = new OpenFileDialog();
         // JSON comes first in the filter, so the dialog opens showing only .json files; "All
         // Files" is the fallback.
         fileDialog.Filter = "Classifier Files (*.json)|*.json|All Files (*.*)|*.*";
         fileDialog.Title = "Select Local Classifier File";

         // If the user selects a file and clicks OK
         if (fileDialog.ShowDialog() == true)
         {
            // Calculate the file path of the selected file
            string filePath = fileDialog.FileName;

            // Display the selected file path in a message box
            MessageBox.Show("Selected File: " + filePath, "Local Classifier File Selected", MessageBoxButton.OK, MessageBoxImage.Information);

            // Return the selected file path
            return filePath;
         }

         // Null means the user cancelled, so callers must check for it before storing a path.
         return null;
      }
   }
}
