/*
 * Recreates a nested family instance as a standalone instance in ModelHandler.doc, then makes the
 * copy match the source's rotation, parameter values, mirroring and elevation. Each object holds
 * the source instance and the id of its master (parent) instance. CreateReplacement places the
 * copy at the source's location point with the same symbol, taking the level from the source or
 * from the master. Only one-level-based and work-plane-based families get a copy. For any other
 * family, createdFamilyInstance stays null and no matching step runs.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;

namespace BreakUpFamily.Classes
{
    class NestedFamilyInstance
    {
        /// <summary>
        /// Id of the parent instance, used as the fallback source of a level or host when placing
        /// the copy.
        /// </summary>
        public ElementId masterFamilyInstanceId { get; set; }
        public FamilyInstance modelFamilyInstance { get; set; }
        /// <summary>
        /// Null until CreateReplacement succeeds; the Match methods all read it, so they must run
        /// only after it is set.
        /// </summary>
        public FamilyInstance createdFamilyInstance { get; set; }

        public NestedFamilyInstance(FamilyInstance _familyInstance, ElementId _masterFamilyId)
        {
            modelFamilyInstance = _familyInstance;
            masterFamilyInstanceId = _masterFamilyId;
        }

        public void CreateReplacement()
        {

            // The source must have a point location; the same position is reused later as the
            // rotation axis origin.
            XYZ placementLocation = (modelFamilyInstance.Location as LocationPoint).Point;

            FamilyInstance masterFamilyInstance = ModelHandler.doc.GetElement(masterFamilyInstanceId) as FamilyInstance;


            // One-level-based placement uses the source's own level. If the source's LevelId does
            // not resolve to a Level, the master's host is tried, but only if that host is itself
            // a Level.
            if (modelFamilyInstance.Symbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased))
            {
                Element familyLevel = ModelHandler.doc.GetElement(modelFamilyInstance.LevelId);

                Level ModelLevel = familyLevel as Level;

                // If Hosted Level is null use Level of Parent Object
                if (ModelLevel == null)
                {
                    Object parentHost = masterFamilyInstance.Host;
                    ModelLevel = parentHost as Level;
                }

                createdFamilyInstance = ModelHandler.doc.Create.NewFamilyInstance(placementLocation, modelFamilyInstance.Symbol, ModelLevel, StructuralType.NonStructural);
            }

            if (modelFamilyInstance.Symbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.WorkPlaneBased))
            {
                Level ModelLevel = null;

                // Work-plane-based placement prefers the master's level over the master's host. If
                // neither gives a Level, nothing is placed and the matching steps are skipped.
                if (masterFamilyInstance.LevelId != ElementId.InvalidElementId)
                {
                    Element masterElementLevel = ModelHandler.doc.GetElement(masterFamilyInstance.LevelId);
                    ModelLevel = masterElementLevel as Level;
                }
                else if (masterFamilyInstance.Host != null)
                {
                    Object masterHost = masterFamilyInstance.Host;
                    ModelLevel = masterHost as Level;
                }

                if (ModelLevel != null)
                {
                    // Each call creates a new sketch plane on the level and makes it the active
                    // view's work plane; that plane then becomes the placement plane for the copy.
                    ModelHandler.doc.ActiveView.SketchPlane = SketchPlane.Create(ModelHandler.doc, ModelLevel.GetPlaneReference());
                    createdFamilyInstance = ModelHandler.doc.Create.NewFamilyInstance(placementLocation, modelFamilyInstance.Symbol, ModelHandler.doc.ActiveView.SketchPlane, StructuralType.NonStructural);
                }
            }

            // Rotation runs before mirroring because the mirror planes use the copy's hand and
            // facing orientations, which rotation changes. Elevation runs last so it corrects any
            // vertical drift from the earlier steps.
            if (createdFamilyInstance != null)
            {
                MatchRotation();



                MatchParameters();


                MatchMirroring();

                MatchElevation();
            }
        }

        /// <summary>
        /// OfVector applies the instance's rotation to a basis axis that is already rotated. For a
        /// 30° instance, BasisX points at 30° and the result at 60°, so the measured angle about
        /// BasisZ is 30°. The copy is then rotated by that angle about a vertical line through the
        /// source point.
        /// </summary>
        private void MatchRotation()
        {
            Transform transform = modelFamilyInstance.GetTotalTransform();
            XYZ transformResult = transform.OfVector(transform.BasisX);
            double horizontalAngle = transform.BasisX.AngleOnPlaneTo(transformResult, transform.BasisZ);

            Line rotationAxis = Line.CreateUnbound((modelFamilyInstance.Location as LocationPoint).Point, XYZ.BasisZ);

            ElementTransformUtils.RotateElement(ModelHandler.doc, createdFamilyInstance.Id, rotationAxis, horizontalAngle);

        }
        private void MatchElevation()
        {
            // Regenerating first makes the copy's location reflect the earlier rotation, parameter
            // and mirror changes before its Z is read.
            ModelHandler.doc.Regenerate();

            // Example: copy at Z 10.5, source at 10.0, so the difference is 0.5 and the copy moves
            // by -0.5. Differences within 0.001 internal units are left alone.
            double elevationDifference = (createdFamilyInstance.Location as LocationPoint).Point.Z - (modelFamilyInstance.Location as LocationPoint).Point.Z;

            if (Math.Abs(elevationDifference) > .001)
            {
                ElementTransformUtils.MoveElement(ModelHandler.doc, createdFamilyInstance.Id, new XYZ(0, 0, -elevationDifference));
            }

        }


        /// <summary>
        /// Mirrors the copy in place (false means no duplicate is made). The plane passes through
        /// the copy's point, with its normal along the copy's hand or facing orientation. Both
        /// flips can apply, giving two mirrors.
        /// </summary>
        private void MatchMirroring()
        {

            if (modelFamilyInstance.Mirrored)
            {
                ICollection<ElementId> elementsToMirror = new List<ElementId> { createdFamilyInstance.Id };
 
                if (modelFamilyInstance.HandFlipped)
                {
                    XYZ normal = createdFamilyInstance.HandOrientation;
                    XYZ origin = (createdFamilyInstance.Location as LocationPoint).Point;

                    Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);
                    
                    ElementTransformUtils.MirrorElements(ModelHandler.doc, elementsToMirror, plane, false);
                }

                if (modelFamilyInstance.FacingFlipped)
                {
                    XYZ normal = createdFamilyInstance.FacingOrientation;
                    XYZ origin = (createdFamilyInstance.Location as LocationPoint).Point;

                    Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);

                    ElementTransformUtils.MirrorElements(ModelHandler.doc, elementsToMirror, plane, false);
                }



            }
        }
        /// <summary>
        /// Copies only writable double and integer values onto the copy. Shared parameters are
        /// matched to the source by GUID, and all others by definition name. String and element-id
        /// values are not copied.
        /// </summary>
        private void MatchParameters()
        {

            foreach (Autodesk.Revit.DB.Parameter parameter in createdFamilyInstance.Parameters)
            {
                if (parameter.IsShared == true)
                {
                    if (parameter.StorageType.Equals(StorageType.Double) && parameter.IsReadOnly == false)
                    {
                        double value = modelFamilyInstance.get_Parameter(parameter.GUID).AsDouble();
                        parameter.Set(value);
                    }
                    if (parameter.StorageType.Equals(StorageType.Integer) && parameter.IsReadOnly == false)
                    {
                        var value = modelFamilyInstance.get_Parameter(parameter.GUID).AsInteger();
                        parameter.Set(value);
                    }
                }
                else
                {
                    if (parameter.StorageType.Equals(StorageType.Double) && parameter.IsReadOnly == false)
                    {
                        double value = modelFamilyInstance.LookupParameter(parameter.Definition.Name).AsDouble();
                        parameter.Set(value);
                    }
                    if (parameter.StorageType.Equals(StorageType.Integer) && parameter.IsReadOnly == false)
                    {
                        var value = modelFamilyInstance.LookupParameter(parameter.Definition.Name).AsInteger();
                        parameter.Set(value);
                    }
                }


            }
        }
    }
}
