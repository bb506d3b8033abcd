/*
 * A WPF dialog that gathers the fields of a new classifier material to be placed under a given
 * parent element. It can translate the Ukrainian description into English and back while the user
 * types. The confirm handler checks the required fields, then parses the optional numeric fields
 * one by one, stopping at the first bad value with an error and leaving the window open. When
 * every check passes, the built ClassifierMaterialElements is passed to MaterialAdded subscribers
 * and the window closes. Cancel closes it without raising the event, and the window itself stores
 * nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Services.Google;

namespace BrataVan.Commands.ClassifierMaterial.View
{
    public partial class AddMaterialWindow : Window
    {
        /// <summary>
        /// Raised once per successful confirm, carrying the newly built element. It is the only way
        /// the new material leaves this window, so without a subscriber the confirmed input is
        /// discarded when the window closes.
        /// </summary>
        public event EventHandler<ClassifierMaterialElements> MaterialAdded;
        /// <summary>
        /// Parent under which the new material is created; only its _id is read, when the confirm
        /// handler sets ParentElementId. A null parent is not rejected here and would fail at that
        /// point instead.
        /// </summary>
        private readonly ClassifierMaterialElements _parentItem;

        public AddMaterialWindow(ClassifierMaterialElements parentItem)
        {
            // Must run before the fields are used, because the handlers below read the controls
            // that it creates from the XAML.
            InitializeComponent();
            _parentItem = parentItem;
        }
        /// <summary>
        /// Runs only while the UA-to-EN checkbox is ticked, and writes its result into the English
        /// box.
        /// </summary>
        private async void DescriptionUATextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationUAToENCheckBox.IsChecked == true)
            {
                // This runs on every text change, so each keystroke starts a separate translation
                // request. A reply for text that has changed since is dropped.
                Translator translator = new Translator();
                // Captured before the await so the reply can be checked against the box's text at
                // the time the reply arrives.
                string sourceText = DescriptionUATextBox.Text;
                // The target is English; the source language is not passed, so detecting it is
                // left to Translator.
                string UAtranslation = await translator.TranslateTextAsync(sourceText, "en");
                if (DescriptionUATextBox.Text != sourceText) return;
                // Detaching the English handler while its text is set stops this write from
                // starting an EN-to-UA translation. With both checkboxes ticked, that would
                // otherwise bounce translations between the two boxes on every reply.
                DescriptionENTextBox.TextChanged -= DescriptionENTextBox_TextChanged;
                DescriptionENTextBox.Text = UAtranslation;
                DescriptionENTextBox.TextChanged += DescriptionENTextBox_TextChanged;
            }
        }
        /// <summary>
        /// Mirror of the Ukrainian handler, used when the EN-to-UA checkbox is ticked; it
        /// translates into "uk" and writes the result into the Ukrainian box.
        /// </summary>
        private async void DescriptionENTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationENToUACheckBox.IsChecked == true)
            {
                Translator translator = new Translator();
                string sourceText = DescriptionENTextBox.Text;
                string ENtranslation = await translator.TranslateTextAsync(sourceText, "uk");
                // Same stale-reply check as the Ukrainian handler: the translation is dropped if
                // the English text changed during the await.
                if (DescriptionENTextBox.Text != sourceText) return;
                // Detached for the same reason as the English handler in the other direction, so
                // the programmatic write does not trigger a translation back.
                DescriptionUATextBox.TextChanged -= DescriptionUATextBox_TextChanged;
                DescriptionUATextBox.Text = ENtranslation;
                DescriptionUATextBox.TextChanged += DescriptionUATextBox_TextChanged;
            }
        }

        /// <summary>
        /// Validates in a fixed order: required text and combo boxes first, then each optional
        /// number, then plain text fields. Every failure shows a message and returns before
        /// MaterialAdded is raised or Close is called. The dialog therefore stays open with all the
        /// user's input intact.
        /// </summary>
        private void AddMaterialConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            string descriptionUA = DescriptionUATextBox.Text;
            string descriptionEN = DescriptionENTextBox.Text;
            // If nothing is selected, the null-conditional yields null, which the required-field
            // check below then rejects.
            string unit = (UnitComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
            string currency = (CurrenceComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
            // IsChecked is nullable for three-state boxes; the indeterminate state counts as
            // false.
            bool isCRV = CRVCheckBox.IsChecked ?? false;

            // Only the Ukrainian description is required; the English one may be left empty.
            if (string.IsNullOrEmpty(descriptionUA))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Будь ласка, заповніть всі обов'язкові поля.",
                    "Please fill in all required fields.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (string.IsNullOrEmpty(currency) || string.IsNullOrEmpty(unit))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Будь ласка, заповніть всі обов'язкові поля.",
                    "Please fill in all required fields.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            // Built before the optional fields are parsed, so any property whose box is left empty
            // keeps its default value.
            ClassifierMaterialElements materialElement = new ClassifierMaterialElements
            {
                DescriptionUA = descriptionUA,
                DescriptionEN = descriptionEN,
                Origin = isCRV,
                Unit = unit,
                Currency = currency,
                ParentElementId = _parentItem._id
            };

            // Decimal fields swap commas for dots and then parse with the invariant culture, which
            // accepts either separator. For example, "12,5" becomes "12.5" and gives 12.5. An
            // empty box fails TryParse, but the empty check skips the error, so the field is
            // simply not set.
            if (double.TryParse(ValidNamber(PriceTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double price))
            {
                materialElement.Price = price;
            }
            else if (!string.IsNullOrEmpty(PriceTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для ціни. Будь ласка, введіть правильне число.",
                    "Invalid input for Price. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            // Integer fields use int.TryParse with the current culture and no comma swap, so "12"
            // is accepted while "12.5" or "12,5" fails and shows the error.
            if (int.TryParse(LengthTextBox.Text, out int length))
            {
                materialElement.Length = length;
            }
            else if (!string.IsNullOrEmpty(LengthTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для довжини. Будь ласка, введіть правильне число.",
                    "Invalid input for Length. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (int.TryParse(WidthTextBox.Text, out int width))
            {
                materialElement.Width = width;
            }
            else if (!string.IsNullOrEmpty(WidthTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для ширини. Будь ласка, введіть правильне число.",
                    "Invalid input for Width. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (int.TryParse(HeightTextBox.Text, out int height))
            {
                materialElement.Height = height;
            }
            else if (!string.IsNullOrEmpty(HeightTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для висоти. Будь ласка, введіть правильне число.",
                    "Invalid input for Height. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (int.TryParse(PerimeterTextBox.Text, out int perimeter))
            {
                materialElement.Perimeter = perimeter;
            }
            else if (!string.IsNullOrEmpty(PerimeterTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для периметру. Будь ласка, введіть правильне число.",
                    "Invalid input for Perimeter. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            // The remaining decimal fields from Area onward follow the same rules as Price.
            if (double.TryParse(ValidNamber(AreaTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double area))
            {
                materialElement.Area = area;
            }
            else if (!string.IsNullOrEmpty(AreaTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для площі. Будь ласка, введіть правильне число.",
                    "Invalid input for Area. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(WeightTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double weight))
            {
                materialElement.WeightElement = weight;
            }
            else if (!string.IsNullOrEmpty(WeightTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для ваги. Будь ласка, введіть правильне число.",
                    "Invalid input for Weight. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(DensityTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double density))
            {
                materialElement.Density = density;
            }
            else if (!string.IsNullOrEmpty(DensityTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для щільності. Будь ласка, введіть правильне число.",
                    "Invalid input for Density. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(VolumeTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double volume))
            {
                materialElement.Volume = volume;
            }
            else if (!string.IsNullOrEmpty(VolumeTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для об'єму. Будь ласка, введіть правильне число.",
                    "Invalid input for Volume. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(ConsumptionPerM2TextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM2))
            {
                materialElement.ConsumptionPer1m2 = consumptionPerM2;
            }
            else if (!string.IsNullOrEmpty(ConsumptionPerM2TextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для споживання на 1м². Будь ласка, введіть правильне число.",
                    "Invalid input for Consumption per 1m2. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(ConsumptionPerM3TextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM3))
            {
                materialElement.ConsumptionPer1m3 = consumptionPerM3;
            }
            else if (!string.IsNullOrEmpty(ConsumptionPerM3TextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для споживання на 1м³. Будь ласка, введіть правильне число.",
                    "Invalid input for Consumption per 1m3. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            // The coefficient box maps to WriteOffCoefficient, which has a different name from the
            // control.
            if (double.TryParse(ValidNamber(ConsumptionCoefficientTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double consumptionCoefficient))
            {
                materialElement.WriteOffCoefficient = consumptionCoefficient;
            }
            else if (!string.IsNullOrEmpty(ConsumptionCoefficientTextBox.Text))
            {
                string message = Utils.UI.LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для коефіцієнта списання. Будь ласка, введіть правильне число.",
                    "Invalid input for Write-Off Coefficient. Please enter a valid number.");
                Utils.UI.DialogManager.ShowErrorMessage(this, message);
                return;
            }

            if (double.TryParse(ValidNamber(ConsumptionPerMTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM))
            {
                materialElement.ConsumptionPer1m = consumptionPerM;
            }
            else if (!string.IsNullOrEmpty(ConsumptionPerMTextBox.Text))
            {
                // Unlike the fields above, these last two numeric checks use a plain MessageBox
                // with English text only, not the language-aware error dialog.
                MessageBox.Show("Invalid input for Consumption per 1m. Please enter a valid number.");
                return;
            }

            if (double.TryParse(ValidNamber(ConsumptionPerTTextBox.Text), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerT))
            {
                materialElement.ConsumptionPer1t = consumptionPerT;
            }
            else if (!string.IsNullOrEmpty(ConsumptionPerTTextBox.Text))
            {
                MessageBox.Show("Invalid input for Consumption per 1t. Please enter a valid number.");
                return;
            }

            // The text fields are copied only when they are non-empty. An empty box leaves the
            // property at whatever default the element has.
            if (!string.IsNullOrEmpty(CustomCodeTextBox.Text))
            {
                materialElement.OwnerBarcode = CustomCodeTextBox.Text;
            }

            if (!string.IsNullOrEmpty(CommentTextBox.Text))
            {
                materialElement.Comment = CommentTextBox.Text;
            }

            if (!string.IsNullOrEmpty(UrlTextBox.Text))
            {
                materialElement.Url = UrlTextBox.Text;
            }

            if (!string.IsNullOrEmpty(CodeTextBox.Text))
            {
                materialElement.Code = CodeTextBox.Text;
            }

            // Subscribers run synchronously before Close, so they see the window still open; if
            // there are none, the window closes anyway.
            MaterialAdded?.Invoke(this, materialElement);
            Close();
        }

        /// <summary>
        /// Replaces every comma with a dot, so "1,5" becomes "1.5". Several commas, as in "1,2,3",
        /// become "1.2.3", which then fails to parse.
        /// </summary>
        private string ValidNamber(string namber) { return namber.Replace(',', '.'); }

        /// <summary>
        /// Closes without raising MaterialAdded, so nothing entered is passed on.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
