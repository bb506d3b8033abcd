/*
 * The three methods show a modal box with only an OK button over the owner and return once it is
 * closed. They differ only in the title pair and the icon, with Success and Information both using
 * the Information icon. The title language is read from the settings at each call, so a language
 * change applies to the next box.
 */
using System.Windows;

namespace BrataVan.Utils.UI
{
    /// <summary>
    /// Message boxes owned by a window, with their titles in the chosen language.
    /// </summary>
    public static class DialogManager
    {
        public static void ShowErrorMessage(Window owner, string message)
        {
            MessageBox.Show(owner, message, LanguageManager.GetMessageByLanguage("Помилка", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowSuccessMessage(Window owner, string message)
        {
            MessageBox.Show(owner, message, LanguageManager.GetMessageByLanguage("Успіх", "Success"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowInfoMessage(Window owner, string message)
        {
            MessageBox.Show(owner, message, LanguageManager.GetMessageByLanguage("Інформація", "Information"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
