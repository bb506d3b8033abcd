/*
 * Turns one Revit element into a single quantity in the unit named by a classifier entry: m2, m3,
 * m, kg, t or a piece count. GetElementVolumePerUnit tests the element's type, then its category.
 * Each unit branch calls a helper that reads built-in parameters, sums solid or curve geometry, or
 * multiplies widths, heights and lengths. When no built-in value fits, a parameter name saved per
 * family name is read through DataManager. Failing that, the SelectCustomParameter dialog opens
 * and the name is taken from Settings.Default.FamilyParameterName, which GetParameterValueFromJson
 * also writes and GetValueFromJsonOrSelectParameter reads back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using BrataVan.Commands.UserParameters.Models;
using BrataVan.Models;
using Settings = BrataVan.Properties.Settings;
using BrataVan.Utils;
using BrataVan.Utils.Convert;
using BrataVan.Utils.DataManagement;
using BrataVan.Utils.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitUtils = Autodesk.Revit.DB.UnitUtils;

namespace BrataVan.Services.Parameters
{
    /// <summary>
    /// Holds no fields. Each member works from its arguments, the element's document or
    /// RevitManager.Document, the application settings and the selections DataManager loads.
    /// </summary>
    public static class GetVolume
    {
        /// <summary>
        /// Picks a quantity by testing types in a fixed order: Wall, Part, Floor/Ceiling/Roof,
        /// RebarInSystem, Rebar, AssemblyInstance, Stairs, Railing, pipe, duct, flex duct, conduit
        /// and cable tray, then any other non-null element by category. Once a type test matches,
        /// its block always returns, so later branches never see that element. Both "pcs." and
        /// "pcs" mean a piece count, and a unit a block does not handle gives 0. Several paths open
        /// a modal dialog, so the call must run where UI can be shown.
        /// </summary>
        [Obsolete]
        public static double GetElementVolumePerUnit(Autodesk.Revit.DB.Element element, ModelCpvClassifier classifier)
        {
            // =============================================================================
            if (element is Autodesk.Revit.DB.Wall wall && wall.WallType.Kind == WallKind.Basic)
            {
                // Revit keeps HOST_AREA_COMPUTED in square feet, so it is converted before it is
                // returned.
                if (classifier.Unit == "m2") return element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble().ConvertToSquareMeters();
                else if (classifier.Unit == "m3") return element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble().ConvertToCubicMeters();
                else if (classifier.Unit == "m") return element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().ConvertToMeters(); //подсчёт длины стен
                else if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества стен
                return 0;
            }
            // Stacked, curtain and other non-basic walls share the area, volume and length
            // readings of basic walls, but their piece count comes from a parameter value, not a
            // fixed 1.
            if (element is Autodesk.Revit.DB.Wall wallstack && wallstack.WallType.Kind != WallKind.Basic)
            {
                if (classifier.Unit == "m2") return element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble().ConvertToSquareMeters();
                if (classifier.Unit == "m3") return element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble().ConvertToCubicMeters();
                if (classifier.Unit == "m") return element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().ConvertToMeters(); //подсчёт длины стен
                // This can show SelectCustomParameter, so the count may depend on a parameter the
                // user picks and not on the element alone.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return GetValueFromJsonOrSelectParameter(element, classifier);
                return 0;
            }
            // =============================================================================
            if (element is Part)
            {
                #region Расчет расхода Part
                // For a count, the part's area or volume is multiplied by a consumption rate and
                // rounded up; when that gives 0, for example a part with zero area, the count
                // falls back to one piece.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs")
                {
                    // Попытка рассчитать необходимое количество материала на основе расхода частей (м2 или м3).
                    double requiredMaterialCount = CalculateMaterialFromPartsConsumption(element, classifier);

                    // Если получилось рассчитать на основе предыдущих расчетов, возвращаем результат.
                    if (requiredMaterialCount != 0) return requiredMaterialCount;

                    // Если расчет по частям не удался, возвращаем 1.
                    return 1.0;
                }
                // Kilograms for a part are its area in m2 times ConsumptionPer1m2; e.g. 8 m2 at
                // 1.5 per m2 gives 12.
                if (classifier.Unit == "m2") return GetAreaParts(element); // Подсчёт площади
                else if (classifier.Unit == "m3") return GetVolumeParts(element);
                else if (classifier.Unit == "kg") return GetAreaParts(element) * classifier.ConsumptionPer1m2;
                // Reached for a part whose unit is none of pcs, m2, m3 or kg, such as m or t.
                return 0;
                #endregion
            }
            // =============================================================================
            if (element is Autodesk.Revit.DB.Floor || element is Autodesk.Revit.DB.Ceiling || element is Autodesk.Revit.DB.RoofBase)
            {
                // Floors, ceilings and roofs share this branch, but only floors get a tonnage.
                // With WeightKgPerUnit above 0 the floor's area is multiplied by that weight per
                // square meter; otherwise its volume is multiplied by MaterialDensity, and the
                // product goes through ConvertToTonnes. Example: 40 m2 at 250 gives 10000 before
                // conversion.
                if (classifier.Unit == "m2") return element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble().ConvertToSquareMeters();
                else if (classifier.Unit == "m3") return element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble().ConvertToCubicMeters();
                else if (classifier.Unit == "t" && element is Autodesk.Revit.DB.Floor) return classifier.WeightKgPerUnit > 0 ? (GetAreaComputed(element) * classifier.WeightKgPerUnit).ConvertToTonnes() : (GetVolumeComputed(element) * classifier.MaterialDensity).ConvertToTonnes();
                else if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество плит
                return 0;
            }
            // =============================================================================
            if (element is RebarInSystem rebarSystem)
            {
                // Rebar placed as part of an area or path system: the mass comes from the bar
                // set's own volume and MaterialDensity, and tonnes divide that figure by 1000,
                // e.g. 2350 gives 2.35.
                if (classifier.Unit == "kg") return GetWeightRebarSystem(element, classifier); //подсчёт массы армирования
                else if (classifier.Unit == "t") return (GetWeightRebarSystem(element, classifier) / 1000);
                else if (classifier.Unit == "m") return GetLengthRebar(element); //подсчёт длины армирования
                else if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества арматуры
                return 0;
            }
            if (element is Rebar rebar)
            {
                // Standalone rebar offers the same units as the system case above, but its mass
                // goes through GetWeightRebar, whose fallback also serves rebar-category elements
                // that are not Rebar objects.
                if (classifier.Unit == "kg") return GetWeightRebar(element, classifier); //подсчёт массы армирования
                else if (classifier.Unit == "t") return (GetWeightRebar(element, classifier) / 1000);
                else if (classifier.Unit == "m") return GetLengthRebar(element); //подсчёт длины армирования
                else if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества арматуры
                return 0;
            }
            // =============================================================================
            if (element is Autodesk.Revit.DB.AssemblyInstance assemb)
            {
                // An assembly is only ever counted as one piece; any measured unit returns 0 for
                // it.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                return 0;
            }
            // =============================================================================
            if (element is Stairs stairs)
            {
                // Stair volume sums the solids of the stair geometry, in cubic feet, before
                // ConvertToCubicMeters; a count is one piece.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                if (classifier.Unit == "m3") return GetElementVolumeFromGeometry(element).ConvertToCubicMeters();
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества
                return 0;
            }
            if (element is Autodesk.Revit.DB.Architecture.Railing railing)
            {
                // Only railings in the stair railing category are measured, by count or by
                // CURVE_ELEM_LENGTH in meters; every other railing returns 0 for any unit.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StairsRailing)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                    if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества
                }
                return 0;
            }
            // Навигация по остальным категориям трубопровода
            if (element is Autodesk.Revit.DB.Plumbing.Pipe pipeOs)
            {
                // Pipes give one piece or their curve length in meters; area and volume return 0
                // for them.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количества
                return 0;
            }
            if (element is Duct ductOs)
            {
                // Duct area reads the surface-area parameter. Volume multiplies length in meters
                // by width × height in m2; e.g. 4 m of a 0.5 × 0.3 m duct gives 0.6 m3.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                if (classifier.Unit == "m2") return GetAreaDuct(element);
                if (classifier.Unit == "m3") return GetCurveLength(element) * GetSectionAreaDuct(element);
                return 0;
            }
            if (element is Autodesk.Revit.DB.Mechanical.FlexDuct flexDuctOs)
            {
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                // Flex ducts are treated as cylinders: area is the lateral surface π·d·l and
                // volume is π·r²·l. Example: d = 0.2 m and l = 5 m give about 3.14 m2 and 0.157
                // m3.
                if (classifier.Unit == "m2") { double d = GetDiameterFlexDuct(element); double l = GetCurveLength(element); return Math.PI * d * l; }
                if (classifier.Unit == "m3") { double r = GetDiameterFlexDuct(element) / 2; double l = GetCurveLength(element); return Math.PI * r * r * l; }
                if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                return 0;
            }
            if (element is Conduit conduitOs)
            {
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                // Conduits use their outer diameter in the same cylinder formulas, so the volume
                // is that of the full outer cylinder. Example: d = 0.05 m over 10 m gives about
                // 1.571 m2 and 0.0196 m3.
                if (classifier.Unit == "m2") { double d = GetDiameterOutsideConduit(element); double l = GetCurveLength(element); return Math.PI * d * l; }
                if (classifier.Unit == "m3") { double r = GetDiameterOutsideConduit(element) / 2; double l = GetCurveLength(element); return Math.PI * r * r * l; }
                if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                return 0;
            }
            if (element is CableTray cableTrayOs)
            {
                // Tray area is width × length and volume is width × height × length, all in
                // meters; e.g. a 0.3 m wide, 0.1 m high, 10 m tray gives 3 m2 and 0.3 m3.
                if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                if (classifier.Unit == "m") return GetCurveLength(element); //подсчёт длины
                if (classifier.Unit == "m2") { double w = GetWidthCableTray(element); double l = GetCurveLength(element); return w * l; }
                if (classifier.Unit == "m3") { double w = GetWidthCableTray(element); double h = GetHeightCableTray(element); double l = GetCurveLength(element); return w * h * l; }
                return 0;
            }
            // =============================================================================
            if (element is FamilyInstance fi || element is not null)
            {
                // A window's length is its width. GetWidthFromWindow only finds one for a window
                // nested in another window family. Otherwise the value comes from the parameter
                // saved for this family name, and if that is 0 the user picks one and it is read
                // again. Window units other than count, m and m2 fall through to the later
                // category checks.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                    if (classifier.Unit == "m")
                    {
                        double width = GetWidthFromWindow(element);
                        if (width > 0) { return width; }
                        else if (width == 0)
                        {
                            double value = GetParameterValueFromJson(element, classifier);
                            if (value == 0)
                            {
                                // ShowDialog blocks until the window closes, so the second lookup
                                // reads the store after the user's choice; the raw value is
                                // converted to meters only after it is read.
                                new SelectCustomParameter(element, classifier).ShowDialog();
                                return GetParameterValueFromJson(element, classifier).ConvertToMeters();
                            }
                            return value.ConvertToMeters();
                        }
                    }
                    else if (classifier.Unit == "m2") return GetAreaFromWindowDoor(element);
                }
                // Doors give one piece or width × height from GetAreaFromWindowDoor; any other
                // unit continues to the later category checks.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество
                    if (classifier.Unit == "m2") return GetAreaFromWindowDoor(element);
                }
                // Covers structural and architectural columns and structural foundations. Volume
                // and tonnage come from solid geometry, and tonnage multiplies cubic meters by
                // MaterialDensity, e.g. 0.9 m3 at 2500 gives 2250 before ConvertToTonnes. Length
                // uses the level-aware GetColumnLength for columns and the offset gap of
                // GetPileLength for foundations.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                    if (classifier.Unit == "m3") return GetElementVolumeFromGeometry(element).ConvertToCubicMeters();
                    if (classifier.Unit == "t") return (GetElementVolumeFromGeometry(element).ConvertToCubicMeters() * classifier.MaterialDensity).ConvertToTonnes();
                    if (classifier.Unit == "m")
                    {
                        if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) { return GetColumnLength(element); }
                        else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation) { return GetPileLength(element); }
                    }
                    else if (classifier.Unit == "m2" && classifier.PerimeterMm != 0)
                    {
                        // A non-zero PerimeterMm is converted from millimeters to meters and
                        // multiplied by the length in meters.
                        if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns) { return classifier.PerimeterMm / 1000 * GetColumnLength(element); }
                        else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation) { return classifier.PerimeterMm / 1000 * GetPileLength(element); }
                        return classifier.PerimeterMm / 1000 * GetColumnLength(element);
                    }
                    else if (classifier.Unit == "m2")
                    {
                        // With PerimeterMm at 0, m2 comes from the parameter saved for this family
                        // or chosen in the dialog, then goes through ConvertToSquareMeters.
                        double value = GetParameterValueFromJson(element, classifier);
                        if (value == 0)
                        {
                            new SelectCustomParameter(element, classifier).ShowDialog();
                            return GetParameterValueFromJson(element, classifier).ConvertToSquareMeters();
                        }
                        return value.ConvertToSquareMeters();
                    }
                    else if (classifier.Unit == "kg" && classifier.ConsumptionPer1m2 >= 0)
                    {
                        // Kilograms, when ConsumptionPer1m2 is zero or more, use the same
                        // saved-or-chosen parameter lookup as the area case above.
                        double value = GetParameterValueFromJson(element, classifier);
                        if (value == 0)
                        {
                            new SelectCustomParameter(element, classifier).ShowDialog();
                            return GetParameterValueFromJson(element, classifier).ConvertToSquareMeters();
                        }
                        return value.ConvertToSquareMeters();
                    }
                }
                // Stair instances that are not Stairs objects are measured here by count or by
                // their solid geometry volume in cubic meters.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Stairs)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество
                    if (classifier.Unit == "m3") { GetVolumeComputed(element); return GetElementVolumeFromGeometry(element).ConvertToCubicMeters(); }
                }
                // Ramps are measured the same way as the stair instances above: one piece or
                // geometric volume.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ramps)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                    if (classifier.Unit == "m3") { GetVolumeComputed(element); return GetElementVolumeFromGeometry(element).ConvertToCubicMeters(); }
                }
                // Framing and structural connections: tonnes and kilograms use cut length ×
                // WeightKgPerUnit when that is above 0, otherwise geometric volume ×
                // MaterialDensity. Example: a 6 m cut length at 30 gives 180 before
                // ConvertToTonnes or ConvertToKilograms.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructConnections)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0;
                    if (classifier.Unit == "m3") return GetElementVolumeFromGeometry(element).ConvertToCubicMeters();
                    if (classifier.Unit == "t") return classifier.WeightKgPerUnit > 0 ? (GetLengthStrFraming(element) * classifier.WeightKgPerUnit).ConvertToTonnes() : (GetElementVolumeFromGeometry(element).ConvertToCubicMeters() * classifier.MaterialDensity).ConvertToTonnes();
                    if (classifier.Unit == "kg") return classifier.WeightKgPerUnit > 0 ? (GetLengthStrFraming(element) * classifier.WeightKgPerUnit).ConvertToKilograms() : (GetElementVolumeFromGeometry(element).ConvertToCubicMeters() * classifier.MaterialDensity).ConvertToKilograms();
                    if (classifier.Unit == "m") return GetLengthStrFraming(element);
                    // PerimeterMm is converted to meters and multiplied by the length in meters; a
                    // zero perimeter gives 0.
                    if (classifier.Unit == "m2") return (classifier.PerimeterMm / 1000) * GetLengthStrFraming(element);
                }
                else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rebar)
                {
                    // Only rebar-category elements that are neither Rebar nor RebarInSystem reach
                    // this point, so GetWeightRebar takes its geometry path for them; units not
                    // listed return 0 here.
                    if (classifier.Unit == "kg") return GetWeightRebar(element, classifier); // Получаем массу арматуры
                    if (classifier.Unit == "t") return (GetWeightRebar(element, classifier) / 1000); // Получаем массу арматуры
                    if (classifier.Unit == "m") return GetLengthRebar(element); // Получаем длину арматуры
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; // Подсчёт количества
                    return 0;
                }
                //  =============================================================================
                if ((element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeAccessory ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_LightingFixtures ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_LightingDevices ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalEquipment ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalFixtures
                            ) && (classifier.Unit == "pcs." || classifier.Unit == "pcs")) return 1.0; //подсчёт количество
                //  =============================================================================
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ConduitFitting)
                {
                    // A conduit fitting's length adds up the lines and arcs of its family
                    // geometry. Example: a quarter bend of radius 0.5 ft with two 0.2 ft straight
                    // ends gives about 1.19 ft before ConvertToMeters.
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество
                    if (classifier.Unit == "m") return GetCurveLengthArc(element); //подсчёт длины
                    return 0;
                }
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTrayFitting)
                {
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество
                    if (classifier.Unit == "m")
                    {
                        double l = GetLengthCableTrayFiting(element);

                        // An estimated length of 0 sends the user to the dialog, and the chosen
                        // parameter's value is converted to meters instead.
                        if (l == 0)
                        {
                            new SelectCustomParameter(element, classifier).ShowDialog();
                            return GetParameterValueFromJson(element, classifier).ConvertToMeters();
                        }

                        return l;
                    }
                    // Area multiplies the fitting's width by the same estimated length with no
                    // dialog fallback, so a zero length gives 0 m2.
                    if (classifier.Unit == "m2")
                    {
                        double w = GetWidthCableTrayFiting(element);
                        double l = GetLengthCableTrayFiting(element);
                        return w * l;
                    }
                    if (classifier.Unit == "m3")
                    {
                        // Volume reads the same width, height and curve length parameters that
                        // straight trays use. Units not listed leave this block and continue to
                        // the category list below.
                        double w = GetWidthCableTray(element);
                        double h = GetHeightCableTray(element);
                        double l = GetCurveLength(element);
                        return w * h * l;
                    }
                }
                // A broad list of model categories. Some of them are handled above and only arrive
                // here when their own block did not return for the unit, e.g. a window with unit
                // m3 or t.
                if ((element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Casework ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalEquipment ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalFixtures ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Entourage ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Furniture ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FurnitureSystems ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_LightingFixtures ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Mass ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Parking ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Planting ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Railings ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Site ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SpecialityEquipment ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Stairs ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralStiffener ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Topography ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                            element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
                {
                    // Volume uses the computed host volume when that parameter exists and solid
                    // geometry otherwise, already in cubic meters.
                    if (classifier.Unit == "pcs." || classifier.Unit == "pcs") return 1.0; //подсчёт количество
                    else if (classifier.Unit == "m3") return GetVolumeComputed(element); //подсчёт объема
                    else if (classifier.Unit == "m")
                    {
                        // Length comes from a parameter named per family. The name "Skip element"
                        // counts the element as 1 instead of reading a value; any other name is
                        // read as a raw number and passed through ConvertToMeters, so an unknown
                        // name gives 0.
                        string parameterName = GetParameterNameFromJson(element, classifier);

                        if (parameterName == "Skip element")
                        {
                            return 1.0;
                        }

                        double value = GetParameterValueAsDouble(element, parameterName);

                        return value.ConvertToMeters();
                    }
                    else if (classifier.Unit == "kg")
                    {
                        // Kilograms are returned exactly as read from the saved or chosen
                        // parameter, with no unit conversion.
                        double value = GetParameterValueFromJson(element, classifier);
                        if (value == 0)
                        {
                            new SelectCustomParameter(element, classifier).ShowDialog();
                            return GetParameterValueFromJson(element, classifier);
                        }
                        return value;
                    }
                    else if (classifier.Unit == "m2")
                    {
                        // Area follows the same saved-or-chosen lookup, and only the final value
                        // goes through ConvertToSquareMeters.
                        double value = GetParameterValueFromJson(element, classifier);
                        if (value == 0)
                        {
                            new SelectCustomParameter(element, classifier).ShowDialog();
                            return GetParameterValueFromJson(element, classifier).ConvertToSquareMeters();
                        }
                        return value.ConvertToSquareMeters();
                    }
                    else if (classifier.Unit == "t") return (GetVolumeComputed(element) * classifier.MaterialDensity).ConvertToTonnes();
                }
                // Reached by any element whose category or unit matched nothing above.
                return 0;
            }
            // Reached only for a null element, since the previous branch admits every non-null
            // one.
            return 0;
        }
        // =============================================================================
        public static Autodesk.Revit.DB.Element GetSuperComponent(Autodesk.Revit.DB.Element element)
        {
            // Returns the family instance that holds this one as a nested component. A top-level
            // instance, a non-FamilyInstance element or a null element gives null.
            if (element != null && element is FamilyInstance familyInstance)
            {
                if (familyInstance.SuperComponent is FamilyInstance superComponentFamilyInstance)
                {
                    return superComponentFamilyInstance;
                }
            }
            return null;
        }
        #region Ширина окна/двери
        /// <summary>
        /// Returns a width in meters only when the element is nested inside a window family; the
        /// width is the type-level GENERIC_WIDTH of the enclosing window's symbol. Top-level
        /// windows, a missing symbol, and an empty or non-double parameter all give 0, which the
        /// caller treats as a signal to look elsewhere.
        /// </summary>
        public static double GetWidthFromWindow(Autodesk.Revit.DB.Element element)
        {
            if (GetSuperComponent(element) is FamilyInstance superComponent && superComponent.Category != null)
            {
                if (superComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    FamilySymbol symbol = superComponent.Symbol;
                    if (symbol != null)
                    {
                        Parameter widthParameter = symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                        if (widthParameter != null && widthParameter.HasValue && widthParameter.StorageType == StorageType.Double)
                        {
                            return widthParameter.AsDouble().ConvertToMeters();
                        }
                    }
                }
            }
            return 0;
        }
        #endregion
        /// <summary>
        /// This sums the volumes of all positive solids, including the symbol geometry inside
        /// instances. The result is in cubic feet.
        /// </summary>
        public static double GetElementVolumeFromGeometry(Autodesk.Revit.DB.Element element)
        {
            // Non-visible objects and fine detail are requested, so solids that show only at fine
            // detail or are hidden still count.
            double volume = 0;

            Options opt = new Options
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = true,
                DetailLevel = ViewDetailLevel.Fine
            };

            GeometryElement geomElem = element.get_Geometry(opt);

            // Only one level of nesting is walked: a GeometryInstance's symbol geometry is scanned
            // for solids, but instances inside it are not entered, and solids with zero or
            // negative volume are skipped.
            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid solid)
                {
                    if (solid.Volume > 0)
                        volume += solid.Volume;
                }
                else if (geomObj is GeometryInstance geomInst)
                {
                    foreach (GeometryObject symbolGeom in geomInst.SymbolGeometry)
                    {
                        if (symbolGeom is Solid symbolSolid && symbolSolid.Volume > 0)
                        {
                            volume += symbolSolid.Volume;
                        }
                    }
                }
            }
            return volume;
        }
        #region Расчет Part
        /// <summary>
        /// Рассчитывает площадь для Part.
        /// </summary>
        public static double GetAreaParts(Autodesk.Revit.DB.Element element)
        {
            // ConvertToSquareMeters turns the part's computed host area into the m2 the classifier
            // units use.
            return element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble().ConvertToSquareMeters();
        }
        /// <summary>
        /// Рассчитывает объём для Part.
        /// </summary>
        public static double GetVolumeParts(Autodesk.Revit.DB.Element element)
        {
            // The part's computed host volume goes through ConvertToCubicMeters to match the m3
            // unit.
            return element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble().ConvertToCubicMeters();
        }
        #endregion
        /// <summary>
        /// Same reading as GetAreaParts but for any element; the floor tonnage branch uses it to
        /// apply a weight per square meter.
        /// </summary>
        public static double GetAreaComputed(Autodesk.Revit.DB.Element element) => element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble().ConvertToSquareMeters();
        #region Арматура
        /// <summary>
        /// Рассчитывает вес арматуры в зависимости от семейства.
        /// </summary>
        public static double GetWeightRebar(Autodesk.Revit.DB.Element element, ModelCpvClassifier classifier)
        {
            // A Rebar uses its own bar Volume, and any other element falls back to the sum of its
            // solid volumes. Either volume is multiplied by MaterialDensity and the product is
            // passed through ConvertToCubicMeters.
            Rebar rebar = element as Rebar;
            if (rebar != null)
            {
                return (rebar.Volume * classifier.MaterialDensity).ConvertToCubicMeters();
            }
            else if (rebar == null)
            {
                return (GetElementVolumeFromGeometry(element) * classifier.MaterialDensity).ConvertToCubicMeters();
            }
            return 0;
        }
        public static double GetWeightRebarSystem(Autodesk.Revit.DB.Element element, ModelCpvClassifier classifier)
        {
            // The cast is used without a null check, so the element must be a RebarInSystem;
            // GetElementVolumePerUnit passes only such elements, from its RebarInSystem branch.
            RebarInSystem rebarInSystem = element as RebarInSystem;
            return (rebarInSystem.Volume * classifier.MaterialDensity).ConvertToCubicMeters();
        }
        public static double GetLengthRebar(Autodesk.Revit.DB.Element element)
        {
            // A null element or a missing REBAR_BAR_LENGTH gives 0; otherwise the bar length goes
            // through ConvertToMeters.
            Parameter parameter = element?.get_Parameter(BuiltInParameter.REBAR_BAR_LENGTH);
            if (parameter != null)
            {
                string value = parameter.AsDouble().ToString();
                return Convert.ToDouble(value).ConvertToMeters();
            }
            return 0;
        }
        #endregion
        #region Расчет Воздуховодов/Труб
        public static double GetCurveLength(Autodesk.Revit.DB.Element element)
        {
            // Shared length source for the pipe, duct, conduit, tray and stair railing branches;
            // its meters feed the area and volume products there.
            return element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().ConvertToMeters();
        }
        /// <summary>
        /// Uses default geometry options and adds only lines and arcs found inside GeometryInstance
        /// objects, read in model coordinates. Curves at the top level of the element's geometry,
        /// and other curve types, are not counted.
        /// </summary>
        public static double GetCurveLengthArc(Autodesk.Revit.DB.Element element)
        {
            // Параметры геометрии
            Options geomOptions = new Options();

            // Получаем геометрию элемента
            GeometryElement geometryElement = element.get_Geometry(geomOptions);

            double totalLength = 0;
            // Проходим по каждой части геометрии элемента
            foreach (GeometryObject geomObj in geometryElement)
            {
                // Если часть геометрии является экземпляром GeometryInstance (вложенная геометрия)
                if (geomObj is GeometryInstance geomInstance)
                {
                    // Проходим по вложенным объектам геометрии
                    foreach (GeometryObject instanceGeom in geomInstance.GetInstanceGeometry())
                    {
                        // Если вложенный объект геометрии - Arc
                        if (instanceGeom is Autodesk.Revit.DB.Arc arc)
                        {
                            totalLength += arc.Length; // Добавляем длину дуги
                        }
                        // Если вложенный объект геометрии - Line
                        else if (instanceGeom is Autodesk.Revit.DB.Line line)
                        {
                            totalLength += line.Length; // Добавляем длину линии
                        }
                    }
                }
            }
            return (totalLength).ConvertToMeters();
        }
        public static double GetSectionAreaDuct(Autodesk.Revit.DB.Element element)
        {
            // Multiplies the raw width and height first, giving square feet, then converts that
            // area to m2; e.g. 2 ft × 1 ft gives 2 ft², about 0.186 m2.
            return UnitUtils.ConvertFromInternalUnits((element.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble()) * (element.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble()), UnitTypeId.SquareMeters);
        }
        public static double GetWidthCableTray(Autodesk.Revit.DB.Element element)
        {
            // ConvertFromInternalUnits with UnitTypeId.Meters turns Revit's internal feet into
            // meters; the height reader below does the same.
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble(), UnitTypeId.Meters);
        }
        public static double GetHeightCableTray(Autodesk.Revit.DB.Element element)
        {
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble(), UnitTypeId.Meters);
        }
        public static double GetAreaDuct(Autodesk.Revit.DB.Element element)
        {
            // The duct's surface area parameter is converted straight from internal square feet to
            // m2.
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.RBS_CURVE_SURFACE_AREA).AsDouble(), UnitTypeId.SquareMeters);
        }
        public static double GetDiameterFlexDuct(Autodesk.Revit.DB.Element element)
        {
            // The flex duct diameter in meters feeds both the π·d·l area and the π·r²·l volume.
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.RBS_FLEX_DUCT_DIAMETER_PARAM).AsDouble(), UnitTypeId.Meters);
        }
        public static double GetDiameterOutsideConduit(Autodesk.Revit.DB.Element element)
        {
            // The outer diameter, not the inner one, drives the conduit area and volume.
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM).AsDouble(), UnitTypeId.Meters);
        }
        public static double GetLengthStrFraming(Autodesk.Revit.DB.Element element)
        {
            // Uses the cut length rather than the curve length, so framing quantities follow the
            // member as trimmed.
            return UnitUtils.ConvertFromInternalUnits(element.get_Parameter(BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH).AsDouble(), UnitTypeId.Meters);
        }
        /// <summary>
        /// Both offsets default to 0 when a parameter is missing, and the levels themselves are not
        /// read. Every branch returns the absolute gap between base and top offsets in meters; e.g.
        /// base −10 ft and top −2 ft give 8 ft, about 2.44 m.
        /// </summary>
        public static double GetPileLength(Autodesk.Revit.DB.Element element)
        {
            // Получаем значения параметров
            double baseLevelValue = element.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM)?.AsDouble() ?? 0;
            double topLevelValue = element.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM)?.AsDouble() ?? 0;

            // Обработка случаев:
            if (baseLevelValue < 0 && topLevelValue < 0)
            {
                return UnitUtils.ConvertFromInternalUnits(Math.Abs(baseLevelValue - topLevelValue), UnitTypeId.Meters);
            }
            else if (baseLevelValue > 0 && topLevelValue > 0)
            {
                return UnitUtils.ConvertFromInternalUnits(Math.Abs(baseLevelValue - topLevelValue), UnitTypeId.Meters);
            }
            else if (baseLevelValue == 0)
            {
                return UnitUtils.ConvertFromInternalUnits(Math.Abs(baseLevelValue - topLevelValue), UnitTypeId.Meters);
            }
            else
            {
                return UnitUtils.ConvertFromInternalUnits(Math.Abs(baseLevelValue - topLevelValue), UnitTypeId.Meters);
            }
        }
        /// <summary>
        /// Combines level elevations with the base and top offsets. Both level parameters must
        /// resolve to Level elements, or reading Elevation below throws.
        /// </summary>
        public static double GetColumnLength(Autodesk.Revit.DB.Element columnElement)
        {
            double baseLevelValue = columnElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM)?.AsDouble() ?? 0;
            double topLevelValue = columnElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM)?.AsDouble() ?? 0;
            ElementId baseLevelId = columnElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM)?.AsElementId();
            ElementId topLevelId = columnElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM)?.AsElementId();
            Document document = columnElement.Document;
            Level baseLevel = document.GetElement(baseLevelId) as Level;
            Level topLevel = document.GetElement(topLevelId) as Level;
            // The elevation gap is top minus base in internal feet; it is used only when the two
            // levels differ.
            double elevationDifference = topLevel.Elevation - baseLevel.Elevation;

            // Обработка случаев:
            if (baseLevel.Id == topLevel.Id)
            {
                if (baseLevelValue >= 0 && topLevelValue >= 0)
                {
                    double max = baseLevelValue > topLevelValue ? baseLevelValue : topLevelValue;
                    double min = baseLevelValue < topLevelValue ? baseLevelValue : topLevelValue;
                    return UnitUtils.ConvertFromInternalUnits((Math.Abs(max) - Math.Abs(min)), UnitTypeId.Meters);
                }
                else if (baseLevelValue <= 0 && topLevelValue <= 0)
                {
                    double max = baseLevelValue > topLevelValue ? baseLevelValue : topLevelValue;
                    double min = baseLevelValue < topLevelValue ? baseLevelValue : topLevelValue;
                    return UnitUtils.ConvertFromInternalUnits(max + Math.Abs(min), UnitTypeId.Meters);
                }
                else if (baseLevelValue >= 0 && topLevelValue <= 0 || baseLevelValue <= 0 && topLevelValue >= 0)
                {
                    return UnitUtils.ConvertFromInternalUnits(Math.Abs(baseLevelValue) + Math.Abs(topLevelValue), UnitTypeId.Meters);
                }
            }
            // With distinct levels, the offsets adjust the elevation gap. With a 10 ft gap: base 1
            // and top 2 give 11 ft; base −1 and top −2 give 9 ft; base −1 and top 2 give 13 ft.
            if (baseLevel.Id != topLevel.Id)
            {
                if (baseLevelValue >= 0 && topLevelValue >= 0)
                {
                    return UnitUtils.ConvertFromInternalUnits(elevationDifference - baseLevelValue + topLevelValue, UnitTypeId.Meters);
                }
                else if (baseLevelValue <= 0 && topLevelValue <= 0)
                {
                    return UnitUtils.ConvertFromInternalUnits(elevationDifference + (Math.Abs(baseLevelValue)) - Math.Abs(topLevelValue), UnitTypeId.Meters);
                }
                else if (baseLevelValue <= 0 && topLevelValue >= 0)
                {
                    return UnitUtils.ConvertFromInternalUnits(elevationDifference + (Math.Abs(baseLevelValue)) + Math.Abs(topLevelValue), UnitTypeId.Meters);
                }
                else if (baseLevelValue >= 0 && topLevelValue <= 0)
                {
                    // Example: a 12 ft gap with base +1 and top −2 gives 9 ft.
                    return UnitUtils.ConvertFromInternalUnits(elevationDifference - baseLevelValue - Math.Abs(topLevelValue), UnitTypeId.Meters);
                }
            }
            // The sign tests above cover every pair of real offsets, so this is reached only when
            // an offset is not a number.
            return 0;
        }
        /// <summary>
        /// This is the computed host volume in m3, converted from cubic feet. A family that has no
        /// host volume (furniture, generic models, stairs) gives its solid geometry's volume.
        /// </summary>
        public static double GetVolumeComputed(Autodesk.Revit.DB.Element element)
        {
            // The geometry fallback runs only when the element has no HOST_VOLUME_COMPUTED
            // parameter at all; a parameter that is present but reads 0 is returned as 0.
            return element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED)?.AsDouble().ConvertToCubicMeters() ?? GetElementVolumeFromGeometry(element).ConvertToCubicMeters();
        }
        /// <summary>
        /// Prefers the type's value. The type is looked up in RevitManager.Document and used only
        /// when it is a FamilySymbol with a value for the type parameter; otherwise the instance
        /// parameter is returned, and it may be null.
        /// </summary>
        public static Parameter GetParameterTypeOrInstance(Autodesk.Revit.DB.Element element, BuiltInParameter builtInParameterType, BuiltInParameter builtInParameterInstance)
        {
            ElementId typeId = element.GetTypeId();
            if (RevitManager.Document.GetElement(typeId) is FamilySymbol elementType)
            {
                Parameter param = elementType.get_Parameter(builtInParameterType);
                if (param != null && param.HasValue)
                {
                    return param;
                }
            }

            return element.get_Parameter(builtInParameterInstance);
        }
        /// <summary>
        /// Width and height each come from the type first, then the instance, and are multiplied in
        /// meters; e.g. 0.9 × 2.1 gives 1.89 m2. A missing width gives 0.
        /// </summary>
        public static double GetAreaFromWindowDoor(Autodesk.Revit.DB.Element element)
        {
            Parameter valueWidth = GetParameterTypeOrInstance(element, BuiltInParameter.GENERIC_WIDTH, BuiltInParameter.GENERIC_WIDTH);
            Parameter valueHeght = GetParameterTypeOrInstance(element, BuiltInParameter.GENERIC_HEIGHT, BuiltInParameter.GENERIC_HEIGHT);

            if (valueWidth != null)
            {
                double areaW = valueWidth.AsDouble().ConvertToMeters();
                double areaH = valueHeght.AsDouble().ConvertToMeters();
                return (areaW * areaH);
            }
            return 0;
        }
        /// <summary>
        /// Returns the wall type's width in millimeters. A non-wall, a missing type or a zero width
        /// gives 0; the type is looked up in RevitManager.Document.
        /// </summary>
        public static double GetWallWidth(Autodesk.Revit.DB.Element element)
        {
            if (element is Autodesk.Revit.DB.Wall)
            {
                ElementId typeId = element.GetTypeId();
                Autodesk.Revit.DB.Element ELementtype = RevitManager.Document.GetElement(typeId);

                if (ELementtype == null) return 0;

                double widthValue = ELementtype.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();

                if (widthValue == 0) return 0;

                return widthValue.ConvertToMillimeters();
            }
            return 0;
        }
        /// <summary>
        /// Returns a part's HOST_THICKNESS in millimeters, and 0 for any other element.
        /// </summary>
        public static double GetPartWidth(Autodesk.Revit.DB.Element element)
        {
            if (element is Part)
            {
                return element.get_Parameter(BuiltInParameter.HOST_THICKNESS).AsDouble().ConvertToMillimeters();
            }
            return 0;
        }
        #endregion

        #region Расчет для Part
        /// <summary>
        /// Рассчитывает расход материала на основе расхода на 1 м2 или 1 м3.
        /// Для Part элементов чтобы получить количество/расход материала по выбранному документу из классификатора.
        /// Это требует обращения к классификатору для получения информации о расходе материала на 1 м2/1м3.
        /// Этот расчёт будет работать, если код из параметра cpvWorkCodeGUID(Обозначение_Код_КСИ) у Part соответствует
        /// КСИ коду расхода из классификатора.
        /// </summary>
        [Obsolete]
        private static double CalculateMaterialFromPartsConsumption(Autodesk.Revit.DB.Element element, ModelCpvClassifier classifier)
        {
            // The part's work code is matched against the Code of each entry in the classifier
            // list stored as JSON in Settings.Default.SerializedClassifierService. The matched
            // entry only decides whether area or volume is used; the rate comes from the
            // classifier argument. Example: 12.3 m2 at ConsumptionPer1m2 = 2 gives 24.6, rounded
            // up to 25.
            string materialCode = GetCpvCode.GetParameterValueTypeOrInstance(element, StaticProjectParameters.cpvWorkCodeGUID);

            if (materialCode != null)
            {
                string jsonData = Settings.Default.SerializedClassifierService;
                if (!string.IsNullOrEmpty(jsonData))
                {
                    ModelElementJson cpvClassifier = JsonConvert.DeserializeObject<ModelElementJson>(jsonData);
                    ModelCpvClassifier classifiate = cpvClassifier?.data.Find(item => item.Code == materialCode);

                    if (classifiate != null)
                    {
                        if (classifiate.Unit == "m2")
                        {
                            return Math.Ceiling(GetAreaParts(element) * classifier.ConsumptionPer1m2);
                        }
                        if (classifiate.Unit == "m3")
                        {
                            return Math.Ceiling(GetVolumeParts(element) * classifier.ConsumptionPer1m3);
                        }
                    }
                }
            }
            // A missing code, empty settings, no matching entry or a unit other than m2 or m3 each
            // give one piece.
            return 1.0;
        }
        #endregion
        #region Лотки/кобели/трубы/воздуволводы/кабели
        private static double GetWidthCableTrayFiting(Autodesk.Revit.DB.Element element)
        {
            // Two built-in parameter ids are tried in turn. The second is read only when the first
            // is missing, empty, not a double or zero; the raw value then goes through
            // ConvertToMeters.
            double widthCableTrayFiting = GetBuiltInParameterValue(element, (BuiltInParameter)91890);

            if (widthCableTrayFiting == 0)
            {
                // Пробуем найти параметр в ADSK_Размер_Ширина
                widthCableTrayFiting = GetBuiltInParameterValue(element, (BuiltInParameter)109941);
            }

            return (widthCableTrayFiting).ConvertToMeters();
        }
        private static double GetLengthCableTrayFiting(Autodesk.Revit.DB.Element element)
        {
            // Each input is read with GetBuiltInParameterValue, so a missing one counts as 0. The
            // offset and the width each get the same second-id fallback as the width reader above.
            double chainLenghtValue = GetBuiltInParameterValue(element, BuiltInParameter.RBS_CABLETRAY_CONNECTOR_ANGLE);

            double chainOffset1Value = GetBuiltInParameterValue(element, (BuiltInParameter)91892);

            if (chainOffset1Value == 0)
            {
                // Пробуем найти параметр в ADSK_Размер_Радиус
                chainOffset1Value = GetBuiltInParameterValue(element, (BuiltInParameter)107912);
            }

            double widthCableTrayFiting = GetBuiltInParameterValue(element, (BuiltInParameter)91890);

            if (widthCableTrayFiting == 0)
            {
                // Пробуем найти параметр в ADSK_Размер_Ширина
                widthCableTrayFiting = GetBuiltInParameterValue(element, (BuiltInParameter)109941);
            }

            // The elbow term is a quarter of the circumference of a circle with radius a + w/2,
            // where a is chainLenghtValue and w is the width; the tee term is twice the offset.
            // Example: a = 1, w = 0.5 and offset 0.5 give 1.963 + 1 ≈ 2.96 before ConvertToMeters.
            double lengthCableTrayElbow = (((chainLenghtValue + widthCableTrayFiting / 2) * 2) * Math.PI) / 4;

            double lengthCableTrayTee = chainOffset1Value * 2;

            double lengthCableTray = lengthCableTrayElbow + lengthCableTrayTee;

            return (lengthCableTray).ConvertToMeters();
        }
        /// <summary>
        /// Получает значение встроенного параметра Revit.
        /// </summary>
        /// <param name="element">Элемент Revit.</param>
        /// <param name="builtInParameter">Встроенный параметр Revit.</param>
        /// <returns>Значение параметра, или 0, если параметр не найден.</returns>
        public static double GetBuiltInParameterValue(Autodesk.Revit.DB.Element element, BuiltInParameter builtInParameter)
        {
            // The raw internal value is returned and callers convert it; integer or string storage
            // also gives 0.
            Parameter param = element.get_Parameter(builtInParameter);
            if (param != null && param.HasValue && param.StorageType == StorageType.Double)
            {
                return param.AsDouble();
            }
            return 0;
        }
        /// <summary>
        /// Получает значение параметра проекта Revit по GUID.
        /// </summary>
        /// <param name="element">Элемент Revit.</param>
        /// <param name="cpvGuidParameters">GUID параметра проекта.</param>
        /// <returns>Значение параметра, или 0, если параметр не найден.</returns>
        public static double GetGuidParameterValue(Autodesk.Revit.DB.Element element, Guid cpvGuidParameters)
        {
            // The parameter is found by its GUID, and it follows the same zero rule as the
            // built-in reader above.
            Parameter param = element.get_Parameter(cpvGuidParameters);
            if (param != null && param.HasValue && param.StorageType == StorageType.Double)
            {
                return param.AsDouble();
            }
            return 0;
        }
        /// <summary>
        /// Получает имя параметра из JSON-файла, сопоставляя его с семейством элемента и классификатором.
        /// </summary>
        /// <param name="element">Элемент Revit, для которого нужно найти параметр.</param>
        /// <param name="cpvClassifier">Классификатор CPV, используемый для поиска соответствующего параметра.</param>
        /// <returns>
        /// Имя параметра из JSON, если найдено совпадение по имени элемента и классификатору. 
        /// Если совпадение не найдено, отображает окно выбора параметра и возвращает значение.
        /// </returns>
        public static string GetParameterNameFromJson(Autodesk.Revit.DB.Element element, ModelCpvClassifier cpvClassifier)
        {
            // Пытаемся загрузить параметры для семейства
            List<SelectedParameterForFamily> parametersForSelectedFamily = DataManager.LoadSelectedParameters();

            // Saved selections are matched by FamilyName against element.Name, and the first match
            // wins. With no store or no match the dialog opens, and whatever name
            // Settings.Default.FamilyParameterName then holds is returned, even if no new choice
            // was made.
            if (parametersForSelectedFamily != null && parametersForSelectedFamily.Count != 0)
            {
                // Ищем параметры, которые совпадают по имени с элементом
                string elementName = element.Name;
                List<SelectedParameterForFamily> matchingParams = parametersForSelectedFamily.Where(param => param.FamilyName == elementName).ToList();

                if (matchingParams.Any()) { return matchingParams.First().SelectedParameterName; }
            }
            new SelectCustomParameter(element, cpvClassifier).ShowDialog();

            return Settings.Default.FamilyParameterName;
        }
        /// <summary>
        /// Получает значение параметра из JSON, сопоставляя его с именем семейства и классификатором.
        /// </summary>
        /// <param name="element">Элемент Revit.</param>
        /// <param name="cpvClassifier">Классификатор для сопоставления параметров.</param>
        /// <returns>Значение параметра как double или 0 в случае ошибки.</returns>
        public static double GetParameterValueFromJson(Autodesk.Revit.DB.Element element, ModelCpvClassifier cpvClassifier)
        {
            // Пытаемся загрузить параметры для семейства
            List<SelectedParameterForFamily> parametersForSelectedFamily = DataManager.LoadSelectedParameters();

            if (parametersForSelectedFamily != null || parametersForSelectedFamily?.Count == 0)
            {
                // Ищем параметры, которые совпадают по имени с элементом
                string elementName = element.Name;
                // Each call loads the saved selections again, so choices stored by the dialog show
                // up on the next lookup.
                List<SelectedParameterForFamily> matchingParams = parametersForSelectedFamily.Where(param => param.FamilyName == elementName).ToList();

                if (matchingParams.Any())
                {
                    // Если найден подходящий параметр, возвращаем его значение
                    string selectedParameterName = matchingParams.First().SelectedParameterName; // Берем первое совпадение
                    // The matched name is written into Settings.Default.FamilyParameterName, so
                    // GetValueFromJsonOrSelectParameter, which reads that setting afterwards, sees
                    // the name actually used.
                    Settings.Default.FamilyParameterName = selectedParameterName;
                    return GetParameterValueAsDouble(element, selectedParameterName);
                }
            }
            // With no saved match, the dialog opens and the name then held in the setting is read
            // from the element; a blank or unknown name gives 0.
            new SelectCustomParameter(element, cpvClassifier).ShowDialog();

            string parameterName = Settings.Default.FamilyParameterName;
            return GetParameterValueAsDouble(element, parameterName);
        }
        /// <summary>
        /// Извлекает значение параметра и преобразует его в тип double, в зависимости от строки, целого числа или типа данных.
        /// </summary>
        /// <param name="element">Элемент Revit, из которого необходимо извлечь параметр.</param>
        /// <param name="parameterName">Имя параметра, который необходимо извлечь.</param>
        /// <returns>Значение параметра как double. Возвращает 0, если параметр не найден или не может быть преобразован.</returns>
        public static double GetParameterValueAsDouble(Autodesk.Revit.DB.Element element, string parameterName)
        {
            // Looks on the instance first by name, then on its type; when several type parameters
            // share the name, the first one is used.
            Parameter parameter = element.LookupParameter(parameterName);

            if (parameter == null)
            {
                // Если параметр не найден, можно попытаться искать в экземплярах и типах семейства
                IList<Parameter> allParameters = element.Document.GetElement(element.GetTypeId())?.GetParameters(parameterName);
                if (allParameters != null && allParameters.Count > 0)
                {
                    parameter = allParameters.First();
                }
            }

            if (parameter != null && parameter.HasValue)
            {
                // Double values are Revit internal units, so callers convert them. Integers are
                // widened, and strings are parsed with the current culture, e.g. "2.5" parses only
                // where the decimal separator is a period.
                if (parameter.StorageType == StorageType.Double)
                    return parameter.AsDouble();
                else if (parameter.StorageType == StorageType.Integer)
                    return parameter.AsInteger();
                else if (parameter.StorageType == StorageType.String && double.TryParse(parameter.AsString(), out var result))
                    return result;
            }

            // Если параметр не найден или не может быть преобразован в число, возвращаем 0
            return 0;
        }
        /// <summary>
        /// Получает значение параметра, который задан в классификаторе 
        /// </summary>
        private static double GetValueFromJsonOrSelectParameter(Autodesk.Revit.DB.Element element, ModelCpvClassifier classifier)
        {
            // A zero value triggers one dialog and one retry. The name in
            // Settings.Default.FamilyParameterName is then matched to a built-in parameter:
            // computed host area and volume are converted from internal units, and anything else
            // is returned as read. This depends on GetParameterValueFromJson having stored the
            // name it used.
            double value = GetParameterValueFromJson(element, classifier);

            if (value == 0)
            {
                new SelectCustomParameter(element, classifier).ShowDialog();
                value = GetParameterValueFromJson(element, classifier);
            }

            var selectedParameter = Settings.Default.FamilyParameterName;
            var builtInParam = ParameterHelper.FindBuiltInParameterByName(element, selectedParameter);
            if (builtInParam == BuiltInParameter.HOST_AREA_COMPUTED)
            {
                return value.ConvertToSquareMeters();
            }
            else if (builtInParam == BuiltInParameter.HOST_VOLUME_COMPUTED)
            {
                return value.ConvertToCubicMeters();
            }

            return value;
        }
        #endregion
    }
}
