/*
 * Describes one node of a material classifier tree for JSON exchange through Newtonsoft.Json,
 * where each node holds codes, descriptions, price, dimensions and consumption rates, and nests
 * further nodes in Children. String properties marked with NullValueHandling.Ignore are left out
 * of the output when null, and numeric properties marked with DefaultValueHandling.Ignore are left
 * out when they equal their declared default of zero, so mostly filled-in values are written.
 * DisplayedDescription is computed on demand and never serialized.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BrataVan.Services.Parameters;
using Newtonsoft.Json;

namespace BrataVan.Commands.ClassifierMaterial.Model
{
    public class ClassifierMaterialElements
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string _id { get; set; }
        /// <summary>
        /// Origin carries no ignore setting, so it is always written, false included.
        /// </summary>
        public bool Origin { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Code { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DescriptionUA { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DescriptionEN { get; set; }

        /// <summary>
        /// DefaultValue(0.0) plus DefaultValueHandling.Ignore drops a value of exactly 0 on write;
        /// on read an absent field leaves the property at 0, so a real zero and a missing value
        /// look the same after a round trip.
        /// </summary>
        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ElementNestingLevel { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Unit { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Price { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Currency { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParentElementId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerBarcode { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Comment { get; set; }

        /// <summary>
        /// The integer dimensions follow the same rule: a Length of 0 is not written, while a
        /// Length of 120 is.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Length { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Width { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Height { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Perimeter { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Density { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Area { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Volume { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double WeightElement { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double WriteOffCoefficient { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Consumption { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ConsumptionPer1m2 { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ConsumptionPer1m3 { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ConsumptionPer1m { get; set; }

        [DefaultValue(0.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ConsumptionPer1t { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Url { get; set; }

        /// <summary>
        /// Not serialized; uses whatever GetDescription.ClassifierLanguage returns for this node,
        /// and only when that is null falls back to DescriptionEN, which may itself be null.
        /// </summary>
        [JsonIgnore]
        public string DisplayedDescription => GetDescription.ClassifierLanguage(this) ?? DescriptionEN;

        /// <summary>
        /// The initializer makes Children an empty list rather than null, and Ignore compares
        /// against the list type's default of null, so an empty list is still written as an empty
        /// array.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<ClassifierMaterialElements> Children { get; set; } = new List<ClassifierMaterialElements>();
    }
}
