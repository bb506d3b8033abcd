// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the public constructors and setters that let a
// test run a command. No type in this file names a WPF type.

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public enum TaskDialogResult { Close = 8 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        public void ShowElements(ICollection<ElementId> elementIds) { }
    }

    public class UIControlledApplication
    {
        // Revit raises Idling; nothing in this stand-in does.
#pragma warning disable CS0067
        public event EventHandler<IdlingEventArgs> Idling;
#pragma warning restore CS0067

        /// <summary>The tab names given to CreateRibbonTab.</summary>
        public IList<string> RibbonTabNames { get; } = new List<string>();
        /// <summary>The panels made by CreateRibbonPanel.</summary>
        public IList<RibbonPanel> RibbonPanels { get; } = new List<RibbonPanel>();

        public void CreateRibbonTab(string tabName) => RibbonTabNames.Add(tabName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName);
            RibbonPanels.Add(panel);
            return panel;
        }
    }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
}
