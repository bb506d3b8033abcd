using System;
using Autodesk.Revit.DB;

namespace BrataVan.Models
{
    /// <summary>
    /// The shared parameters that classify an element (their GUIDs are those of
    /// Content/Data/BrataVanSharedParameters.txt), and the built-in parameters that give an
    /// element's area and volume.
    /// </summary>
    public static class StaticProjectParameters
    {
        public static Guid cpvMaterialIdGUID = new Guid("3b0f6f2e-5d1a-4c8e-9a61-0c2d7e4b9a11");
        public static Guid cpvMaterialCodeGUID = new Guid("720ac80c-5f85-47d7-ada3-74de49537ecd");
        public static Guid cpvMaterialDescriptionGUID = new Guid("8e4c2a19-7b3d-4f60-a2c5-1d9e6f0b3c22");
        public static Guid cpvWorkIdGUID = new Guid("c1a7e5d3-2f4b-4a98-b6e0-5f3d8c1a7e33");
        public static Guid cpvWorkCodeGUID = new Guid("5d9b3f71-8a2c-4e05-9c4d-7b1e2a6f5d44");
        public static Guid cpvWorkDescriptionGUID = new Guid("a6e2c8b4-1d7f-4b39-8e52-3c0a9d4b6e55");

        public static BuiltInParameter MassDensity_Param = BuiltInParameter.HOST_AREA_COMPUTED;
        public static BuiltInParameter VolumeDensity_Param = BuiltInParameter.HOST_VOLUME_COMPUTED;
    }
}
