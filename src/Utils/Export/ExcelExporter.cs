/*
 * Writes report rows to a new .xlsx file the user picks, using EPPlus, then offers to open it.
 * Four of the export methods take their layout from a WPF DataGrid: every grid column except the
 * last becomes a sheet column, its header text is copied, and each cell is read by reflection from
 * the model property named in that column's binding path. ExportToExcelWorkAndMaterial has no grid
 * and builds its columns from the model's own public properties instead. Each method freezes the
 * header row and writes SUBTOTAL formulas below the data, taking column letters from
 * ExcelColumnIndexToName. An IOException raised while writing is shown in a message box rather
 * than thrown.
 */
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Commands.CountAllMaterials.Models;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Utils.UI;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrataVan.Utils.Export
{
    /// <summary>
    /// Has no fields, so each public method runs a whole export by itself (dialog, write, prompt)
    /// and the methods can be called in any order on any instance.
    /// </summary>
    public class ExcelExporter
    {
        /// <summary>
        /// Row order in the sheet is the order of filteredElements, so whatever filtering or
        /// sorting the caller applied is what gets exported. The grid supplies only the column set,
        /// headers and binding paths, not the row data.
        /// </summary>
        public void ExportToExcelMaterials(List<ModelRevitElementForMaterial> filteredElements, DataGrid grid, string WindowTitle)
        {
            // WindowTitle becomes the suggested file name, and DefaultExt appends .xlsx when the
            // user types a name without an extension.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                DefaultExt = ".xlsx",
                Title = "Export to Excel",
                FileName = WindowTitle + ".xlsx"
            };

            // ShowDialog returns bool?, so Cancel (false) and null are treated alike and nothing
            // is written.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create creates the file or truncates an existing one, and
                    // FileShare.None blocks other access while it is written. If the file is
                    // already open elsewhere, for example in Excel, this constructor throws the
                    // IOException handled below, before any sheet content is built.
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // The stream is empty after truncation, so the package starts as a blank
                        // workbook, and Save later writes it into this same file.
                        using (ExcelPackage package = new ExcelPackage(stream))
                        {
                            // Everything goes onto one sheet named "Data".
                            var worksheet = package.Workbook.Worksheets.Add("Data");
                            var reportElements = filteredElements;

                            // Create column headers
                            for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                            {
                                // The as cast yields null for any header that is not a plain
                                // string, such as a TextBlock, which leaves that header cell
                                // empty.
                                string headerText = grid.Columns[colIndex].Header as string;

                                worksheet.Cells[1, colIndex + 1].Value = headerText;
                                worksheet.Cells[1, colIndex + 1].Style.Font.Bold = true; // Make headers bold
                                // This fits widths to the headers written so far. The
                                // AutoFitColumns call after the data loop fits them again to the
                                // full content.
                                worksheet.Cells.AutoFitColumns();
                            }

                            // Apply AutoFilter only in the header row range (assuming headers start from cell A1)
                            worksheet.Cells[1, 1, 1, grid.Columns.Count - 1].AutoFilter = true;

                            // Create rows with data
                            for (int rowIndex = 0; rowIndex < reportElements.Count; rowIndex++)
                            {
                                // This uses the same bound as the header loop, so data cells line
                                // up with their headers, and the grid's last column is never
                                // exported.
                                for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                                {
                                    DataGridColumn column = grid.Columns[colIndex];
                                    // Columns that are not DataGridBoundColumn, such as template
                                    // columns, keep this empty string.
                                    string cellValue = "";

                                    if (column is DataGridBoundColumn boundColumn)
                                    {
                                        // Get property name from the binding
                                        var binding = boundColumn.Binding as System.Windows.Data.Binding;
                                        // The whole binding path is used as one property name on
                                        // the model type. If no such public property exists,
                                        // GetProperty returns null, the ?. chain gives a null
                                        // cellValue, and the cell stays empty.
                                        string propertyName = binding?.Path.Path;

                                        // Get regular property value
                                        cellValue = typeof(ModelRevitElementForMaterial).GetProperty(propertyName)?.GetValue(reportElements[rowIndex])?.ToString();
                                    }

                                    // The value is first written as text; the numeric check below
                                    // may replace it with a number.
                                    worksheet.Cells[rowIndex + 2, colIndex + 1].Value = cellValue; // Set the cell value
                                                                                                   // Check column index and additionally apply formatting for Quantity and Result rows
                                    if (colIndex >= grid.Columns.Count - 4)
                                    {
                                        // Attempt to parse the value to a double (assuming the cell contains numbers)
                                        if (double.TryParse(cellValue, out double numericValue))
                                        {
                                            // The test colIndex >= Count - 4 covers exactly the
                                            // last three exported columns, because the loop stops
                                            // at Count - 2. With 6 grid columns, indices 2, 3 and
                                            // 4 qualify, which are sheet columns C, D and E.
                                            // double.TryParse and ToString both use the current
                                            // culture, so numbers converted to text here parse
                                            // back. "#,##0.00" shows thousands separators and two
                                            // decimals without changing the stored value.
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.Numberformat.Format = "#,##0.00";
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; // Right-align text                            
                                            // Storing the double makes the cell a real number, so
                                            // SUBTOTAL sums it and Excel sorts it numerically.
                                            // Text that fails to parse stays text, and SUBTOTAL
                                            // ignores it.
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Value = numericValue; // Ensure the value is numeric
                                        }
                                    }
                                }
                            }

                            // Adjust column width
                            worksheet.Cells.AutoFitColumns();

                            // Subtotal of the last exported column below the data
                            int lastColIndex = grid.Columns.Count - 1;
                            // Count - 1 is the 1-based sheet number of the last exported column,
                            // because exported columns run from 1 to Count - 1. With 6 grid
                            // columns this is 5, which gives "E".
                            string colLetter = ExcelColumnIndexToName(lastColIndex);
                            // Data occupies rows 2 to n + 1, so lastRowIndex - 1 ends the formula
                            // range on the last data row. With 10 elements, lastRowIndex is 12 and
                            // the range ends at row 11.
                            int lastRowIndex = reportElements.Count + 2;

                            // The total goes in row n + 4, leaving two blank rows under the data.
                            // With 10 elements and 6 grid columns, E14 gets =SUBTOTAL(9, E2:E11).
                            // Function 9 sums but skips rows hidden by the autofilter, so the
                            // total follows the current filter.
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Formula = $"=SUBTOTAL(9, {colLetter}2:{colLetter}{lastRowIndex - 1})";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Numberformat.Format = "#,##0.00";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Font.Bold = true;

                            // Add "Total Cost" text in the cell to the left of the formula result
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Value = "Total Cost";
                            // The label sits one column left of the total, which is D14 in the
                            // example above.
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Style.Font.Bold = true;

                            // Freeze panes
                            worksheet.View.FreezePanes(2, 1); // Freeze the first row

                            package.Save();

                            // The prompt comes after Save, so the file is complete whatever the
                            // user answers. LanguageManager picks the Ukrainian or English text of
                            // each message.
                            string messageTitle = LanguageManager.GetMessageByLanguage("Експорт завершено!", "Export completed!");

                            if (MessageBox.Show(LanguageManager.GetMessageByLanguage("Дані експортовані в Excel. Бажаєте відкрити файл?", "Data exported to Excel. Would you like to open the file?"), messageTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                // UseShellExecute hands the path to the Windows shell, which opens
                                // it with whatever program is registered for .xlsx.
                                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    // Only IOException is handled here. Exceptions from reflection or EPPlus reach
                    // the caller.
                    string messageTitle = LanguageManager.GetMessageByLanguage("Помилка!", "Error!");

                    MessageBox.Show(LanguageManager.GetMessageByLanguage("Файл Excel відкритий або недоступний. Будь ласка, закрийте файл Excel та спробуйте ще раз.", "The Excel file is open or unavailable. Please close the Excel file and try again."), messageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This repeats ExportToExcelMaterials step for step but reads values from
        /// ModelRevitElementForService. Its number formats, totals and localized messages are the
        /// same.
        /// </summary>
        public void ExportToExcelForServices(List<ModelRevitElementForService> filteredElements, DataGrid grid, string WindowTitle)
        {
            // WindowTitle again supplies the suggested file name.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                DefaultExt = ".xlsx",
                Title = "Export to Excel",
                FileName = WindowTitle + ".xlsx"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (ExcelPackage package = new ExcelPackage(stream))
                        {
                            var worksheet = package.Workbook.Worksheets.Add("Data");
                            var reportElements = filteredElements;

                            // Create column headers
                            for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                            {
                                string headerText = grid.Columns[colIndex].Header as string;

                                worksheet.Cells[1, colIndex + 1].Value = headerText;
                                worksheet.Cells[1, colIndex + 1].Style.Font.Bold = true;
                                worksheet.Cells.AutoFitColumns();
                            }

                            // The filter buttons span exactly the exported columns 1 to Count - 1,
                            // which matches the range the SUBTOTAL below relies on for skipping
                            // filtered rows.
                            worksheet.Cells[1, 1, 1, grid.Columns.Count - 1].AutoFilter = true;

                            // Create rows with data
                            for (int rowIndex = 0; rowIndex < reportElements.Count; rowIndex++)
                            {
                                for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                                {
                                    DataGridColumn column = grid.Columns[colIndex];
                                    string cellValue = "";

                                    if (column is DataGridBoundColumn boundColumn)
                                    {
                                        var binding = boundColumn.Binding as System.Windows.Data.Binding;
                                        // A missing or unmatched binding path leaves the cell
                                        // empty, through the same ?. chain as in the materials
                                        // export.
                                        string propertyName = binding?.Path.Path;

                                        cellValue = typeof(ModelRevitElementForService).GetProperty(propertyName)?.GetValue(reportElements[rowIndex])?.ToString();
                                    }

                                    worksheet.Cells[rowIndex + 2, colIndex + 1].Value = cellValue;
                                    // As in the materials export, only the last three exported
                                    // columns are converted to numbers; earlier columns stay text
                                    // even when they look numeric.
                                    if (colIndex >= grid.Columns.Count - 4)
                                    {
                                        // Attempt to parse the value to a double (assuming the cell contains numbers)
                                        if (double.TryParse(cellValue, out double numericValue))
                                        {
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.Numberformat.Format = "#,##0.00";
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Value = numericValue;
                                        }
                                    }
                                }
                            }

                            // Adjust column width
                            worksheet.Cells.AutoFitColumns();

                            // Subtotal of the last exported column below the data
                            int lastColIndex = grid.Columns.Count - 1;
                            string colLetter = ExcelColumnIndexToName(lastColIndex);
                            int lastRowIndex = reportElements.Count + 2;

                            // The same trace applies: n elements put the formula in row n + 4,
                            // summing rows 2 to n + 1 of the last exported column.
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Formula = $"=SUBTOTAL(9, {colLetter}2:{colLetter}{lastRowIndex - 1})";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Numberformat.Format = "#,##0.00";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Font.Bold = true;

                            // Add "Total Cost" text in the cell to the left of the formula result
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Value = "Total Cost";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Style.Font.Bold = true;

                            // Freeze panes
                            worksheet.View.FreezePanes(2, 1);

                            package.Save();

                            // The user is asked only after the package has been saved.
                            string messageTitle = LanguageManager.GetMessageByLanguage("Експорт завершено!", "Export completed!");

                            if (MessageBox.Show(LanguageManager.GetMessageByLanguage("Дані експортовані в Excel. Бажаєте відкрити файл?", "Data exported to Excel. Would you like to open the file?"), messageTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    string messageTitle = LanguageManager.GetMessageByLanguage("Помилка!", "Error!");

                    MessageBox.Show(LanguageManager.GetMessageByLanguage("Файл Excel відкритий або недоступний. Будь ласка, закрийте файл Excel та спробуйте ще раз.", "The Excel file is open or unavailable. Please close the Excel file and try again."), messageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This is a grid-driven export of ModelRevitElementForService rows with four differences
        /// from ExportToExcelForServices: an "Id" column is read directly, numbers use "0.00", the
        /// total cell gets no number format, and the messages are fixed English text.
        /// </summary>
        public void ExportToExcelServices(List<ModelRevitElementForService> filteredElements, DataGrid grid, string WindowTitle)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                DefaultExt = ".xlsx",
                Title = "Export to Excel",
                FileName = WindowTitle + ".xlsx"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (ExcelPackage package = new ExcelPackage(stream))
                        {
                            var worksheet = package.Workbook.Worksheets.Add("Data");
                            var reportElements = filteredElements;

                            // Create column headers
                            for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                            {
                                string headerText = grid.Columns[colIndex].Header as string;

                                worksheet.Cells[1, colIndex + 1].Value = headerText;
                                worksheet.Cells[1, colIndex + 1].Style.Font.Bold = true;
                                worksheet.Cells.AutoFitColumns();
                            }

                            // Apply AutoFilter only in the header row range (assuming headers start from cell A1)
                            worksheet.Cells[1, 1, 1, grid.Columns.Count - 1].AutoFilter = true;

                            // Create rows with data
                            for (int rowIndex = 0; rowIndex < reportElements.Count; rowIndex++)
                            {
                                for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                                {
                                    DataGridColumn column = grid.Columns[colIndex];
                                    string cellValue = "";

                                    if (column is DataGridBoundColumn boundColumn)
                                    {
                                        // Get property name from the binding
                                        var binding = boundColumn.Binding as System.Windows.Data.Binding;
                                        // Apart from "Id", every bound column's path must name a
                                        // public property of ModelRevitElementForService, because
                                        // GetProperty's result is used without a null check.
                                        string propertyName = binding?.Path.Path;

                                        if (propertyName == "Id")
                                        {
                                            // The Id value is read through the typed property and
                                            // converted with its own ToString, with no reflection.
                                            cellValue = reportElements[rowIndex].Id.ToString();
                                        }
                                        else
                                        {
                                            // Get regular property value
                                            cellValue = typeof(ModelRevitElementForService).GetProperty(propertyName).GetValue(reportElements[rowIndex])?.ToString();
                                        }
                                    }

                                    // Null results from the reflected getter leave the cell empty.
                                    worksheet.Cells[rowIndex + 2, colIndex + 1].Value = cellValue; // Set the cell value
                                    // Check column index and additionally apply formatting for Quantity and Result rows
                                    if (colIndex >= grid.Columns.Count - 4)
                                    {
                                        // Attempt to parse the value to a double (assuming the cell contains numbers)
                                        if (double.TryParse(cellValue, out double numericValue))
                                        {
                                            // "0.00" shows two decimals with no thousands
                                            // separator, unlike "#,##0.00" in the other exports.
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.Numberformat.Format = "0.00";
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; // Right-align text      
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Value = numericValue; // Ensure the value is numeric
                                        }
                                    }
                                }
                            }

                            // Adjust column width
                            worksheet.Cells.AutoFitColumns();

                            // Subtotal of the last exported column below the data
                            int lastColIndex = grid.Columns.Count - 1;
                            string colLetter = ExcelColumnIndexToName(lastColIndex);
                            int lastRowIndex = reportElements.Count + 2;

                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Formula = $"=SUBTOTAL(9, {colLetter}2:{colLetter}{lastRowIndex - 1})";
                            // Only bold is set, so the total shows in Excel's General format.
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Font.Bold = true;

                            // Add "Total Cost" text in the cell to the left of the formula result
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Value = "Total Cost";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Style.Font.Bold = true;

                            // Freeze panes
                            worksheet.View.FreezePanes(2, 1);

                            package.Save();

                            // This text is fixed English and does not pass through
                            // LanguageManager.
                            if (MessageBox.Show("Data exported to Excel. Do you want to open the exported file?", "Export Complete", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    // The handling is the same as in the localized exports, but the message is
                    // English only.
                    MessageBox.Show("Error: The Excel file is open or inaccessible. Please close the Excel file and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This uses the same grid-driven layout as ExportToExcelServices, applied to
        /// ModelWorkAndMaterial rows.
        /// </summary>
        public void ExportToExcelTest(List<ModelWorkAndMaterial> filteredElements, DataGrid grid, string WindowTitle)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                DefaultExt = ".xlsx",
                Title = "Export to Excel",
                FileName = WindowTitle + ".xlsx"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (ExcelPackage package = new ExcelPackage(stream))
                        {
                            var worksheet = package.Workbook.Worksheets.Add("Data");
                            var reportElements = filteredElements;

                            // Create column headers
                            for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                            {
                                string headerText = grid.Columns[colIndex].Header as string;

                                worksheet.Cells[1, colIndex + 1].Value = headerText;
                                worksheet.Cells[1, colIndex + 1].Style.Font.Bold = true;
                                worksheet.Cells.AutoFitColumns();
                            }

                            // Apply AutoFilter only in the header row range (assuming headers start from cell A1)
                            worksheet.Cells[1, 1, 1, grid.Columns.Count - 1].AutoFilter = true;

                            // Create rows with data
                            for (int rowIndex = 0; rowIndex < reportElements.Count; rowIndex++)
                            {
                                for (int colIndex = 0; colIndex < grid.Columns.Count - 1; colIndex++)
                                {
                                    DataGridColumn column = grid.Columns[colIndex];
                                    string cellValue = "";

                                    if (column is DataGridBoundColumn boundColumn)
                                    {
                                        // Get property name from the binding
                                        var binding = boundColumn.Binding as System.Windows.Data.Binding;
                                        string propertyName = binding?.Path.Path;

                                        // Every non-"Id" binding path must match a public property
                                        // of ModelWorkAndMaterial.
                                        if (propertyName == "Id")
                                        {
                                            // For the "Id" column the cell gets ToString of the
                                            // whole element, not of a property, so what appears
                                            // depends on ModelWorkAndMaterial's ToString.
                                            cellValue = reportElements[rowIndex].ToString();
                                        }
                                        else
                                        {
                                            // Get regular property value
                                            cellValue = typeof(ModelWorkAndMaterial).GetProperty(propertyName).GetValue(reportElements[rowIndex])?.ToString();
                                        }
                                    }

                                    worksheet.Cells[rowIndex + 2, colIndex + 1].Value = cellValue; // Set the cell value
                                    // Check column index and additionally apply formatting for Quantity and Result rows
                                    if (colIndex >= grid.Columns.Count - 4)
                                    {
                                        // Attempt to parse the value to a double (assuming the cell contains numbers)
                                        if (double.TryParse(cellValue, out double numericValue))
                                        {
                                            // This uses two decimals with no thousands separator,
                                            // as in ExportToExcelServices.
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.Numberformat.Format = "0.00";
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; // Right-align text      
                                            worksheet.Cells[rowIndex + 2, colIndex + 1].Value = numericValue; // Ensure the value is numeric
                                        }
                                    }
                                }
                            }

                            // Adjust column width
                            worksheet.Cells.AutoFitColumns();

                            // Subtotal of the last exported column below the data
                            int lastColIndex = grid.Columns.Count - 1;
                            string colLetter = ExcelColumnIndexToName(lastColIndex);
                            int lastRowIndex = reportElements.Count + 2;

                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Formula = $"=SUBTOTAL(9, {colLetter}2:{colLetter}{lastRowIndex - 1})";
                            // The total cell is bold and keeps the General format.
                            worksheet.Cells[lastRowIndex + 2, lastColIndex].Style.Font.Bold = true;

                            // Add "Total Cost" text in the cell to the left of the formula result
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Value = "Total Cost";
                            worksheet.Cells[lastRowIndex + 2, lastColIndex - 1].Style.Font.Bold = true;

                            // Freeze panes
                            worksheet.View.FreezePanes(2, 1);

                            package.Save();

                            // Fixed English prompt.
                            if (MessageBox.Show("Data exported to Excel. Do you want to open the exported file?", "Export Complete", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show("Error: The Excel file is open or inaccessible. Please close the Excel file and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Unlike the grid-driven exports, the columns here come from the public properties of
        /// ModelWorkAndMaterial, so the sheet layout follows the model class rather than any view.
        /// </summary>
        public void ExportToExcelWorkAndMaterial(List<ModelWorkAndMaterial> filteredElements, string WindowTitle)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                DefaultExt = ".xlsx",
                Title = "Export to Excel",
                FileName = WindowTitle + ".xlsx"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (ExcelPackage package = new ExcelPackage(stream))
                        {
                            var worksheet = package.Workbook.Worksheets.Add("Data");
                            var reportElements = filteredElements;

                            // With a null or empty list no rows or totals are written. The package
                            // is disposed without Save, and a fixed message is shown instead.
                            if (reportElements != null && reportElements.Any())
                            {
                                // Columns follow the order in which GetProperties returns the
                                // properties. Skipping index 0, deleting three columns and the
                                // fixed total columns further down all depend on that order.
                                var properties = typeof(ModelWorkAndMaterial).GetProperties();

                                // colIndex counts sheet columns separately from propIndex, so
                                // property 1 lands in column A.
                                int colIndex = 1;
                                // Create headers based on property names, excluding "Id"
                                for (int propIndex = 1; propIndex < properties.Length; propIndex++)
                                {
                                    // Headers are the raw property names, with no translation.
                                    worksheet.Cells[1, colIndex].Value = properties[propIndex].Name;
                                    worksheet.Cells[1, colIndex].Style.Font.Bold = true;
                                    colIndex++;
                                }
                                worksheet.Cells.AutoFitColumns();

                                // Create rows with data, excluding "Id"
                                for (int rowIndex = 0; rowIndex < reportElements.Count; rowIndex++)
                                {
                                    colIndex = 1;
                                    for (int propIndex = 1; propIndex < properties.Length; propIndex++)
                                    {
                                        object cellValue = properties[propIndex].GetValue(reportElements[rowIndex]);
                                        // A null property value becomes an empty string, which
                                        // fails the parse below and stays an empty text cell.
                                        string cellValueString = cellValue != null ? cellValue.ToString() : string.Empty;

                                        // Every property column goes through the numeric check,
                                        // not only the last few, so any value that parses as a
                                        // double becomes a number with "#,##0.00".
                                        worksheet.Cells[rowIndex + 2, colIndex].Value = cellValueString;

                                        // Apply formatting for numeric values
                                        if (double.TryParse(cellValueString, out double numericValue))
                                        {
                                            worksheet.Cells[rowIndex + 2, colIndex].Style.Numberformat.Format = "#,##0.00";
                                            worksheet.Cells[rowIndex + 2, colIndex].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                                            worksheet.Cells[rowIndex + 2, colIndex].Value = numericValue;
                                        }

                                        colIndex++;
                                    }
                                }

                                // Deleting A to C shifts the remaining columns left, so properties
                                // 1 to 3 drop out and the sheet starts with property 4.
                                worksheet.DeleteColumn(1, 3); // Remove the first 3 columns
                                worksheet.Cells.AutoFitColumns();

                                // properties.Length - 1 is the count of columns written before the
                                // deletion, and the offsets below are measured from it. With 16
                                // properties, 15 columns are written and 12 remain (A to L). The
                                // label then goes in column 7 (G), and the totals go in columns 8,
                                // 9 and 10 (H, I, J).
                                int lastColIndex = properties.Length - 1; // Adjusted for "Id" removal
                                string colLetter = ExcelColumnIndexToName(lastColIndex);
                                // Data rows run from 2 to n + 1, and the totals go in row n + 4.
                                int lastRowIndex = reportElements.Count + 2;

                                // Add "Total, <currency>:" text in the cell to the left of the formula result
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 8].Value = "Total, " + Properties.Settings.Default.UserCurrency + ":";
                                // The label text is built from the UserCurrency user setting at
                                // export time.
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 8].Style.Font.Bold = true;

                                // Formula for the total cost
                                string secondLastColLetter = ExcelColumnIndexToName(8);
                                // This sums the fixed column H (ExcelColumnIndexToName(8)) but
                                // places the result at lastColIndex - 7. The two are the same
                                // column only when GetProperties returns 16 properties, since 15 -
                                // 7 = 8.
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 7].Formula = $"=SUBTOTAL(9, {secondLastColLetter}2:{secondLastColLetter}{lastRowIndex - 1})";
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 7].Style.Font.Bold = true;
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 7].Style.Numberformat.Format = "#,##0.00";

                                // Formula for the total cost
                                string middleSecondLastColLetter = ExcelColumnIndexToName(9);
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 6].Formula = $"=SUBTOTAL(9, {middleSecondLastColLetter}2:{middleSecondLastColLetter}{lastRowIndex - 1})";
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 6].Style.Font.Bold = true;
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 6].Style.Numberformat.Format = "#,##0.00";

                                // Formula for the total cost
                                string middleLastColLetter = ExcelColumnIndexToName(10);
                                // This sums fixed column J into lastColIndex - 5, which is column
                                // 10 under the same layout.
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 5].Formula = $"=SUBTOTAL(9, {middleLastColLetter}2:{middleLastColLetter}{lastRowIndex - 1})";
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 5].Style.Font.Bold = true;
                                worksheet.Cells[lastRowIndex + 2, lastColIndex - 5].Style.Numberformat.Format = "#,##0.00";

                                // Freeze panes
                                worksheet.View.FreezePanes(2, 1); // Freeze the first row

                                // Because this runs after the deletion, the text format "@" lands
                                // on the A1 header cell, which now holds the fourth written
                                // property's name. No other cell is affected.
                                worksheet.Cells[1, 1].Style.Numberformat.Format = "@";

                                package.Save();

                                // The prompt appears only after a successful Save.
                                string messageTitle = LanguageManager.GetMessageByLanguage("Експорт завершено!", "Export completed!");

                                if (MessageBox.Show(LanguageManager.GetMessageByLanguage("Дані експортовані в Excel. Бажаєте відкрити файл?", "Data exported to Excel. Would you like to open the file?"), messageTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                                {
                                    Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                                }
                            }
                            else
                            {
                                // This message is fixed Ukrainian text and does not go through
                                // LanguageManager, so it ignores the language setting.
                                MessageBox.Show("Немає даних для експорту.", "Увага", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    // As in the other exports, only IOException is caught here.
                    string messageTitle = LanguageManager.GetMessageByLanguage("Помилка!", "Error!");

                    MessageBox.Show(LanguageManager.GetMessageByLanguage("Файл Excel відкритий або недоступний. Будь ласка, закрийте файл Excel та спробуйте ще раз.", "The Excel file is open or unavailable. Please close the Excel file and try again."), messageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Converts a 1-based column number into an Excel column name in bijective base 26: 1 gives
        /// A, 26 gives Z, 27 gives AA and 28 gives AB. Zero or a negative number gives an empty
        /// string.
        /// </summary>
        private string ExcelColumnIndexToName(int columnIndex)
        {
            StringBuilder columnName = new StringBuilder();
            while (columnIndex > 0)
            {
                // Decrementing first makes each letter 0-based. For 26 this gives 25 % 26 = 25,
                // which is 'Z', then 25 / 26 = 0 and the loop stops. Without the decrement, 26
                // would produce an extra letter.
                columnIndex--;
                var remainder = columnIndex % 26;
                // The least significant letter is computed first, so each new letter is inserted
                // at the front. For 28: 27 % 26 = 1 gives 'B', 27 / 26 = 1, then 0 % 26 gives 'A',
                // which yields "AB".
                columnName.Insert(0, (char)('A' + remainder));
                columnIndex /= 26;
            }
            return columnName.ToString();
        }
    }
}
