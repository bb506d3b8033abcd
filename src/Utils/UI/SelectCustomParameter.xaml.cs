/*
 * A WPF dialog that asks which double-valued parameter of a Revit element's family should serve a
 * classifier's unit. The constructor loads previously saved choices, binds the element's double
 * parameters as DataContext and preselects the last remembered parameter name. Continue records
 * the combo box choice and Skip records its own caption; both append one record to the saved list,
 * persist it, remember the name in settings and close with a true DialogResult. The Id button
 * selects and shows an element in the active Revit document.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.UserParameters.Models;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils.DataManagement;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrataVan.Utils.UI;

public partial class SelectCustomParameter : Window
{
	/// <summary>
	/// Loaded once in the constructor; each confirmation appends a record and rewrites the whole
	/// list, so existing entries for the same family are not replaced.
	/// </summary>
	public List<SelectedParameterForFamily> SelectedParameters { get; set; }

	public Element Element { get; }

	public string CpvNeedUnit { get; set; }

	public string CpvNeedDescription { get; set; }

	private ElementParameterService elementParameterService;

	public SelectCustomParameter(Element selectedElement, ModelCpvClassifier cpv)
	{
		InitializeComponent();

		SelectedParameters = DataManager.LoadSelectedParameters();

		Element = selectedElement;
		elementParameterService = new ElementParameterService();
		CpvNeedUnit = cpv.Unit;
		CpvNeedDescription = GetDescription.ClassifierLanguage(cpv);

		var doubleParameters = elementParameterService.GetDoubleParametersFromFamily(selectedElement, cpv);
		DataContext = doubleParameters;

		// The remembered name must match exactly; if it is empty or absent from this family,
		// nothing is preselected and Continue prompts until the user picks.
		var savedParameterName = Properties.Settings.Default.FamilyParameterName;
		if (!string.IsNullOrEmpty(savedParameterName))
		{
			var selectedParameter = doubleParameters.FirstOrDefault(p => p.ParameterName == savedParameterName);
			if (selectedParameter is not null) ParameterComboBox.SelectedItem = selectedParameter;
		}
	}
	
	public void SkipElement_Click(object sender, RoutedEventArgs e)
	{
		var button = sender as Button;
		// Sender is the Skip button, so the name recorded here is its caption "Skip element", the
		// name GetVolume skips on; changing the caption changes what is stored and remembered.
		if (button?.Content is string parameterName)
		{
			// Save custom parameter
			SelectedParameters.Add(new SelectedParameterForFamily
			{
				CpvNeedUnit = CpvNeedUnit,
				CpvNeedDescription = CpvNeedDescription,
				FamilyName = FamilyNameLabel.Text,
				SelectedParameterName = parameterName,
			});
			DataManager.SaveSelectedParameters(SelectedParameters);

			// Remember the parameter
			Properties.Settings.Default.FamilyParameterName = parameterName;
			Properties.Settings.Default.Save();
			DialogResult = true;
			Close();
		}
		else
		{
			MessageBox.Show("Error");
		}
	}

	private void ContinueButton_Click(object sender, RoutedEventArgs e)
	{
		var selectedParameter = ParameterComboBox.SelectedItem as GetParameterData;

		if (selectedParameter != null)
		{
			// The family name comes from the parameter's element here, whereas Skip takes it from
			// FamilyNameLabel.
			var element = selectedParameter.ElementInstance;
			var parameterName = selectedParameter.ParameterName;
			
			// Saving the custom parameter
			SelectedParameters.Add(new SelectedParameterForFamily
			{
				CpvNeedUnit = CpvNeedUnit,
				CpvNeedDescription = CpvNeedDescription,
				FamilyName = element.Name,
				SelectedParameterName = parameterName,
			});
			DataManager.SaveSelectedParameters(SelectedParameters);

			// Remember the custom parameter
			Properties.Settings.Default.FamilyParameterName = parameterName;
			Properties.Settings.Default.Save();
			// Cancel closes without setting DialogResult, so ShowDialog returns false and nothing
			// is saved.
			DialogResult = true;
			Close();
		}
		else
		{
			MessageBox.Show(LanguageManager.GetMessageByLanguage("Будь ласка виберіть параметр", "Please select a parameter."));
		}
	}

	private void Cancel_Click(object sender, RoutedEventArgs e) => Close();

	private void Id_Click(object sender, RoutedEventArgs e)
	{
		string text = ((Button)sender).Content?.ToString();

		// The caption is parsed as an element id; for example "12345" selects and shows element
		// 12345, while non-numeric text, zero or an unknown id does nothing.
		if (int.TryParse(text, out var id) && id != 0 && RevitManager.Document.GetElement(new ElementId(id)) != null)
		{
			var elements = new List<ElementId> { new ElementId(id) };
			RevitManager.UIDocument.Selection.SetElementIds(elements);
			RevitManager.UIDocument.ShowElements(elements);
		}
	}
}
