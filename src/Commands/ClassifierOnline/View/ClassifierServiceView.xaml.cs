/*
 * Lists service classifier entries with search, column sorting and clipboard copy, and assigns a
 * chosen entry to the elements selected in Revit by writing its id, code and description into the
 * three CPV.Work parameters. The constructor sets the bound title, language, source and button
 * text before making the window its own DataContext. Typing narrows ServiceItemsView and header
 * clicks sort the list's default view. Each row's Assign button checks every selected element and
 * writes to those that pass inside one transaction, then saves the document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrataVan.Commands.ClassifierOnline.Model;
using BrataVan.Models;
using BrataVan.Utils;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.ClassifierOnline.View
{
    /// <summary>
    /// Послуги: UA + EN.
    /// </summary>
    public partial class ClassifierServiceView : Window
    {
        public List<ClassifierServiceItem> ServiceItems { get; set; }  // Список послуг
        private ICollectionView ServiceItemsView;                       // Для фільтрації

        // Тайтл, мова, код тощо
        public string WindowTitle { get; set; }
        public string ClassifierLanguage { get; set; }
        public string SelectedClassifier { get; set; }
        public string MessageForSetParameterButton { get; set; }

        public ClassifierServiceView(List<ClassifierServiceItem> serviceItems)
        {
            InitializeComponent();
            this.ServiceItems = serviceItems;
            // This is the same default view the ListView gets through its ServiceItems binding,
            // so filtering it filters the visible rows.
            ServiceItemsView = CollectionViewSource.GetDefaultView(ServiceItems);

            this.WindowTitle = GetCurentLanguageWindowTitle();
            this.ClassifierLanguage = BrataVan.Properties.Settings.Default.ClassifierLanguage;
            this.SelectedClassifier = BrataVan.Properties.Settings.Default.ClassifierSource;
            this.MessageForSetParameterButton = LanguageManager.GetMessageByLanguage("Призначити", "Assign");
            // Title, language, source and button text are all filled before DataContext is set, so
            // the bindings read them already filled.
            this.DataContext = this;
        }

        private string GetCurentLanguageWindowTitle()
        {
            return LanguageManager.GetMessageByLanguage(
                "Класифікація Eлементів: ПОСЛУГИ",
                "Element Classification: SERVICES");
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A new predicate is assigned on each text change, and the assignment itself refreshes
            // the view, so the list updates as the user types.
            ServiceItemsView.Filter = item =>
            {
                var serviceItem = (ClassifierServiceItem)item;

                // Якщо порожній – виводимо все
                if (string.IsNullOrEmpty(txtSearch.Text))
                    return true;

                // Lower-casing both sides makes matching case-insensitive. For the text "repair
                // roof", an item passes only if "repair" and "roof" are each found in Code or
                // Description. One token missing from both fields hides the item, and empty text
                // or spaces alone shows every item.
                var tokens = txtSearch.Text.ToLower()
                            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var token in tokens)
                {
                    // Якщо 'Code' і 'Description' одразу не містять
                    // шуканого рядка token, повертаємо false
                    if (!serviceItem.Code.ToLower().Contains(token) &&
                        !serviceItem.Description.ToLower().Contains(token))
                    {
                        return false;
                    }
                }

                // Якщо всі токени «знайшлися», виводимо пункт
                return true;
            };
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text shown on the clicked button. A button with no content does nothing
            // and shows no message.
            var text = (sender as Button)?.Content?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
                var message = LanguageManager.GetMessageByLanguage(
                    "Код скопійовано в буфер обміну!",
                    "The code copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, message);
            }
        }

        private void CopyDescription_Click(object sender, RoutedEventArgs e)
        {
            // Description counterpart of CopyCode_Click; the copied value again comes from the
            // button's Content.
            var text = (sender as Button)?.Content?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
                var message = LanguageManager.GetMessageByLanguage(
                    "Опис скопійовано в буфер обміну!",
                    "The description copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, message);
            }
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (sender is GridViewColumnHeader header)
            {
                // Sorting uses the property name stored in the header's Tag and the default view
                // of whatever collection the list is bound to. Clearing first keeps a single sort
                // key, and every click sorts ascending.
                string field = header.Tag as string;
                var view = CollectionViewSource.GetDefaultView(serviceListView.ItemsSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(field, ListSortDirection.Ascending));
            }
        }

        private void ButtonSetParameters_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The row item reaches the handler through the button's inherited DataContext. A
                // sender that is not a Button throws here and lands in the catch below.
                var selectedService = (ClassifierServiceItem)((Button)sender).DataContext;
                ICollection<Autodesk.Revit.DB.ElementId> selectedIdsCollection = RevitManager.UIDocument.Selection.GetElementIds();
                // No selection shows an error and returns before a transaction is started.
                if (selectedIdsCollection == null || selectedIdsCollection.Count == 0)
                {
                    var message = LanguageManager.GetMessageByLanguage(
                        "Виберіть елементи для класифікації",
                        "Select items to classify");
                    DialogManager.ShowErrorMessage(this, message);
                    return;
                }

                List<string> errors = new List<string>();
                using var transaction = new Autodesk.Revit.DB.Transaction(RevitManager.Document, "Classification");
                transaction.Start();
                foreach (var id in selectedIdsCollection)
                {
                    Autodesk.Revit.DB.Element selectedElement = RevitManager.Document.GetElement(id);
                    // Counting errors before the checks lets each element be judged on its own.
                    // Example: with two elements where the first lacks the Id and description
                    // parameters, errors grows by two and that element is skipped, while the
                    // second, which has all three, is written.
                    int errorsBefore = errors.Count;
                    var parameterWorkId = selectedElement.get_Parameter(StaticProjectParameters.cpvWorkIdGUID);
                    if (parameterWorkId == null)
                    {
                        errors.Add(LanguageManager.GetMessageByLanguage(
                            "Параметр \"CPV.Work.Id\" відсутній у елемента.", 
                            "Parameter \"CPV.Work.Id\" is missing in the element."));
                    }
                    var parameterWorkCode = selectedElement.get_Parameter(StaticProjectParameters.cpvWorkCodeGUID);
                    if (parameterWorkCode == null)
                    {
                        errors.Add(LanguageManager.GetMessageByLanguage(
                            "Параметр \"CPV.Work.Code\" відсутній у елемента.", 
                            "Parameter \"CPV.Work.Code\" is missing in the element."));
                    }
                    var parameterWorkDescription = selectedElement.get_Parameter(StaticProjectParameters.cpvWorkDescriptionGUID);
                    if (parameterWorkDescription == null)
                    {
                        errors.Add(LanguageManager.GetMessageByLanguage(
                            "Параметр \"CPV.Work.Description\" відсутній у елемента.", 
                            "Parameter \"CPV.Work.Description\" is missing in the element."));
                    }
                    
                    if (errors.Count == errorsBefore)
                    {
                        // All three values come from the same service entry, so an element
                        // receives either all of them or none.
                        Services.Parameters.GetCpvCode.SetParameterValueTypeAndInstance(selectedElement, StaticProjectParameters.cpvWorkIdGUID, selectedService._id);
                        Services.Parameters.GetCpvCode.SetParameterValueTypeAndInstance(selectedElement, StaticProjectParameters.cpvWorkCodeGUID, selectedService.Code);
                        Services.Parameters.GetCpvCode.SetParameterValueTypeAndInstance(selectedElement, StaticProjectParameters.cpvWorkDescriptionGUID, selectedService.Description);
                    }
                }
                // Commit and Save run whether or not errors occurred, so the elements that were
                // written stay written in the saved file.
                transaction.Commit();
                RevitManager.Document.Save();

                if (errors.Count == 0) 
                {
                    var messageSuccess = LanguageManager.GetMessageByLanguage("Класифікацію присвоєно", "Classification assigned");                    
                    DialogManager.ShowSuccessMessage(this, messageSuccess);
                }
                else
                {
                    // Each missing parameter of each skipped element becomes one line of the error
                    // dialog. The lines do not say which element they belong to.
                    string message = string.Join("\n", errors);
                    DialogManager.ShowErrorMessage(this, message);
                }
            }
            catch (Exception ex)
            {
                // Failures anywhere in the handler, including Revit API errors, appear as a Revit
                // task dialog titled Error.
                Autodesk.Revit.UI.TaskDialog.Show("Error", ex.Message);
            }
        }
    }
}
