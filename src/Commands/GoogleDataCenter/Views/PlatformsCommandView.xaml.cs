/*
 * A WPF window lists Revit material rows in a grid that can be filtered, totalled, used to select
 * elements and exported to Excel. It keeps the full list and a filtered list. Each combo-box
 * choice narrows the current filtered list further, and an empty choice restores the full list.
 * After every change, UpdateGridItemsSource re-sorts the grid, recomputes cost, weight and count,
 * and rebuilds every combo from the remaining rows. Id buttons select and zoom to the element in
 * the active document. Export writes the grid's columns for the filtered rows to an .xlsx file
 * through EPPlus, reading each cell value by reflection from the column's bound property name.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.GoogleDataCenter.Models;
using BrataVan.Models;
using BrataVan.Utils;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Commands.GoogleDataCenter.Views
{
    public partial class PlatformsCommandView : Window
    {
        /// <summary>
        /// The full list from the constructor; it is only read and is the target of every reset.
        /// </summary>
        public List<ModelRevitElementWithGroups> allElements;
        /// <summary>
        /// Filters replace this with new lists from Where(...).ToList(), so allElements itself is
        /// never changed.
        /// </summary>
        public List<ModelRevitElementWithGroups> filteredElements;
        private ModelElementJson classifier;
        /// <summary>
        /// Used for the window's binding and as the default export file name.
        /// </summary>
        public string WindowTitle { get; set; }

        public PlatformsCommandView(List<ModelRevitElementWithGroups> elements)
        {
            InitializeComponent();

            allElements = elements;
            // Both fields share one list until the first filter is applied.
            filteredElements = allElements;
            UpdateGridItemsSource();

            string title = "LIST OF MATERIALAS     ";
            // The project name is the document's file name without ".rvt", e.g. "Tower A.rvt"
            // gives "Tower A".
            string projectName = System.IO.Path.GetFileName(RevitManager.Document.PathName).Replace(".rvt", "");
            string date = DateTime.Now.ToString("yyyy-MM-dd");

            string windowTitle = title + projectName + "     " + date;
            // Every space, including the five-space separators, becomes an underscore, so the
            // default export file name has no spaces.
            windowTitle = windowTitle.Replace(" ", "_");

            WindowTitle = windowTitle;

            // WindowTitle raises no change notification, so it is set before DataContext for
            // bindings to read the final value.
            DataContext = this;
        }

        private void UpdateGridItemsSource()
        {
            // Rows are ordered by level text, then Id, then Revit element id. A null Element gives
            // a null key, which sorts before real ids among ties.
            grid.ItemsSource = filteredElements
               .OrderBy(c => c.Level)
               .ThenBy(c => c.Id)
               .ThenBy(c => c.Element?.Id.IntegerValue)
               .ToList();

            decimal total = CalculateTotalCost();
            // N2 uses the current culture, e.g. 12345.6 shows as "12,345.60" in en-US.
            txtTotalCost.Text = total.ToString("N2") + " UAH";

            decimal totalWeight = CalculateTotalWeight();
            txtTotalWeight.Text = totalWeight.ToString("N2") + " kg.";

            decimal totalElement = CalculateTotalElements();
            // The count also uses N2, so 12 rows show as "12.00 pcs.".
            txtTotalElement.Text = totalElement.ToString("N2") + " pcs.";

            // Combos are rebuilt last, so they offer only values present in the rows just shown.
            UpdateFilterComboBoxes();
        }

        /// <summary>
        /// Each filter is applied to the already filtered rows, so choices in different combos
        /// combine. For example, Level "L1" then Category "Walls" leaves only walls on L1. Picking
        /// the empty entry in any combo drops every filter, not just that combo's.
        /// </summary>
        private void Filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // A null selection (set by reset, or when ItemsSource is replaced) is no choice, so it
            // changes no filter.
            var filterText = comboBox.SelectedItem as string;
            if (filterText == null) return;

            // The branch is chosen by the combo's XAML name. A combo with any other name changes
            // nothing and only refreshes.
            if (comboBox.Name == "cmbLevelFilter")
            {
                // Matching is exact, case-sensitive string equality.
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Level == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbPhaseFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Phase == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbCategoryFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Category == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbNameFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Name == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbParentGroupFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.PerentGroup == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbSubGroupFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.SubGroup == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbCodeFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Code == filterText).ToList() : allElements;
            }
            else if (comboBox.Name == "cmbDescriptionFilter")
            {
                filteredElements = filterText != "" ? filteredElements.Where(element => element.Description == filterText).ToList() : allElements;
            }

            UpdateGridItemsSource();
        }

        /// <summary>
        /// For each column, the distinct values of the filtered rows are sorted and an empty string
        /// is put at index 0. Selecting that entry means "no filter" to Filter_SelectionChanged.
        /// </summary>
        private void UpdateFilterComboBoxes()
        {
            var distinctLevels = filteredElements.Select(element => element.Level).Distinct().ToList();
            distinctLevels = distinctLevels.OrderBy(level => level).ToList();
            distinctLevels.Insert(0, "");
            cmbLevelFilter.ItemsSource = distinctLevels;

            var distinctPhases = filteredElements.Select(element => element.Phase).Distinct().ToList();
            distinctPhases = distinctPhases.OrderBy(phase => phase).ToList();
            distinctPhases.Insert(0, "");
            cmbPhaseFilter.ItemsSource = distinctPhases;

            var distinctCategories = filteredElements.Select(element => element.Category).Distinct().ToList();
            distinctCategories = distinctCategories.OrderBy(c => c).ToList();
            distinctCategories.Insert(0, "");
            cmbCategoryFilter.ItemsSource = distinctCategories;

            var distinctNames = filteredElements.Select(element => element.Name).Distinct().ToList();
            distinctNames = distinctNames.OrderBy(name => name).ToList();
            distinctNames.Insert(0, "");
            cmbNameFilter.ItemsSource = distinctNames;

            var distinctParentGroup = filteredElements.Select(element => element.PerentGroup).Distinct().ToList();
            distinctParentGroup = distinctParentGroup.OrderBy(group => group).ToList();
            distinctParentGroup.Insert(0, "");
            cmbParentGroupFilter.ItemsSource = distinctParentGroup;

            var distinctSubGroup = filteredElements.Select(element => element.SubGroup).Distinct().ToList();
            distinctSubGroup = distinctSubGroup.OrderBy(group => group).ToList();
            distinctSubGroup.Insert(0, "");
            cmbSubGroupFilter.ItemsSource = distinctSubGroup;

            var distinctCode = filteredElements.Select(element => element.Code).Distinct().ToList();
            distinctCode = distinctCode.OrderBy(code => code).ToList();
            distinctCode.Insert(0, "");
            cmbCodeFilter.ItemsSource = distinctCode;

            var distinctDescription = filteredElements.Select(element => element.Description).Distinct().ToList();
            distinctDescription = distinctDescription.OrderBy(description => description).ToList();
            distinctDescription.Insert(0, "");
            cmbDescriptionFilter.ItemsSource = distinctDescription;
        }

        /// <summary>
        /// Clearing each selection raises SelectionChanged with null, which the handler ignores.
        /// The reset therefore happens through the assignment below, followed by one refresh.
        /// </summary>
        private void ResetFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            cmbLevelFilter.SelectedItem = null;
            cmbPhaseFilter.SelectedItem = null;
            cmbCategoryFilter.SelectedItem = null;
            cmbNameFilter.SelectedItem = null;
            cmbParentGroupFilter.SelectedItem = null;
            cmbSubGroupFilter.SelectedItem = null;
            cmbCodeFilter.SelectedItem = null;
            cmbDescriptionFilter.SelectedItem = null;
            filteredElements = allElements;
            UpdateGridItemsSource();
        }

        /// <summary>
        /// Converting a double to decimal throws OverflowException if the sum is NaN, infinite or
        /// out of decimal range.
        /// </summary>
        private decimal CalculateTotalCost()
        {
            return (decimal)filteredElements.Sum(element => element.Cost);
        }
        private decimal CalculateTotalWeight()
        {
            return (decimal)filteredElements.Sum(element => element.VolumePerUnit);
        }
        private decimal CalculateTotalElements()
        {
            // The row count is returned as decimal only for the shared N2 display format.
            return Convert.ToDecimal(filteredElements.Count());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Id_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var content = button.Content;

            int elementIdInt;
            // If parsing fails, elementIdInt stays 0, so non-numeric content and an id of 0 both do
            // nothing.
            int.TryParse(content?.ToString(), out elementIdInt);
            if (elementIdInt != 0)
            {
                // GetElement returns null when the document has no element with this id, so a
                // stale id selects nothing.
                var element = RevitManager.Document.GetElement(new ElementId(elementIdInt));
                if (element != null)
                {
                    List<ElementId> ids = new List<ElementId>();
                    ids.Add(new ElementId(elementIdInt));
                    // The selection is replaced by this single element, then ShowElements brings
                    // it into view.
                    RevitManager.UIDocument.Selection.SetElementIds(ids);
                    RevitManager.UIDocument.ShowElements(ids);
                }
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel Files|*.xlsx";
            saveFileDialog.DefaultExt = ".xlsx";
            saveFileDialog.Title = "Export to Excel";
            saveFileDialog.FileName = this.WindowTitle + ".xlsx";

            if (saveFileDialog.ShowDialog() == true)
            {
                // FileMode.Create overwrites an existing file. If the file is held open elsewhere,
                // the stream constructor throws an IOException out of this handler.
                using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                using (ExcelPackage package = new ExcelPackage(stream))
                {
                    // Row 1 holds the bold headers and data starts at row 2. Rows follow
                    // filteredElements' own order, not the sorted order shown in the grid.
                    var worksheet = package.Workbook.Worksheets.Add("Data");
                    for (int colIndex = 0; colIndex < grid.Columns.Count; colIndex++)
                    {
                        // A header that is not a string is written as an empty cell.
                        worksheet.Cells[1, colIndex + 1].Value = grid.Columns[colIndex].Header as string;
                        worksheet.Cells[1, colIndex + 1].Style.Font.Bold = true;
                        // Bound columns name their property in the binding; the Id button column has none.
                        string propertyName = ((grid.Columns[colIndex] as DataGridBoundColumn)?.Binding as System.Windows.Data.Binding)?.Path.Path ?? "Id";
                        // Grid column index 2 fills Excel column 3, and row index 0 fills row 2,
                        // with the value of the property named by the binding path, e.g. "Cost".
                        for (int rowIndex = 0; rowIndex < filteredElements.Count; rowIndex++)
                            worksheet.Cells[rowIndex + 2, colIndex + 1].Value = typeof(ModelRevitElementWithGroups).GetProperty(propertyName).GetValue(filteredElements[rowIndex]);
                    }
                    // Widths are fitted after all cells are filled. Save writes the package to the
                    // stream before both are disposed.
                    worksheet.Cells.AutoFitColumns();
                    package.Save();
                }
            }
        }
    }

}
