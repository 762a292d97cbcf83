/*
 * Holds the document in a static property shared between classes; Command assigns it at the start
 * of each run.
 */
using Autodesk.Revit.DB;

namespace BreakUpFamily.Classes
{
    class ModelHandler
    {
        public static Document doc { get; set; }
    }
}
