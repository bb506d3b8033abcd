using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BrataVan.Utils
{
    /// <summary>
    /// The command data of the running command; each command sets it first, so that helper code
    /// reaches the active document without having it passed along.
    /// </summary>
    public static class RevitManager
    {
        public static ExternalCommandData CommandData { get; set; }

        public static UIDocument UIDocument => CommandData.Application.ActiveUIDocument;

        public static Document Document => UIDocument.Document;
    }
}
