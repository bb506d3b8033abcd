/*
 * Builds a flat list of estimate rows from Revit elements. Elements are grouped by the work code
 * read from their parameters, and each group becomes one work row priced from the classifier. When
 * the material setting is on, the group's elements are grouped again by material code, and the
 * material rows are added straight after their work row. The work row's material total and
 * combined total are filled in only after its material rows are summed. The result is each work
 * row followed by its own non-main material rows, and consumers walk that order to attach
 * materials to works.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataVan.Commands.AddProject.Models
{
    public static class ElementWorkAnaMaterialModel
    {
        [Obsolete]
        public static List<ModelWorkAndMaterial> GetAllWorkAndMaterials(List<ModelRevitElementForService> elements, ModelElementJson classifier)
        {
            List<ModelWorkAndMaterial> items = new List<ModelWorkAndMaterial>();

            // Groups are keyed by the work code taken from the type or instance parameter. They
            // are ordered by the RowNumber of each group's first element, so the output follows
            // classifier row order rather than model order.
            foreach (var workGroup in elements.GroupBy(workElement => GetCpvCode.GetParameterValueTypeOrInstance(workElement.Element, StaticProjectParameters.cpvWorkCodeGUID))
                                                                               .OrderBy(item => item.FirstOrDefault()?.RowNumber)
                                                                               .ToList())
            {
                // A group whose first element has the description "*" produces no rows, neither a
                // work row nor material rows.
                if (workGroup.FirstOrDefault()?.Description != "*")
                {
                    string? workCode = workGroup.Key;
                    ModelCpvClassifier? workItem = classifier.data.Find(item => item.Code == workCode);

                    var ids = workGroup.Select(workElement => workElement.Element.Id).ToList();

                    // A code with no classifier entry still gets a main row that prompts the user
                    // to add a code, with zero volume and price. This keeps its elements listed
                    // and selectable by Id, but no material rows are built for it.
                    if (workItem == null)
                    {
                        string noCode = LanguageManager.GetMessageByLanguage("Додайте код!", "Add Code");
                        ModelWorkAndMaterial newItem = new ModelWorkAndMaterial()
                        {
                            Id = ids,
                            Element = workGroup.FirstOrDefault()?.Element,
                            Code = noCode,
                            Unit = "-",
                            Volume = 0,
                            PricePerUnit = 0,
                            Total = 0,
                            MainRow = true
                        };

                        items.Add(newItem);
                    }
                    else
                    {
                        string? idWorkFromSheduling = workGroup.FirstOrDefault()?.IdDB;
                        // Volume is the sum of each element's VolumePerUnit. Elements with 2, 3
                        // and 5 give 10, and at a price of 4.5 the work Total is 45.00.
                        double workVolume = workGroup.Sum(vol => vol.VolumePerUnit);
                        string? description = GetDescription.ClassifierLanguage(workItem);
                        double price = GetPrice.CurrentCurrency(workItem);

                        // Work rows always have VolumePerUnit 1. Total and TotalWorks carry the
                        // same rounded work cost.
                        ModelWorkAndMaterial work = new ModelWorkAndMaterial()
                        {
                            IdDB = idWorkFromSheduling,
                            RowNumber = workItem.RowNumber.ToString(),
                            Id = ids, // Прохідний параметр - лист
                            Element = workGroup.FirstOrDefault()?.Element,
                            Code = workItem.Code,
                            Description = description,
                            Unit = workItem.Unit,
                            Volume = workVolume,
                            VolumePerUnit = 1,
                            PricePerUnit = price,
                            Total = Math.Round(workVolume * price, 2),
                            TotalWorks = Math.Round(workVolume * price, 2),
                            MainRow = true
                        };

                        items.Add(work);

                        // Add Materials from Works
                        double totalMaterial = 0;

                        if (Properties.Settings.Default.MainMaterials)
                        {
                            // Subgrouping happens within this work group only, so a material used
                            // under two works gets a separate row under each.
                            var materialGroups = workGroup.GroupBy(workElement => GetCpvCode.GetParameterValueTypeOrInstance(workElement.Element, StaticProjectParameters.cpvMaterialCodeGUID))
                                                          .ToList();

                            foreach (var materialGroup in materialGroups)
                            {
                                ModelCpvClassifier? cpvItemMaterial;
                                var materialElement = materialGroup.FirstOrDefault()?.Element;
                                string? materialCode = GetCpvCode.GetParameterValueTypeOrInstance(materialElement, StaticProjectParameters.cpvMaterialCodeGUID);

                                // Groups with no material code, or with a code missing from the
                                // classifier, are skipped and add nothing to the material total.
                                if (materialCode != null)
                                {
                                    cpvItemMaterial = classifier.data.Find(item => item.Code == materialCode);

                                    if (cpvItemMaterial != null)
                                    {
                                        string? descriptionMaterialClass = GetDescription.ClassifierLanguage(cpvItemMaterial);
                                        double priceMaterialClass = GetPrice.CurrentCurrency(cpvItemMaterial);
                                        // Material volume is computed for each element against the
                                        // classifier entry, while the per-unit use is read from
                                        // the group's first element only.
                                        double volumeMaterial = materialGroup.Sum(material => GetVolume.GetElementVolumePerUnit(material.Element, cpvItemMaterial));
                                        double materialsPerUnit = GetUnit.GetMaterialPerUnitFromClassifier(materialGroup.FirstOrDefault().Element, cpvItemMaterial);

                                        // The write-off coefficient scales the volume, the per-unit
                                        // use and so the cost: 10 units at 5.00 with coefficient
                                        // 1.1 give volume 11 and cost 55.00.
                                        double coefficient = GetValueCoefficientOrOne(cpvItemMaterial.WriteOffCoefficient);

                                        ModelWorkAndMaterial childItem = new ModelWorkAndMaterial()
                                        {
                                            IdDB = cpvItemMaterial._id,
                                            RowNumber = cpvItemMaterial.RowNumber.ToString(),
                                            Element = materialGroup.FirstOrDefault()?.Element, // Прохідний параметр - взято лише перший
                                            Id = materialGroup.Select(e => e.Element.Id).ToList(), // Прохідний параметр - лист
                                            Code = cpvItemMaterial.Code,
                                            Description = "  " + descriptionMaterialClass,
                                            Unit = cpvItemMaterial.Unit,
                                            VolumePerUnit = materialsPerUnit * coefficient,
                                            Volume = volumeMaterial * coefficient,
                                            PricePerUnit = priceMaterialClass,
                                            Total = Math.Round(volumeMaterial * coefficient * priceMaterialClass, 2),
                                            MainRow = false
                                        };

                                        items.Add(childItem);

                                        // The already rounded child totals are accumulated, so the
                                        // work's material total is a sum of two-decimal values.
                                        totalMaterial += childItem.Total;
                                    }
                                }
                            }
                        }

                        // With the material setting off, or with no matching materials,
                        // TotalMaterials stays 0 and the combined cost equals the work Total.
                        work.TotalMaterials = totalMaterial;
                        work.TotalCostWorkAndMaterials = work.Total + totalMaterial;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A missing or zero write-off coefficient counts as 1, so it never zeroes the material
        /// volume and cost. Any other value is returned as given, negatives included, so 1.15 stays
        /// 1.15.
        /// </summary>
        public static double GetValueCoefficientOrOne(double? writeOffCoefficient)
        {
            if (writeOffCoefficient == null || writeOffCoefficient == 0)
            {
                return 1;
            }

            return (double)writeOffCoefficient;
        }
    }
}
