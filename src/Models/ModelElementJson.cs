using System.Collections.Generic;

namespace BrataVan.Models
{
    /// <summary>
    /// The root of a classifier JSON: {"data": [...]}.
    /// </summary>
    public class ModelElementJson
    {
        public List<ModelCpvClassifier> data { get; set; }
    }
}
