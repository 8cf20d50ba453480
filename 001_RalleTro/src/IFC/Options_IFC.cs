/*
 * Holds mutable IFC export settings as static properties: inclusion switches, the section shape,
 * five colours, three coordinate shifts, an alternative folder, and the names and descriptions
 * written as element properties. Each colour is stored twice, as a #AARRGGBB name string and as
 * four private integers from 0 to 255. Only the integers feed the public 0–1 channel fractions and
 * the WPF Color. SetColorN updates both forms together, while SetColorN_TPer rewrites only the
 * alpha integer. The hex and percentage helpers convert between a Color, its #AARRGGBB text and a
 * transparency percentage without touching the stored colours.
 */
namespace RalleTro.IFC;

using System.Windows.Media;
using RalleTro.Extensions;

public static class Options_IFC
{
    public static bool IsIncludeInsulT { get; set; } = true;

    public static bool IsIncludeHotCase { get; set; } = true;

    public static MyIFC.IFCSections IFCSection { get; set; } = MyIFC.IFCSections.Rectangle;

    /// <summary>
    /// The name string and the four channel integers below are separate state; their initial values
    /// describe the same colour, but after that only SetColor1 changes both together.
    /// </summary>
    public static string Color1_Name { get; set; } = "#59FFFFFF";

    static int Color1_R { get; set; } = 255;

    static int Color1_G { get; set; } = 255;

    static int Color1_B { get; set; } = 255;

    /// <summary>
    /// Alpha starts as 89.25 passed through the ToInt32 extension, so the colour starts largely
    /// transparent; the name's leading hex 59 is 89.
    /// </summary>
    static int Color1_A { get; set; } = 89.25d.ToInt32();

    /// <summary>
    /// Each channel fraction divides by 255 to give a value from 0 to 1; for example, Color2_G of
    /// 128 gives about 0.502.
    /// </summary>
    public static double Color1_RF => Color1_R / 255d;

    public static double Color1_GF => Color1_G / 255d;

    public static double Color1_BF => Color1_B / 255d;

    /// <summary>
    /// Transparency is the inverse of alpha: A 255 gives 0, A 0 gives 1, and A 89 gives 166 / 255,
    /// about 0.651.
    /// </summary>
    public static double Color1_TF => (255 - Color1_A) / 255d;

    /// <summary>
    /// The byte casts reproduce a channel only while its integer stays within 0 to 255.
    /// </summary>
    public static Color Color1 => Color.FromArgb((byte)Color1_A, (byte)Color1_R, (byte)Color1_G, (byte)Color1_B);

    /// <summary>
    /// Colours 2 to 5 follow Colour 1's pattern with their own defaults; of these, only Colour 2
    /// and Colour 3 start fully opaque.
    /// </summary>
    public static string Color2_Name { get; set; } = "#FF008000";

    static int Color2_R { get; set; } = 0;

    static int Color2_G { get; set; } = 128;

    static int Color2_B { get; set; } = 0;

    static int Color2_A { get; set; } = 255;

    public static double Color2_RF => Color2_R / 255d;

    public static double Color2_GF => Color2_G / 255d;

    public static double Color2_BF => Color2_B / 255d;

    public static double Color2_TF => (255 - Color2_A) / 255d;

    public static Color Color2 => Color.FromArgb((byte)Color2_A, (byte)Color2_R, (byte)Color2_G, (byte)Color2_B);

    public static string Color3_Name { get; set; } = "#FFFFA500";

    static int Color3_R { get; set; } = 255;

    static int Color3_G { get; set; } = 165;

    static int Color3_B { get; set; } = 0;

    static int Color3_A { get; set; } = 255;

    public static double Color3_RF => Color3_R / 255d;

    public static double Color3_GF => Color3_G / 255d;

    public static double Color3_BF => Color3_B / 255d;

    public static double Color3_TF => (255 - Color3_A) / 255d;

    public static Color Color3 => Color.FromArgb((byte)Color3_A, (byte)Color3_R, (byte)Color3_G, (byte)Color3_B);

    public static string Color4_Name { get; set; } = "#5990EE90";

    static int Color4_R { get; set; } = 144;

    static int Color4_G { get; set; } = 238;

    static int Color4_B { get; set; } = 144;

    static int Color4_A { get; set; } = 89.25d.ToInt32();

    public static double Color4_RF => Color4_R / 255d;

    public static double Color4_GF => Color4_G / 255d;

    public static double Color4_BF => Color4_B / 255d;

    public static double Color4_TF => (255 - Color4_A) / 255d;

    public static Color Color4 => Color.FromArgb((byte)Color4_A, (byte)Color4_R, (byte)Color4_G, (byte)Color4_B);

    public static string Color5_Name { get; set; } = "#59FFA07A";

    static int Color5_R { get; set; } = 255;

    static int Color5_G { get; set; } = 160;

    static int Color5_B { get; set; } = 122;

    static int Color5_A { get; set; } = 89.25d.ToInt32();

    public static double Color5_RF => Color5_R / 255d;

    public static double Color5_GF => Color5_G / 255d;

    public static double Color5_BF => Color5_B / 255d;

    public static double Color5_TF => (255 - Color5_A) / 255d;

    public static Color Color5 => Color.FromArgb((byte)Color5_A, (byte)Color5_R, (byte)Color5_G, (byte)Color5_B);

    /// <summary>
    ///     Is Set alt folder
    /// </summary>
    public static bool IsAltFolder => AltFolderPath != "-";

    /// <summary>
    /// Turns a transparency percentage into alpha: tPer "20" gives (100 - 20) / 100 * 255 = 204.
    /// Only the alpha integer changes, and Color1_Name keeps its old alpha digits. Percentages from
    /// 0 to 100 keep alpha within the 0–255 range that the byte cast in Color1 needs.
    /// </summary>
    public static void SetColor1_TPer(string tPer)
    {
        Color1_A = ( ( 100 - tPer.ToDouble() ) / 100 * 255 ).ToInt32();
    }

    /// <summary>
    /// SetColor2_TPer to SetColor4_TPer repeat this conversion for their own colour's alpha.
    /// </summary>
    public static void SetColor2_TPer(string tPer)
    {
        Color2_A = ( ( 100 - tPer.ToDouble() ) / 100 * 255 ).ToInt32();
    }

    public static void SetColor3_TPer(string tPer)
    {
        Color3_A = ( ( 100 - tPer.ToDouble() ) / 100 * 255 ).ToInt32();
    }

    public static void SetColor4_TPer(string tPer)
    {
        Color4_A = ( ( 100 - tPer.ToDouble() ) / 100 * 255 ).ToInt32();
    }

    /// <summary>
    /// Copies a Color into both stored forms. The name becomes uppercase #AARRGGBB, so alpha 204
    /// with pure green 128 gives "#CC008000", and each byte becomes its channel integer.
    /// </summary>
    public static void SetColor1(Color color1)
    {
        var t     = color1.A.ToString().ToInt32();
        var red   = color1.R.ToString().ToInt32();
        var green = color1.G.ToString().ToInt32();
        var blue  = color1.B.ToString().ToInt32();

        Color1_Name = "#" + color1.A.ToString("X2") + color1.R.ToString("X2") + color1.G.ToString("X2") + color1.B.ToString("X2");
        Color1_R = red;
        Color1_G = green;
        Color1_B = blue;
        Color1_A = t;
    }

    /// <summary>
    /// SetColor2 to SetColor4 repeat SetColor1's steps for their own colour.
    /// </summary>
    public static void SetColor2(Color color2)
    {
        var t     = color2.A.ToString().ToInt32();
        var red   = color2.R.ToString().ToInt32();
        var green = color2.G.ToString().ToInt32();
        var blue  = color2.B.ToString().ToInt32();

        Color2_Name = "#" + color2.A.ToString("X2") + color2.R.ToString("X2") + color2.G.ToString("X2") + color2.B.ToString("X2");
        Color2_R = red;
        Color2_G = green;
        Color2_B = blue;
        Color2_A = t;
    }

    public static void SetColor3(Color color3)
    {
        var t     = color3.A.ToString().ToInt32();
        var red   = color3.R.ToString().ToInt32();
        var green = color3.G.ToString().ToInt32();
        var blue  = color3.B.ToString().ToInt32();

        Color3_Name = "#" + color3.A.ToString("X2") + color3.R.ToString("X2") + color3.G.ToString("X2") + color3.B.ToString("X2");
        Color3_R = red;
        Color3_G = green;
        Color3_B = blue;
        Color3_A = t;
    }

    public static void SetColor4(Color color4)
    {
        var t     = color4.A.ToString().ToInt32();
        var red   = color4.R.ToString().ToInt32();
        var green = color4.G.ToString().ToInt32();
        var blue  = color4.B.ToString().ToInt32();

        Color4_Name = "#" + color4.A.ToString("X2") + color4.R.ToString("X2") + color4.G.ToString("X2") + color4.B.ToString("X2");
        Color4_R = red;
        Color4_G = green;
        Color4_B = blue;
        Color4_A = t;
    }

    /// <summary>
    /// Parses #AARRGGBB text: the "#" is removed, then Mid takes four two-character pieces starting
    /// at positions 1, 3, 5 and 7, and each piece is read as hex.
    /// </summary>
    public static Color GetColorFromHexString(string hexString)
    {
        hexString = hexString.Replace("#", "");

        // Opaque white is the fallback result.
        var color = Color.FromArgb(255, 255, 255, 255);

        // Any exception while slicing or parsing, such as non-hex text, makes the method return
        // opaque white instead of throwing.
        try
        {
            var sA = hexString.Mid(1, 2);
            var sR = hexString.Mid(3, 2);
            var sG = hexString.Mid(5, 2);
            var sB = hexString.Mid(7, 2);
            // A two-digit hex piece parses to a value from 0 to 255, so the byte casts below keep
            // it unchanged.
            var a  = int.Parse(sA, System.Globalization.NumberStyles.HexNumber);
            var r  = int.Parse(sR, System.Globalization.NumberStyles.HexNumber);
            var g  = int.Parse(sG, System.Globalization.NumberStyles.HexNumber);
            var b  = int.Parse(sB, System.Globalization.NumberStyles.HexNumber);

            color = Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
        }
        catch { return color; }

        return color;
    }

    /// <summary>
    /// Produces the same uppercase #AARRGGBB format that SetColorN writes into the name.
    /// </summary>
    public static string GetHexStringFromColor(Color color)
    {
        return "#" + color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
    }

    /// <summary>
    /// Reverses SetColorN_TPer: alpha 204 gives (255 - 204) / 255 * 100 = 20, formatted with no
    /// decimals as "20".
    /// </summary>
    public static string GetTransparancyPercentage(Color color)
    {
        // The 255d makes the division floating-point; integer division would give 0 for every
        // alpha above 0.
        var trans = ( ( 255 - color.A ) / 255d * 100 ).ToString("0");

        return trans;
    }

    /// <summary>
    /// The east, north and elevation shifts all default to 0, and nothing in this class reads them.
    /// </summary>
    public static double EastShift { get; set; } = 0;

    public static double NorthShift { get; set; } = 0;

    public static double ELShift { get; set; } = 0;

    public static bool IsISOLink { get; set; } = true;

    public static string AltFolderTitle { get; set; } = "Stress ISO Link (GID)";

    /// <summary>
    /// The "-" default marks that no alternative folder is set: IsAltFolder is true only when the
    /// path differs from exactly "-".
    /// </summary>
    public static string AltFolderPath { get; set; } = "-";

    // Names and descriptions of the properties written for each pipe and flange, and of their
    // property set.
    public static string CaseCasePropertyName { get; set; } = "Stress";
    public static string PipeNameName { get; set; } = "Name";
    public static string PipeNameDesc { get; set; } = "Element name";
    public static string LineNumberName { get; set; } = "LineNo";
    public static string LineNumberDesc { get; set; } = "Line number";
    public static string CaseNameName { get; set; } = "Stress Analysis File";
    public static string CaseNameDesc { get; set; } = "Stress analysis file of the element";
    public static string PDFLinkName { get; set; } = "Stress ISO Link";
    public static string PDFLinkDesc { get; set; } = "Link to the sPDF of the stress ISO";
    public static string PDFLinkAltDesc { get; set; } = "Link to the sPDF in the alternative folder";
    public static string CaseColor { get; set; } = "Case Colour";
    public static string CaseColorDesc { get; set; } = "Transparency code of the case colour";
    public static string CaseDateName { get; set; } = "Case Year";
    public static string CaseDateDesc { get; set; } = "Date of the IFC export";
    /// <summary>
    /// The sPDF file name and date properties use the same pairing of a name with a description as
    /// the entries above.
    /// </summary>
    public static string PDFFileName { get; set; } = "sPDFName";
    public static string PDFFileDesc { get; set; } = "File name of the sPDF";
    public static string PDFDateName { get; set; } = "sPDFDate";
    public static string PDFDateDesc { get; set; } = "Date of the sPDF";
}
