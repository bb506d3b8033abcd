// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls. ButtonData is the only type here that names a WPF
// type (ImageSource); RibbonItem and RibbonItemData name none, so they load without WPF.

using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = new RibbonItem(itemData.Name, itemData.Text) { ClassName = (itemData as ButtonData)?.ClassName };
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => new List<RibbonItem>(items);
    }

    public class RibbonItem
    {
        public RibbonItem(string name, string itemText) { Name = name; ItemText = itemText; }
        public string Name { get; }
        public string ItemText { get; }
        /// <summary>The command class of a button, so that a host can list it.</summary>
        public string ClassName { get; set; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            ClassName = className;
        }

        public string ClassName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text, assemblyName, className) { }
    }
}
