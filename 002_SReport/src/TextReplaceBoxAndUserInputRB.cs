/*
 * Declares two data holders: TextReplaceBox, a piece of text with its position, size and font, and
 * USERINPUT_RB_TBL, one row of the weight grid in FrmUserInputforRB.
 */
using RalleTro;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data.SqlTypes;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Shapes;
using Dsafa.WpfColorPicker;
using System.Windows.Markup;
using Path = System.IO.Path;

namespace S_Report
{
    public class TextReplaceBox
    {
        public string Text { set; get; } = "";
        public double Left { set; get; } = 0;
        public double Top { set; get; } = 0;
        public bool IsHeigthAdjusted { set; get; } = false;

        public double Width { get; set; } = 0;
        public double Height { get; set; } = 0;
        public double HeightOrg { get; set; } = 0;

        public double FontSize { set; get; } = 0;
        public string FontName { set; get; } = "Arial";
        public bool IsforV14andLater { set; get; } = false;
    
        /// <summary>
        /// Right is computed on each read, so it follows later changes to Left or Width: Left 10
        /// and Width 25 give 35.
        /// </summary>
        public double Right { get { return Left + Width; } }

        public TextReplaceBox(string _Text)
        {
            this.Text = _Text;
        }
    

    }





    /// <summary>
    /// FrmUserInputforRB shows EL_ID, EL_FROM, EL_TO and EL_NAME read-only and edits RB_WGT.
    /// RIGI_ID has no column there.
    /// </summary>
    public class USERINPUT_RB_TBL
    {  
        public int EL_ID { set; get; } = 0;
        public int EL_FROM { set; get; } = 0;
        public int EL_TO { set; get; } = 0;
        public string EL_NAME { set; get; } = "";
        public int RIGI_ID { set; get; } = 0;
        /// <summary>
        /// FrmUserInputforRB refuses to close while any row holds a negative value here.
        /// </summary>
        public double RB_WGT { set; get; } = 0;
    }





}
