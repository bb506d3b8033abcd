/*
 * Shows the estimate rows in a grid with cost totals and localized column labels. From the grid
 * the user can select a row's elements in Revit, copy codes, export to Excel and post the estimate
 * to the web service. The grid and totals come from the list passed in. Posting instead rebuilds
 * the rows from the current model and classifiers, and turns each work row plus the material rows
 * after it into one service entry. The label properties are filled before DataContext is set to
 * the window itself, so bindings read the finished values.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.AddProject.Models;
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Filters;
using BrataVan.Models;
using BrataVan.Utils;
using BrataVan.Utils.Export;
using BrataVan.Utils.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrataVan.Commands.AddProject.Views
{
    public partial class WorkAnaMaterialView : Window
    {
        private List<ModelWorkAndMaterial> allElements;

        public string WindowTitle { get; set; }
        public string CurrencyText { get; set; }

        public string WindowLanguageNameWorkAndMaterial { get; set; }
        public string WindowLanguageUOM { get; set; }
        public string WindowMaterialUsageCoefficientMUC { get; set; }
        public string WindowPrice { get; set; }
        public string WindowCost { get; set; }
        public string WindowTotalCost { get; set; }
        public string WindowVolume { get; set; }
        public string WindowCostPerUnit { get; set; }
        public string SelectedClassifier { get; set; }

        public WorkAnaMaterialView(List<ModelWorkAndMaterial> elements)
        {
            InitializeComponent();

            // CurrencyText must be set before Calculate, which appends it to every total.
            CurrencyText = Properties.Settings.Default.UserCurrency;

            allElements = elements;
            Calculate();

            SelectedClassifier = Properties.Settings.Default.ClassifierSource;
            string title = LanguageManager.GetMessageByLanguage("Обсяг робіт і матеріали    ", "Scope of work and materials    ");
            // The window title joins the localized heading, the document's file name without
            // ".rvt" and the date as yyyy-MM-dd, with every space turned into an underscore. For
            // "House.rvt" in English it starts "Scope_of_work_and_materials____House_____". The
            // same string is passed to the Excel export as its name.
            string document = Path.GetFileName(RevitManager.Document.PathName).Replace(".rvt", "");
            string titleFileName = title + document + "     " + DateTime.Now.ToString("yyyy-MM-dd");
            string titleFileNameWithoutSpace = titleFileName.Replace(" ", "_");

            WindowTitle = titleFileNameWithoutSpace;
            WindowLanguageNameWorkAndMaterial = LanguageManager.GetMessageByLanguage("Назва роботи / матеріалу", "Name of work / material");
            WindowLanguageUOM = LanguageManager.GetMessageByLanguage("Од.вим.", "UOM");
            WindowMaterialUsageCoefficientMUC = LanguageManager.GetMessageByLanguage("Вит. мат.", "MUC");
            WindowVolume = LanguageManager.GetMessageByLanguage("Обсяги", "Volume");
            // Column headers use the currency symbol from GetCurrnceyText, while the total fields
            // show the raw currency code.
            WindowPrice = LanguageManager.GetMessageByLanguage("Розцінка, " + GetCurrnceyText(CurrencyText), "Price, " + GetCurrnceyText(CurrencyText));
            WindowCost = LanguageManager.GetMessageByLanguage("Вартість, " + GetCurrnceyText(CurrencyText), "Cost, " + GetCurrnceyText(CurrencyText));
            WindowTotalCost = LanguageManager.GetMessageByLanguage("Загал. варт. " + GetCurrnceyText(CurrencyText), "Total Cost, " + GetCurrnceyText(CurrencyText));
            WindowCostPerUnit = LanguageManager.GetMessageByLanguage("Варт. на од. " + GetCurrnceyText(CurrencyText), "CostPerUnit, " + GetCurrnceyText(CurrencyText));

            DataContext = this;
        }

        [Obsolete]
		private async void SendProjectToServer_Click(object sender, RoutedEventArgs e)
		{
			// Without a stored token nothing is built or sent.
			if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
			{
				MessageBox.Show("Please enter a valid token.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// This async void click handler is the last place an exception from AddProject can be
			// caught, so any failure ends in a message box.
			try
			{
				await AddProject(Properties.Settings.Default.AuthToken);
			}
			catch (Exception ex)
			{
				MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

        [Obsolete]
		private async Task AddProject(string token)
		{
			// Створення об'єкта ProjectModel
			var project = new ProjectModel
			{
				Title = NameProjectTextBox.Text,
				Materials = new List<ProjectMaterials>(),
				Services = new List<ProjectServices>()
			};

            // The rows are rebuilt here from every element that carries the work-code parameter,
            // not taken from the grid. The service and material classifiers are merged into one
            // list so that both work codes and material codes resolve.
            List<Element> revitElements = FilterMulticategory.GetElementsFromMulticategories(StaticProjectParameters.cpvWorkCodeGUID);
            ModelElementJson directoryWorksService = new ClassifierDataService().GetClassifierService();
            ModelElementJson directoryMaterials = new ClassifierDataService().GetClassifierMaterial();

            List<ModelWorkAndMaterial> modelWorkAndMaterials = ElementWorkAnaMaterialModel.GetAllWorkAndMaterials(ElementUtilsService.GetAllElements(revitElements, directoryWorksService, directoryMaterials), new ModelElementJson { data = directoryWorksService.data.Concat(directoryMaterials.data).ToList() });

            foreach (var item in modelWorkAndMaterials)
			{
				// Only work rows become services. PriceInProject takes the work's rounded total
				// cost, not its unit price.
				if (item.MainRow)
				{
					var service = new ProjectServices
					{
						_id = item.IdDB,
						Code = item.Code, 
						PriceInProject = item.TotalWorks,
						Materials = new List<ProjectMaterials>()
					};

					// A work's materials are the non-main rows that follow it, up to the next work.
					foreach (var material in modelWorkAndMaterials.Skip(modelWorkAndMaterials.IndexOf(item) + 1).TakeWhile(m => !m.MainRow))
					{
						// Each material sends its unit price and its per-unit consumption, which
						// already includes the write-off coefficient.
						service.Materials.Add(new ProjectMaterials
						{
							_id = material.IdDB,
							Code = material.Code,
							PriceInProject = (double)material.PricePerUnit,
							ConsumptionInProject = material.VolumePerUnit
						});
					}

					project.Services.Add(service);
				}
			}

			// Створення клієнта HttpClient
			using (var client = new HttpClient())
			{
				// Встановлення заголовків запиту
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

				// Серіалізація об'єкта у JSON
				var jsonContent = new StringContent(JsonConvert.SerializeObject(project), Encoding.UTF8, "application/json");

				// Формування URL для POST-запиту
				var url = new Uri(Properties.Settings.Default.ClassifierServerUrl.TrimEnd('/') + "/api/v1/projects");

				// Виконання POST-запиту
				var response = await client.PostAsync(url, jsonContent);
				var responseContent = await response.Content.ReadAsStringAsync();

				// Перевірка результату запиту
				if (response.IsSuccessStatusCode)
				{
					// Success is judged by the HTTP status code alone.
					MessageBox.Show("Project added successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					MessageBox.Show("Failed to add project. Please try again later.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

        /// <summary>
        /// Maps UAH to ₴ and USD to $. Any other code is returned unchanged and used as the label
        /// text.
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
            return currnceyText;
        }

        private void Calculate()
        {
            // A fresh copy is assigned as ItemsSource, so the grid gets a new view and sorting in
            // the grid never reorders allElements.
            grid.ItemsSource = allElements.ToList();
            decimal TotalCost = CalculateTotalCost();
            txtCost.Text = TotalCost.ToString("N2") + " " + CurrencyText + "     ";

            decimal TotalCostMaterial = CalculateTotalCostMaterials();
            txtCostMaterial.Text = TotalCostMaterial.ToString("N2") + " " + CurrencyText + "     ";

            decimal TotalCostWork = CalculateTotalCostWorsks();
            txtCostWork.Text = TotalCostWork.ToString("N2") + " " + CurrencyText + "     ";
        }

        private decimal CalculateTotalCost()
        {
            // Total is summed over work and material rows alike, so this grand total covers both.
            // The two sums below read TotalMaterials and TotalWorks, which the row builder sets on
            // work rows.
            return (decimal)allElements.Sum(element => element.Total);
        }
        private decimal CalculateTotalCostMaterials()
        {
            return (decimal)allElements.Sum(element => element.TotalMaterials);
        }
        private decimal CalculateTotalCostWorsks()
        {
            return (decimal)allElements.Sum(element => element.TotalWorks);
        }

        private void Id_Click(object sender, RoutedEventArgs e)
        {
            // Selects the row's elements in the active Revit document and brings them into view.
            // An empty or null id list only shows a message.
            if (sender is Button button && button.DataContext is ModelWorkAndMaterial model)
            {
                List<ElementId> ids = model.Id;

                if (ids != null && ids.Any())
                {
                    RevitManager.UIDocument.Selection.SetElementIds(ids);
                    RevitManager.UIDocument.ShowElements(ids);
                }
                else
                {
                    MessageBox.Show("No element ID available.");
                }
            }
        }

        /// <summary>
        /// The cell text is copied as soon as the pointer enters the cell, and a modal box confirms
        /// it every time.
        /// </summary>
        private void CodeCell_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                string codeValue = textBlock.Text;
                Clipboard.SetText(codeValue);

                MessageBox.Show("Текст \"" + codeValue + "\" було скопійовано в буфер обміну", "Копіювання тексту", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ResetSorting_Click(object sender, RoutedEventArgs e)
        {
            // Assigning a new copy of the unsorted list discards any column sort the user applied
            // in the grid.
            grid.ItemsSource = allElements.ToList();
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.DataContext is ModelWorkAndMaterial data)
                {
                    // Spaces are stripped before copying, so the code "12 34" is placed on the
                    // clipboard as "1234".
                    string codeWithoutSpaces = data?.Code?.Replace(" ", "");

                    string messageCopied = LanguageManager.GetMessageByLanguage("Код скопійовано в буфер обміну!", "The code copied to clipboard!");

                    Clipboard.SetText(codeWithoutSpaces);
                    DialogManager.ShowSuccessMessage(this, messageCopied);
                }
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExcelExporter excelExporter = new ExcelExporter();
                // Exports the full list in its original order rather than the grid's sorted view.
                // Any exporter error is shown as a message.
                excelExporter.ExportToExcelWorkAndMaterial(allElements, WindowTitle);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
