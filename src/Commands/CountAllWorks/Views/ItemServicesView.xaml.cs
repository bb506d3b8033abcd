/*
 * Shows a window that lists service rows built from Revit elements. It offers per-column filter
 * boxes, running totals, copying a code to the clipboard, selecting an element in the model by its
 * Id, and an Excel export. The constructor keeps the full list in allElements and points
 * filteredElements at that same list. Each filter change rebuilds filteredElements and then calls
 * UpdateGridItemsSource, which re-sorts the grid, recomputes every total from filteredElements
 * and, on its first call, fills the filter boxes from allElements. The export and the totals both
 * read filteredElements, so they cover the rows the grid shows.
 */
using Autodesk.Revit.UI;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Utils;
using BrataVan.Utils.Export;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Input;

namespace BrataVan.Commands.CountAllWorks.Views
{
    public partial class ItemServicesView : Window
    {
        /// <summary>
        /// The full row set. FilterByOtherBoxes, the reset button and the All Models choice all
        /// start again from this list.
        /// </summary>
        private List<ModelRevitElementForService> allElements;
        /// <summary>
        /// Rows now shown. It starts as the same list object as allElements, and the code only ever
        /// replaces it, never changes it in place.
        /// </summary>
        private List<ModelRevitElementForService> filteredElements;

        public string CurrencyText { get; set; }
        public string WindowTitle { get; set; }

        public ItemServicesView(List<ModelRevitElementForService> elements)
        {
            InitializeComponent();

            // Read before the first UpdateGridItemsSource call, which appends it to the cost
            // total.
            CurrencyText = Properties.Settings.Default.UserCurrency;

            allElements = elements;
            // Both fields point to one list at start, so the grid first shows every row.
            filteredElements = allElements;
            UpdateGridItemsSource();
            string tittle = "LIST OF SERVICES     ";
            // GetFileName keeps only the file name of the document path, and the .rvt extension is
            // then removed; for example, a path ending in Tower.rvt gives Tower.
            string doc = System.IO.Path.GetFileName(RevitManager.Document.PathName).Replace(".rvt", "");
            // For a document Tower this gives LIST_OF_SERVICES_____Tower_____ followed by the date
            // as yyyy-MM-dd, because every space, including any inside the file name, becomes an
            // underscore.
            WindowTitle = (tittle + doc + "     " + DateTime.Now.ToString("yyyy-MM-dd")).Replace(" ", "_");
            // Assigned last, after CurrencyText and WindowTitle hold their values, so bindings to
            // them read the final strings when the data context is set.
            DataContext = this;
        }

        //Открытие ComboBox по нажатию по поля ввода
        private void ComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the drop-down on a click into the box; when it is already open, nothing
            // changes.
            if (sender is ComboBox comboBox && !comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = true;
            }
            // Marking the event handled keeps the box's own mouse-down handling from running after
            // this one.
            e.Handled = true; // Помечаем событие как обработанное
        }

        //Копирование кода
        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // The code text is taken from the button's content.
                Clipboard.SetText(button.Content.ToString());
                // Passes the message in two languages; LanguageManager returns one of them.
                string copyToClipboardText = LanguageManager.GetMessageByLanguage("Код скопійовано в буфер обміну!", "The code copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, copyToClipboardText);

            }
        }

        /// <summary>
        /// This is called after every filter change. It re-sorts the grid and recomputes every total
        /// from filteredElements; the filter lists are filled on the first call only.
        /// </summary>
        private void UpdateGridItemsSource()
        {
            // Rows are ordered by level, then by the row's own Id, then by Revit element id. Rows
            // with no element get a null id, which sorts first in ascending order.
            grid.ItemsSource = filteredElements
               .OrderBy(c => c.Level)
               .ThenBy(c => c.Id)
               .ThenBy(c => c.Element?.Id.IntegerValue)
               .ToList();

            // Cost and row count cover every filtered row. Each quantity total below covers only
            // rows of its own unit, so a row with some other unit adds to none of them.
            decimal totalCost = CalculateTotalCost();
            txtTotalCost.Text = totalCost.ToString("N2") + " " + CurrencyText;

            decimal totalItems = CalculateTotalItems();
            // N0 shows no decimals, while N3 and N2 below give three and two; all use the current
            // culture's separators.
            txtTotalItems.Text = totalItems.ToString("N0") + " pcs.";

            decimal totalT = CalculateTotalT();
            txtTotalT.Text = totalT.ToString("N3") + " t";

            decimal totalKg = CalculateTotalKg();
            txtTotalKg.Text = totalKg.ToString("N2") + " kg";

            decimal total_m3 = CalculateTotal_m3();
            txtTotal_m3.Text = total_m3.ToString("N3") + " m3";

            decimal total_m2 = CalculateTotal_m2();
            txtTotal_m2.Text = total_m2.ToString("N2") + " m2";

            decimal total_m = CalculateTotal_m();
            txtTotal_m.Text = total_m.ToString("N2") + " m";

            // The filter lists come from allElements, so their choices never shrink as filters
            // narrow the rows. They are filled once: refilling them would clear every box's choice.
            if (cmbLevelFilter.ItemsSource == null) UpdateFilterComboBoxes();
        }

        /// <summary>
        /// Filters stack. Each non-empty choice narrows the rows of the other boxes' choices, so a
        /// new value in one box replaces its earlier one. An empty choice drops only that box's
        /// filter.
        /// </summary>
        private void Filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For any sender that is not a ComboBox this is null, so no branch below matches, but
            // the grid is still refreshed at the end.
            ComboBox comboBox = sender as ComboBox;
            // A box cleared by the reset button has no choice, like its empty entry.
            string filterText = comboBox?.SelectedItem as string ?? "";

            // Фильтрация по выбранному фильтру
            if (comboBox?.Name == "cmbDocumentFilter")
            {
                // Фильтрация по Документу
                if (filterText != "All Models")
                {
                    // Narrows the current filteredElements rather than allElements, so whatever
                    // the other boxes left stays applied.
                    filteredElements = filteredElements.Where(element => element.DocumentName == filterText).ToList();
                }
                else
                {
                    // All Models goes back to every row, whatever the other boxes hold.
                    filteredElements = allElements;
                }
            }

            if (comboBox?.Name == "cmbLevelFilter")
            {
                // Фильтрация по Levels
                if (filterText != "")
                {
                    // For example, with L2 chosen here and Beam in the category box, the rows are
                    // those in allElements whose category is Beam and whose level is L2.
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Level == filterText).ToList();
                }
                else
                {
                    // The empty choice keeps only the other boxes' filters.
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbMarkFilter")
            {
                // Фильтрация по Mark
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Mark == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbCodeFilter")
            {
                // Фильтрация по Code
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Code == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbCategoryFilter")
            {
                // Фильтрация по Category
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Category == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbNameFilter")
            {
                // Фильтрация по Name
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Name == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbDescriptionFilter")
            {
                // Фильтрация по Description
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Description == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }

            if (comboBox?.Name == "cmbUnitFilter")
            {
                // Refreshes the grid and totals with the rows as they were before this change; the
                // refresh at the end of the method then shows the new rows.
                UpdateGridItemsSource();
                if (filterText != "")
                {
                    filteredElements = FilterByOtherBoxes(comboBox).Where(element => element.Unit == filterText).ToList();
                }
                else
                {
                    filteredElements = FilterByOtherBoxes(comboBox);
                }
            }          

            // Отображение отфильтрованных элементов
            UpdateGridItemsSource();
        }

        /// <summary>
        /// All rows that match the choice of every filter box but the given one; an empty choice
        /// matches every row.
        /// </summary>
        private List<ModelRevitElementForService> FilterByOtherBoxes(ComboBox changed)
        {
            // Starts from allElements each time. The document box is not checked here, so its
            // choice does not narrow these rows.
            return allElements.Where(element => IsChosen(changed, cmbLevelFilter, element.Level)
                && IsChosen(changed, cmbMarkFilter, element.Mark) && IsChosen(changed, cmbCodeFilter, element.Code)
                && IsChosen(changed, cmbCategoryFilter, element.Category) && IsChosen(changed, cmbNameFilter, element.Name)
                && IsChosen(changed, cmbDescriptionFilter, element.Description) && IsChosen(changed, cmbUnitFilter, element.Unit)).ToList();
        }

        /// <summary>
        /// True when this box is the one being changed (the caller applies its choice), when it has
        /// no choice or its empty entry, or when its choice equals the row's value. For example, a
        /// box holding L1 rejects a row on L2.
        /// </summary>
        private static bool IsChosen(ComboBox changed, ComboBox box, string value)
        {
            string choice = box.SelectedItem as string;
            return box == changed || string.IsNullOrEmpty(choice) || choice == value;
        }

        /// <summary>
        /// Each list holds the distinct values from allElements, sorted by the default string
        /// comparer, with an empty entry put first so a box can be set back to no filter. For
        /// example, levels L2, L1, L2 give "", L1, L2.
        /// </summary>
        private void UpdateFilterComboBoxes()
        {
            var levels = allElements.Select(element => element.Level).Distinct().ToList();
            levels = levels.OrderBy(level => level).ToList();
            levels.Insert(0, "");
            cmbLevelFilter.ItemsSource = levels;

            var code = allElements.Select(element => element.Code).Distinct().ToList();
            code = code.OrderBy(code => code).ToList();
            code.Insert(0, "");
            cmbCodeFilter.ItemsSource = code;

            var categories = allElements.Select(element => element.Category).Distinct().ToList();
            categories = categories.OrderBy(c => c).ToList();
            categories.Insert(0, "");
            cmbCategoryFilter.ItemsSource = categories;

            var mark = allElements.Select(element => element.Mark).Distinct().ToList();
            mark = mark.OrderBy(mark => mark).ToList();
            mark.Insert(0, "");
            cmbMarkFilter.ItemsSource = mark;

            var names = allElements.Select(element => element.Name).Distinct().ToList();
            names = names.OrderBy(name => name).ToList();
            names.Insert(0, "");
            cmbNameFilter.ItemsSource = names;

            var descriptions = allElements.Select(element => element.Description).Distinct().ToList();
            descriptions = descriptions.OrderBy(description => description).ToList();
            descriptions.Insert(0, "");
            cmbDescriptionFilter.ItemsSource = descriptions;

            var units = allElements.Select(element => element.Unit).Distinct().ToList();
            units = units.OrderBy(unit => unit).ToList();
            units.Insert(0, "");
            cmbUnitFilter.ItemsSource = units;
        }

        /// <summary>
        /// Sums VolumePerUnit of rows whose unit is exactly t. The match is case-sensitive, and
        /// when no rows match the sum is 0.
        /// </summary>
        private decimal CalculateTotalT()
        {
            return (decimal)filteredElements
                .Where(element => element.Unit == "t")
                .Sum(element => element.VolumePerUnit);
        }

        /// <summary>
        /// Same as the tonne total, for rows whose unit is kg.
        /// </summary>
        private decimal CalculateTotalKg()
        {
            return (decimal)filteredElements
                .Where(element => element.Unit == "kg")
                .Sum(element => element.VolumePerUnit);
        }

        /// <summary>
        /// Same pattern, for rows whose unit is m3.
        /// </summary>
        private decimal CalculateTotal_m3()
        {
            return (decimal)filteredElements
                .Where(element => element.Unit == "m3")
                .Sum(element => element.VolumePerUnit);
        }

        /// <summary>
        /// Same pattern, for rows whose unit is m2.
        /// </summary>
        private decimal CalculateTotal_m2()
        {
            return (decimal)filteredElements
                .Where(element => element.Unit == "m2")
                .Sum(element => element.VolumePerUnit);
        }

        /// <summary>
        /// Same pattern, for rows whose unit is m.
        /// </summary>
        private decimal CalculateTotal_m()
        {
            return (decimal)filteredElements
                .Where(element => element.Unit == "m")
                .Sum(element => element.VolumePerUnit);
        }

        private decimal CalculateTotalCost()
        {
            // Adds Cost for every filtered row, whatever its unit.
            return (decimal)filteredElements.Sum(element => element.Cost);
        }

        private decimal CalculateTotalItems()
        {
            return Convert.ToDecimal(filteredElements.Count());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Id_Click(object sender, RoutedEventArgs e)
        {
            // The button's content is the element id as text; content that does not parse as an
            // integer does nothing.
            if (int.TryParse(((Button)sender).Content?.ToString(), out int elementIdInt))
            {
                // GetElement returns null when no element in the active document has that id, and
                // that case is reported as deleted.
                if (RevitManager.Document.GetElement(new Autodesk.Revit.DB.ElementId(elementIdInt)) != null)
                {
                    List<Autodesk.Revit.DB.ElementId> ids = new List<Autodesk.Revit.DB.ElementId> { new Autodesk.Revit.DB.ElementId(elementIdInt) };
                    // Selects the element first, then asks Revit to show it in a view.
                    RevitManager.UIDocument.Selection.SetElementIds(ids);
                    RevitManager.UIDocument.ShowElements(ids);
                }
                else
                {
                    MessageBox.Show(LanguageManager.GetMessageByLanguage($"Елемент з Id {elementIdInt} було видалено",
                        $"The element with Id {elementIdInt} has been deleted."));
                }
            }
        }

        private void ResetFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            // A cleared box has a null choice, which IsChosen treats as no filter in later
            // refiltering.
            cmbLevelFilter.SelectedItem = null;
            cmbCategoryFilter.SelectedItem = null;
            cmbMarkFilter.SelectedItem = null;
            cmbNameFilter.SelectedItem = null;
            cmbCodeFilter.SelectedItem = null;
            cmbDescriptionFilter.SelectedItem = null;
            cmbUnitFilter.SelectedItem = null;
            // The document box is not cleared here; setting filteredElements to allElements shows
            // every row whatever that box still holds.
            filteredElements = allElements;
            UpdateGridItemsSource();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var exporter = new ExcelExporter();
                // Exports filteredElements together with the grid, using WindowTitle as the name.
                // Any exception is shown in a message box and the window stays open.
                exporter.ExportToExcelForServices(filteredElements, grid, WindowTitle);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
