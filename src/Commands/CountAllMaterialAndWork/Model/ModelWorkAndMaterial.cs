/*
 * Holds one row of the combined work and materials report: classifier fields, quantities, prices
 * and costs, and the Revit elements the row stands for.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BrataVan.Commands.CountAllMaterialAndWork.Model
{
    public class ModelWorkAndMaterial
    {
        public string IdDB { get; set; }
        public Element Element { get; set; }
        /// <summary>
        /// The view selects and zooms to these ids when the row's button is clicked, and reports
        /// ids whose elements have been deleted.
        /// </summary>
        public List<ElementId> Id { get; set; }
        public bool MainRow { get; set; }
        public string RowNumber { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }

        public double VolumePerUnit { get; set; }
        public double Volume { get; set; }

        public double? PricePerUnit { get; set; }
        public double TotalMaterials { get; set; }
        public double TotalWorks { get; set; }
        /// <summary>
        /// The view sums Total, TotalMaterials and TotalWorks over all rows to fill its three total
        /// fields.
        /// </summary>
        public double Total { get; set; }

        public double TotalCostWorkAndMaterials { get; set; }
        public double PriceWorkAndMaterials { get; set; }
    }
}
