/*
 * Builds one material row for each Revit element whose material-code parameter holds a value other
 * than null or "*", and looks that code up in the classifier. A found entry supplies the
 * description, unit and price. The row's cost is the element's volume per unit times the
 * classifier's material amount per unit times the price, rounded to two decimals. A code missing
 * from the classifier still yields a row with an error text, "-" as unit and zero amounts, so such
 * elements stay visible in the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Models;
using BrataVan.Services.Classifier;
using BrataVan.Services.Parameters;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.CountAllMaterials.Models
{
    public class ModelRevitElementForMaterial
    {
        public Element Element { get; set; }
        public string IdDB { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Mark { get; set; }
        public string Level { get; set; }
        public double Area { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public double VolumePerUnit { get; set; }
        public double PricePerUnit { get; set; }
        public double Cost { get; set; }
        public double TotalCost { get; set; }
        public string DocumentName { get; set; }
    }

    public static class ElementUtilsPruduct
    {
        [Obsolete]
        public static List<ModelRevitElementForMaterial> GetAllElements(List<Element> elements, ModelElementJson classifier)
        {
            var elementList = new List<ModelRevitElementForMaterial>();
            // The title of the first element's document is used for every found row; with an empty
            // list it is null and the loop below does nothing.
            string documentName = elements.FirstOrDefault()?.Document.Title;

            foreach (Element element in elements)
            {
                string materialCode = GetCpvCode.GetParameterValueTypeOrInstance(element, StaticProjectParameters.cpvMaterialCodeGUID);
                // "*" is treated like an unset value, and such an element gets no row.
                if (materialCode != null && materialCode != "*")
                {

                    string mark = GetMark.GetElementMark(element);
                    string level = GetLevel.GetLevelNameFromElement(element);

                    // A linear search runs for each element; if the classifier holds duplicate
                    // codes, the first match wins.
                    ModelCpvClassifier modelCpvClassifier = classifier.data.Find((ModelCpvClassifier e) => e.Code == materialCode);
                    if (modelCpvClassifier == null)
                    {
                        string errorMeesage =LanguageManager.GetMessageByLanguage("Код не знайдено у класифікаторі!", "Code not found in classifier!");
                        // The error row keeps the element's own data but has no IdDB and a null
                        // DocumentName.
                        var elemData = new ModelRevitElementForMaterial
                        {
                            Element = element,
                            Id = element.Id.IntegerValue,
                            Code = materialCode,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = mark,
                            Level = level,
                            Area = 0,
                            Description = errorMeesage,
                            Unit = "-",
                            VolumePerUnit = 0,
                            PricePerUnit =0,
                            Cost = 0,
                            TotalCost = 0,
                            DocumentName = null
                        };

                        elementList.Add(elemData);
                    }
                    else
                    {
                        string description = GetDescription.ClassifierLanguage(modelCpvClassifier);
                        string unit = modelCpvClassifier.Unit;
                        double basicValue = GetVolume.GetElementVolumePerUnit(element, modelCpvClassifier);
                        double additionalValue = GetUnit.GetMaterialPerUnitFromClassifier(element, modelCpvClassifier);
                        double priceValue = GetPrice.CurrentCurrency(modelCpvClassifier);

                        // With volume per unit 10, material per unit 1.5 and price 3, the cost is
                        // 10 × 1.5 × 3 = 45.00, and VolumePerUnit stores the unrounded product 15.
                        double cost = Math.Round(basicValue * additionalValue * priceValue, 2);
                        string category = element.Category.ToString();

                        var elemData = new ModelRevitElementForMaterial
                        {
                            DocumentName = documentName,
                            Element = element,
                            IdDB = modelCpvClassifier._id,
                            Id = element.Id.IntegerValue,
                            Unit = unit,
                            Code = modelCpvClassifier.Code,
                            Description = description,
                            Category = element.Category.Name,
                            Name = element.Name,
                            Mark = mark,
                            Level = level,
                            VolumePerUnit = basicValue * additionalValue,
                            PricePerUnit = priceValue,
                            Cost = cost,
                        };

                        elementList.Add(elemData);
                    }

                }
            }
            return elementList;
        }
    }
}
