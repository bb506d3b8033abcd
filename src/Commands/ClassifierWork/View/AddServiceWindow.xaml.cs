/*
 * Dialog for entering a new service under a parent classifier element. The two description boxes
 * can translate into each other as the user types. The confirm button validates the fields, builds
 * a ClassifierWorkElements, hands it out through the ServiceAdded event and then closes. The
 * caller passes the parent to the constructor and must subscribe to ServiceAdded before the user
 * confirms, or the result is lost. Both TextChanged handlers detach the opposite handler while
 * writing into its box, so one edit starts at most one translation.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Commands.ClassifierWork.Model;
using BrataVan.Services.Google;
using BrataVan.Utils.UI;
using WpfApplication = System.Windows.Application;

namespace BrataVan.Commands.ClassifierWork.View
{
    public partial class AddServiceWindow : Window
    {
        /// <summary>
        /// Parent supplied by the caller; only its _id is read, and it becomes ParentElementId of
        /// the new service.
        /// </summary>
        private readonly ClassifierWorkElements _parentItem;

        public event EventHandler<ClassifierWorkElements> ServiceAdded;

        public AddServiceWindow(ClassifierWorkElements parentItem)
        {
            InitializeComponent();

            _parentItem = parentItem;
        }

        private async void DescriptionUATextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationUAToENCheckBox.IsChecked == true)
            {
                // Each keystroke starts its own translation request, so replies can come back out
                // of order; a reply for text that has changed since is dropped.
                Translator translatorUkToEn = new();
                var sourceText = DescriptionUATextBox.Text;
                var translatedText = await translatorUkToEn.TranslateTextAsync(sourceText, "en");
                if (DescriptionUATextBox.Text != sourceText) return;

                // The English handler is detached while its text is set; otherwise writing the
                // translation would fire it and send the text back to be translated into
                // Ukrainian, bouncing between the two boxes.
                DescriptionENTextBox.TextChanged -= DescriptionENTextBox_TextChanged;
                DescriptionENTextBox.Text = translatedText;
                DescriptionENTextBox.TextChanged += DescriptionENTextBox_TextChanged;
            }
        }

        private async void DescriptionENTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each checkbox enables the direction its name gives and sits above the box it fills.
            if (EnableTranslationENToUACheckBox.IsChecked == true)
            {
                Translator translatorEnToUk = new();
                var sourceText = DescriptionENTextBox.Text;
                var translatedText = await translatorEnToUk.TranslateTextAsync(sourceText, "uk");
                if (DescriptionENTextBox.Text != sourceText) return;

                // Same detach and reattach as in the Ukrainian handler, so this write does not
                // start a translation back into English.
                DescriptionUATextBox.TextChanged -= DescriptionUATextBox_TextChanged;
                DescriptionUATextBox.Text = translatedText;
                DescriptionUATextBox.TextChanged += DescriptionUATextBox_TextChanged;
            }
        }



        /// <summary>
        /// Validates the input, builds the new service under _parentItem, raises ServiceAdded,
        /// then closes; any failed check leaves the window open.
        /// </summary>
        private void AddServiceConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            string descriptionUA = DescriptionUATextBox.Text;
            string descriptionEN = DescriptionENTextBox.Text;
            // With no combo item selected, SelectedItem is null and the string stays null, which
            // the check below rejects.
            string currence = (CurrenceComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
            string unit = (UnitComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
            // IsChecked is nullable; an unset or indeterminate check box counts as false.
            bool isCRV = CRVCheckBox.IsChecked ?? false;

            if (string.IsNullOrEmpty(descriptionUA) || string.IsNullOrEmpty(descriptionEN))
            {

                string errorMessage = LanguageManager.GetMessageByLanguage(
                    "Будь ласка, заповніть всі обов'язкові поля.", "Please fill in all required fields.");

                DialogManager.ShowErrorMessage(this, errorMessage);
                return;
            }

            if (string.IsNullOrEmpty(currence) || string.IsNullOrEmpty(unit))
            {
                string errorMessage = LanguageManager.GetMessageByLanguage(
                    "Будь ласка, заповніть всі обов'язкові поля.", "Please fill in all required fields.");

                DialogManager.ShowErrorMessage(this, errorMessage);
                return;
            }

            ClassifierWorkElements newClassifierWorkElements = new()
            {
                DescriptionUA = descriptionUA,
                DescriptionEN = descriptionEN,
                Origin = isCRV,
                Unit = unit,
                Currency = currence,
                ParentElementId = _parentItem._id
            };

            // Commas become dots before parsing with the invariant culture, so "12,5" and "12.5"
            // both give 12.5. An empty box fails to parse but passes the next check, leaving Price
            // unset.
            if (double.TryParse(ValidNamber(PriceTextBox.Text), NumberStyles.Any, CultureInfo.InvariantCulture,
                out double price))
            {
                newClassifierWorkElements.Price = price;
            }
            else if (!string.IsNullOrEmpty(PriceTextBox.Text))
            {
                string errorMessage = LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для ціни. Будь ласка, введіть правильне число.",
                    "Invalid input for Price. Please enter a valid number.");

                DialogManager.ShowErrorMessage(this, errorMessage);
                return;
            }

            // Optional text fields are assigned only when non-empty; otherwise the new object
            // keeps whatever it was constructed with.
            if (!string.IsNullOrEmpty(CustomCodeTextBox.Text))
                newClassifierWorkElements.OwnerBarcode = CustomCodeTextBox.Text;

            if (!string.IsNullOrEmpty(CommentTextBox.Text))
                newClassifierWorkElements.Comment = CommentTextBox.Text;

            if (!string.IsNullOrEmpty(UrlTextBox.Text))
                newClassifierWorkElements.Url = UrlTextBox.Text;

            if (!string.IsNullOrEmpty(CodeTextBox.Text))
                newClassifierWorkElements.Code = CodeTextBox.Text;

            // The event is raised before Close, so subscribers receive the element while the
            // window is still open; with no subscribers the window just closes.
            ServiceAdded?.Invoke(this, newClassifierWorkElements);
            Close();
        }

        private void AddServiceCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private string ValidNamber(string namber)
        {
            return namber.Replace(',', '.');
        }

        /// <summary>
        /// Replaces the first '0' among the first eight characters with '1' and appends a newly
        /// computed control digit. Blank input, input under nine characters, or input with no zero
        /// in the first eight comes back unchanged. Example: "12000000-0" gives main code
        /// "12100000" and control digit 8, returning "12100000-8".
        /// </summary>
        private string GetNextCPVLevel(string currentCPV)
        {
            if (string.IsNullOrWhiteSpace(currentCPV) || currentCPV.Length < 9)
            {
                return currentCPV;
            }

            var mainCode = currentCPV.Substring(0, 8);
            var indexOfFirstZero = mainCode.IndexOf('0');

            if (indexOfFirstZero == -1)
            {
                return currentCPV;
            }

            var chars = mainCode.ToCharArray();

            chars[indexOfFirstZero] = '1';
            var newMainCode = new string(chars);

            var controlDigit = CalculateControlDigit(newMainCode);

            return $"{newMainCode}-{controlDigit}";
        }

        private int CalculateControlDigit(string cpv)
        {
            // Each of the eight digits is multiplied by its weight and only the last digit of the
            // sum is kept. For "12100000": 1×3 + 2×7 + 1×1 = 18, so the result is 8.
            var weights = new[] { 3, 7, 1, 3, 7, 1, 3, 7 };
            var sum = 0;

            for (var i = 0; i < 8; i++)
            {
                sum += (cpv[i] - '0') * weights[i];
            }
            return sum % 10;
        }
    }
}
