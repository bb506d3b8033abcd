using System.Collections.Generic;

namespace BrataVan.Models
{
    /// <summary>
    /// One entry of a classifier as read from its JSON: a material or a work with its unit, price,
    /// per-unit consumption and, for a work, the materials it needs.
    /// </summary>
    public class ModelCpvClassifier
    {
        public string _id { get; set; }
        public double RowNumber { get; set; }
        public string Code { get; set; }
        public string DescriptionUA { get; set; }
        public string DescriptionEN { get; set; }
        public string Unit { get; set; }
        public double? Price { get; set; }
        public string Currency { get; set; }

        public double ConsumptionPer1m { get; set; }
        public double ConsumptionPer1m2 { get; set; }
        public double ConsumptionPer1m3 { get; set; }
        public double ConsumptionPer1t { get; set; }
        public double ConsumptionPerPcs { get; set; }

        public double MaterialDensity { get; set; }
        public double WeightKgPerUnit { get; set; }
        public double WeightElementT { get; set; }
        public double PerimeterMm { get; set; }
        public double? WriteOffCoefficient { get; set; }

        public List<MaterialsForService> Materials { get; set; }

        /// <summary>
        /// A material that a work consumes, with the user's consumption per unit of work.
        /// </summary>
        public class MaterialsForService
        {
            public string _id { get; set; }
            public string Code { get; set; }
            public string DescriptionUA { get; set; }
            public string Unit { get; set; }
            public double? Price { get; set; }
            public double? CompanyPriceUAH { get; set; }
            public double UserConsumption { get; set; }
            public bool MainMaterial { get; set; }
        }
    }
}
