// Stand-in for Dsafa.WpfColorPicker, written for this project: hands on to Windows Forms' ColorDialog.
using System.Windows.Media;

namespace Dsafa.WpfColorPicker
{
    public class ColorPickerDialog
    {
        public ColorPickerDialog(Color initialColor) { Color = initialColor; }

        public Color Color { get; private set; }

        // ColorDialog has no alpha: the picked colour keeps the alpha it started with.
        public bool? ShowDialog()
        {
            using (var dlg = new System.Windows.Forms.ColorDialog { FullOpen = true, AnyColor = true, Color = System.Drawing.Color.FromArgb(Color.R, Color.G, Color.B) })
            {
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                Color = Color.FromArgb(Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
                return true;
            }
        }
    }
}
