/*
 * Runs as a Revit external command that walks every selected family instance inside one
 * transaction. For each nested sub-component of those instances, it builds a NestedFamilyInstance
 * from the nested instance and the master's id and calls CreateReplacement.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BreakUpFamily.Classes;

namespace BreakUpFamily
{
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
            // Stored in the static ModelHandler.doc before the loop, so anything reached from it
            // sees this run's document.
            ModelHandler.doc = activeUIDocument.Document;

            using Transaction transaction = new(ModelHandler.doc, "Break Up Family");
            transaction.Start();

            // OfType drops selected ids whose element is missing (null) or is not a family
            // instance.
            foreach (FamilyInstance masterFamilyInstance in activeUIDocument.Selection.GetElementIds().Select(ModelHandler.doc.GetElement).OfType<FamilyInstance>())
            {
                foreach (ElementId nestedId in masterFamilyInstance.GetSubComponentIds())
                {
                    new NestedFamilyInstance(ModelHandler.doc.GetElement(nestedId) as FamilyInstance, masterFamilyInstance.Id).CreateReplacement();
                }
            }

            transaction.Commit();
            // Reports success whenever no exception escapes; message is never written.
            return Result.Succeeded;
        }
    }
}
