// Stand-in for HelixToolkit.Wpf written for this project: a plain control around a WPF Viewport3D.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

namespace HelixToolkit.Wpf
{
    /// <summary>Hosts a Viewport3D (Children are its children) and places its camera.</summary>
    [ContentProperty(nameof(Children))]
    public class HelixViewport3D : Control
    {
        /// <summary>
        /// Nothing in this stub draws a coordinate system when this is true, unlike the library
        /// control.
        /// </summary>
        public static readonly DependencyProperty ShowCoordinateSystemProperty = DependencyProperty.Register(nameof(ShowCoordinateSystem), typeof(bool), typeof(HelixViewport3D));
        public static readonly DependencyProperty OrthographicProperty = DependencyProperty.Register(nameof(Orthographic), typeof(bool), typeof(HelixViewport3D),
            new PropertyMetadata(false, (d, e) => ((HelixViewport3D)d).SwitchCamera((bool)e.NewValue)));

        private readonly Grid host = new Grid { Background = Brushes.Transparent };
        private string cameraState;
        private int linesVersion = -1;

        public HelixViewport3D()
        {
            Viewport = new Viewport3D { Camera = new PerspectiveCamera(new Point3D(10, 10, 10), new Vector3D(-10, -10, -10), new Vector3D(0, 0, 1), 45) };
            host.Children.Add(Viewport);
            AddVisualChild(host);
            CameraController = new CameraController(this);
            Loaded += (s, e) => { CompositionTarget.Rendering -= OnRendering; CompositionTarget.Rendering += OnRendering; };
            Unloaded += (s, e) => CompositionTarget.Rendering -= OnRendering;
        }

        public Viewport3D Viewport { get; }
        public Visual3DCollection Children => Viewport.Children;
        public CameraController CameraController { get; }
        public ProjectionCamera Camera { get => Viewport.Camera as ProjectionCamera; private set => Viewport.Camera = value; }
        public bool ShowCoordinateSystem { get => (bool)GetValue(ShowCoordinateSystemProperty); set => SetValue(ShowCoordinateSystemProperty, value); }
        public bool Orthographic { get => (bool)GetValue(OrthographicProperty); set => SetValue(OrthographicProperty, value); }
        public Vector3D ModelUpDirection { get; set; } = new Vector3D(0, 0, 1);
        /// <summary>
        /// The view cube texts are only stored, and ModelUpDirection is never read here. This stub
        /// draws no view cube, while the library control shows one and uses the up direction for
        /// rotation.
        /// </summary>
        public string ViewCubeTopText { get; set; } = "U";
        public string ViewCubeBottomText { get; set; } = "D";
        public string ViewCubeFrontText { get; set; } = "F";
        public string ViewCubeBackText { get; set; } = "B";
        public string ViewCubeLeftText { get; set; } = "L";
        public string ViewCubeRightText { get; set; } = "R";
        /// <summary>When true, CursorPosition follows the model point under the mouse (null over empty space).</summary>
        public bool CalculateCursorPosition { get; set; }
        public Point3D? CursorPosition { get; private set; }

        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index) => host;
        protected override Size MeasureOverride(Size constraint) { host.Measure(constraint); return new Size(0, 0); }
        protected override Size ArrangeOverride(Size arrangeBounds) { host.Arrange(new Rect(arrangeBounds)); return arrangeBounds; }

        private void SwitchCamera(bool orthographic)
        {
            var c = Camera;
            if (c == null || orthographic == c is OrthographicCamera) return;
            double t = Math.Tan(22.5 * Math.PI / 180);
            Camera = orthographic
                ? (ProjectionCamera)new OrthographicCamera(c.Position, c.LookDirection, c.UpDirection, 2 * c.LookDirection.Length * t)
                : new PerspectiveCamera(c.Position, c.LookDirection, c.UpDirection, 45);
            if (!orthographic) CameraController.CameraLookDirection = c.LookDirection * (((OrthographicCamera)c).Width / 2 / t / Math.Max(c.LookDirection.Length, 1e-12));
        }

        /// <summary>
        /// animationTime is ignored here and in FitView and ZoomExtents, so the camera jumps
        /// straight to the new view, where the library control can animate the change.
        /// </summary>
        public void SetView(Point3D newPosition, Vector3D newDirection, Vector3D newUpDirection, double animationTime = 0)
        {
            var c = Camera;
            c.Position = newPosition;
            c.LookDirection = newDirection;
            c.UpDirection = newUpDirection;
        }

        /// <summary>Looks along lookDirection with upDirection and zooms so the whole scene fits.</summary>
        public void FitView(Vector3D newDirection, Vector3D newUpDirection, double animationTime = 0)
        {
            Camera.LookDirection = newDirection;
            Camera.UpDirection = newUpDirection;
            var b = Rect3D.Empty;
            foreach (var v in Children) b.Union(Bounds(v, Matrix3D.Identity));
            ZoomExtents(b, animationTime);
        }

        /// <summary>Keeps the look direction and moves the camera so the box's bounding sphere fills the view.</summary>
        public void ZoomExtents(Rect3D bounds, double animationTime = 0)
        {
            var c = Camera;
            if (c == null || bounds.IsEmpty) return;
            var center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            double r = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2;
            if (r <= 0) r = 1;
            double aspect = ActualWidth > 0 && ActualHeight > 0 ? ActualWidth / ActualHeight : 1;
            var look = c.LookDirection;
            look.Normalize();
            double dist;
            if (c is OrthographicCamera oc)
            {
                oc.Width = 2 * r * Math.Max(1, aspect);
                dist = 2 * r;
            }
            else
            {
                double t = Math.Tan(((PerspectiveCamera)c).FieldOfView * Math.PI / 360);
                dist = r / Math.Sin(Math.Atan(Math.Min(t, t / aspect)));
            }
            c.LookDirection = look * dist;
            c.Position = center - c.LookDirection;
        }

        internal static Rect3D Bounds(Visual3D v, Matrix3D m)
        {
            var b = Rect3D.Empty;
            if (!(v is ModelVisual3D mv)) return b;
            m = (mv.Transform?.Value ?? Matrix3D.Identity) * m;
            if (mv.Content != null && !mv.Content.Bounds.IsEmpty) b = new MatrixTransform3D(m).TransformBounds(mv.Content.Bounds);
            foreach (var child in mv.Children) b.Union(Bounds(child, m));
            return b;
        }

        /// <summary>
        /// Mouse input here only takes focus and updates CursorPosition. The library control also
        /// rotates, pans and zooms the camera with the mouse.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus(); // so that KeyDown reaches the viewport
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (CalculateCursorPosition) CursorPosition = FindNearestPoint(e.GetPosition(Viewport));
        }

        /// <summary>The nearest model point under the screen point, in world coordinates, or null.</summary>
        private Point3D? FindNearestPoint(Point p)
        {
            if (!(VisualTreeHelper.HitTest(Viewport, p) is RayMeshGeometry3DHitTestResult hit)) return null;
            var m = hit.ModelHit.Transform?.Value ?? Matrix3D.Identity;
            for (DependencyObject v = hit.VisualHit; v is Visual3D v3; v = VisualTreeHelper.GetParent(v))
                m *= v3.Transform?.Value ?? Matrix3D.Identity;
            return m.Transform(hit.PointHit);
        }

        /// <summary>Rebuilds the screen-sized line geometry when the camera, the size or a line changed.</summary>
        private void OnRendering(object sender, EventArgs e)
        {
            var c = Camera;
            if (c == null) return;
            string state = $"{c.Position}{c.LookDirection}{c.UpDirection}{(c as OrthographicCamera)?.Width}{(c as PerspectiveCamera)?.FieldOfView}{ActualWidth}{ActualHeight}";
            if (state == cameraState && linesVersion == LinesVisual3D.Version) return;
            cameraState = state;
            linesVersion = LinesVisual3D.Version;
            foreach (var v in Children) UpdateLines(v, c);
        }

        private void UpdateLines(Visual3D v, ProjectionCamera c)
        {
            if (v is LinesVisual3D l) l.Update(c, ActualWidth);
            else if (v is ModelVisual3D mv) foreach (var child in mv.Children) UpdateLines(child, c);
        }
    }

    /// <summary>Reads and moves the camera of a HelixViewport3D by its target point.</summary>
    public class CameraController
    {
        private readonly HelixViewport3D viewport;
        internal CameraController(HelixViewport3D viewport) => this.viewport = viewport;

        /// <summary>The point the camera looks at (position + look direction); setting it moves the camera.</summary>
        public Point3D CameraTarget
        {
            get => viewport.Camera.Position + viewport.Camera.LookDirection;
            set => viewport.Camera.Position = value - viewport.Camera.LookDirection;
        }

        /// <summary>Setting it keeps the target.</summary>
        public Vector3D CameraLookDirection
        {
            get => viewport.Camera.LookDirection;
            set { var t = CameraTarget; viewport.Camera.LookDirection = value; viewport.Camera.Position = t - value; }
        }
    }
}
