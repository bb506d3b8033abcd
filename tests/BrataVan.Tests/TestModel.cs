using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Utils;
using Xunit;

// The tests share the add-in's static settings and RevitManager, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrataVan.Tests
{
    /// <summary>
    /// A small model in the Revit stand-in, made the active document of a command.
    /// </summary>
    internal class TestModel
    {
        public Document Document { get; } = new Document { Title = "Test", PathName = "/tmp/test.rvt" };
        public UIDocument UIDocument { get; }
        public ExternalCommandData CommandData { get; }

        public TestModel()
        {
            UIDocument = new UIDocument(Document);
            CommandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = UIDocument } };
            RevitManager.CommandData = CommandData;
        }

        public T Add<T>(T element, BuiltInCategory? category = null) where T : Element
        {
            if (category != null)
            {
                element.Category = new Category(category.Value);
            }
            return Document.AddElement(element);
        }

        public static Parameter Text(Guid guid, string value) => new Parameter(guid.ToString(), StorageType.String, value, guid: guid);

        public static Parameter Number(BuiltInParameter builtIn, double value) => new Parameter(builtIn.ToString(), StorageType.Double, value, builtIn);

        public static Parameter Id(BuiltInParameter builtIn, ElementId value) => new Parameter(builtIn.ToString(), StorageType.ElementId, value, builtIn);
    }
}
