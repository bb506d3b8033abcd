using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Commands.ClassifierWork.Model;
using BrataVan.Services.Google;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.ClassifierWork.View
{
    public partial class EditServiceWindow : Window
    {
        /// <summary>
        /// The entry given by the caller; it is read here but never changed.
        /// </summary>
        private readonly ClassifierWorkElements _selectedItem;

        /// <summary>
        /// Receives the edited copy built on confirm, with the _id and ParentElementId of the
        /// entry it replaces.
        /// </summary>
        public event EventHandler<ClassifierWorkElements> ServiceEdited;

        public EditServiceWindow(ClassifierWorkElements selectedItem)
        {
            InitializeComponent();
            _selectedItem = selectedItem;
            DescriptionUATextBox.Text = _selectedItem.DescriptionUA;
            DescriptionENTextBox.Text = _selectedItem.DescriptionEN;

            // A stored zero is shown as an empty box, as in EditMaterialWindow.
            if (_selectedItem.Price != 0)
                PriceTextBox.Text = _selectedItem.Price.ToString();
            CustomCodeTextBox.Text = _selectedItem.OwnerBarcode;
            CommentTextBox.Text = _selectedItem.Comment;
            CodeTextBox.Text = _selectedItem.Code;
            UrlTextBox.Text = _selectedItem.Url;
            CRVCheckBox.IsChecked = _selectedItem.Origin;

            SelectItemByText(UnitComboBox, _selectedItem.Unit);
            SelectItemByText(CurrenceComboBox, _selectedItem.Currency);
        }

        /// <summary>
        /// Selects the item whose text equals the stored value; an unknown value leaves the box
        /// with no selection, so the user must pick one before confirming.
        /// </summary>
        private void SelectItemByText(ComboBox comboBox, string value)
        {
            foreach (var item in comboBox.Items)
            {
                if (item is ComboBoxItem comboBoxItem && comboBoxItem.Content.ToString() == value)
                {
                    comboBox.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        private async void DescriptionUATextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationUAToENCheckBox.IsChecked == true)
            {
                Translator translatorUkToEn = new();
                var sourceText = DescriptionUATextBox.Text;
                var translatedText = await translatorUkToEn.TranslateTextAsync(sourceText, "en");
                // A reply for text that has changed since is dropped; the newer request fills the box.
                if (DescriptionUATextBox.Text != sourceText) return;

                // Unhooked while writing so the other box does not translate back.
                DescriptionENTextBox.TextChanged -= DescriptionENTextBox_TextChanged;
                DescriptionENTextBox.Text = translatedText;
                DescriptionENTextBox.TextChanged += DescriptionENTextBox_TextChanged;
            }
        }

        private async void DescriptionENTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EnableTranslationENToUACheckBox.IsChecked == true)
            {
                Translator translatorEnToUk = new();
                var sourceText = DescriptionENTextBox.Text;
                var translatedText = await translatorEnToUk.TranslateTextAsync(sourceText, "uk");
                if (DescriptionENTextBox.Text != sourceText) return;

                DescriptionUATextBox.TextChanged -= DescriptionUATextBox_TextChanged;
                DescriptionUATextBox.Text = translatedText;
                DescriptionUATextBox.TextChanged += DescriptionUATextBox_TextChanged;
            }
        }

        /// <summary>
        /// Validates the input like EditMaterialWindow, builds a new entry in place of the selected
        /// one, raises ServiceEdited, then closes; any failed check leaves the window open.
        /// </summary>
        private void EditServiceConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            string descriptionUA = DescriptionUATextBox.Text;
            string currence = (CurrenceComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();
            string unit = (UnitComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();

            if (string.IsNullOrEmpty(descriptionUA) || string.IsNullOrEmpty(currence) || string.IsNullOrEmpty(unit))
            {
                string errorMessage = LanguageManager.GetMessageByLanguage(
                    "Будь ласка, заповніть всі обов'язкові поля.", "Please fill in all required fields.");

                DialogManager.ShowErrorMessage(this, errorMessage);
                return;
            }

            ClassifierWorkElements editedItem = new()
            {
                DescriptionUA = descriptionUA,
                DescriptionEN = DescriptionENTextBox.Text,
                Origin = CRVCheckBox.IsChecked ?? false,
                Unit = unit,
                Currency = currence,
                ParentElementId = _selectedItem.ParentElementId,
                _id = _selectedItem._id
            };

            if (double.TryParse(PriceTextBox.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture,
                out double price))
            {
                editedItem.Price = price;
            }
            else if (!string.IsNullOrEmpty(PriceTextBox.Text))
            {
                string errorMessage = LanguageManager.GetMessageByLanguage(
                    "Недійсний ввід для ціни. Будь ласка, введіть правильне число.",
                    "Invalid input for Price. Please enter a valid number.");

                DialogManager.ShowErrorMessage(this, errorMessage);
                return;
            }

            // Empty boxes are not copied, so those properties keep their defaults.
            if (!string.IsNullOrEmpty(CustomCodeTextBox.Text))
                editedItem.OwnerBarcode = CustomCodeTextBox.Text;

            if (!string.IsNullOrEmpty(CommentTextBox.Text))
                editedItem.Comment = CommentTextBox.Text;

            if (!string.IsNullOrEmpty(UrlTextBox.Text))
                editedItem.Url = UrlTextBox.Text;

            if (!string.IsNullOrEmpty(CodeTextBox.Text))
                editedItem.Code = CodeTextBox.Text;

            ServiceEdited?.Invoke(this, editedItem);
            Close();
        }

        /// <summary>
        /// Closes without raising ServiceEdited, so the caller sees no change.
        /// </summary>
        private void EditServiceCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
