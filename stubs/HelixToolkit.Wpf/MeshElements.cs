// Stand-in for HelixToolkit.Wpf written for this project: mesh visuals built with MeshBuilder.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>A visual holding one GeometryModel3D whose mesh comes from Tessellate.</summary>
    public abstract class MeshElement3D : ModelVisual3D
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(MeshElement3D),
            new UIPropertyMetadata(null, (d, e) => ((MeshElement3D)d).OnFillChanged()));
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(nameof(Material), typeof(Material), typeof(MeshElement3D),
            new UIPropertyMetadata(null, (d, e) => ((MeshElement3D)d).Model.Material = (Material)e.NewValue));
        public static readonly DependencyProperty BackMaterialProperty = DependencyProperty.Register(nameof(BackMaterial), typeof(Material), typeof(MeshElement3D),
            new UIPropertyMetadata(null, (d, e) => ((MeshElement3D)d).Model.BackMaterial = (Material)e.NewValue));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(MeshElement3D),
            new UIPropertyMetadata(true, (d, e) => ((MeshElement3D)d).Content = (bool)e.NewValue ? ((MeshElement3D)d).Model : null));

        protected MeshElement3D()
        {
            Model = new GeometryModel3D();
            Content = Model;
        }

        public GeometryModel3D Model { get; }
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Material Material { get => (Material)GetValue(MaterialProperty); set => SetValue(MaterialProperty, value); }
        public Material BackMaterial { get => (Material)GetValue(BackMaterialProperty); set => SetValue(BackMaterialProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }

        /// <summary>Front and back take a diffuse material of the fill brush.</summary>
        protected virtual void OnFillChanged()
        {
            Material = Fill == null ? null : new DiffuseMaterial(Fill);
            BackMaterial = Material;
        }

        protected static void GeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((MeshElement3D)d).OnGeometryChanged();

        /// <summary>Rebuilds the mesh.</summary>
        protected virtual void OnGeometryChanged() => Model.Geometry = Tessellate();

        protected abstract MeshGeometry3D Tessellate();

        internal static DependencyProperty Register<T>(string name, T value, System.Type owner) =>
            DependencyProperty.Register(name, typeof(T), owner, new UIPropertyMetadata(value, GeometryChanged));
    }

    public class MeshGeometryVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty MeshGeometryProperty = Register<MeshGeometry3D>(nameof(MeshGeometry), null, typeof(MeshGeometryVisual3D));
        public MeshGeometry3D MeshGeometry { get => (MeshGeometry3D)GetValue(MeshGeometryProperty); set => SetValue(MeshGeometryProperty, value); }
        protected override MeshGeometry3D Tessellate() => MeshGeometry;
    }

    public class PipeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty Point1Property = Register(nameof(Point1), new Point3D(0, 0, 0), typeof(PipeVisual3D));
        public static readonly DependencyProperty Point2Property = Register(nameof(Point2), new Point3D(0, 0, 10), typeof(PipeVisual3D));
        public static readonly DependencyProperty DiameterProperty = Register(nameof(Diameter), 1.0, typeof(PipeVisual3D));
        public static readonly DependencyProperty InnerDiameterProperty = Register(nameof(InnerDiameter), 0.0, typeof(PipeVisual3D));
        public static readonly DependencyProperty ThetaDivProperty = Register(nameof(ThetaDiv), 36, typeof(PipeVisual3D));
        public PipeVisual3D() => OnGeometryChanged();
        public Point3D Point1 { get => (Point3D)GetValue(Point1Property); set => SetValue(Point1Property, value); }
        public Point3D Point2 { get => (Point3D)GetValue(Point2Property); set => SetValue(Point2Property, value); }
        public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
        public double InnerDiameter { get => (double)GetValue(InnerDiameterProperty); set => SetValue(InnerDiameterProperty, value); }
        public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false);
            mb.AddPipe(Point1, Point2, InnerDiameter, Diameter, ThetaDiv);
            return mb.ToMesh();
        }
    }

    public class TruncatedConeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty OriginProperty = Register(nameof(Origin), new Point3D(0, 0, 0), typeof(TruncatedConeVisual3D));
        public static readonly DependencyProperty NormalProperty = Register(nameof(Normal), new Vector3D(0, 0, 1), typeof(TruncatedConeVisual3D));
        public static readonly DependencyProperty HeightProperty = Register(nameof(Height), 2.0, typeof(TruncatedConeVisual3D));
        public static readonly DependencyProperty BaseRadiusProperty = Register(nameof(BaseRadius), 1.0, typeof(TruncatedConeVisual3D));
        public static readonly DependencyProperty TopRadiusProperty = Register(nameof(TopRadius), 0.0, typeof(TruncatedConeVisual3D));
        public static readonly DependencyProperty ThetaDivProperty = Register(nameof(ThetaDiv), 35, typeof(TruncatedConeVisual3D));
        public TruncatedConeVisual3D() => OnGeometryChanged();
        public Point3D Origin { get => (Point3D)GetValue(OriginProperty); set => SetValue(OriginProperty, value); }
        public Vector3D Normal { get => (Vector3D)GetValue(NormalProperty); set => SetValue(NormalProperty, value); }
        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        public double BaseRadius { get => (double)GetValue(BaseRadiusProperty); set => SetValue(BaseRadiusProperty, value); }
        public double TopRadius { get => (double)GetValue(TopRadiusProperty); set => SetValue(TopRadiusProperty, value); }
        public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false);
            // Both caps are always added here. The library's TruncatedConeVisual3D instead takes
            // them from its BaseCap and TopCap properties.
            mb.AddCone(Origin, Normal, BaseRadius, TopRadius, Height, true, true, ThetaDiv);
            return mb.ToMesh();
        }
    }

    public class SphereVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty CenterProperty = Register(nameof(Center), new Point3D(0, 0, 0), typeof(SphereVisual3D));
        public static readonly DependencyProperty RadiusProperty = Register(nameof(Radius), 1.0, typeof(SphereVisual3D));
        public static readonly DependencyProperty ThetaDivProperty = Register(nameof(ThetaDiv), 60, typeof(SphereVisual3D));
        public static readonly DependencyProperty PhiDivProperty = Register(nameof(PhiDiv), 30, typeof(SphereVisual3D));
        public SphereVisual3D() => OnGeometryChanged();
        public Point3D Center { get => (Point3D)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }
        public double Radius { get => (double)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
        public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }
        public int PhiDiv { get => (int)GetValue(PhiDivProperty); set => SetValue(PhiDivProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false);
            mb.AddSphere(Center, Radius, ThetaDiv, PhiDiv);
            return mb.ToMesh();
        }
    }

    public class TubeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty PathProperty = Register<Point3DCollection>(nameof(Path), null, typeof(TubeVisual3D));
        public static readonly DependencyProperty DiameterProperty = Register(nameof(Diameter), 1.0, typeof(TubeVisual3D));
        public static readonly DependencyProperty IsPathClosedProperty = Register(nameof(IsPathClosed), false, typeof(TubeVisual3D));
        public static readonly DependencyProperty ThetaDivProperty = Register(nameof(ThetaDiv), 36, typeof(TubeVisual3D));
        public Point3DCollection Path { get => (Point3DCollection)GetValue(PathProperty); set => SetValue(PathProperty, value); }
        public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
        public bool IsPathClosed { get => (bool)GetValue(IsPathClosedProperty); set => SetValue(IsPathClosedProperty, value); }
        public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            if (Path == null) return null;
            var mb = new MeshBuilder(false, false);
            mb.AddTube(Path, Diameter, ThetaDiv, IsPathClosed, true, true);
            return mb.ToMesh();
        }
    }

    public class BoxVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty CenterProperty = Register(nameof(Center), new Point3D(0, 0, 0), typeof(BoxVisual3D));
        public static readonly DependencyProperty LengthProperty = Register(nameof(Length), 1.0, typeof(BoxVisual3D));
        public static readonly DependencyProperty WidthProperty = Register(nameof(Width), 1.0, typeof(BoxVisual3D));
        public static readonly DependencyProperty HeightProperty = Register(nameof(Height), 1.0, typeof(BoxVisual3D));
        public BoxVisual3D() => OnGeometryChanged();
        public Point3D Center { get => (Point3D)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            var mb = new MeshBuilder(false, false);
            mb.AddBox(Center, Length, Width, Height);
            return mb.ToMesh();
        }
    }

    /// <summary>A rectangle of Length along X and Width across, centred at Origin, facing Normal.</summary>
    public class RectangleVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty OriginProperty = Register(nameof(Origin), new Point3D(0, 0, 0), typeof(RectangleVisual3D));
        public static readonly DependencyProperty NormalProperty = Register(nameof(Normal), new Vector3D(0, 0, 1), typeof(RectangleVisual3D));
        public static readonly DependencyProperty LengthProperty = Register(nameof(Length), 10.0, typeof(RectangleVisual3D));
        public static readonly DependencyProperty WidthProperty = Register(nameof(Width), 10.0, typeof(RectangleVisual3D));
        public RectangleVisual3D() => OnGeometryChanged();
        public Point3D Origin { get => (Point3D)GetValue(OriginProperty); set => SetValue(OriginProperty, value); }
        public Vector3D Normal { get => (Vector3D)GetValue(NormalProperty); set => SetValue(NormalProperty, value); }
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        protected override MeshGeometry3D Tessellate()
        {
            // Length always runs along X in this stub, where the library's RectangleVisual3D takes
            // that axis from its LengthDirection property. A Normal parallel to X makes w zero, so
            // no mesh is built.
            var l = new Vector3D(1, 0, 0);
            var w = Vector3D.CrossProduct(Normal, l);
            if (l.LengthSquared == 0 || w.LengthSquared == 0) return null;
            l.Normalize(); w.Normalize();
            l *= Length / 2; w *= Width / 2;
            var mb = new MeshBuilder(false, false);
            mb.AddQuad(Origin - l - w, Origin + l - w, Origin + l + w, Origin - l + w);
            return mb.ToMesh();
        }
    }
}
