using Autodesk.Revit.DB;

namespace BrataVan.Utils.Convert
{
    /// <summary>
    /// Static helpers converting values from Revit internal units into metric display units; they
    /// assume the input is in internal units (feet-based for length, area and volume).
    /// </summary>
    public class UnitTypeManager
    {
        public static double ConvertToMeters(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Meters);
        }
        
        /// <summary>
        /// Volume must come in internal cubic units; passing a length here gives a meaningless
        /// result.
        /// </summary>
        public static double ConvertToCubicMeters(double volume)
        {
            return UnitUtils.ConvertFromInternalUnits(volume, UnitTypeId.CubicMeters);
        }
        
        public static double ConvertToMillimeters(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters);
        }

        public static double ConvertToSquareMeters(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.SquareMeters);
        }

        public static double ConvertToTonnes(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Tonnes);
        }
        
        public static double ConvertToKilograms(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Kilograms);
        }
    }
}
