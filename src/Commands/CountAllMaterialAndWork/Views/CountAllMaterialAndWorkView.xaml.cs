/*
 * Shows the combined work and material rows in a grid and sums their totals into three text
 * fields. It also offers per-row actions: selecting and zooming to the row's Revit elements,
 * copying its code, and exporting all rows to Excel. The constructor fills the grid and totals
 * first, then builds an underscored report title and localized column headers, and sets itself as
 * DataContext last. The row list passed to the constructor is kept unchanged, and the grid always
 * gets a copy, so sorting in the grid leaves the kept order intact for reset and export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using Autodesk.Revit.DB;
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Utils;
using BrataVan.Utils.Export;
using BrataVan.Utils.UI;


namespace BrataVan.Commands.CountAllMaterialAndWork.Views
{
    public partial class CountAllMaterialAndWorkView : Window
    {
        public string WindowTitle { get; set; }
        public string CurrencyText { get; set; }
        /// <summary>
        /// Rows in the order the command produced them; the grid, the totals and the export all
        /// read from this list.
        /// </summary>
        private List<ModelWorkAndMaterial> allElements;

        public string WindowLanguageNameWorkAndMaterial { get; set; }
        public string WindowLanguageUOM { get; set; }
        public string WindowMaterialUsageCoefficientMUC { get; set; }
        public string WindowPrice { get; set; }
        public string WindowCost { get; set; }
        public string WindowTotalCost { get; set; }
        public string WindowVolume { get; set; }
        public string WindowCostPerUnit { get; set; }

        public string SelectedClassifier { get; set; }

        public CountAllMaterialAndWorkView(List<ModelWorkAndMaterial> elements)
        {
            InitializeComponent();
            CurrencyText = Properties.Settings.Default.UserCurrency;
            allElements = elements;
            // Must run after InitializeComponent, because Calculate writes to grid and to the
            // total text blocks created from the XAML.
            Calculate();

            SelectedClassifier = Properties.Settings.Default.ClassifierSource;
            string reportTitle = LanguageManager.GetMessageByLanguage("Обсяг робіт і матеріали    ", "Scope of work and materials    ");

            // Removes every ".rvt" in the file name, so a document at C:\p\House.rvt gives
            // "House".
            string docTitle = Path.GetFileName(RevitManager.Document.PathName).Replace(".rvt", "");


            // Every space becomes an underscore, so in English this gives
            // "Scope_of_work_and_materials____House_____" followed by the date in yyyy-MM-dd form;
            // the export receives this string as WindowTitle.
            string title = (reportTitle + docTitle + "     " + DateTime.Now.ToString("yyyy-MM-dd")).Replace(" ", "_");


            WindowTitle = title;

            WindowLanguageNameWorkAndMaterial = LanguageManager.GetMessageByLanguage("Назва роботи / матеріалу", "Name of work / material");
            WindowLanguageUOM = LanguageManager.GetMessageByLanguage("Од.вим.", "UOM");
            WindowMaterialUsageCoefficientMUC = LanguageManager.GetMessageByLanguage("Вит. мат.", "MUC");
            WindowVolume = LanguageManager.GetMessageByLanguage("Обсяги", "Volume");
            // Headers show the currency symbol returned by GetCurrnceyText, while the totals in
            // Calculate show the raw setting value.
            WindowPrice = LanguageManager.GetMessageByLanguage("Розцінка, " + GetCurrnceyText(CurrencyText) + "", "Price, " + GetCurrnceyText(CurrencyText) + "");
            WindowCost = LanguageManager.GetMessageByLanguage("Вартість, " + GetCurrnceyText(CurrencyText) + "", "Cost, " + GetCurrnceyText(CurrencyText) + "");
            WindowTotalCost = LanguageManager.GetMessageByLanguage("Загал. варт. " + GetCurrnceyText(CurrencyText) + "", "Total Cost, " + GetCurrnceyText(CurrencyText) + "");
            WindowCostPerUnit = LanguageManager.GetMessageByLanguage("Варт. на од. " + GetCurrnceyText(CurrencyText) + "", "CostPerUnit, " + GetCurrnceyText(CurrencyText) + "");

            // Assigned last because the properties raise no change notifications, so bindings to
            // them only see values set before the DataContext.
            DataContext = this;
        }
        /// <summary>
        /// Maps only "UAH" to ₴ and "USD" to $; any other value, such as "EUR", is returned
        /// unchanged.
        /// </summary>
        private string GetCurrnceyText(string currnceyText)
        {
            if (currnceyText == "UAH")
            {
                return "₴";
            }
            else if (currnceyText == "USD")
            {
                return "$";
            }
            else
            {
                return currnceyText;
            }
        }
        private void Calculate()
        {

            // A copy is bound so that sorting in the grid never reorders allElements.
            grid.ItemsSource = allElements.ToList();
            // Each total sums a double field over all rows and converts it to decimal. "N2" gives
            // two decimals with the current culture's separators, so Totals of 10.5 and 2.25 show
            // as 12.75 followed by the currency setting.
            decimal totalCost = CalculateTotalCost();
            txtCost.Text = totalCost.ToString("N2") + " " + CurrencyText + "     ";

            decimal totalCostMaterial = CalculateTotalCostMaterials();
            txtCostMaterial.Text = totalCostMaterial.ToString("N2") + " " + CurrencyText + "     ";

            decimal totalCostWork = CalculateTotalCostWorsks();
            txtCostWork.Text = totalCostWork.ToString("N2") + " " + CurrencyText + "     ";


        }

        private decimal CalculateTotalCost()
        {
            return (decimal) allElements.Sum(element => element.Total);
        }

        private decimal CalculateTotalCostMaterials()
        {
            return (decimal)allElements.Sum(element => element.TotalMaterials);
        }
        private decimal CalculateTotalCostWorsks()
        {
            return (decimal)allElements.Sum(element => element.TotalWorks);
        }



        /// <summary>
        /// Looks up each id of the clicked row in the current document and splits them into ids
        /// still present and ids whose elements were deleted after the report was built.
        /// </summary>
        private void Id_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                ModelWorkAndMaterial cPvElement = button.DataContext as ModelWorkAndMaterial;
                if (cPvElement != null)
                {
                    var ids = cPvElement.Id;
                    if (ids != null && ids.Any())
                    {
                        var missingIds = new List<string>();
                        var revitIds = new List<ElementId>();

                        foreach (var id in ids)
                        {
                            if (RevitManager.Document.GetElement(id) == null)
                            {
                                missingIds.Add(id.ToString());
                            }
                            else
                            {
                                revitIds.Add(id);
                            }
                        }

                        if (missingIds.Any())
                        {
                            MessageBox.Show(LanguageManager.GetMessageByLanguage("Деякі елементи з наступними Id було видалено: " + string.Join(", ", missingIds), "Some elements have been deleted: " + string.Join(", ", missingIds)));
                        }
                        // Only the elements still present are selected and zoomed to; deleted ones
                        // are only reported. ShowElements refuses an empty list, so with none left
                        // nothing is shown.
                        RevitManager.UIDocument.Selection.SetElementIds(revitIds);
                        if (revitIds.Any()) RevitManager.UIDocument.ShowElements(revitIds);
                    }
                    else
                    {
                        // Reached when the row's id list is null or empty.
                        MessageBox.Show("No element ID available.");
                    }
                }
            }
        }



        /// <summary>
        /// Copies the cell text on every mouse entry, not on a click, and confirms with a modal box
        /// each time.
        /// </summary>
        private void CodeCell_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                string textCode = textBlock.Text;
                Clipboard.SetText(textCode);
                MessageBox.Show("Текст \"" + textCode + "\" було скопійовано в буфер обміну", "Копіювання тексту", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }


        private void ResetSorting_Click(object sender, RoutedEventArgs e)
        {
            // Rebinding a fresh copy of the original list discards any column sort the user
            // applied.
            grid.ItemsSource = allElements.ToList();

        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                ModelWorkAndMaterial cPvElement = button.DataContext as ModelWorkAndMaterial;
                if (cPvElement != null)
                {
                    // Removes every space before copying, so "12 34 5" becomes "12345".
                    string code = cPvElement.Code.Replace(" ", "");
                    Clipboard.SetText(code);
                    string message = LanguageManager.GetMessageByLanguage("Код скопійовано в буфер обміну!", "The code copied to clipboard!");
                    DialogManager.ShowSuccessMessage(this, message);
                }
            }
        }

        /// <summary>
        /// Exports the full kept list in its original order, not the grid's sorted view, passing
        /// WindowTitle. Any exception is shown as a message and the window stays open.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var exporter = new ExcelExporter();
                exporter.ExportToExcelWorkAndMaterial(allElements, WindowTitle);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


    }
}
