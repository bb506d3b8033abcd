using System.Collections.Generic;
using System.ComponentModel;
using BrataVan.Services.Parameters;
using Newtonsoft.Json;

namespace BrataVan.Commands.ClassifierWork.Model
{
    /// <summary>
    /// One node of the services classifier tree, the counterpart of ClassifierMaterialElements.
    /// </summary>
    public class ClassifierWorkElements
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string _id { get; set; }
        public bool Origin { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Code { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DescriptionUA { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DescriptionEN { get; set; }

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

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string Url { get; set; }

        [JsonIgnore]
        public string DisplayedDescription => GetDescription.ClassifierLanguage(this) ?? DescriptionEN;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<ClassifierWorkElements> Children { get; set; } = new List<ClassifierWorkElements>();
    }
}
