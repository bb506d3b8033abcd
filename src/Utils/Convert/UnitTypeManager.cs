/*
 * Extension methods that convert Revit internal values into metric units through UnitUtils, one
 * method per target unit.
 */
using Autodesk.Revit.DB;

namespace BrataVan.Utils.Convert
{
    public static class UnitTypeManager
    {
        /// <summary>
        /// Length in internal feet becomes metres, for example 10.0 gives 3.048.
        /// </summary>
        public static double ConvertToMeters(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Meters);
        }
        
        /// <summary>
        /// Internal cubic feet become cubic metres, for example 1.0 gives about 0.0283.
        /// </summary>
        public static double ConvertToCubicMeters(this double volume)
        {
            return UnitUtils.ConvertFromInternalUnits(volume, UnitTypeId.CubicMeters);
        }
        
        public static double ConvertToMillimeters(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters);
        }

        public static double ConvertToSquareMeters(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.SquareMeters);
        }

        public static double ConvertToTonnes(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Tonnes);
        }
        
        public static double ConvertToKilograms(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Kilograms);
        }
    }
}
