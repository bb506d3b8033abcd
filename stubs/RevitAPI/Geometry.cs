// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the public constructors and setters that let a
// test build a small model. Lengths are in feet, Revit's internal unit.

using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public abstract class GeometryObject { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        public GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = new List<GeometryObject>(objects); }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The instance geometry is the symbol geometry: no transform is held, and a
    /// placement does not change lengths or volumes.</summary>
    public class GeometryInstance : GeometryObject
    {
        public GeometryInstance(GeometryElement symbolGeometry) { SymbolGeometry = symbolGeometry; }
        public GeometryElement SymbolGeometry { get; }
        public GeometryElement GetInstanceGeometry() => SymbolGeometry;
    }

    public class Solid : GeometryObject
    {
        /// <summary>Cubic feet.</summary>
        public double Volume { get; set; }
    }

    public abstract class Curve : GeometryObject
    {
        public abstract double Length { get; }
        /// <summary>normalized: parameter 0..1 from start to end; otherwise feet along a line, radians on an arc.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);
    }

    public class Line : Curve
    {
        private readonly XYZ start, end;

        public Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public override double Length =>
            Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2) + Math.Pow(end.Z - start.Z, 2));

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = normalized ? parameter : parameter / Length;
            return new XYZ(start.X + t * (end.X - start.X), start.Y + t * (end.Y - start.Y), start.Z + t * (end.Z - start.Z));
        }
    }

    /// <summary>An arc parallel to the XY plane, angles in radians.</summary>
    public class Arc : Curve
    {
        private readonly XYZ center;
        private readonly double radius, startAngle, endAngle;

        public Arc(XYZ center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        public override double Length => radius * Math.Abs(endAngle - startAngle);

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double angle = normalized ? startAngle + parameter * (endAngle - startAngle) : parameter;
            return new XYZ(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle), center.Z);
        }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public override string ToString() => TypeId;
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("unit:meters");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("unit:millimeters");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("unit:squareMeters");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("unit:cubicMeters");
        public static ForgeTypeId CubicFeet { get; } = new ForgeTypeId("unit:cubicFeet");
        public static ForgeTypeId Kilograms { get; } = new ForgeTypeId("unit:kilograms");
        public static ForgeTypeId Tonnes { get; } = new ForgeTypeId("unit:tonnes");
    }

    /// <summary>Internal units: feet, square feet, cubic feet, kilograms. 1 ft = 0.3048 m.</summary>
    public static class UnitUtils
    {
        private const double Foot = 0.3048;

        // Each unit: its quantity and its size in metres, m2, m3 or kg.
        private static readonly Dictionary<ForgeTypeId, (string Quantity, double Size)> Units =
            new Dictionary<ForgeTypeId, (string, double)>
            {
                [UnitTypeId.Meters] = ("length", 1),
                [UnitTypeId.Millimeters] = ("length", 0.001),
                [UnitTypeId.SquareMeters] = ("area", 1),
                [UnitTypeId.CubicMeters] = ("volume", 1),
                [UnitTypeId.CubicFeet] = ("volume", Foot * Foot * Foot),
                [UnitTypeId.Kilograms] = ("mass", 1),
                [UnitTypeId.Tonnes] = ("mass", 1000),
            };

        private static readonly Dictionary<string, double> InternalSize = new Dictionary<string, double>
        {
            ["length"] = Foot, ["area"] = Foot * Foot, ["volume"] = Foot * Foot * Foot, ["mass"] = 1,
        };

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            var unit = Lookup(unitTypeId);
            return value * InternalSize[unit.Quantity] / unit.Size;
        }

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId)
        {
            var from = Lookup(currentUnitTypeId);
            var to = Lookup(desiredUnitTypeId);
            if (from.Quantity != to.Quantity)
                throw new ArgumentException("The units measure different quantities.");
            return value * from.Size / to.Size;
        }

        /// <summary>
        /// Only the seven units in Units are known here, so any other ForgeTypeId throws
        /// ArgumentException from both conversions, where Revit's UnitUtils would convert it.
        /// </summary>
        private static (string Quantity, double Size) Lookup(ForgeTypeId unitTypeId)
        {
            if (unitTypeId == null || !Units.TryGetValue(unitTypeId, out var unit))
                throw new ArgumentException("Unknown unit " + unitTypeId);
            return unit;
        }
    }
}
