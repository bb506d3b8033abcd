// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the public setters that let a test build a
// small model.

using System;

namespace Autodesk.Revit.DB.Structure
{
    public class Rebar : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
        /// <summary>Cubic feet.</summary>
        public double Volume { get; set; }
        public ElementId GetHostId() => HostId;
    }

    public class RebarInSystem : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
        /// <summary>Cubic feet.</summary>
        public double Volume { get; set; }
        public ElementId GetHostId() => HostId;
    }

    public class RebarBarType : ElementType { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve { }
    public class FlexDuct : MEPCurve { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : MEPCurve { }
    public class CableTray : MEPCurve { }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Stairs : Element { }
    public class Railing : Element { }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }
    public enum RegenerationOption { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown when the user cancels, e.g. presses Esc while picking. Unrelated to
    /// System.OperationCanceledException.</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException() : base("The user aborted the pick operation.") { }
        public OperationCanceledException(string message) : base(message) { }
    }
}
