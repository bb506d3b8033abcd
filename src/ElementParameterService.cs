/*
 * Turns one Revit element's numeric parameters into a list of choices for a parameter-picking
 * window, with one entry per parameter. Every entry carries the same element, unit, classifier
 * description, title and unit-specific prompt, so only ParameterName differs between entries.
 */
using Autodesk.Revit.DB;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils.UI;
using System.Collections.Generic;
using static BrataVan.Utils.ParameterHelper;

public class ElementParameterService
{
    /// <summary>
    /// The prompt, title and description are built once before the loop and shared by every entry.
    /// An element with no double parameters yields an empty list, not null.
    /// </summary>
    public List<GetParameterData> GetDoubleParametersFromFamily(Element element, ModelCpvClassifier cpv)
    {
        var parameterList = new List<GetParameterData>();
        string pieceInWindowsMessage = GetNeedWindowsMessage(cpv.Unit);

        var windowTitle = LanguageManager.GetMessageByLanguage("Виберіть параметр", "Select parameter");
        var description = GetDescription.ClassifierLanguage(cpv);

        var parameters = GetDoubleParameters(element);
        foreach (var parameter in parameters)
        {
            parameterList.Add(new GetParameterData
            {
                ParameterName = parameter.Definition.Name,
                FamilyName = element.Name,
                ElementInstance = element,
                NeedCpvUnit = cpv.Unit,
                NeedCpvDescripton = description,
                MessageInWindows = pieceInWindowsMessage,
                WindowTitle = windowTitle,
            });
        }

        return parameterList;
    }

    /// <summary>
    /// "pcs." and "pcs" share the quantity wording, and "kg" gets a shorter wording. Any other
    /// unit, including null, falls to the generic prompt, which leaves the unit out.
    /// </summary>
    private static string GetNeedWindowsMessage(string unit)
    {
        return unit switch
        {
            "pcs." or "pcs" => LanguageManager.GetMessageByLanguage($"Увага! Для визначення кількості {unit} необхідно вибрати параметр для розрахунку", $"Attention! To determine the quantity of {unit}, you need to select a parameter for calculation"),
            "kg" => LanguageManager.GetMessageByLanguage($"Увага! Для визначення {unit} необхідно вибрати параметр для розрахунку", $"Attention! To determine {unit}, you need to select a parameter for calculation"),
            _ => LanguageManager.GetMessageByLanguage("Увага! Для опрацювання елементу необхідно вибрати параметр!", "Attention! To process the element, you must select a parameter!")
        };
    }
}
