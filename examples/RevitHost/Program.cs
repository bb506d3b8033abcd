// Host example: does Revit's part of loading BrataVan and no more. It reads the manifest, loads
// the assembly it names, creates the application class, calls OnStartup with the Revit
// stand-in's UIControlledApplication and prints the tab, panels and buttons the add-in created.
// Usage: RevitHost [path to BrataVan.addin]; the default is the add-in's build output.

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;

string manifestPath = Path.GetFullPath(args.Length > 0 ? args[0]
    : Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "bin", "Debug", "net8.0-windows", "BrataVan.addin"));

// Revit reads the application entry and resolves its Assembly relative to the manifest's folder.
XElement addIn = XDocument.Load(manifestPath).Root.Elements("AddIn").First(e => (string)e.Attribute("Type") == "Application");
Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifestPath), (string)addIn.Element("Assembly")));
var application = (IExternalApplication)assembly.CreateInstance((string)addIn.Element("FullClassName"));

var uiApplication = new UIControlledApplication();
Console.WriteLine("OnStartup: " + application.OnStartup(uiApplication));

foreach (string tab in uiApplication.RibbonTabNames)
    Console.WriteLine("Tab: " + tab);
foreach (RibbonPanel panel in uiApplication.RibbonPanels)
{
    Console.WriteLine("Panel: " + panel.Name);
    foreach (RibbonItem item in panel.GetItems())
        Console.WriteLine("  " + item.ItemText.Replace("\n", " ") + " -> " + item.ClassName);
}
