/*
 * Edits one material record in a form and hands the result back to the caller. The constructor
 * copies the record's values into text boxes, a check box and two combo boxes, leaving a numeric
 * box empty when its value is zero. While their check boxes are on, the two description boxes
 * translate into each other through Translator, and each write briefly detaches the other box's
 * handler so it does not translate back. Confirm checks the input and builds a new record that
 * keeps the original's ids, raises MaterialEdited with it and closes the window; Cancel just
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Utils.UI;
using BrataVan.Services.Google;

namespace BrataVan.Commands.ClassifierMaterial.View
{
    public partial class EditMaterialWindow : Window
    {
        /// <summary>
        /// Record passed in by the caller. It is only read here: to fill the form and to carry
        /// ParentElementId and _id into the edited copy.
        /// </summary>
        private readonly ClassifierMaterialElements _selectedItem;

        /// <summary>
        /// Raised at most once, on a successful confirm, with a newly built record rather than the
        /// one passed to the constructor, so subscribers must take the edited values from the event
        /// argument.
        /// </summary>
        public event EventHandler<ClassifierMaterialElements> MaterialEdited;

        public EditMaterialWindow(ClassifierMaterialElements selectedItem)
        {
            // Must run before the assignments below, because the named controls are created from
            // the XAML here.
            InitializeComponent();
            _selectedItem = selectedItem;
            // Setting Text raises TextChanged, so if a translation check box is already checked
            // when the window opens, a translation request can start during loading.
            DescriptionUATextBox.Text = _selectedItem.DescriptionUA;
            DescriptionENTextBox.Text = _selectedItem.DescriptionEN;

            // Zero is treated as "not set": a stored 0 leaves the box empty, and on confirm an
            // empty box leaves the property at 0 again. Doubles are written with the current
            // culture, so 12.5 may show as "12,5"; confirm turns the comma back into a dot before
            // parsing.
            if (_selectedItem.Price != 0)
                PriceTextBox.Text = _selectedItem.Price.ToString();
            if (_selectedItem.Length != 0)
                LengthTextBox.Text = _selectedItem.Length.ToString();
            if (_selectedItem.Width != 0)
                WidthTextBox.Text = _selectedItem.Width.ToString();
            if (_selectedItem.Height != 0)
                HeightTextBox.Text = _selectedItem.Height.ToString();
            if (_selectedItem.Perimeter != 0)
                PerimeterTextBox.Text = _selectedItem.Perimeter.ToString();
            if (_selectedItem.Area != 0)
                AreaTextBox.Text = _selectedItem.Area.ToString();
            if (_selectedItem.WeightElement != 0)
                WeightTextBox.Text = _selectedItem.WeightElement.ToString();
            if (_selectedItem.Density != 0)
                DensityTextBox.Text = _selectedItem.Density.ToString();
            if (_selectedItem.Volume != 0)
                VolumeTextBox.Text = _selectedItem.Volume.ToString();
            if (_selectedItem.WriteOffCoefficient != 0)
                ConsumptionCoefficientTextBox.Text = _selectedItem.WriteOffCoefficient.ToString();
            if (_selectedItem.ConsumptionPer1m != 0)
                ConsumptionPerMTextBox.Text = _selectedItem.ConsumptionPer1m.ToString();
            if (_selectedItem.ConsumptionPer1m2 != 0)
                ConsumptionPerM2TextBox.Text = _selectedItem.ConsumptionPer1m2.ToString();
            if (_selectedItem.ConsumptionPer1m3 != 0)
                ConsumptionPerM3TextBox.Text = _selectedItem.ConsumptionPer1m3.ToString();
            if (_selectedItem.ConsumptionPer1t != 0)
                ConsumptionPerTTextBox.Text = _selectedItem.ConsumptionPer1t.ToString();
            // Text fields are copied as they are; a null value shows as an empty box.
            CustomCodeTextBox.Text = _selectedItem.OwnerBarcode;
            CommentTextBox.Text = _selectedItem.Comment;
            CodeTextBox.Text = _selectedItem.Code;
            UrlTextBox.Text = _selectedItem.Url;

            // Origin is shown in the check box that confirm later reads back into Origin.
            CPVCheckBox.IsChecked = _selectedItem.Origin;

            // Both lists are matched by the text of their items. If no item matches, the XAML
            // selection stays, and confirm rejects an empty selection.
            SetSelectedUnit(_selectedItem.Unit);
            SetSelectedCurrency(_selectedItem.Currency);
        }

        private void SetSelectedUnit(string unit)
        {
            // Проходимо по елементам ComboBox і знаходимо той, що відповідає переданому значенню Unit
            foreach (var item in UnitComboBox.Items)
            {
                // Only ComboBoxItem entries are compared, using exact, case-sensitive string
                // equality; the first match wins and ends the loop.
                if (item is ComboBoxItem comboBoxItem && comboBoxItem.Content.ToString() == unit)
                {
                    UnitComboBox.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        private void SetSelectedCurrency(string currency)
        {
            // Проходимо по елементам ComboBox і знаходимо той, що відповідає переданому значенню Currency
            foreach (var item in CurrencyComboBox.Items)
            {
                if (item is ComboBoxItem comboBoxItem && comboBoxItem.Content.ToString() == currency)
                {
                    CurrencyComboBox.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on every change of the Ukrainian text, so each keystroke starts its own request
        /// with a fresh Translator. The check box is read at the moment of the change.
        /// </summary>
        private async void DescriptionUATextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationUAToENCheckBox.IsChecked == true)
            {
                var translator = new Translator();
                var sourceText = DescriptionUATextBox.Text;
                // Requests an English translation of the text as it was when this change fired.
                var translation = await translator.TranslateTextAsync(sourceText, "en");
                // A reply for text that has changed since is dropped; the newer request fills the box.
                if (DescriptionUATextBox.Text != sourceText) return;
                // Detaching stops the English write from firing the English-to-Ukrainian handler,
                // which would translate back and overwrite the text the user is typing. The
                // handler is reattached right after.
                DescriptionENTextBox.TextChanged -= DescriptionENTextBox_TextChanged;
                DescriptionENTextBox.Text = translation;
                DescriptionENTextBox.TextChanged += DescriptionENTextBox_TextChanged;
            }
        }

        /// <summary>
        /// Mirror of the handler above, translating English text into Ukrainian when its own check
        /// box is on.
        /// </summary>
        private async void DescriptionENTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationENToUACheckBox.IsChecked == true)
            {
                var translator = new Translator();
                var sourceText = DescriptionENTextBox.Text;
                var translation = await translator.TranslateTextAsync(sourceText, "uk");
                // Same stale-reply check: if "ab" was typed while the request for "a" was pending,
                // the reply for "a" is dropped here.
                if (DescriptionENTextBox.Text != sourceText) return;
                DescriptionUATextBox.TextChanged -= DescriptionUATextBox_TextChanged;
                DescriptionUATextBox.Text = translation;
                DescriptionUATextBox.TextChanged += DescriptionUATextBox_TextChanged;
            }
        }

        /// <summary>
        /// Gathers and checks the input. Any rejected field shows an error and returns with the
        /// window still open and no event raised.
        /// </summary>
        private async void EditMaterialConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var descriptionUA = DescriptionUATextBox.Text;
                var descriptionEN = DescriptionENTextBox.Text;
                // as gives null when nothing is selected, and ?. then makes the unit null, which
                // the required-field check rejects.
                var selectedUnitComboBoxItem = UnitComboBox.SelectedItem as ComboBoxItem;
                var selectedUnit = selectedUnitComboBoxItem?.Content.ToString();
                var selectedCurrencyComboBoxItem = CurrencyComboBox.SelectedItem as ComboBoxItem;
                var selectedCurrency = selectedCurrencyComboBoxItem?.Content.ToString();
                // An indeterminate check box (null) counts as false.
                bool cpv = CPVCheckBox.IsChecked == true;

                // Only the Ukrainian description, unit and currency are required; the English
                // description may be empty.
                if (string.IsNullOrEmpty(descriptionUA) ||
                    string.IsNullOrEmpty(selectedUnit) ||
                    string.IsNullOrEmpty(selectedCurrency))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Будь ласка, заповніть всі обов'язкові поля.",
                        "Please fill in all required fields.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // A new object is built instead of changing the original. Any property not set
                // below stays at its default, so clearing a box removes that value instead of
                // keeping the old one. The copied ids keep the edited record's identity.
                var newItem = new ClassifierMaterialElements
                {
                    DescriptionUA = descriptionUA,
                    DescriptionEN = descriptionEN,
                    Origin = cpv,
                    Unit = selectedUnit,
                    Currency = selectedCurrency,
                    ParentElementId = _selectedItem.ParentElementId,
                    _id = _selectedItem._id,
                };

                // Pattern for each decimal field: a parsed value is stored, a non-empty unparsable
                // box stops with an error, and an empty box leaves the default. Example: "1,5"
                // becomes "1.5" and parses to 1.5, while a box holding only spaces is not empty,
                // fails to parse and is rejected. Fields are checked in the order written here, so
                // the first bad one is reported.
                if (double.TryParse(ValidNamber(PriceTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double price))
                {
                    newItem.Price = price;
                }
                else if (!string.IsNullOrEmpty(PriceTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для ціни. Будь ласка, введіть правильне число.",
                        "Invalid input for Price. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // Whole-number fields are parsed with the current culture and no comma swap, so
                // "2.5" or "2,5" is rejected with an error rather than rounded.
                if (int.TryParse(LengthTextBox.Text, out int length))
                {
                    newItem.Length = length;
                }
                else if (!string.IsNullOrEmpty(LengthTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для довжини. Будь ласка, введіть правильне число.",
                        "Invalid input for Length. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (int.TryParse(WidthTextBox.Text, out int width))
                {
                    newItem.Width = width;
                }
                else if (!string.IsNullOrEmpty(WidthTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для ширини. Будь ласка, введіть правильне число.",
                        "Invalid input for Width. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (int.TryParse(HeightTextBox.Text, out int height))
                {
                    newItem.Height = height;
                }
                else if (!string.IsNullOrEmpty(HeightTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для висоти. Будь ласка, введіть правильне число.",
                        "Invalid input for Height. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // Perimeter is also a whole number, unlike area, weight and the other decimal
                // fields below.
                if (int.TryParse(PerimeterTextBox.Text, out int perimeter))
                {
                    newItem.Perimeter = perimeter;
                }
                else if (!string.IsNullOrEmpty(PerimeterTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для периметру. Будь ласка, введіть правильне число.",
                        "Invalid input for Perimeter. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // Area and the fields after it use the decimal pattern again, with commas accepted
                // as decimal separators.
                if (double.TryParse(ValidNamber(AreaTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double area))
                {
                    newItem.Area = area;
                }
                else if (!string.IsNullOrEmpty(AreaTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для площі. Будь ласка, введіть правильне число.",
                        "Invalid input for Area. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(WeightTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double weightElement))
                {
                    newItem.WeightElement = weightElement;
                }
                else if (!string.IsNullOrEmpty(WeightTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для ваги. Будь ласка, введіть правильне число.",
                        "Invalid input for Weight. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(DensityTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double density))
                {
                    newItem.Density = density;
                }
                else if (!string.IsNullOrEmpty(DensityTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для щільності. Будь ласка, введіть правильне число.",
                        "Invalid input for Density. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(VolumeTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double volume))
                {
                    newItem.Volume = volume;
                }
                else if (!string.IsNullOrEmpty(VolumeTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для об'єму. Будь ласка, введіть правильне число.",
                        "Invalid input for Volume. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // These are checked in a different order than the form fills them, which only
                // affects which error appears first when several fields are wrong.
                if (double.TryParse(ValidNamber(ConsumptionPerM2TextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM2))
                {
                    newItem.ConsumptionPer1m2 = consumptionPerM2;
                }
                else if (!string.IsNullOrEmpty(ConsumptionPerM2TextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для споживання на 1м². Будь ласка, введіть правильне число.",
                        "Invalid input for Consumption per 1m2. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(ConsumptionPerM3TextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM3))
                {
                    newItem.ConsumptionPer1m3 = consumptionPerM3;
                }
                else if (!string.IsNullOrEmpty(ConsumptionPerM3TextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для споживання на 1м³. Будь ласка, введіть правильне число.",
                        "Invalid input for Consumption per 1m3. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // The write-off coefficient box feeds WriteOffCoefficient, though its control is
                // named for consumption.
                if (double.TryParse(ValidNamber(ConsumptionCoefficientTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double consumptionCoefficient))
                {
                    newItem.WriteOffCoefficient = consumptionCoefficient;
                }
                else if (!string.IsNullOrEmpty(ConsumptionCoefficientTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для коефіцієнта списання. Будь ласка, введіть правильне число.",
                        "Invalid input for Write-Off Coefficient. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(ConsumptionPerMTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerM))
                {
                    newItem.ConsumptionPer1m = consumptionPerM;
                }
                else if (!string.IsNullOrEmpty(ConsumptionPerMTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для споживання на 1м. Будь ласка, введіть правильне число.",
                        "Invalid input for Consumption per 1m. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                if (double.TryParse(ValidNamber(ConsumptionPerTTextBox.Text), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double consumptionPerT))
                {
                    newItem.ConsumptionPer1t = consumptionPerT;
                }
                else if (!string.IsNullOrEmpty(ConsumptionPerTTextBox.Text))
                {
                    string text = LanguageManager.GetMessageByLanguage(
                        "Недійсний ввід для споживання на 1т. Будь ласка, введіть правильне число.",
                        "Invalid input for Consumption per 1t. Please enter a valid number.");
                    DialogManager.ShowErrorMessage(this, text);
                    return;
                }

                // An empty box leaves the property at its default instead of storing an empty
                // string.
                if (!string.IsNullOrEmpty(CustomCodeTextBox.Text))
                {
                    newItem.OwnerBarcode = CustomCodeTextBox.Text;
                }
                if (!string.IsNullOrEmpty(CommentTextBox.Text))
                {
                    newItem.Comment = CommentTextBox.Text;
                }
                if (!string.IsNullOrEmpty(UrlTextBox.Text))
                {
                    newItem.Url = UrlTextBox.Text;
                }

                // Code is treated like the other text fields: it is only set when the box is not
                // empty.
                if (!string.IsNullOrEmpty(CodeTextBox.Text))
                {
                    newItem.Code = CodeTextBox.Text;
                }

                // The event fires before Close. If a subscriber throws, the catch below reports it
                // and the window stays open; with no subscribers the window still closes.
                MaterialEdited?.Invoke(this, newItem);
                Close();
            }
            catch (Exception ex)
            {
                // Catches anything thrown above, including from MaterialEdited subscribers, and
                // shows its message after a translated heading.
                string text = LanguageManager.GetMessageByLanguage(
                    "Сталася непередбачена помилка:",
                    "An unexpected error occurred:");
                DialogManager.ShowInfoMessage(this, $"{text}\n {ex.Message}");
            }
        }

        private string ValidNamber(string namber)
        {
            // Only replaces commas with dots, so decimal commas can be parsed with
            // InvariantCulture. Example: "12,5" becomes "12.5"; a grouped value such as "1,234.5"
            // becomes "1.234.5" and is rejected.
            return namber.Replace(',', '.');
        }

        private void EditMaterialCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without raising MaterialEdited, so all edits are discarded.
            Close();
        }
    }
}
