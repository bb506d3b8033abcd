// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the public constructors and setters that let a
// test build a small model.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        private readonly int value;

        public ElementId(int id) { value = id; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public int IntegerValue => value;

        public override bool Equals(object obj) => obj is ElementId other && other.value == value;
        public override int GetHashCode() => value;
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(ElementId a, ElementId b) =>
            ReferenceEquals(a, b) || (a is not null && b is not null && a.value == b.value);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory, string name = null)
        {
            Id = new ElementId((int)builtInCategory);
            Name = name ?? builtInCategory.ToString().Replace("OST_", "");
        }

        public ElementId Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    public class Definition
    {
        public Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class Parameter
    {
        private object value;

        /// <summary>A value of the wrong kind for storageType is converted (e.g. an int for Double).</summary>
        public Parameter(string name, StorageType storageType, object value,
            BuiltInParameter builtInParameter = BuiltInParameter.INVALID, Guid guid = default)
        {
            Definition = new Definition(name);
            StorageType = storageType;
            BuiltInParameter = builtInParameter;
            GUID = guid;
            this.value = value == null ? null : storageType switch
            {
                StorageType.Integer => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                StorageType.Double => Convert.ToDouble(value, CultureInfo.InvariantCulture),
                StorageType.String => Convert.ToString(value, CultureInfo.InvariantCulture),
                _ => (ElementId)value
            };
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public BuiltInParameter BuiltInParameter { get; set; }
        public Guid GUID { get; set; }
        public bool IsReadOnly { get; set; }
        public bool HasValue => value != null;
        /// <summary>The element the parameter was added to (set by Element.AddParameter).</summary>
        public Element Element { get; internal set; }
        /// <summary>Text for AsValueString; when null a plain form of the value is given.</summary>
        public string ValueString { get; set; }

        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public double AsDouble() => StorageType == StorageType.Double && value != null ? (double)value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && value != null ? (int)value : 0;
        public ElementId AsElementId() =>
            StorageType == StorageType.ElementId && value != null ? (ElementId)value : ElementId.InvalidElementId;

        /// <summary>The number for Integer/Double, the string for String, and for ElementId the
        /// name of the referenced element in the owner's document (else the id number).</summary>
        public string AsValueString()
        {
            if (ValueString != null || value == null)
                return ValueString;
            if (value is ElementId id)
                return Element?.Document?.GetElement(id)?.Name ?? id.ToString();
            // For a Double this gives the raw stored number in invariant form, whereas Revit's
            // AsValueString formats the value in the document's display units.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This writes the value with no open transaction; Revit refuses to modify a document
        /// outside a transaction and throws.
        /// </summary>
        public bool Set(string text)
        {
            if (IsReadOnly || StorageType != StorageType.String)
                return false;
            value = text;
            return true;
        }
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();

        public ElementId Id { get; set; } = ElementId.InvalidElementId;
        public string Name { get; set; } = "";
        public Category Category { get; set; }
        public Document Document { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public Location Location { get; set; }
        /// <summary>The type's id, returned by GetTypeId().</summary>
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        /// <summary>The geometry returned by get_Geometry.</summary>
        public GeometryElement Geometry { get; set; }

        public ElementId GetTypeId() => TypeId;

        public Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            parameters.Add(parameter);
            return parameter;
        }

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();
        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.INVALID ? null : parameters.FirstOrDefault(p => p.BuiltInParameter == parameterId);
        public Parameter get_Parameter(Guid guid) =>
            guid == Guid.Empty ? null : parameters.FirstOrDefault(p => p.GUID == guid);
        /// <summary>
        /// The options are ignored, and the same Geometry comes back for every Options; Revit
        /// builds the geometry according to the detail level and view set in Options.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
    }

    public class ElementType : Element { }
    public class HostObjAttributes : ElementType { }
    public class WallType : HostObjAttributes { public WallKind Kind { get; set; } }
    public class FloorType : HostObjAttributes { }
    public class CeilingType : HostObjAttributes { }
    public class FamilySymbol : ElementType { }

    public class HostObject : Element { }
    public class Wall : HostObject { public WallType WallType { get; set; } }
    public class Floor : HostObject { }
    public class Ceiling : HostObject { }
    public class RoofBase : HostObject { }
    public class MEPCurve : HostObject { }

    public class Part : Element { }
    public class AssemblyInstance : Element { }
    public class Group : Element { }
    public class Phase : Element { }
    public class DirectShape : Element { }
    public class ParameterElement : Element { }
    public class SharedParameterElement : ParameterElement { public Guid GuidValue { get; set; } }
    public class Level : Element { public double Elevation { get; set; } }

    public class Instance : Element { }

    public class RevitLinkInstance : Instance
    {
        public Document LinkDocument { get; set; }
        public Document GetLinkDocument() => LinkDocument;
    }

    public class FamilyInstance : Instance
    {
        private readonly List<ElementId> copingIds = new List<ElementId>();

        public FamilySymbol Symbol { get; set; }
        public Element SuperComponent { get; set; }

        /// <summary>Ids of the family instances in this document whose SuperComponent is this one.</summary>
        public ICollection<ElementId> GetSubComponentIds() =>
            Document == null ? new List<ElementId>()
                : Document.Elements.Where(e => e is FamilyInstance f && f.SuperComponent == this).Select(e => e.Id).ToList();

        public bool AddCoping(FamilyInstance cutter)
        {
            if (cutter == null)
                throw new ArgumentNullException(nameof(cutter));
            copingIds.Add(cutter.Id);
            return true;
        }

        /// <summary>The ids of the cutters given to AddCoping.</summary>
        public ICollection<ElementId> GetCopingIds() => new List<ElementId>(copingIds);
    }
}
