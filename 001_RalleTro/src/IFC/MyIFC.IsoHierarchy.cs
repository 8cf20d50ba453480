using RalleTro.Tools;
using DocumentFormat.OpenXml.Office.CustomUI;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.IO;

namespace RalleTro.IFC
{
    /// <summary>
    /// Provides generic utilities for building XBIM IFC models with stress element hierarchy and assemblies.
    /// </summary>
    public static partial class MyIFC
    {
        /// <summary>
        /// Creates an IFC profile for a regular polygon with a specified number of sides and across-flats distance.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="sides">Number of polygon sides.</param>
        /// <param name="acrossFlats">Across-flats width in model units.</param>
        /// <returns>An arbitrary closed profile definition representing the polygon.</returns>
        private static IfcProfileDef CreatePolygonProfile(IfcStore model, int sides, double acrossFlats)
        {
            var instances = model.Instances;
            // Needs sides of 3 or more to enclose an area. Zero gives an infinite step and a NaN
            // radius.
            double step = 2 * Math.PI / sides;
            double halfFlats = acrossFlats * 0.5;
            // The circumradius comes from the across-flats width as R = (F/2) / cos(π/n). For a
            // hexagon with F = 10, that is 5 / cos 30° ≈ 5.774.
            double circumRadius = halfFlats / Math.Cos(Math.PI / sides);
            double offset = (sides % 2 == 0) ? 0.0 : Math.PI;
            // Starting half a step past the offset puts an edge midpoint on the X axis. With an
            // even count, flats face both +X and -X. With an odd count, the π offset puts a flat
            // on -X and a vertex on +X; a triangle gets vertices at 240°, 0° and 120°.
            double start = offset + (Math.PI / sides);

            var polyline = instances.New<IfcPolyline>();
            IfcCartesianPoint firstPoint = null;

            for (int i = 0; i < sides; i++)
            {
                // Angles grow with i, so the vertices run counterclockwise.
                double angle = start + i * step;
                double x = circumRadius * Math.Cos(angle);
                double y = circumRadius * Math.Sin(angle);

                var vertex = instances.New<IfcCartesianPoint>(p => p.SetXY(x, y));
                // The first vertex is kept so the same point instance can be appended after the
                // loop. A closed profile needs its polyline to end where it starts.
                if (i == 0) firstPoint = vertex;
                polyline.Points.Add(vertex);
            }

            // close the loop
            polyline.Points.Add(firstPoint);

            return instances.New<IfcArbitraryClosedProfileDef>(d =>
            {
                // AREA makes the profile a filled region rather than an open curve.
                d.ProfileType = IfcProfileTypeEnum.AREA;
                d.OuterCurve = polyline;
            });
        }

        /// <summary>
        /// Creates a stress ISO building storey (IfcBuildingStorey) under the given building.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="building">Parent building entity.</param>
        /// <param name="isoName">Display name of the stress ISO.</param>
        /// <returns>The created IFC building storey.</returns>
        /// <exception cref="ArgumentNullException">Thrown when model or building is null.</exception>
        public static IfcBuildingStorey CreateISO(
    IfcStore model,
    IfcBuilding building,
    string isoName)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (building == null) throw new ArgumentNullException(nameof(building));

            // Blank names fall back to a fixed label so the storey and relation names are never
            // empty.
            if (string.IsNullOrWhiteSpace(isoName)) isoName = "000-NoISOName";

            // Entities can only be created inside a transaction. Committing here makes the storey
            // available before anything is attached to it.
            using (var transaction = model.BeginTransaction("Create Stress ISO"))
            {
                var iso = model.Instances.New<IfcBuildingStorey>();
                iso.Name = isoName;
                iso.LongName = isoName;
                iso.CompositionType = IfcElementCompositionEnum.ELEMENT;

                // Identity placement - equivalent to origin (0,0,0)
                var placement = model.Instances.New<IfcLocalPlacement>();
                // The storey placement is relative to the building's. If the building has no
                // placement, this one is absolute.
                placement.PlacementRelTo = building.ObjectPlacement;
                var axis = model.Instances.New<IfcAxis2Placement3D>();
                // With no Axis or RefDirection set, the default axes apply, so the storey's frame
                // matches its parent's.
                axis.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                placement.RelativePlacement = axis;
                iso.ObjectPlacement = placement;

                // Aggregate stress ISO under building
                var relAggregate = model.Instances.New<IfcRelAggregates>();
                relAggregate.Name = $"{building.Name} - {isoName}";
                relAggregate.Description = "Stress System to Stress ISO hierarchy";
                relAggregate.RelatingObject = building;
                relAggregate.RelatedObjects.Add(iso);

                transaction.Commit();
                return iso;
            }
        }

        /// <summary>
        /// Creates an element assembly to group stress-related IFC products.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <returns>The created IfcElementAssembly.</returns>
        public static IfcElementAssembly CreateElementAssembly(
    IfcStore model,
    string assemblyName)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            // Unlike storey names, a blank assembly name is rejected rather than defaulted.
            if (string.IsNullOrWhiteSpace(assemblyName)) throw new ArgumentException("Assembly name cannot be empty.", nameof(assemblyName));

            using (var transaction = model.BeginTransaction("Create Element Assembly"))
            {
                var assembly = model.Instances.New<IfcElementAssembly>();
                assembly.Name = assemblyName;
                assembly.Description = assemblyName;
                assembly.Tag = assemblyName;
                assembly.PredefinedType = IfcElementAssemblyTypeEnum.USERDEFINED;
                assembly.AssemblyPlace = IfcAssemblyPlaceEnum.SITE;

                // Identity placement - equivalent to origin (0,0,0)
                var placement = model.Instances.New<IfcLocalPlacement>();
                var axis = model.Instances.New<IfcAxis2Placement3D>();
                axis.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                placement.RelativePlacement = axis;
                assembly.ObjectPlacement = placement;

                transaction.Commit();
                return assembly;
            }
        }

        /// <summary>
        /// Links assemblies to a stress ISO (IfcBuildingStorey) via spatial containment and alters their placement.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="iso">The stress ISO (IfcBuildingStorey).</param>
        /// <param name="assemblies">Assemblies to be placed under the ISO.</param>
        /// <exception cref="ArgumentNullException">Thrown when model or iso is null.</exception>
        public static void AddAssembliesToISO(
    IfcStore model,
    IfcBuildingStorey iso,
    IEnumerable<IfcElementAssembly> assemblies)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (iso == null) throw new ArgumentNullException(nameof(iso));
            if (assemblies == null) return;

            // Nulls and duplicates are dropped so an assembly is listed only once. If nothing
            // remains, no relation is created.
            var assemblyList = assemblies.Where(a => a != null).Distinct().ToList();
            if (assemblyList.Count == 0) return;

            using (var transaction = model.BeginTransaction("Add Assemblies to Stress ISO"))
            {
                // point each assembly placement to the ISO placement
                foreach (var asm in assemblyList)
                {
                    if (asm.ObjectPlacement is IfcLocalPlacement lp)
                    {
                        // Re-parents the assembly placement under the storey, so the assembly
                        // follows the storey. Placements of any other type are left as they are.
                        lp.PlacementRelTo = iso.ObjectPlacement;
                    }
                }

                // Contain assemblies in the ISO
                var relAggregate = model.Instances.New<IfcRelContainedInSpatialStructure>();
                relAggregate.Name = $"{iso.Name} Contents";
                relAggregate.Description = "Elements and Supports contained in the Stress ISO";
                relAggregate.RelatingStructure = iso;
                foreach (var assembly in assemblyList)
                {
                    relAggregate.RelatedElements.Add(assembly);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Links IFC products to an element assembly as related objects.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="assembly">Assembly to receive members.</param>
        /// <param name="elements">IFC elements to include.</param>
        /// <exception cref="ArgumentNullException">Thrown when model or assembly is null.</exception>
        public static void AddElementsToAssembly(
    IfcStore model,
    IfcElementAssembly assembly,
    IEnumerable<IfcElement> elements)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            if (elements == null) return;

            // Returning early on an empty list avoids an aggregation with no members.
            var elementList = elements.Where(r => r != null).Distinct().ToList();
            if (elementList.Count == 0) return;

            using (var transaction = model.BeginTransaction("Add Elements to Assembly"))
            {
                // A new aggregation is created on every call. Running it again with the same
                // elements relates them to the assembly a second time.
                var relAggregate = model.Instances.New<IfcRelAggregates>();
                relAggregate.Name = $"{assembly.Name} Members";
                relAggregate.Description = $"IFC objects belonging to the {assembly.Name} assembly";
                relAggregate.RelatingObject = assembly;
                foreach (var element in elementList)
                {
                    relAggregate.RelatedObjects.Add(element);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Holds the hierarchy nodes created for an IFC Stress ISO (ISO-level assembly).
        /// </summary>
        public class IFCISOHierarchy
        {
            public string StressSystemName { get; set; }
            public string ISOName { get; set; }
            public IfcBuilding Building { get; set; }
            public IfcBuildingStorey ISO { get; set; }
            public IfcElementAssembly ElementsAssembly { get; set; }
            public IfcElementAssembly SupportsAssembly { get; set; }

            // Hold products to be placed under the assemblies
            public List<IfcElement> Elements { get; set; } = new List<IfcElement>();
            public List<IfcElement> Supports { get; set; } = new List<IfcElement>();
        }

        /// <summary>
        /// Builds the base hierarchy for a Stress ISO, declaring the ISO and its two main assemblies.
        /// ISO placement is aligned under Building; assemblies are aligned under the ISO.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="building">Building that will envelope the ISO.</param>
        /// <param name="stressSystemName">Stress system name recorded in the hierarchy.</param>
        /// <param name="isoName">Display name for the ISO.</param>
        /// <returns>A hierarchy object containing created nodes.</returns>
        public static IFCISOHierarchy CreateISOHierarchy(
     IfcStore model,
     IfcBuilding building,
     string stressSystemName,
     string isoName)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (building == null) throw new ArgumentNullException(nameof(building));
            // The stress system name is only kept on the hierarchy object. It is not written to
            // the model.
            if (string.IsNullOrWhiteSpace(stressSystemName)) stressSystemName = "000-NoSystemName";
            if (string.IsNullOrWhiteSpace(isoName)) isoName = "000-NoISOName";

            var hierarchy = new IFCISOHierarchy
            {
                StressSystemName = stressSystemName,
                ISOName = isoName,
                Building = building,
                ISO = CreateISO(model, building, isoName),
                ElementsAssembly = CreateElementAssembly(model, "Elements"),
                SupportsAssembly = CreateElementAssembly(model, "Supports")
            };

            // The assemblies must exist before this call, which re-points their placements at the
            // storey's. Each helper commits its own transaction, so a failure here still leaves
            // the storey and both assemblies in the model.
            AddAssembliesToISO(model, hierarchy.ISO, new[] { hierarchy.ElementsAssembly, hierarchy.SupportsAssembly });

            return hierarchy;
        }

        /// <summary>
        /// Completes the ISO hierarchy by attaching collected elements and supports to their assemblies.
        /// </summary>
        /// <param name="model">IFC model store.</param>
        /// <param name="hierarchy">Hierarchy returned by CreateISOHierarchy with collected IFC elements.</param>
        public static void CompleteISOHierarchy(IfcStore model, IFCISOHierarchy hierarchy)
        {
            // Meant to run once, after Elements and Supports have been filled. Empty lists are
            // skipped without adding relations.
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (hierarchy == null) throw new ArgumentNullException(nameof(hierarchy));

            // Aggregate collected elements to the Elements assembly and supports to the Supports assembly
            AddElementsToAssembly(model, hierarchy.ElementsAssembly, hierarchy.Elements);
            AddElementsToAssembly(model, hierarchy.SupportsAssembly, hierarchy.Supports);
        }

        /// <summary>
        /// List of IFC circle profiles for pipes.
        /// </summary>
        public static List<IfcCircleProfileDef> PipeProfiles =
            new List<IfcCircleProfileDef>();

        #region "Decimal Place"
        public static Unit_Ls Unit_L = Unit_Ls.mm;

        #endregion
    }
}
