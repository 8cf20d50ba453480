/*
 * Builds the solids that draw pipe supports in an IFC model: a round resting pad, a square anchor
 * block and a thin stopper plate. Each is an extruded-area solid sized from the pipe outer
 * diameter oD, and each gets its own surface style. Every call adds new profile, placement,
 * direction, style and colour entities to model.Instances, so a transaction must already be open
 * on the store. Callers receive only the solid, placed in local coordinates, and position it
 * themselves. The stopper also reports through rotAngle how far its plate is turned against the
 * pipe.
 */
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.RepresentationResource;

namespace RalleTro.IFC
{
    public static partial class MyIFC
    {
        /// <summary>
        /// Makes a disc of radius 0.25*oD, extruded 0.25*oD along local +Z; for oD = 200 that is a
        /// disc of radius 50 and thickness 50.
        /// </summary>
        public static IfcExtrudedAreaSolid CreateaBodyforSupport_Resting(IfcStore model, double oD, bool iswithUppderLine, bool isVertical, bool isSpring, bool isforHot)
        {
            IEntityCollection Instances = model.Instances;
            IfcExtrudedAreaSolid body = Instances.New<IfcExtrudedAreaSolid>();
            IfcCircleProfileDef shapeSquare = Instances.New<IfcCircleProfileDef>(r =>
            {
                r.ProfileType = IfcProfileTypeEnum.AREA;
                r.Radius = 0.25 * oD;
            });
            var planeOrigin = Instances.New<IfcCartesianPoint>(r => r.SetXY(0, 0));
            shapeSquare.Position = Instances.New<IfcAxis2Placement2D>(r => r.Location = planeOrigin);
            body.Depth = 0.25 * oD;
            body.SweptArea = shapeSquare;
            body.ExtrudedDirection = Instances.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));

            // In the vertical case the disc moves to one side of the origin by a full oD along -Y
            // and is raised by its own depth; otherwise it sits at the origin.
            if (isVertical)
            {
                body.Position = Instances.New<IfcAxis2Placement3D>(r => r.Location = Instances.New<IfcCartesianPoint>(x => x.SetXYZ(0, -oD, 0.25 * oD)));
            }
            else
            {
                body.Position = Instances.New<IfcAxis2Placement3D>(r => r.Location = Instances.New<IfcCartesianPoint>(x => x.SetXYZ(0, 0, 0)));
            }

            // Spring supports take the third option colour and other resting supports the second;
            // the transparency follows the same choice.
            double color_TF = isSpring ? Options_IFC.Color3_TF : Options_IFC.Color2_TF;
            // Hot variants move transparency halfway towards 1, so 0.4 becomes 0.7 and the body
            // draws paler than the cold one.
            if (isforHot) color_TF = 0.5 * (1.0 + color_TF);

            // The styled item is the link that ties the rendering to the body; it is not returned
            // but stays in the model through its Item reference.
            Instances.New<IfcStyledItem>(styleItem =>
            {
                styleItem.Item = body;
                styleItem.Styles.Add(Instances.New<IfcSurfaceStyle>(s =>
                {
                    s.Side = IfcSurfaceSide.POSITIVE;
                    s.Styles.Add(Instances.New<IfcSurfaceStyleRendering>(rendering =>
                    {
                        rendering.SurfaceColour = Instances.New<IfcColourRgb>(colour =>
                        {
                            if (isSpring)
                            {
                                rendering.Transparency = color_TF;
                                colour.Name = Options_IFC.Color3_Name;
                                colour.Red = Options_IFC.Color3_RF;
                                colour.Green = Options_IFC.Color3_GF;
                                colour.Blue = Options_IFC.Color3_BF;
                            }
                            else
                            {
                                rendering.Transparency = color_TF;
                                colour.Name = Options_IFC.Color2_Name;
                                colour.Red = Options_IFC.Color2_RF;
                                colour.Green = Options_IFC.Color2_GF;
                                colour.Blue = Options_IFC.Color2_BF;
                            }
                        });
                    }));
                }));
            });
            return body;
        }

        /// <summary>
        /// Makes a square block centred on the origin and extruded 0.25*oD up local +Z, always
        /// styled with the third option colour.
        /// </summary>
        public static IfcExtrudedAreaSolid CreateaBodyforSupport_Anchor(IfcStore model, double oD, bool isVertical, bool isforHot)
        {
            IEntityCollection Instances = model.Instances;
            IfcExtrudedAreaSolid body = Instances.New<IfcExtrudedAreaSolid>();
            IfcRectangleProfileDef shapeSquare = Instances.New<IfcRectangleProfileDef>(r =>
            {
                r.ProfileType = IfcProfileTypeEnum.AREA;
                // Vertical anchors are wider than the pipe, 1.1*oD per side, and others are half
                // of it; for oD = 100 the sides are 110 or 50, each 25 deep.
                r.XDim = (isVertical ? 1.1 : 0.5) * oD;
                r.YDim = (isVertical ? 1.1 : 0.5) * oD;
            });
            var planeOrigin = Instances.New<IfcCartesianPoint>(r => r.SetXY(0, 0));
            shapeSquare.Position = Instances.New<IfcAxis2Placement2D>(r => r.Location = planeOrigin);
            body.Depth = 0.25 * oD;
            body.SweptArea = shapeSquare;
            body.ExtrudedDirection = Instances.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));
            body.Position = Instances.New<IfcAxis2Placement3D>(r => r.Location = Instances.New<IfcCartesianPoint>(x => x.SetXYZ(0, 0, 0)));

            double color_TF = Options_IFC.Color3_TF;
            if (isforHot) color_TF = 0.5 * (1.0 + color_TF);

            Instances.New<IfcStyledItem>(styleItem =>
            {
                styleItem.Item = body;
                styleItem.Styles.Add(Instances.New<IfcSurfaceStyle>(s =>
                {
                    s.Side = IfcSurfaceSide.POSITIVE;
                    s.Styles.Add(Instances.New<IfcSurfaceStyleRendering>(rendering =>
                    {
                        rendering.SurfaceColour = Instances.New<IfcColourRgb>(colour =>
                        {
                            rendering.Transparency = color_TF;
                            colour.Name = Options_IFC.Color3_Name;
                            colour.Red = Options_IFC.Color3_RF;
                            colour.Green = Options_IFC.Color3_GF;
                            colour.Blue = Options_IFC.Color3_BF;
                        });
                    }));
                }));
            });
            return body;
        }

        /// <summary>
        /// Makes a thin stop plate beside the pipe, oriented by comparing the pipe's horizontal
        /// direction pHDirV with the stop direction sDirV. rotAngle is written only in the oblique
        /// case; otherwise the caller's value passes through unchanged.
        /// </summary>
        public static IfcExtrudedAreaSolid CreateaBodyforSupport_Stopper(IfcStore model, double oD, bool iswithUppderLine, bool isVertical, 
            System.Windows.Media.Media3D.Vector3D pHDirV, System.Windows.Media.Media3D.Vector3D sDirV,  ref double rotAngle, bool isforHot)
        {
            IEntityCollection Instances = model.Instances;
            bool isLineStop = false;
            bool isPositiveD = false;
            // The 0.01 and 0.99 limits act on the raw dot product, so they read as
            // near-perpendicular and near-parallel only for unit-length vectors.
            if (RalleTro.Extensions.DoubleExtensions.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(pHDirV, sDirV)) < 0.01)
            {
                isLineStop = false;
                // Crossing the pipe direction with +Z gives its horizontal right-hand side. For p
                // = (1,0,0), v3 = (0,-1,0); a stop s = (0,1,0) then gives s·v3 = -1, so
                // isPositiveD becomes true.
                var v3 = System.Windows.Media.Media3D.Vector3D.CrossProduct(pHDirV, new System.Windows.Media.Media3D.Vector3D(0, 0, 1));
                if (System.Windows.Media.Media3D.Vector3D.DotProduct(sDirV, v3) > 0) isPositiveD = false;
                else isPositiveD = true;
            }
            else if (RalleTro.Extensions.DoubleExtensions.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(pHDirV, sDirV)) > 0.99)
            {
                isLineStop = true;
                // With the directions nearly parallel, the plate lies across the pipe line and
                // isPositiveD tells whether the stop points the same way as the pipe.
                if (System.Windows.Media.Media3D.Vector3D.DotProduct(pHDirV, sDirV) > 0) isPositiveD = true;
                else isPositiveD = false;
            }
            else
            {
                isLineStop = true;
                // At oblique angles the side comes only from the sign of sDirV, with X tested
                // first and Y deciding only when X is exactly zero.
                if (sDirV.X > 0 || (sDirV.X == 0 && sDirV.Y > 0)) isPositiveD = false;
                else isPositiveD = true;
                // The Z part of s×p over the product of the lengths is the sine of the signed turn
                // from s to p about Z, so Asin yields a value in [-π/2, π/2]. For s = (1,0,0) and
                // p = (cos30°, sin30°, 0) it gives π/6.
                rotAngle = System.Math.Asin(System.Windows.Media.Media3D.Vector3D.CrossProduct(sDirV, pHDirV).Z / (sDirV.Length * pHDirV.Length));
            }

            IfcExtrudedAreaSolid body = Instances.New<IfcExtrudedAreaSolid>();
            IfcRectangleProfileDef shapeSquare = Instances.New<IfcRectangleProfileDef>(r =>
            {
                r.ProfileType = IfcProfileTypeEnum.AREA;
                // A line stop is thin in X and wide in Y; a cross stop swaps the two. With oD =
                // 200 the plate is 10 by 120.
                if (isLineStop)
                {
                    r.XDim = 0.05 * oD;
                    r.YDim = 0.6 * oD;
                }
                else
                {
                    r.XDim = 0.6 * oD;
                    r.YDim = 0.05 * oD;
                }
            });
            var planeOrigin = Instances.New<IfcCartesianPoint>(r => r.SetXY(0, 0));
            shapeSquare.Position = Instances.New<IfcAxis2Placement2D>(r => r.Location = planeOrigin);
            // Vertical stops are twice as tall: 0.6*oD against 0.3*oD.
            if (isVertical) body.Depth = 0.6 * oD;
            else body.Depth = 0.3 * oD;
            body.SweptArea = shapeSquare;
            body.ExtrudedDirection = Instances.New<IfcDirection>(r => r.SetXYZ(0, 0, 1));

            // The plate shifts only along its thin axis, to the side away from the stop direction,
            // and stays at Z = 0.
            var x1 = 0.0; var y1 = 0.0;
            if (isVertical)
            {
                if (isLineStop)
                {
                    if (isPositiveD) x1 = -0.6 * oD;
                    else x1 = 0.6 * oD;
                }
                else 
                {
                    if (isPositiveD) y1 = -0.6 * oD;
                    else y1 = 0.6 * oD;
                }
            }
            else
            {
                if(isLineStop)
                {
                    // Horizontal stops sit closer, at 0.35*oD. For oD = 200 with a positive line
                    // stop the plate centre is at x = -70.
                    if (isPositiveD) x1 = -0.35 * oD;
                    else x1 = 0.35 * oD;
                }
                else
                {
                    if (isPositiveD) y1 = -0.35 * oD;
                    else y1 = 0.35 * oD;
                }
            }
            
            body.Position = Instances.New<IfcAxis2Placement3D>(r => r.Location = Instances.New<IfcCartesianPoint>(x => x.SetXYZ(x1, y1, 0)));

            // Stoppers always use the second option colour, with the same halfway lift to
            // transparency when hot.
            double color_TF = Options_IFC.Color2_TF;
            if (isforHot) color_TF = 0.5 * (1.0 + color_TF);

            Instances.New<IfcStyledItem>(styleItem =>
            {
                styleItem.Item = body;
                styleItem.Styles.Add(Instances.New<IfcSurfaceStyle>(s =>
                {
                    s.Side = IfcSurfaceSide.POSITIVE;
                    s.Styles.Add(Instances.New<IfcSurfaceStyleRendering>(rendering =>
                    {
                        rendering.Transparency = color_TF;
                        rendering.SurfaceColour = Instances.New<IfcColourRgb>(colour =>
                        {
                            colour.Name = Options_IFC.Color2_Name;
                            colour.Red = Options_IFC.Color2_RF;
                            colour.Green = Options_IFC.Color2_GF;
                            colour.Blue = Options_IFC.Color2_BF;
                        });
                    }));
                }));
            });
            return body;
        }
    }
}
