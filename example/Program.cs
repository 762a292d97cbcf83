/*
 * Builds a small in-memory model and runs the command on it: a level at elevation 10, and a master
 * instance hosted on that level with two nested instances. One nested instance is level-based,
 * rotated a quarter turn, with its Width set to 5. The other is work-plane-based at z 13, mirrored
 * and hand-flipped. The program then prints the command's result and each element the command
 * added.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BreakUpFamily;

Document document = new();
Level level = document.Add(new Level { Elevation = 10 });
Parameter width = new() { Definition = new() { Name = "Width" }, Value = 1 };

// The symbol keeps the original width record, while each instance gets its own copy through width
// with { }, so a later Set on an instance leaves the symbol's Width at 1.
FamilyInstance AddNested(FamilyPlacementType placementType, double z) => document.Add(new FamilyInstance
{
    Symbol = new() { Family = new() { FamilyPlacementType = placementType }, Parameters = { width } },
    Location = new() { Point = new(2, 3, z) },
    Parameters = { width with { } }
});

FamilyInstance oneLevelBased = AddNested(FamilyPlacementType.OneLevelBased, 10);
oneLevelBased.Rotation = Math.PI / 2;
// Only this instance's copy becomes 5; the symbol's value stays 1, so the printed Width shows
// which of the two a copy took.
oneLevelBased.Parameters[0].Set(5);
FamilyInstance workPlaneBased = AddNested(FamilyPlacementType.WorkPlaneBased, 13);
workPlaneBased.Mirrored = workPlaneBased.HandFlipped = true;
FamilyInstance master = document.Add(new FamilyInstance { Host = level, SubComponentIds = { oneLevelBased.Id, workPlaneBased.Id } });

// Everything added after this count comes from the command, which is what Skip(modelCount) lists
// below.
int modelCount = document.Elements.Count;
string message = null;
Console.WriteLine(new Command().Execute(new() { Application = new() { ActiveUIDocument = new() { Document = document, Selection = { ElementIds = { master.Id } } } } }, ref message, new()));

// Cast throws if the command added anything other than a FamilyInstance.
foreach (FamilyInstance placed in document.Elements.Skip(modelCount).Cast<FamilyInstance>())
{
    Console.WriteLine($"{placed.Symbol.Family.FamilyPlacementType} at {placed.Location.Point}, rotation {placed.Rotation}, mirrored {placed.Mirrored}, Width {placed.Parameters[0].AsDouble()}");
}
