/*
 * Builds an IFC valve element in an xBIM store from two pipe end points, and formats text
 * summaries of coordinate differences and pipe displacement results. CreateValve first maps the
 * input points into model axes according to northDir and applies the global east/north/elevation
 * shift. Inside one transaction it then builds three extruded solids along a local Z axis, colours
 * them by stress state, and places them so that local Z runs from the first point to the second.
 * It also attaches a material, a presentation layer and a property set to the valve. GetDimensions
 * and GetDisplacement do not touch the model; they only read the unit setting EL_PRITERO.UNIT_L.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media.Media3D;

using Xbim.Common;
using Xbim.Ifc;

using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.HvacDomain;

using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        #region // CreateValve
        /// <summary>
        /// Creates the valve and all its geometry, style, placement and property entities, then
        /// commits them in one transaction. oDFlg sets the cross-section size, and the distance
        /// between the two points sets the valve length.
        /// </summary>
        public static IfcValve CreateValve(IfcStore model,
                                    string northDir,
                                    double oDFlg,
                                    Point3D _pnt1,
                                    Point3D _pnt2,
                                    string vlvName,
                                    string stressFile,
                                    bool isStressed,
                                    IFCSections IFCSection,
                                    string lineNo,
                                    string folderName,
                                    string sPDFName,
                                    string sPDFDate,
                                    List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs,
                                    bool isforHot,
                                    bool isVisualCheck)
        {
            #region // Init
            var i = model.Instances;
            // Remaps the input axes so that input Y becomes elevation. With "-Z", (1,2,3) becomes
            // (1,-3,2); with any other value it becomes (-3,-1,2). pnt2 uses the same mapping, so
            // the direction computed later is in model axes.
            var pnt1 = northDir == "-Z" ? new Point3D(_pnt1.X, -_pnt1.Z, _pnt1.Y) : new Point3D(-_pnt1.Z, -_pnt1.X, _pnt1.Y);
            var pnt2 = northDir == "-Z" ? new Point3D(_pnt2.X, -_pnt2.Z, _pnt2.Y) : new Point3D(-_pnt2.Z, -_pnt2.X, _pnt2.Y);

            // The shift is added to both points, so it moves the placement origin but leaves the
            // direction and the length unchanged.
            if (Options_IFC.EastShift != 0.0 || Options_IFC.NorthShift != 0.0 || Options_IFC.ELShift != 0.0)
            {
                var _vector = new Vector3D(Options_IFC.EastShift, Options_IFC.NorthShift, Options_IFC.ELShift);
                pnt1 = Point3D.Add(pnt1, _vector);
                pnt2 = Point3D.Add(pnt2, _vector);
            }
            #endregion

            using (var txn = model.BeginTransaction("Create Valve"))
            {
                #region // Create IfcValve
                var valve = i.New<IfcValve>();
                valve.Name = vlvName + (isforHot ? "(HOT)" : "");
                valve.PredefinedType = IfcValveTypeEnum.USERDEFINED;

                // _length is taken before normalising, so it keeps the true end-to-end distance
                // that sizes the solids and the "1.SIZE" property.
                var _dirVector = Point3D.Subtract(pnt2, pnt1);
                var _length = _dirVector.Length;
                _dirVector.Normalize();

                double vlvL = oDFlg * 0.6;

                IFCSections iFCSection = IFCSection;
                // Only polygon sections are passed through; any other section, and every visual
                // check, falls back to Round.
                if (!IsPolygonSection(iFCSection) || isVisualCheck) iFCSection = IFCSections.Round;
                var sectionProfile = CreateSectionProfile(model, iFCSection, oDFlg);
                var rectProfile = i.New<IfcRectangleProfileDef>();
                rectProfile.XDim = oDFlg * 1.2;
                rectProfile.YDim = oDFlg;

                // The three solids split the length 20/60/20 along local Z. For _length 1000, rect
                // covers 0–200, disk covers 200–800 and rect2 covers 800–1000. The two end pieces
                // use sectionProfile, and the middle uses the wider rectangle (1.2·oDFlg by
                // oDFlg).
                var rect = i.New<IfcExtrudedAreaSolid>();
                rect.Depth = _length * 0.2;
                rect.SweptArea = sectionProfile;
                rect.ExtrudedDirection = i.New<IfcDirection>(d =>
                {
                    d.SetXYZ(0, 0, 1);
                });
                rect.Position = i.New<IfcAxis2Placement3D>(loc =>
                {
                    loc.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                });

                var disk = i.New<IfcExtrudedAreaSolid>();
                disk.Depth = _length * 0.6;
                disk.SweptArea = rectProfile;
                disk.ExtrudedDirection = i.New<IfcDirection>(d =>
                {
                    d.SetXYZ(0, 0, 1);
                });
                disk.Position = i.New<IfcAxis2Placement3D>(loc =>
                {
                    loc.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, _length * 0.2));
                });

                var rect2 = i.New<IfcExtrudedAreaSolid>();
                rect2.Depth = _length * 0.2;
                rect2.SweptArea = sectionProfile;
                rect2.ExtrudedDirection = i.New<IfcDirection>(d =>
                {
                    d.SetXYZ(0, 0, 1);
                });
                rect2.Position = i.New<IfcAxis2Placement3D>(loc =>
                {
                    loc.Location = i.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, _length * 0.8));
                });

                var shape = i.New<IfcShapeRepresentation>();
                // Takes the first geometric representation context in the model, or null if the
                // model has none.
                shape.ContextOfItems = i.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                shape.RepresentationType = "SweptSolid";
                shape.RepresentationIdentifier = "Body";
                shape.Items.Add(rect);
                shape.Items.Add(disk);
                shape.Items.Add(rect2);

                // The colour fraction drives red up and blue down. A hot case moves it halfway
                // towards 1: a fraction of 0 becomes 0.5, and 0.6 becomes 0.8.
                var color_TF = isStressed ? (isVisualCheck ? Options_IFC.Color5_TF : Options_IFC.Color1_TF) : Options_IFC.Color4_TF;
                if (isforHot) color_TF = 0.5*(1+color_TF);

                // A separate styled item and surface style is created for each of the three
                // solids, all with the same colour.
                foreach (var r in shape.Items)
                {
                    i.New<IfcStyledItem>(item =>
                    {
                        item.Item = r;

                        var sur1 = i.New<IfcSurfaceStyle>();
                        sur1.Side = IfcSurfaceSide.POSITIVE;
                        sur1.Styles.Add(i.New<IfcSurfaceStyleShading>(s =>
                        {
                            s.SurfaceColour = i.New<IfcColourRgb>(c =>
                            {
                                c.Red = color_TF;
                                c.Green = 0;
                                c.Blue = 1.0 - color_TF;
                            });
                        }));

                        item.Styles.Add(sur1);
                    });
                }

                var valveShape = i.New<IfcProductDefinitionShape>();
                valveShape.Representations.Add(shape);
                valve.Representation = valveShape;

                var placement = i.New<IfcLocalPlacement>();
                var ax2 = i.New<IfcAxis2Placement3D>();
                ax2.Location = i.New<IfcCartesianPoint>(loc => loc.SetXYZ(pnt1.X, pnt1.Y, pnt1.Z));
                // RefDirection must not be parallel to Axis. When the axis is nearly along X, Y or
                // Z, a fixed diagonal in the other two axes is used. Otherwise (0, Z, -Y) has a
                // zero dot product with (X, Y, Z), so it is perpendicular. For example, an axis of
                // (0.6, 0.8, 0) gives (0, 0, -0.8), which normalises to (0, 0, -1).
                var refDir = new Vector3D();
                if (_dirVector.X.Abs() >= 0.99)
                    refDir = new Vector3D(0, 0.707, 0.707);
                else if (_dirVector.Y.Abs() >= 0.99)
                    refDir = new Vector3D(0.707, 0, 0.707);
                else if (_dirVector.Z.Abs() >= 0.99)
                    refDir = new Vector3D(0.707, 0.707, 0);
                else
                {
                    refDir = new Vector3D(0, _dirVector.Z, -_dirVector.Y);
                    refDir.Normalize();
                }
                ax2.RefDirection = i.New<IfcDirection>(d => d.SetXYZ(refDir.X, refDir.Y, refDir.Z));
                ax2.Axis = i.New<IfcDirection>(d => d.SetXYZ(_dirVector.X, _dirVector.Y, _dirVector.Z));
                placement.RelativePlacement = ax2;
                valve.ObjectPlacement = placement;

                var material = i.New<IfcMaterial>(m => m.Name = "Steel, Chrome Plated");
                i.New<IfcRelAssociatesMaterial>(rel =>
                {
                    rel.RelatingMaterial = material;
                    rel.RelatedObjects.Add(valve);
                });

                var layer = i.New<IfcPresentationLayerAssignment>();
                layer.Name = "Valve Layer";
                layer.AssignedItems.Add(shape);
                #endregion

                // The file URI is built in every case, but it is written only when ISO links are
                // enabled below.
                string sPDFLinkUri = ToFileUri(Path.Combine(folderName, sPDFName));

                #region // PropertySet
                // The property names carry numeric prefixes. When the link options are off, 4 and
                // 5 are simply absent, so the numbering has gaps.
                var props = new List<IfcProperty>();
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "1.SIZE";
                    p.NominalValue = new IfcLabel(_length.ToString("0.000"));
                    // Uses the first named length unit whose length exponent is 1; if the model
                    // has none, Unit stays null.
                    p.Unit = i.OfType<IfcNamedUnit>().Where(x => x.UnitType == IfcUnitEnum.LENGTHUNIT).FirstOrDefault(x => x.Dimensions.LengthExponent == 1);
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "2.LINE-NO";
                    p.NominalValue = new IfcLabel(lineNo);
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "3.STRESS";
                    p.NominalValue = new IfcLabel(isStressed ? "Stressed" : "OK");
                }));
                // "5.ALT_DIR" is added only when both the ISO link and the alternate folder
                // options are set.
                if (Options_IFC.IsISOLink)
                {
                    props.Add(i.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = "4.PDF_LINK";
                        p.NominalValue = new IfcLabel(sPDFLinkUri);
                    }));
                    if (Options_IFC.IsAltFolder)
                    {
                        props.Add(i.New<IfcPropertySingleValue>(p =>
                        {
                            p.Name = "5.ALT_DIR";
                            p.NominalValue = new IfcLabel(sPDFName);
                        }));
                    }
                }
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "6.INPUT_DATE";
                    // Any date string that DateTime.TryParse accepts is rewritten as yyyy/MM/dd;
                    // an unparsable or empty string stores the fixed text "00/00/00".
                    if (DateTime.TryParse(sPDFDate, out DateTime _date)) p.NominalValue = new IfcLabel(_date.ToString("yyyy/MM/dd"));
                    else p.NominalValue = new IfcLabel("00/00/00");
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "7.NOTE";
                    p.NominalValue = new IfcLabel(stressFile);
                }));
                props.Add(i.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "8.WGT";
                    p.NominalValue = new IfcLabel(isforHot ? "HOT" : "COLD");
                }));
                i.New<IfcRelDefinesByProperties>(r =>
                {
                    r.RelatedObjects.Add(valve);
                    r.RelatingPropertyDefinition = i.New<IfcPropertySet>(p =>
                    {
                        p.Name = "Pset_IFCVALVEINFO";
                        // The collection is cleared before the whole list is added, so the set
                        // holds exactly the properties built above.
                        p.HasProperties.Clear();
                        p.HasProperties.AddRange(props);
                    });
                });
                #endregion

                // Every entity above was created inside this transaction, and Commit closes it
                // before the valve is returned.
                txn.Commit();

                return valve;
            }
        }
        #endregion

        #region // GetDimensions
        /// <summary>
        /// Returns the non-negligible coordinate differences from pnt_from to pnt_to as "dE", "dN"
        /// and "dEL" parts, joined by ", ". It returns an empty string when all three are
        /// negligible.
        /// </summary>
        public static string GetDimensions(Point3D pnt_from, Point3D pnt_to)
        {
            string retStr = "";
            // In inch mode the raw differences are divided by 25.4, so a difference of 254 becomes
            // 10.
            var _cm_mm = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;
            double dx = (pnt_to.X - pnt_from.X) / _cm_mm;
            double dy = (pnt_to.Y - pnt_from.Y) / _cm_mm;
            double dz = (pnt_to.Z - pnt_from.Z) / _cm_mm;
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                // 0.5/12.7 equals 1/25.4, so a component smaller than one millimetre expressed in
                // inches is dropped. In the other unit mode, the cutoff is 1.
                if (dx.Abs() < (double).5 / 12.7) dx = 0;
                if (dy.Abs() < (double).5 / 12.7) dy = 0;
                if (dz.Abs() < (double).5 / 12.7) dz = 0;
            }
            else
            {
                if (dx.Abs() < 1) dx = 0;
                if (dy.Abs() < 1) dy = 0;
                if (dz.Abs() < 1) dz = 0;
            }
            // The separator is added only when a part already exists. For example, with dx=1500,
            // dy=0 and dz=-200 the result is "dE= …, dEL= …".
            if (dx != 0) retStr = "dE= " + dx.ToDisplayCoord(EL_PRITERO.UNIT_L);
            if (dy != 0) { if (retStr != "") retStr += ", "; retStr += "dN= " + dy.ToDisplayCoord(EL_PRITERO.UNIT_L); }
            if (dz != 0) { if (retStr != "") retStr += ", "; retStr += "dEL= " + dz.ToDisplayCoord(EL_PRITERO.UNIT_L); }
            return retStr;
        }
        #endregion

        #region // GetDisplacement
        /// <summary>
        /// Combines the displacement rows of the two ends of an element into one line. Any count
        /// other than exactly two returns an empty string.
        /// </summary>
        public static string GetDisplacement(string northDir, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs)
        {
            string retStr = "";
            if (_dISPLACEMENTS_TBLs.Count() == 2)
            {
                retStr = "Dv(Wgt)= " + (MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DY_SUS, _dISPLACEMENTS_TBLs[1].DY_SUS)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                // The sign flips match the axis mapping in CreateValve. With "-Z", north is the
                // negated Z, so Dn uses -DZ. Otherwise east is -Z and north is -X.
                if (northDir == "-Z")
                {
                    retStr += ", De= " + (MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DX_MAX, _dISPLACEMENTS_TBLs[1].DX_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    retStr += ", Dn= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DZ_MAX, _dISPLACEMENTS_TBLs[1].DZ_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                else
                {
                    retStr += ", De= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DZ_MAX, _dISPLACEMENTS_TBLs[1].DZ_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    retStr += ", Dn= " + (-MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DX_MAX, _dISPLACEMENTS_TBLs[1].DX_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                // The |Da| and |Dl| parts take the larger of the two ends with Math.Max. The other
                // parts combine the two ends through MyFunctions.BigABS.
                retStr += ", |Da|= " + (Math.Max(_dISPLACEMENTS_TBLs[0].DA_MAX, _dISPLACEMENTS_TBLs[1].DA_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                retStr += ", |Dl|= " + (Math.Max(_dISPLACEMENTS_TBLs[0].DL_MAX, _dISPLACEMENTS_TBLs[1].DL_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                retStr += ", Dv= " + (MyFunctions.BigABS(_dISPLACEMENTS_TBLs[0].DY_MAX, _dISPLACEMENTS_TBLs[1].DY_MAX)).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
            }
            return retStr;
        }
        /// <summary>
        /// Formats one displacement row with the same labels and the same axis sign flips as the
        /// two-row version; a null row returns an empty string.
        /// </summary>
        public static string GetDisplacement(string northDir, DISPLACEMENTS_TBL _dISPLACEMENTS_TBL)
        {
            string retStr = "";
            if (_dISPLACEMENTS_TBL != null)
            {
                retStr = "Dv(Wgt)= " + _dISPLACEMENTS_TBL.DY_SUS.ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                if (northDir == "-Z")
                {
                    retStr += ", De= " + (_dISPLACEMENTS_TBL.DX_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    retStr += ", Dn= " + (-_dISPLACEMENTS_TBL.DZ_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                else
                {
                    retStr += ", De= " + (-_dISPLACEMENTS_TBL.DZ_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                    retStr += ", Dn= " + (-_dISPLACEMENTS_TBL.DX_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                }
                retStr += ", |Da|= " + (_dISPLACEMENTS_TBL.DA_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                retStr += ", |Dl|= " + (_dISPLACEMENTS_TBL.DL_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
                retStr += ", Dv= " + (_dISPLACEMENTS_TBL.DY_MAX).ToDisplayDisplacement(EL_PRITERO.UNIT_L);
            }
            return retStr;
        }
        #endregion
    }
}
