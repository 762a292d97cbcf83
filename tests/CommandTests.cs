/*
 * These xUnit tests place one nested instance under a master, run Command with only that master
 * selected, and inspect the single element it adds. xUnit creates a new class instance for each
 * test, so each test starts with a document holding just the level at elevation 10.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using static Autodesk.Revit.DB.FamilyPlacementType;

namespace BreakUpFamily.Tests
{
    public class CommandTests
    {
        readonly Document document = new();
        readonly Level level = new() { Elevation = 10 };

        public CommandTests() => document.Add(level);

        /// <summary>
        /// The symbol gets copies of the parameters with Value 1 while the instance keeps the
        /// passed values, so each copied value shows its source. The method returns null when
        /// nothing is added, and SingleOrDefault throws if more than one element is added.
        /// </summary>
        FamilyInstance BreakUp(FamilyInstance master, FamilyPlacementType placementType, Level nestedLevel = null, params Parameter[] parameters)
        {
            FamilyInstance nested = document.Add(new FamilyInstance
            {
                Symbol = new() { Family = new() { FamilyPlacementType = placementType }, Parameters = parameters.Select(parameter => parameter with { Value = 1 }).ToList() },
                LevelId = nestedLevel?.Id ?? ElementId.InvalidElementId, Location = new() { Point = new(2, 3, 13) }, Parameters = parameters.ToList(),
                Rotation = Math.PI / 2, Mirrored = true, HandFlipped = true
            });
            document.Add(master).SubComponentIds.Add(nested.Id);
            int modelCount = document.Elements.Count;
            string message = null;
            Assert.Equal(Result.Succeeded, new Command().Execute(new() { Application = new() { ActiveUIDocument = new() { Document = document, Selection = { ElementIds = { master.Id } } } } }, ref message, new()));
            return document.Elements.Skip(modelCount).SingleOrDefault() as FamilyInstance;
        }

        [Fact]
        public void CopiesNestedInstance()
        {
            // The test expects the shared GUID parameter (2) and the named Count (3) to take the
            // instance values, and the read-only one to keep the symbol's 1. It also expects z to
            // stay 13, although the stub places new instances at the level's elevation of 10.
            FamilyInstance copy = BreakUp(new() { LevelId = level.Id }, OneLevelBased, level, new() { GUID = Guid.NewGuid(), IsShared = true, Value = 2 },
                new() { Definition = new() { Name = "Count" }, StorageType = StorageType.Integer, Value = 3 }, new() { IsReadOnly = true, Value = 4 });

            Assert.Equal((new XYZ(2, 3, 13), true), (copy.Location.Point, copy.Mirrored));
            // Rotation π/2 gives a hand orientation of (cos, sin, 0) = (0, 1, 0), so Y is 1 to
            // nine digits.
            Assert.Equal(1, copy.HandOrientation.Y, 9);
            Assert.Equal(new[] { 2.0, 3, 1 }, copy.Parameters.Select(parameter => parameter.AsDouble()));
        }

        [Fact]
        public void PlacesCopyOnLevelByRules()
        {
            // All four calls share one document; each run selects only its new master, so earlier
            // masters are not broken up again.
            Assert.Equal(level.Id, BreakUp(new() { Host = level }, OneLevelBased).LevelId);
            Assert.Equal(13, BreakUp(new() { LevelId = level.Id }, WorkPlaneBased).Location.Point.Z);
            Assert.NotNull(BreakUp(new() { Host = level }, WorkPlaneBased));
            // With neither a host nor a level on the master, a work-plane-based nested instance
            // yields no copy.
            Assert.Null(BreakUp(new(), WorkPlaneBased));
        }
    }
}
