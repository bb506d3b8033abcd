/*
 * Holds one row of a material list: the Revit element it came from, with its id, classification
 * text, level, area, quantities and prices, and its parent group, subgroup and phase.
 */
using Autodesk.Revit.DB;

namespace BrataVan.Commands.GoogleDataCenter.Models
{
    public class ModelRevitElementWithGroups
    {
        /// <summary>
        /// May be null; the view's sort reads its id null-safely.
        /// </summary>
        public Element Element { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Level { get; set; }
        public double Area { get; set; }
        public string Description { get; set; }
        public string UnitCode { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// The view sums this as the total weight shown in kg.
        /// </summary>
        public double VolumePerUnit { get; set; }
        public double PricePerUnit { get; set; }
        /// <summary>
        /// The view sums this into the displayed total cost.
        /// </summary>
        public double Cost { get; set; }
        public double TotalCost { get; set; }
        public string PerentGroup { get; set; }
        public string SubGroup { get; set; }
        public string Phase { get; set; }
    }
}
