using BrataVan.Properties;

namespace BrataVan.Utils.UI
{
    public static class LanguageManager
    {
        /// <summary>
        /// The Ukrainian text when the classifier language is Ukrainian, the English one otherwise.
        /// </summary>
        public static string GetMessageByLanguage(string ukrainianText, string englishText)
        {
            return Settings.Default.ClassifierLanguage == "Українська" ? ukrainianText : englishText;
        }
    }
}
