// Stand-in for Revit's API, which loads only inside Revit.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { } }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB
{
    public enum FamilyPlacementType { OneLevelBased, WorkPlaneBased }
    public enum StorageType { Double, Integer }
    public record ElementId(long Value) { public static ElementId InvalidElementId = new(-1); }
    public class ElementSet { }
    public class Family { public FamilyPlacementType FamilyPlacementType; }
    public class FamilySymbol : Element { public Family Family; }
    public class Definition { public string Name; }
    public class LocationPoint { public XYZ Point; }
    public class View { public SketchPlane SketchPlane; }
    public class Line { public static Line CreateUnbound(XYZ origin, XYZ direction) => new(); }
    public class Plane { public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new(); }
    public class Level : Element { public double Elevation; public Level GetPlaneReference() => this; }
    public class SketchPlane { public Level Level; public static SketchPlane Create(Document document, Level planeReference) => new() { Level = planeReference }; }
    public class Transform { public XYZ BasisX, BasisY, BasisZ; public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z; }
    /// <summary>
    /// Start, Commit and Dispose do nothing in this stub; in Revit, changes need a started
    /// transaction, and an uncommitted one is rolled back on Dispose.
    /// </summary>
    public class Transaction : IDisposable { public Transaction(Document document, string name) { } public void Start() { } public void Commit() { } public void Dispose() { } }

    public record XYZ(double X, double Y, double Z)
    {
        public static XYZ BasisZ => new(0, 0, 1);
        public static XYZ operator +(XYZ left, XYZ right) => new(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        public static XYZ operator *(XYZ vector, double scale) => new(vector.X * scale, vector.Y * scale, vector.Z * scale);
        public double AngleOnPlaneTo(XYZ right, XYZ normal) => (Math.Atan2(normal.X * (Y * right.Z - Z * right.Y) + normal.Y * (Z * right.X - X * right.Z) + normal.Z * (X * right.Y - Y * right.X), X * right.X + Y * right.Y + Z * right.Z) + 2 * Math.PI) % (2 * Math.PI);
    }

    public record Parameter
    {
        public Definition Definition;
        public Guid GUID;
        public bool IsShared, IsReadOnly;
        public StorageType StorageType;
        public double Value;
        public double AsDouble() => Value;
        public int AsInteger() => (int)Value;
        /// <summary>
        /// Stores any value even when IsReadOnly is set, which Revit does not allow.
        /// </summary>
        public void Set(double value) => Value = value;
    }

    public class Element
    {
        public ElementId Id, LevelId = ElementId.InvalidElementId;
        public LocationPoint Location;
        public List<Parameter> Parameters = new();
        public Parameter get_Parameter(Guid guid) => Parameters.Find(parameter => parameter.GUID == guid);
        public Parameter LookupParameter(string name) => Parameters.Find(parameter => parameter.Definition?.Name == name);
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol;
        public Element Host;
        public bool Mirrored, HandFlipped, FacingFlipped;
        public double Rotation;
        public List<ElementId> SubComponentIds = new();
        public ICollection<ElementId> GetSubComponentIds() => SubComponentIds;
        /// <summary>
        /// Built only from Rotation in this stub, with no origin and no reflection for Mirrored or
        /// flips, unlike Revit's total transform.
        /// </summary>
        public Transform GetTotalTransform() => new() { BasisX = new(Math.Cos(Rotation), Math.Sin(Rotation), 0), BasisY = new(-Math.Sin(Rotation), Math.Cos(Rotation), 0), BasisZ = XYZ.BasisZ };
        public XYZ HandOrientation => GetTotalTransform().BasisX;
        public XYZ FacingOrientation => GetTotalTransform().BasisY;
    }

    public class Document
    {
        public List<Element> Elements = new();
        public View ActiveView = new();
        public Document Create => this;
        public Element GetElement(ElementId id) => Elements.Find(element => element.Id == id);
        public void Regenerate() { }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Add(new FamilyInstance { Symbol = symbol, LevelId = level.Id, Location = new() { Point = new(location.X, location.Y, level.Elevation) }, Parameters = symbol.Parameters.ConvertAll(parameter => parameter with { }) });

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, SketchPlane sketchPlane, StructuralType structuralType) => NewFamilyInstance(location, symbol, sketchPlane.Level, structuralType);

        public T Add<T>(T element) where T : Element { element.Id = new(Elements.Count + 1); Elements.Add(element); return element; }
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Ignores the axis and only adds the angle to Rotation; Revit turns the element about the
        /// given line, which can also move it.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle) => ((FamilyInstance)document.GetElement(elementId)).Rotation += angle;
        public static void MoveElement(Document document, ElementId elementId, XYZ translation) => document.GetElement(elementId).Location.Point += translation;

        /// <summary>
        /// Ignores the plane and mirrorCopies and just toggles Mirrored; Revit reflects across the
        /// plane and, with mirrorCopies set, mirrors new copies instead.
        /// </summary>
        public static void MirrorElements(Document document, ICollection<ElementId> elementIds, Plane plane, bool mirrorCopies) { foreach (ElementId elementId in elementIds) ((FamilyInstance)document.GetElement(elementId)).Mirrored ^= true; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded }
    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }
    public class ExternalCommandData { public UIApplication Application; }
    public class UIApplication { public UIDocument ActiveUIDocument; }
    public class UIDocument { public Document Document; public Selection Selection = new(); }
    public class Selection { public List<ElementId> ElementIds = new(); public ICollection<ElementId> GetElementIds() => ElementIds; }
}
