using Autodesk.Revit.DB;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Models;
using Settings = BrataVan.Properties.Settings;
using BrataVan.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace BrataVan.Services.Parameters
{
    public class GetUnit
    {
        /// <summary>
        /// Get Consumption per unit from ClassifierService.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="cpvItem"></param>
        /// <returns></returns>
        [Obsolete]
        public static double GetMaterialPerUnitFromClassifier(Element element, ModelCpvClassifier cpvItem)
        {
            // Without a work code on the element or its type there is no unit to match, so the
            // neutral consumption of 1 is used.
            string workCode = GetCpvCode.GetParameterValueTypeOrInstance(element, StaticProjectParameters.cpvWorkCodeGUID);

            if (workCode == null)
                return 1;

            // Беремо з налаштувань список ВСІХ CPV робіт
            string serializedClassifierService = Settings.Default.SerializedClassifierService;
            
            // Якщо это ВСІ CPV роботи
            if (!string.IsNullOrEmpty(serializedClassifierService))
            {
                // The whole service list is deserialized on every call and the first entry whose
                // Code equals the work code is taken.
                var classifierService =
                    JsonConvert.DeserializeObject<ModelElementJson>(serializedClassifierService)?.data.Find(item => item.Code == workCode);

                // Якщо тип роботи знайдено
                if (classifierService != null)
                {
                    if (classifierService.Unit == "m")
                    {
                        // A null cpvItem or non-positive consumption gives 1, so the quantity
                        // stays unscaled rather than becoming 0.
                        return cpvItem?.ConsumptionPer1m > 0 ? cpvItem.ConsumptionPer1m : 1;
                    }
                    else if (classifierService.Unit == "m2")
                    {
                        return cpvItem?.ConsumptionPer1m2 > 0 ? cpvItem.ConsumptionPer1m2 : 1;
                    }
                    else if (classifierService.Unit == "m3")
                    {
                        return cpvItem?.ConsumptionPer1m3 > 0 ? cpvItem.ConsumptionPer1m3 : 1;
                    }
                    else if (classifierService.Unit == "t")
                    {
                        return cpvItem?.ConsumptionPer1t > 0 ? cpvItem.ConsumptionPer1t : 1;
                    }
                    else if (classifierService.Unit == "pcs." || classifierService.Unit == "pcs")
                    {
                        // округлюю до вверх, так-як це 1, 2, 3 ... штк. 
                        return Math.Ceiling(cpvItem?.ConsumptionPerPcs > 0 ? cpvItem.ConsumptionPerPcs : 1);
                    }
                }

                // Работ не знайдено
                else if (classifierService == null)
                {
                    // 1 кг металопрокату
                    if (cpvItem?.Unit == "kg" && cpvItem.ConsumptionPer1m2 >= 0)
                    {
                        // A null cpvItem matches neither unit here and falls back to 1 below.
                        return cpvItem.ConsumptionPer1m2;
                    }
                    else if (cpvItem?.Unit == "pcs" || cpvItem?.Unit == "pcs.")
                    {
                        string familyParamName = Settings.Default.FamilyParameterName;
                        // The family parameter named in settings decides whether the per-m2 or
                        // per-m3 consumption applies to piece items.
                        BuiltInParameter builtInParam = ParameterHelper.FindBuiltInParameterByName(element, familyParamName);

                        if (builtInParam == StaticProjectParameters.MassDensity_Param)
                        {
                            return cpvItem.ConsumptionPer1m2;
                        }                            
                        else if (builtInParam == StaticProjectParameters.VolumeDensity_Param)
                        {
                            return cpvItem.ConsumptionPer1m3;
                        }
                    }
                }
                // Any unmatched unit or parameter falls back to 1.
                return 1;
            }

            return 1;
        }
        
        /// <summary>
        /// Get Units for budget in pcs.
        /// </summary>
        /// <param name="totalVolumeWork"></param>
        /// <param name="elementBudget"></param>
        /// <returns></returns>
        public static double GetVolumePerUnit(double totalVolumeWork, ModelCpvClassifier elementBudget)
        {
            // Returns the volume unchanged for measured units, pieces rounded up; any other
            // unit gives 0.
            if (elementBudget != null)
            {
                if (elementBudget.Unit == "m" || elementBudget.Unit == "m2" || elementBudget.Unit == "m3"
                    || elementBudget.Unit == "t" || elementBudget.Unit == "kg")
                {
                    return totalVolumeWork;
                }
                else if (elementBudget.Unit == "pcs." || elementBudget.Unit == "pcs")
                {
                    // Pieces are whole, so 2.1 becomes 3.
                    return Math.Ceiling(totalVolumeWork); // округлюю до вверх
                }
            }
            return 0;
        }

        /// <summary>
        /// Get Units for added service material in pcs
        /// </summary>
        /// <param name="totalVolumeWork"></param>
        /// <param name="elementBudget"></param>
        /// <returns></returns>
        public static double GetVolumePerUnit(double totalVolumeWork, AdditionalMaterial elementBudget)
        {
            if (elementBudget != null)
            {
                if (elementBudget.Unit == "m" || elementBudget.Unit == "m2" || elementBudget.Unit == "m3"
                    || elementBudget.Unit == "t" || elementBudget.Unit == "kg")
                {
                    // The volume is scaled by the consumption the user entered, so 12 m2 at 0.5
                    // gives 6.
                    return totalVolumeWork * elementBudget.UserConsumption;
                }
                else if (elementBudget.Unit == "pcs." || elementBudget.Unit == "pcs")
                {
                    // Rounded up after scaling, so 5 at 0.3 gives 1.5 and then 2.
                    return Math.Ceiling(totalVolumeWork * elementBudget.UserConsumption); // округлюю до вверх
                }
            }
            return 0;
        }

        /// <summary>
        /// Get Units for added service material in pcs
        /// </summary>
        /// <param name="totalVolumeWork"></param>
        /// <param name="elementService"></param>
        /// <returns></returns>
        public static double GetVolumePerUnit(double totalVolumeWork, ModelCpvClassifier.MaterialsForService elementService)
        {
            if (elementService != null)
            {
                if (elementService.Unit == "m" || elementService.Unit == "m2" || elementService.Unit == "m3" 
                    || elementService.Unit == "t" || elementService.Unit == "kg")
                {
                    // Same rule as for AdditionalMaterial: volume times UserConsumption for
                    // measured units, and pieces rounded up.
                    return totalVolumeWork * elementService.UserConsumption;
                }
                else if (elementService.Unit == "pcs." || elementService.Unit == "pcs")
                {
                    return Math.Ceiling(totalVolumeWork * elementService.UserConsumption); // округлюю до вверх
                }
            }
            return 0;
        }
    }
}
