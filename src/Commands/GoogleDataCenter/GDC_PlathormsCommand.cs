/*
 * Collects every non-type element whose parameter with the GUID _cpvMaterialCodeGUID holds a
 * string, either on the element itself or on one of its nested subcomponents. It groups those
 * elements through ElementUtilsPlatforms, using a classification read from a JSON file beside the
 * add-in assembly, and shows the groups in a modeless window owned by Revit.
 * RevitManager.CommandData is shared state and is set first, because the collector reads the
 * document through RevitManager.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Commands.GoogleDataCenter.Models;
using BrataVan.Commands.GoogleDataCenter.Views;
using BrataVan.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Interop;

namespace BrataVan.Commands.GoogleDataCenter
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class GDC_PlathormsCommand : IExternalCommand
    {
        public static readonly Guid _cpvMaterialCodeGUID = new Guid("720ac80c-5f85-47d7-ada3-74de49537ecd");

        /// <summary>
        /// 1. Suche alle Elemente mit BHV_MaterialCode define.
        /// </summary>

        // Initialisieren Sie die Klasse "ElementUtilsPlatforms" und rufen Sie die Methode "GetAllElementsPlatforms" auf

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            RevitManager.CommandData = commandData;
            // The path is built from the assembly's folder, so the JSON file must sit at
            // Commands/GoogleDataCenter/Data under the folder the add-in DLL is loaded from.
            string classificationFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(GDC_PlathormsCommand).Assembly.Location), "Commands", "GoogleDataCenter", "Data", "ClassificationOfMaterialPlatforms.json");
            var classifierDataService = new ClassifierDataService();
            var classifierData = classifierDataService.GetClassifierFromFile(classificationFilePath);

            // An element qualifies if its own parameter returns a non-null string, or, if it is a
            // FamilyInstance, if any subcomponent's parameter does; && binds tighter than ||, so
            // these are two alternatives, and an empty string still counts.
            List<Element> allElements = new FilteredElementCollector(RevitManager.Document)
                .WhereElementIsNotElementType()
                .Where(e => e.get_Parameter(_cpvMaterialCodeGUID) != null && e.get_Parameter(_cpvMaterialCodeGUID).AsString() != null
                || e is FamilyInstance && ((FamilyInstance)e).GetSubComponentIds().Any(fid => RevitManager.Document.GetElement(fid) is object && RevitManager.Document.GetElement(fid).get_Parameter(_cpvMaterialCodeGUID)  is object && RevitManager.Document.GetElement(fid).get_Parameter(_cpvMaterialCodeGUID).AsString() is object))
                .ToList();


            List<ModelRevitElementWithGroups> allElementsWithGroups = ElementUtilsPlatforms.GetAllElementsPlatforms(allElements, classifierData);

            // Zugriff auf Revit's Window Handle und als Owner setzen
            Document doc = commandData.Application.ActiveUIDocument.Document;
            using Process p = Process.GetCurrentProcess();
            var plaformsView = new PlatformsCommandView(allElementsWithGroups.ToList());
            // Making Revit's main window the owner keeps this window above Revit; Show returns at
            // once, so Execute finishes while the window stays open.
            new WindowInteropHelper(plaformsView).Owner = p.MainWindowHandle;
            plaformsView.Show();

            return Result.Succeeded;
        }
    }
}
