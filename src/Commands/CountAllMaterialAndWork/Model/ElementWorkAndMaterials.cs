/*
 * Builds the rows of a work and material cost table from Revit elements that carry work codes.
 * Elements are grouped by the work code read from their type or instance parameter. Each group
 * yields a main work row numbered 1, 2, 3 and so on. It is followed by child rows numbered like
 * 2.1 and 2.2, for main materials found in the material classifier and for additional materials
 * attached to the work; a user setting switches each source on. Child totals are summed back onto
 * the main row as material cost, combined cost and a combined price per unit of work volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.CountAllMaterialAndWork.Model
{
    public static class ElementWorkAndMaterials
    {
        [Obsolete]
        public static List<ModelWorkAndMaterial> GetAllElements(
            List<ModelRevitElementForService> elementServices, ModelElementJson classifierMaterial)
        {
            var allElements = new List<ModelWorkAndMaterial>();

            // Groups by the work code parameter value, then orders groups by the Code of their
            // first element. Groups whose first element has Description or Code "*" are skipped
            // below without using up a row number.
            var uniqueWorkElement = elementServices
                .GroupBy(workElement => GetCpvCode.GetParameterValueTypeOrInstance(workElement.Element, StaticProjectParameters.cpvWorkCodeGUID))
                .OrderBy(item => item.FirstOrDefault()?.Code)
                .ToList();

            int numberRow = 1;
            foreach (var item in uniqueWorkElement)
            {
                if (item.FirstOrDefault()?.Description == "*")
                    continue;

                if (item.FirstOrDefault()?.Code == "*")
                    continue;

                string itemCode = "";
                var workCode = item.Key;

                // The group key, a parameter value, is matched against the Code of any element in
                // the full list. The first match supplies the code, description, unit, price and
                // attached materials for the whole group.
                ModelRevitElementForService workCpv = elementServices.Find(item => item.Code == workCode);

                var uniqueWorkElementID = item.Select(workElement => workElement.Element.Id).ToList();

                if (workCpv == null)
                {
                    // Placeholder row: Code holds a localized prompt to add a code and every
                    // amount is zero, so it contributes nothing to totals but still takes a row
                    // number.
                    string errorMessage = LanguageManager.GetMessageByLanguage("Додайте код!", "Add Code");

                    ModelWorkAndMaterial itemRow = new ModelWorkAndMaterial
                    {
                        Id = uniqueWorkElementID,
                        Element = item.FirstOrDefault()?.Element,
                        Code = errorMessage,
                        Unit = "-",
                        Volume = 0.0,
                        PricePerUnit = 0.0,
                        Total = 0.0,
                        MainRow = true,
                        RowNumber = $"{numberRow}"
                    };
                    allElements.Add(itemRow);

                    numberRow++;
                }
                else
                {
                    var idDb = item.FirstOrDefault()?.IdDB;
                    // Work volume is the sum of VolumePerUnit over the group, priced at the
                    // matched element's rate. For example, 12.5 at 40 gives a Total of 500.00,
                    // rounded to two decimals.
                    double volumePerUnit = item.Sum(vol => vol.VolumePerUnit);
                    double pricePerUnit = workCpv.PricePerUnit;

                    ModelWorkAndMaterial itemRow = new ModelWorkAndMaterial
                    {
                        IdDB = idDb,
                        RowNumber = $"{numberRow}",
                        Id = uniqueWorkElementID,
                        Element = item.FirstOrDefault()?.Element,
                        Code = workCpv.Code,
                        Description = workCpv.Description,
                        Unit = workCpv.Unit,
                        Volume = volumePerUnit,
                        VolumePerUnit = 1,
                        PricePerUnit = pricePerUnit,
                        Total = Math.Round(volumePerUnit * pricePerUnit, 2),
                        TotalWorks = Math.Round(volumePerUnit * pricePerUnit, 2),
                        MainRow = true
                    };
                    allElements.Add(itemRow);

                    // i numbers child rows and is shared by both material sources, so additional
                    // materials continue after main ones (for example 3.1, 3.2, then 3.3).
                    // itemCode keeps the code of the last main material row added.
                    int i = 1;
                    double totalOwnMaterial = 0.0;
                    if (Properties.Settings.Default.MainMaterials)
                    {
                        var uniqueMaterialElement = item.GroupBy(
                                workElement => GetCpvCode.GetParameterValueTypeOrInstance(workElement.Element,
                                    StaticProjectParameters.cpvMaterialCodeGUID)).OrderBy(group => group.FirstOrDefault()?.Code)
                            .ToList();
                        foreach (var material in uniqueMaterialElement)
                        {

                            string materialCode = GetCpvCode.GetParameterValueTypeOrInstance(material.FirstOrDefault().Element,
                                StaticProjectParameters.cpvMaterialCodeGUID);
                            // Groups with no material code, or whose code is not in the
                            // classifier, produce no row and do not advance i.
                            if (materialCode != null)
                            {
                                ModelCpvClassifier? cpvItemMaterial =
                                    classifierMaterial.data.Find(item => item.Code == materialCode);
                                if (cpvItemMaterial != null)
                                {
                                    var description = GetDescription.ClassifierLanguage(cpvItemMaterial);
                                    var price = GetPrice.CurrentCurrency(cpvItemMaterial);
                                    var volume =
                                        material.Sum(material =>
                                            GetVolume.GetElementVolumePerUnit(material.Element, cpvItemMaterial));
                                    var volumePerUnitMaterial =
                                        GetUnit.GetMaterialPerUnitFromClassifier(material.FirstOrDefault().Element,
                                            cpvItemMaterial);
                                    
                                    var cefficient = GetValueCoefficientOrOne(cpvItemMaterial.WriteOffCoefficient);

                                    // Element volume is multiplied by the classifier's per-unit
                                    // amount and the write-off coefficient before conversion. With
                                    // volume 10, per-unit 0.2 and coefficient 1.05, the value
                                    // passed is 2.1.
                                    var volumeOneUnit = GetUnit.GetVolumePerUnit(volume* (volumePerUnitMaterial* cefficient), cpvItemMaterial);

                                    ModelWorkAndMaterial itemRowMaterial = new ModelWorkAndMaterial
                                    {
                                        IdDB = cpvItemMaterial._id,
                                        RowNumber = $"{numberRow}.{i}",
                                        Element = material.FirstOrDefault()?.Element,
                                        Id = material.Select(e => e.Element.Id).ToList(),
                                        Code = cpvItemMaterial.Code,
                                        Description = $"  {description}",
                                        Unit = cpvItemMaterial.Unit,
                                        VolumePerUnit =  volumePerUnitMaterial* cefficient,
                                        Volume = volumeOneUnit,
                                        PricePerUnit = price,
                                        Total = Math.Round(volumeOneUnit * price, 2),
                                        MainRow = false,
                                    };

                                    itemCode = cpvItemMaterial.Code;
                                    allElements.Add(itemRowMaterial);

                                    totalOwnMaterial += itemRowMaterial.Total;
                                    i++;
                                }
                            }
                        }
                    }


                    if (Properties.Settings.Default.AdditionalMaterials && workCpv.Materials != null)
                    {
                        foreach (AdditionalMaterial materials in workCpv.Materials)
                        {
                            // Entries flagged MainMaterial are skipped here. An additional
                            // material whose code equals that of the last main material row is
                            // skipped as well; other codes, even if they match an earlier main
                            // row, are still added.
                            if (materials.MainMaterial == false && itemCode != materials.Code)
                            {
                                var volumeOneUnit =
                                    GetUnit.GetVolumePerUnit(volumePerUnit, materials);

                                ModelWorkAndMaterial itemRowMaterial = new ModelWorkAndMaterial
                                {
                                    IdDB = materials._id,
                                    RowNumber = $"{numberRow}.{i}",
                                    Code = materials.Code,
                                    Description = $"    {materials.Description}",
                                    Unit = materials.Unit,
                                    VolumePerUnit = materials.UserConsumption,
                                    Volume = volumeOneUnit,
                                    PricePerUnit = materials.PricePerUnit,
                                    Total = volumePerUnit * materials.UserConsumption * materials.PricePerUnit.Value,
                                    MainRow = false,

                                };
                                allElements.Add(itemRowMaterial);

                                totalOwnMaterial += itemRowMaterial.Total;
                                i++;

                            }
                        }
                    }

                    // With a work Total of 500 and materials of 300, the combined cost is 800;
                    // over a volume of 12.5 that is 64 per unit.
                    itemRow.TotalMaterials = totalOwnMaterial;
                    itemRow.TotalCostWorkAndMaterials = itemRow.Total + totalOwnMaterial;
                    // A zero work volume gives no price per unit (0), not Infinity or NaN.
                    itemRow.PriceWorkAndMaterials = itemRow.Volume == 0 ? 0 : itemRow.TotalCostWorkAndMaterials / itemRow.Volume;

                    numberRow++;
                }



            }

            return allElements;
        }
        /// <summary>
        /// A null or zero coefficient yields 1, leaving amounts unchanged. Any other value, such as
        /// 1.05, is returned as is, negatives included.
        /// </summary>
        public static double GetValueCoefficientOrOne(double? writeOffCoefficient)
        {
            return (writeOffCoefficient == null || writeOffCoefficient == 0) ? 1 : writeOffCoefficient.Value;
        }
    }
}
