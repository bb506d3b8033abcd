// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls. Enum numbers here are this stand-in's own; BrataVan
// compares them only with each other (e.g. (int)BuiltInCategory.X against Category.Id.IntegerValue).

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_MARK = -1000001,
        CURVE_ELEM_LENGTH,
        FAMILY_BASE_LEVEL_OFFSET_PARAM,
        FAMILY_BASE_LEVEL_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM,
        FAMILY_TOP_LEVEL_PARAM,
        GENERIC_HEIGHT,
        GENERIC_WIDTH,
        HOST_AREA_COMPUTED,
        HOST_THICKNESS,
        HOST_VOLUME_COMPUTED,
        INSTANCE_LENGTH_PARAM,
        INSTANCE_REFERENCE_LEVEL_PARAM,
        INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM,
        LEVEL_PARAM,
        PHASE_CREATED,
        RBS_CABLETRAY_CONNECTOR_ANGLE,
        RBS_CABLETRAY_HEIGHT_PARAM,
        RBS_CABLETRAY_WIDTH_PARAM,
        RBS_CONDUIT_OUTER_DIAM_PARAM,
        RBS_CURVE_HEIGHT_PARAM,
        RBS_CURVE_SURFACE_AREA,
        RBS_CURVE_WIDTH_PARAM,
        RBS_FLEX_DUCT_DIAMETER_PARAM,
        RBS_START_LEVEL_PARAM,
        REBAR_BAR_LENGTH,
        SCHEDULE_LEVEL_PARAM,
        STRUCTURAL_FRAME_CUT_LENGTH,
        UNIFORMAT_CODE,
        WALL_ATTR_WIDTH_PARAM,
        WALL_BASE_CONSTRAINT,
        WALL_BASE_OFFSET,
        WALL_HEIGHT_TYPE
    }

    public enum BuiltInCategory
    {
        OST_CableTray = -2000001,
        OST_CableTrayFitting,
        OST_Casework,
        OST_Ceilings,
        OST_Columns,
        OST_ConduitFitting,
        OST_Doors,
        OST_DuctAccessory,
        OST_DuctFitting,
        OST_DuctTerminal,
        OST_ElectricalEquipment,
        OST_ElectricalFixtures,
        OST_Entourage,
        OST_Floors,
        OST_Furniture,
        OST_FurnitureSystems,
        OST_GenericModel,
        OST_LightingDevices,
        OST_LightingFixtures,
        OST_Mass,
        OST_MechanicalEquipment,
        OST_Parking,
        OST_PipeAccessory,
        OST_PipeFitting,
        OST_Planting,
        OST_PlumbingFixtures,
        OST_Railings,
        OST_Ramps,
        OST_Rebar,
        OST_Roofs,
        OST_Site,
        OST_SpecialityEquipment,
        OST_Stairs,
        OST_StairsRailing,
        OST_StructConnections,
        OST_StructuralColumns,
        OST_StructuralFoundation,
        OST_StructuralFraming,
        OST_StructuralStiffener,
        OST_Topography,
        OST_Walls,
        OST_Windows
    }

    /// <summary>
    /// Revit's StorageType also has None (0), which this stub leaves out.
    /// </summary>
    public enum StorageType { Integer = 1, Double, String, ElementId }

    /// <summary>
    /// Revit's WallKind also has Curtain, Stacked and Unknown; here Basic is the only kind.
    /// </summary>
    public enum WallKind { Basic }

    public enum ViewDetailLevel { Fine = 3 }

    /// <summary>
    /// Revit's TransactionStatus also has Pending and Error, which this stub leaves out.
    /// </summary>
    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }
}
