/*
 * Wraps its child in a scale-then-translate transform group and drives it from mouse events raised
 * on the border. The wheel changes scale around the cursor, a left-button drag moves the offset,
 * and a right press resets both. Setup happens when a child is assigned through Child. Every
 * handler then finds the two transforms again by type in the child's RenderTransform, so replacing
 * that transform from outside would break them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalleTro
{
    /// <summary>
    /// Border that pans (left-button drag) and zooms (mouse wheel, about the cursor) its child, e.g.
    /// a page image; a right click resets the view.
    /// </summary>
    public class ZoomBorder : Border
    {
        private UIElement child;
        private Point origin;
        /// <summary>
        /// origin is the translation at the moment of the press, and start is the mouse position on
        /// the border at that moment. A move then adds the distance from start to origin.
        /// </summary>
        private Point start;

        public override UIElement Child
        {
            get => base.Child;
            set
            {
                // Setup runs only for a new, non-null child, and it runs before the base setter
                // attaches the child.
                if (value != null && value != Child) Initialize(value);
                base.Child = value;
            }
        }

        private void Initialize(UIElement element)
        {
            child = element;
            TransformGroup group = new TransformGroup();
            group.Children.Add(new ScaleTransform());
            group.Children.Add(new TranslateTransform());
            child.RenderTransform = group;
            // The wheel handler's offset formula assumes scaling from the top-left corner (0,0).
            child.RenderTransformOrigin = new Point(0.0, 0.0);
            MouseWheel += Child_MouseWheel;
            MouseLeftButtonDown += Child_MouseLeftButtonDown;
            MouseLeftButtonUp += Child_MouseLeftButtonUp;
            MouseMove += Child_MouseMove;
            PreviewMouseRightButtonDown += (s, e) => Reset();
        }

        private ScaleTransform GetScaleTransform(UIElement element) =>
            ((TransformGroup)element.RenderTransform).Children.OfType<ScaleTransform>().First();

        private TranslateTransform GetTranslateTransform(UIElement element) =>
            ((TransformGroup)element.RenderTransform).Children.OfType<TranslateTransform>().First();

        /// <summary>Back to scale 1 and no offset.</summary>
        public void Reset()
        {
            if (child == null) return;
            ScaleTransform st = GetScaleTransform(child);
            st.ScaleX = 1.0;
            st.ScaleY = 1.0;
            TranslateTransform tt = GetTranslateTransform(child);
            tt.X = 0.0;
            tt.Y = 0.0;
        }

        private void Child_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (child == null) return;
            ScaleTransform st = GetScaleTransform(child);
            TranslateTransform tt = GetTranslateTransform(child);
            double zoom = e.Delta > 0 ? .2 : -.2;
            // Zooming out stops once scale is below 0.4, so the smallest scale reached from 1 is
            // about 0.2: 1, 0.8, 0.6, 0.4, 0.2.
            if (!(e.Delta > 0) && (st.ScaleX < .4 || st.ScaleY < .4)) return;
            Point relative = e.GetPosition(child);
            double absoluteX = relative.X * st.ScaleX + tt.X;
            double absoluteY = relative.Y * st.ScaleY + tt.Y;
            st.ScaleX += zoom;
            st.ScaleY += zoom;
            // Keeps the point under the cursor in place.
            tt.X = absoluteX - relative.X * st.ScaleX;
            // For example, with the cursor on child point (100, 50) at scale 1 and offset 0,
            // scaling to 1.2 makes the offset (100 - 120, 50 - 60) = (-20, -10).
            tt.Y = absoluteY - relative.Y * st.ScaleY;
        }

        private void Child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child == null) return;
            TranslateTransform tt = GetTranslateTransform(child);
            start = e.GetPosition(this);
            origin = new Point(tt.X, tt.Y);
            Cursor = Cursors.Hand;
            // While the child captures the mouse, move and up events keep arriving even if the
            // pointer leaves the border mid-drag.
            child.CaptureMouse();
        }

        private void Child_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child == null) return;
            child.ReleaseMouseCapture();
            Cursor = Cursors.Arrow;
        }

        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            if (child == null || !child.IsMouseCaptured) return;
            TranslateTransform tt = GetTranslateTransform(child);
            Vector v = start - e.GetPosition(this);
            tt.X = origin.X - v.X;
            tt.Y = origin.Y - v.Y;
        }
    }
}
