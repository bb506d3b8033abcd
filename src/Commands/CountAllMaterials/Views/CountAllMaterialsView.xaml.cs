/*
 * Shows a list of Revit elements and their materials in a WPF window with filter boxes, totals per
 * unit and an Excel export. The caller's list stays whole in allElements, while filteredElements
 * holds the rows currently shown. Each filter change reassigns filteredElements, and
 * UpdateGridItemsSource then redraws the grid and recomputes every total from it. The filter
 * boxes' option lists are built once from the whole list, and Filter_SelectionChanged rebuilds the
 * rows from the boxes' choices. Row buttons copy a code or select the element in the Revit model,
 * and the export passes the shown rows to ExcelExporter.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.CountAllMaterials.Models;
using BrataVan.Utils;
using BrataVan.Utils.Export;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrataVan.Commands.CountAllMaterials.Views
{
    public partial class CountAllMaterialsView : Window
    {
        /// <summary>
        /// The full list handed in by the caller; no member shown here reassigns it, so each filter
        /// can rebuild from it.
        /// </summary>
        private List<ModelRevitElementForMaterial> allElements;
        /// <summary>
        /// The rows the grid, the totals and the export use; it can be the very same list object as
        /// allElements.
        /// </summary>
        private List<ModelRevitElementForMaterial> filteredElements;
        /// <summary>
        /// Appended after the cost total; it must be set before the first UpdateGridItemsSource
        /// call or that text gets no currency.
        /// </summary>
        public string CostCurrencyText { get; set; }
        /// <summary>
        /// Built in the constructor and passed to the Excel export as its title.
        /// </summary>
        public string WindowTitle { get; set; }
        public string SelectedClassifier { get; set; }
        /// <summary>
        /// Sets up the settings-driven texts, the first grid fill and the title, then binds the
        /// window to itself.
        /// </summary>
        public CountAllMaterialsView(List<ModelRevitElementForMaterial> elements)
        {
            InitializeComponent();
            CostCurrencyText = Properties.Settings.Default.UserCurrency;
            allElements = elements;
            filteredElements = allElements;
            // The first call also fills the filter boxes' option lists, because cmbLevelFilter has
            // no ItemsSource yet.
            UpdateGridItemsSource();
            SelectedClassifier = Properties.Settings.Default.ClassifierSource;
            string nameOfPrint = "LIST OF MATERIALAS (PRODUCTS)     ";
            // Removes every ".rvt" in the file name, matching case, so "Tower.rvt" becomes
            // "Tower".
            string nameFile = Path.GetFileName(RevitManager.Document.PathName).Replace(".rvt", "");
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string windowTitle = nameOfPrint + nameFile + "     " + date;
            // Every space becomes an underscore, including the padding between name, file and
            // date, which come out in yyyy-MM-dd form.
            windowTitle = windowTitle.Replace(" ", "_");
            WindowTitle = windowTitle;
            // Bindings read the properties when DataContext is set, and these plain properties
            // raise no change notices, so this assignment comes after all of them are filled.
            DataContext = this;
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.DataContext is ModelRevitElementForMaterial context)
                {
                    // Spaces are stripped from the code before copying, so "12 34 56" goes to the
                    // clipboard as "123456".
                    Clipboard.SetText(context.Code.Replace(" ", ""));
                    // LanguageManager picks the Ukrainian or the English text.
                    string message = LanguageManager.GetMessageByLanguage("Код скопійовано в буфер обміну!", "The code copied to clipboard!");
                    DialogManager.ShowSuccessMessage(this, message);
                }
            }
        }

        /// <summary>
        /// A press on a closed box opens its list, and the press is marked handled so the box's own
        /// mouse handling does not run for it.
        /// </summary>
        private void ComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                if (!comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// The grid gets a fresh sorted copy of filteredElements, and all seven totals are
        /// recomputed from the same rows.
        /// </summary>
        private void UpdateGridItemsSource()
        {
            // Rows sort by level, then by Id, then by Revit element id; rows with no Element give
            // a null key and sort first within their group.
            grid.ItemsSource = filteredElements
             .OrderBy(c => c.Level)
             .ThenBy(c => c.Id)
             .ThenBy(c => c.Element?.Id.IntegerValue)
             .ToList();
            decimal totalCost = CalculateTotalCost();
            // N2 groups thousands and rounds to two places by the current culture, so 12345.678
            // shows as "12,345.68" plus the currency text under en-US.
            txtTotalCost.Text = $"{totalCost.ToString("N2")} {CostCurrencyText}";
            decimal totalItems = CalculateTotalItems();
            txtTotalItems.Text = $"{totalItems.ToString("N0")} pcs.";
            decimal total_t = CalculateTotalT();
            txtTotalT.Text = $"{total_t.ToString("N3")} t";
            decimal total_kg = CalculateTotalKg();
            txtTotalKg.Text = $"{total_kg.ToString("N2")} kg";
            decimal total_m3 = CalculateTotal_m3();
            txtTotal_m3.Text = $"{total_m3.ToString("N3")} m3";
            decimal total_m2 = CalculateTotal_m2();
            txtTotal_m2.Text = $"{total_m2.ToString("N2")} m2";
            decimal total_m = CalculateTotal_m();
            txtTotal_m.Text = $"{total_m.ToString("N2")} m";
            // The option lists are filled once: refilling them would clear every box's choice.
            if (cmbLevelFilter.ItemsSource == null) UpdateFilterComboBoxes();
        }

        /// <summary>
        /// Each branch assigns the new filteredElements, and the final UpdateGridItemsSource call
        /// shows it.
        /// </summary>
        private void Filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // A box cleared by the reset button has no choice, like its empty entry.
            string filterText = comboBox.SelectedItem as string ?? "";

            if (comboBox.Name == "cmbDocumentFilter")
            {
                UpdateGridItemsSource();
                // The document box works on its own: "All Models" restores every row, and any
                // other name narrows the rows already shown.
                filteredElements = filterText == "All Models"
                    ? allElements
                    : filteredElements.Where(element => element.DocumentName == filterText).ToList();
            }
            else if (comboBox.Name == "cmbLevelFilter")
            {
                UpdateGridItemsSource();
                // Each filter narrows the rows of the other boxes' choices, so selections in
                // several boxes combine and a new choice replaces this box's earlier one. The
                // empty entry drops only this box's filter.
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Level == filterText).ToList();
            }
            else if (comboBox.Name == "cmbMarkFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Mark == filterText).ToList();
            }
            else if (comboBox.Name == "cmbCodeFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Code == filterText).ToList();
            }
            else if (comboBox.Name == "cmbCategoryFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Category == filterText).ToList();
            }
            else if (comboBox.Name == "cmbNameFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Name == filterText).ToList();
            }
            else if (comboBox.Name == "cmbDescriptionFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Description == filterText).ToList();
            }
            else if (comboBox.Name == "cmbUnitFilter")
            {
                UpdateGridItemsSource();
                filteredElements = filterText == ""
                    ? FilterByOtherBoxes(comboBox)
                    : FilterByOtherBoxes(comboBox).Where(element => element.Unit == filterText).ToList();
            }
            UpdateGridItemsSource();
        }

        /// <summary>
        /// All rows that match the choice of every filter box but the given one; an empty choice
        /// matches every row.
        /// </summary>
        private List<ModelRevitElementForMaterial> FilterByOtherBoxes(ComboBox changed)
        {
            // Starts from allElements each time, so old results never pile up. For example, with
            // Mark "M1" chosen and Level changed to "L2", this keeps only rows with mark "M1", and
            // the caller then keeps those on level "L2".
            return allElements.Where(element => IsChosen(changed, cmbLevelFilter, element.Level)
                && IsChosen(changed, cmbMarkFilter, element.Mark) && IsChosen(changed, cmbCodeFilter, element.Code)
                && IsChosen(changed, cmbCategoryFilter, element.Category) && IsChosen(changed, cmbNameFilter, element.Name)
                && IsChosen(changed, cmbDescriptionFilter, element.Description) && IsChosen(changed, cmbUnitFilter, element.Unit)).ToList();
        }

        /// <summary>
        /// Returns true when the box is the one just changed, since the caller applies that box's
        /// choice itself. It is also true when the box has no choice or an empty one, or when the
        /// choice equals the row's value.
        /// </summary>
        private static bool IsChosen(ComboBox changed, ComboBox box, string value)
        {
            string choice = box.SelectedItem as string;
            return box == changed || string.IsNullOrEmpty(choice) || choice == value;
        }

        /// <summary>
        /// Each list holds the distinct values of one column over all rows, sorted, with "" placed
        /// first as the entry that drops that box's filter.
        /// </summary>
        private void UpdateFilterComboBoxes()
        {
            // Level  
            List<string> levels = allElements.Select(element => element.Level).Distinct().ToList();
            levels = levels.OrderBy(level => level).ToList();
            levels.Insert(0, "");

            cmbLevelFilter.ItemsSource = levels;

            // Code  
            List<string> code = allElements.Select(element => element.Code).Distinct().ToList();
            code = code.OrderBy(code => code).ToList();
            code.Insert(0, "");
            cmbCodeFilter.ItemsSource = code;

            // Category  
            List<string> categories = allElements.Select(element => element.Category).Distinct().ToList();
            categories = categories.OrderBy(c => c).ToList();
            categories.Insert(0, "");
            cmbCategoryFilter.ItemsSource = categories;

            // Marks  
            List<string> marks = allElements.Select(element => element.Mark).Distinct().ToList();
            marks = marks.OrderBy(mark => mark).ToList();
            marks.Insert(0, "");
            cmbMarkFilter.ItemsSource = marks;

            // Type Names  
            List<string> names = allElements.Select(element => element.Name).Distinct().ToList();
            names = names.OrderBy(name => name).ToList();
            names.Insert(0, "");
            cmbNameFilter.ItemsSource = names;

            // Descriptions  
            List<string> descriptions = allElements.Select(element => element.Description).Distinct().ToList();
            descriptions = descriptions.OrderBy(description => description).ToList();
            descriptions.Insert(0, "");
            cmbDescriptionFilter.ItemsSource = descriptions;

            // Units  
            List<string> units = allElements.Select(element => element.Unit).Distinct().ToList();
            units = units.OrderBy(unit => unit).ToList();
            units.Insert(0, "");
            cmbUnitFilter.ItemsSource = units;
        }
        private decimal CalculateTotalT()
        {
            // Only rows whose Unit is exactly "t" are counted, and their VolumePerUnit values are
            // added up. The other unit totals below work the same way, so a row whose unit matches
            // none of them counts only in cost and item totals.
            return (decimal)filteredElements.Where(element => element.Unit == "t").Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotalKg()
        {
            return (decimal)filteredElements.Where(element => element.Unit == "kg").Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotal_m3()
        {
            return (decimal)filteredElements.Where(element => element.Unit == "m3").Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotal_m2()
        {
            return (decimal)filteredElements.Where(element => element.Unit == "m2").Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotal_m()
        {
            return (decimal)filteredElements.Where(element => element.Unit == "m").Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotalCost()
        {
            // Cost is summed over every shown row, whatever its unit.
            return (decimal)filteredElements.Sum(element => element.Cost);
        }
        private decimal CalculateTotalItems()
        {
            // The number of shown rows, which the grid shows with N0 and "pcs."
            return Convert.ToDecimal(filteredElements.Count());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        // Event handler to highlight selected blocks in the 3D view
        [Obsolete]
        private void Id_Click(object sender, RoutedEventArgs e)
        {
            // Get the selected element from the DataGrid
            if (int.TryParse((sender as Button)?.Content?.ToString(), out int elId))
            {
                // Find the element with the corresponding ElementId
                if (RevitManager.Document.GetElement(new ElementId(elId)) != null)
                {
                    // Highlight the element using Revit API
                    List<ElementId> elementIds = new List<ElementId> { new ElementId(elId) };
                    // The selection is replaced by this one element, then ShowElements brings it
                    // into view in Revit.
                    RevitManager.UIDocument.Selection.SetElementIds(elementIds);
                    RevitManager.UIDocument.ShowElements(elementIds);
                }
                else
                {
                  // Reached when the id in the button parses but the document no longer has that
                  // element; text that does not parse as an integer does nothing.
                  MessageBox.Show(LanguageManager.GetMessageByLanguage($"Елемент з Id {elId} було видалено",
                        $"The element with Id {elId} has been deleted."));
                }
            }
        }
        // Event handler for when the reset filters button is clicked
        private void ResetFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset selected items in the comboboxes
            cmbLevelFilter.SelectedItem = null;
            // Clearing a box that had a choice raises SelectionChanged, so Filter_SelectionChanged
            // recomputes the rows after each of these lines until the assignment below replaces
            // them.
            cmbCategoryFilter.SelectedItem = null;
            cmbMarkFilter.SelectedItem = null;
            cmbNameFilter.SelectedItem = null;
            cmbCodeFilter.SelectedItem = null;
            cmbDescriptionFilter.SelectedItem = null;
            cmbUnitFilter.SelectedItem = null;
            // Reset filtered elements to all elements
            filteredElements = allElements;
            // The grid and totals are refreshed from the whole element list.
            UpdateGridItemsSource();
        }

        // Event handler for exporting data to Excel when the export button is clicked
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create an instance of the ExcelExporter class and export data to Excel
                ExcelExporter exp = new ExcelExporter();
                // The shown rows, the grid and the built title go to the exporter. Any exception
                // is caught below and shown as a message, and the window stays open.
                exp.ExportToExcelMaterials(filteredElements, grid, WindowTitle);
            }
            catch (Exception ex)
            {
                // Display an error message if an exception occurs during export
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
