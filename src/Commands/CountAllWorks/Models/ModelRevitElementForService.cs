/*
 * Turns classified Revit elements into cost rows for a works count. Each element's work code is
 * looked up in a budget classifier, the service classifier, or both, depending on a user setting.
 * A match supplies unit, description, per-unit volume and price, and its linked materials become
 * AdditionalMaterial entries. Materials of service matches are resolved through a separate
 * material classifier and their consumption is computed per element, while budget materials are
 * copied as stored. Each element yields at most one row, and none when skipped or, in budget mode,
 * unmatched.
 */
using System;
using Autodesk.Revit.DB;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;
using System.Collections.Generic;

namespace BrataVan.Commands.CountAllWorks.Models
{
    /// <summary>
    /// One output row per element and matched classifier entry. Element keeps the Revit object,
    /// while Id, Category, Name, Mark and Level are copied from it when the row is built.
    /// </summary>
    public class ModelRevitElementForService
    {
        public string IdDB { get; set; }
        public double RowNumber { get; set; }
        public Element Element { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Mark { get; set; }
        public string Level { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public double VolumePerUnit { get; set; }
        public double PricePerUnit { get; set; }
        public double Cost { get; set; }
        /// <summary>
        /// Within this method TotalCost is only set, to 0, in the not-found row; other rows keep
        /// the default.
        /// </summary>
        public double TotalCost { get; set; }
        public string DocumentName { get; set; }
        /// <summary>
        /// Null in not-found rows and an empty or filled list in every matched row, so readers must
        /// handle both.
        /// </summary>
        public List<AdditionalMaterial> Materials { get; set; }
    }

    /// <summary>
    /// A material linked to a matched work entry, with its own code, unit and consumption per unit
    /// of the element.
    /// </summary>
    public class AdditionalMaterial
    {
        public string _id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public double UserConsumption { get; set; }
        /// <summary>
        /// Holds whatever GetPrice.CurrentCurrency or GetPrice.CurrentCurrencyBudget return for the
        /// material.
        /// </summary>
        public double? PricePerUnit { get; set; }
        public bool MainMaterial { get; set; }
    }

    public static class ElementUtilsService
    {
        /// <summary>
        /// Walks the elements in order and appends rows to one list. classifierService and
        /// classifierMaterial must not be null, since their data lists are searched directly,
        /// whereas the budget classifier is fetched here and reached only through a
        /// null-conditional.
        /// </summary>
        [System.Obsolete]
        public static List<ModelRevitElementForService> GetAllElements(
            List<Element> elements,
            ModelElementJson classifierService,
            ModelElementJson classifierMaterial)
        {
            var result = new List<ModelRevitElementForService>();
            // Read once, so every element in a call is handled in the same mode.
            var budgetClassifier = Properties.Settings.Default.BudgetClassifier;

            // Fetched even when budget mode is off; the ?. at the match below means a null result
            // just gives no budget match.
            var classifierBudget = new ClassifierDataService().GetClassifierBudget(budgetClassifier);

            foreach (var element in elements)
            {
                var workCode = GetCpvCode.GetParameterValueTypeOrInstance(element, StaticProjectParameters.cpvWorkCodeGUID);
                // Elements whose work code is exactly "*" produce no row in either mode.
                if (workCode == "*") continue;

                var markMaterial = GetMark.GetElementMark(element);
                // Only the not-found row outside budget mode uses this text; in budget mode an
                // unmatched code produces no row.
                var defaultDescription = LanguageManager.GetMessageByLanguage(
                    "Код не знайдено у класифікаторі!",
                    "Code not found in classifier!"
                );

                var classLevel = GetLevel.GetLevelNameFromElement(element);
                var classCategory = element.Category.ToString();

                if (budgetClassifier)
                {
                    var budgetMatch = classifierBudget?.data.Find(e => e.Code == workCode);
                    var serviceMatch = classifierService.data.Find(e => e.Code == workCode);

                    // Both searches compare against the same workCode, so any non-null match has
                    // that code, and isDifferent is true only when exactly one match is null.
                    // Example: budget and service both found gives false, so only the budget row
                    // is added. Budget missing and service found gives null != code, which is
                    // true, so the service row is added. Neither found adds nothing.
                    var isDifferent = budgetMatch?.Code != serviceMatch?.Code;

                    if (budgetMatch != null)
                    {
                        var classDescription = GetDescription.ClassifierLanguage(budgetMatch);
                        // Volume is rounded to 3 decimals and cost to 2; for example, a volume of
                        // 2.34567 becomes 2.346.
                        var elementPerUnit = Math.Round(GetVolume.GetElementVolumePerUnit(element, budgetMatch), 3);
                        // The budget price is fixed at 0, so every budget row has Cost 0 (e.g.
                        // 2.346 × 0 = 0), while its materials still get prices below.
                        int pricePerUnit = 0;
                        var costPerUnit = Math.Round(elementPerUnit * pricePerUnit, 2);

                        var elemRevit = new ModelRevitElementForService
                        {
                            RowNumber = budgetMatch.RowNumber,
                            Element = element,
                            Id = element.Id.IntegerValue,
                            IdDB = budgetMatch._id,
                            Unit = budgetMatch.Unit,
                            Code = budgetMatch.Code,
                            Description = classDescription,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = markMaterial,
                            Level = classLevel,
                            VolumePerUnit = elementPerUnit,
                            PricePerUnit = pricePerUnit,
                            Cost = costPerUnit,
                            Materials = new List<AdditionalMaterial>()
                        };

                        // Budget materials are copied straight from the entry, keeping its stored
                        // UserConsumption instead of a per-element value, and are priced with the
                        // budget-specific helper.
                        if (budgetMatch.Materials != null)
                        {
                            foreach (var mat in budgetMatch.Materials)
                            {
                                var desc = GetDescription.ClassifierLanguageDescriptionForRelatedMaterial(mat);
                                var price = GetPrice.CurrentCurrencyBudget(mat);

                                var additionalMat = new AdditionalMaterial
                                {
                                    _id = mat._id,
                                    Code = mat.Code,
                                    Description = desc,
                                    Unit = mat.Unit,
                                    UserConsumption = mat.UserConsumption,
                                    MainMaterial = mat.MainMaterial,
                                    PricePerUnit = price
                                };

                                elemRevit.Materials.Add(additionalMat);
                            }
                        }

                        result.Add(elemRevit);
                    }

                    // Only reached when the budget match is missing, so the service entry fills
                    // the gap for that element.
                    if (serviceMatch != null && isDifferent)
                    {
                        var classDescription = GetDescription.ClassifierLanguage(serviceMatch);
                        var elementPerUnit = Math.Round(GetVolume.GetElementVolumePerUnit(element, serviceMatch), 3);
                        // Unlike the budget row, the service price comes from the entry; for
                        // example, volume 2.346 at price 150 gives a cost of 351.9.
                        var pricePerUnit = GetPrice.CurrentCurrency(serviceMatch);
                        var costPerUnit = Math.Round(elementPerUnit * pricePerUnit, 2);

                        var elemRevit = new ModelRevitElementForService
                        {
                            RowNumber = serviceMatch.RowNumber,
                            Element = element,
                            Id = element.Id.IntegerValue,
                            IdDB = serviceMatch._id,
                            Unit = serviceMatch.Unit,
                            Code = serviceMatch.Code,
                            Description = classDescription,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = markMaterial,
                            Level = classLevel,
                            VolumePerUnit = elementPerUnit,
                            PricePerUnit = pricePerUnit,
                            Cost = costPerUnit,
                            Materials = new List<AdditionalMaterial>()
                        };

                        if (serviceMatch.Materials != null)
                        {
                            foreach (var material in serviceMatch.Materials)
                            {
                                // Each linked material is resolved by code in the material
                                // classifier; codes not found there are skipped, so they add no
                                // material entry.
                                var materialItem = classifierMaterial.data.Find(item => item.Code == material.Code);
                                if (materialItem != null)
                                {
                                    var itemDescription = GetDescription.ClassifierLanguage(materialItem);
                                    // Consumption here is calculated from the element and the
                                    // classifier item rather than copied from the link.
                                    var userConsumption = GetUnit.GetMaterialPerUnitFromClassifier(element, materialItem);
                                    var price = GetPrice.CurrentCurrency(materialItem);

                                    var additionalMat = new AdditionalMaterial
                                    {
                                        _id = materialItem._id,
                                        Code = materialItem.Code,
                                        Description = itemDescription,
                                        Unit = materialItem.Unit,
                                        UserConsumption = userConsumption,
                                        MainMaterial = material.MainMaterial,
                                        PricePerUnit = price
                                    };

                                    elemRevit.Materials.Add(additionalMat);
                                }
                            }
                        }

                        result.Add(elemRevit);
                    }
                }
                else
                {
                    // Without budget mode only the service classifier is consulted, and every
                    // element that got past the "*" check yields exactly one row.
                    var serviceMatch = classifierService.data.Find(e => e.Code == workCode);

                    if (serviceMatch == null)
                    {
                        // The placeholder row keeps the element's own work code, with "-" as unit
                        // and zeros for all amounts. RowNumber, IdDB and Materials stay at their
                        // defaults, so Materials is null.
                        var elemRevit = new ModelRevitElementForService
                        {
                            Element = element,
                            Id = element.Id.IntegerValue,
                            Code = workCode,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = markMaterial,
                            Level = classLevel,
                            Description = defaultDescription,
                            Unit = "-",
                            VolumePerUnit = 0,
                            PricePerUnit = 0,
                            Cost = 0,
                            TotalCost = 0
                        };

                        result.Add(elemRevit);
                    }
                    else
                    {
                        // Same row building as the budget-mode service branch, including volume
                        // and cost rounding and the material lookup.
                        var classDescription = GetDescription.ClassifierLanguage(serviceMatch);
                        var elementPerUnit = Math.Round(GetVolume.GetElementVolumePerUnit(element, serviceMatch), 3);
                        var pricePerUnit = GetPrice.CurrentCurrency(serviceMatch);
                        var costPerUnit = Math.Round(elementPerUnit * pricePerUnit, 2);

                        var elemRevit = new ModelRevitElementForService
                        {
                            RowNumber = serviceMatch.RowNumber,
                            Element = element,
                            Id = element.Id.IntegerValue,
                            IdDB = serviceMatch._id,
                            Unit = serviceMatch.Unit,
                            Code = serviceMatch.Code,
                            Description = classDescription,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = markMaterial,
                            Level = classLevel,
                            VolumePerUnit = elementPerUnit,
                            PricePerUnit = pricePerUnit,
                            Cost = costPerUnit,
                            Materials = new List<AdditionalMaterial>()
                        };

                        if (serviceMatch.Materials != null)
                        {
                            foreach (var material in serviceMatch.Materials)
                            {
                                var materialItem = classifierMaterial.data.Find(item => item.Code == material.Code);
                                if (materialItem != null)
                                {
                                    var itemDescription = GetDescription.ClassifierLanguage(materialItem);
                                    var userConsumption = GetUnit.GetMaterialPerUnitFromClassifier(element, materialItem);
                                    var price = GetPrice.CurrentCurrency(materialItem);

                                    var additionalMat = new AdditionalMaterial
                                    {
                                        _id = materialItem._id,
                                        Code = materialItem.Code,
                                        Description = itemDescription,
                                        Unit = materialItem.Unit,
                                        UserConsumption = userConsumption,
                                        MainMaterial = material.MainMaterial,
                                        PricePerUnit = price
                                    };

                                    elemRevit.Materials.Add(additionalMat);
                                }
                            }
                        }

                        result.Add(elemRevit);
                    }
                }
            }

            // Rows follow the order of the input elements, with none for skipped elements or, in
            // budget mode, unmatched ones.
            return result;
        }
    }
}
