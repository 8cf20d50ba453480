using RalleTro.Extensions;
using System.Windows.Media;

namespace RalleTro.IFC
{
    /// <summary>
    /// Static, process-wide settings: every reader and writer shares one copy of each value, and
    /// nothing here locks or raises change notifications, so callers see whatever was last written.
    /// </summary>
    static public class Options_IFC
    {
        public static bool IsIncludeInsulT { get; set; } = true;
        public static bool IsIncludeHotCase { get; set; } = true;

        public static MyIFC.IFCSections IFCSection { get; set; } = MyIFC.IFCSections.Rectangle;

        /// <summary>
        /// Each colour is kept twice: once as a "#AARRGGBB" name string and once as separate
        /// integer channels. SetColorN updates both together, but SetColorN_TPer rewrites only the
        /// alpha channel, so after it the name still carries the old alpha digits.
        /// </summary>
        public static string Color1_Name { get; set; } = "#59FFFFFF";
        static int Color1_R { get; set; } = 255;
        static int Color1_G { get; set; } = 255;
        static int Color1_B { get; set; } = 255;
        /// <summary>
        /// 89.25 is 35% of 255. Rounding or truncating it gives 89 either way, which is the 0x59
        /// alpha in Color1_Name, so the string and the channels start out matching.
        /// </summary>
        static int Color1_A { get; set; } = ((double)89.25).ToInt32();


        public static string Color2_Name { get; set; } = "#FF008000";
        static int Color2_R { get; set; } = 0;
        static int Color2_G { get; set; } = 128;
        static int Color2_B { get; set; } = 0;
        static int Color2_A { get; set; } = 255;


        public static string Color3_Name { get; set; } = "#FFFFA500";
        static int Color3_R { get; set; } = 255;
        static int Color3_G { get; set; } = 165;
        static int Color3_B { get; set; } = 0;
        static int Color3_A { get; set; } = 255;


        public static string Color4_Name { get; set; } = "#5990EE90";
        static int Color4_R { get; set; } = 144;
        static int Color4_G { get; set; } = 238;
        static int Color4_B { get; set; } = 144;
        static int Color4_A { get; set; } = ((double)89.25).ToInt32();


        public static string Color5_Name { get; set; } = "#59FFA07A";
        static int Color5_R { get; set; } = 255;
        static int Color5_G { get; set; } = 160;
        static int Color5_B { get; set; } = 122;
        static int Color5_A { get; set; } = ((double)89.25).ToInt32();

        /// <summary>
        /// The RF/GF/BF getters scale each channel into 0..1 by dividing by 255.0; the .0 forces
        /// floating-point division instead of integer division.
        /// </summary>
        public static double Color1_RF { get { return Color1_R / 255.0; } }
        public static double Color1_GF { get { return Color1_G / 255.0; } }
        public static double Color1_BF { get { return Color1_B / 255.0; } }
        /// <summary>
        /// TF is the inverse of alpha. With the default A = 89 it gives (255 - 89) / 255 ≈ 0.651,
        /// and a fully opaque A = 255 gives 0.
        /// </summary>
        public static double Color1_TF { get { return (255 - Color1_A) / 255.0; } } // transparancy

        /// <summary>
        /// The channels are ints narrowed to byte here, so they must stay within 0..255 to come
        /// back unchanged. A new Color is built on every read, so changes made by the setters show
        /// up on the next access.
        /// </summary>
        public static Color Color1 { get { return Color.FromArgb((byte)Color1_A, (byte)Color1_R, (byte)Color1_G, (byte)Color1_B); } }

        public static double Color2_RF { get { return Color2_R / 255.0; } }
        public static double Color2_GF { get { return Color2_G / 255.0; } }
        public static double Color2_BF { get { return Color2_B / 255.0; } }
        public static double Color2_TF { get { return (255 - Color2_A) / 255.0; } } // transparancy

        public static Color Color2 { get { return Color.FromArgb((byte)Color2_A, (byte)Color2_R, (byte)Color2_G, (byte)Color2_B); } }


        public static double Color3_RF { get { return Color3_R / 255.0; } }
        public static double Color3_GF { get { return Color3_G / 255.0; } }
        public static double Color3_BF { get { return Color3_B / 255.0; } }
        public static double Color3_TF { get { return (255 - Color3_A) / 255.0; } } // transparancy

        public static Color Color3 { get { return Color.FromArgb((byte)Color3_A, (byte)Color3_R, (byte)Color3_G, (byte)Color3_B); } }

        public static double Color4_RF { get { return Color4_R / 255.0; } }
        public static double Color4_GF { get { return Color4_G / 255.0; } }
        public static double Color4_BF { get { return Color4_B / 255.0; } }
        public static double Color4_TF { get { return (255 - Color4_A) / 255.0; } } // transparancy

        public static Color Color4 { get { return Color.FromArgb((byte)Color4_A, (byte)Color4_R, (byte)Color4_G, (byte)Color4_B); } }


        public static double Color5_RF { get { return Color5_R / 255.0; } }
        public static double Color5_GF { get { return Color5_G / 255.0; } }
        public static double Color5_BF { get { return Color5_B / 255.0; } }
        public static double Color5_TF { get { return (255 - Color5_A) / 255.0; } } // transparancy

        public static Color Color5 { get { return Color.FromArgb((byte)Color5_A, (byte)Color5_R, (byte)Color5_G, (byte)Color5_B); } }


        public static void SetColor1_TPer(string tPer)
        {
            // Turns a transparency percentage string into alpha: "0" gives 255 (opaque), "100"
            // gives 0, and "20" gives (80 / 100) * 255 = 204. Only Color1_A changes; the name
            // string and the RGB channels are left as they were.
            Color1_A = (((100.0 - tPer.ToDouble()) / 100.0) * 255).ToInt32();
        }

        public static void SetColor2_TPer(string tPer)
        {
            Color2_A = (((100.0 - tPer.ToDouble()) / 100.0) * 255).ToInt32();
        }
        public static void SetColor3_TPer(string tPer)
        {
            Color3_A = (((100.0 - tPer.ToDouble()) / 100.0) * 255).ToInt32();
        }

        public static void SetColor4_TPer(string tPer)
        {
            Color4_A = (((100.0 - tPer.ToDouble()) / 100.0) * 255).ToInt32();
        }

        public static void SetColor1(Color color1)
        {
            // The byte goes through ToString and back to int, which yields the same 0..255 value.
            int A = color1.A.ToString().ToInt32();
            int R = color1.R.ToString().ToInt32();
            int G = color1.G.ToString().ToInt32();
            int B = color1.B.ToString().ToInt32();
            // Builds the name in the same "#AARRGGBB" upper-case two-digit hex form that
            // GetHexStringFromColor produces, so the two stay comparable.
            Color1_Name = @"#" + color1.A.ToString("X2") + color1.R.ToString("X2") + color1.G.ToString("X2") + color1.B.ToString("X2");
            Color1_R = R;
            Color1_G = G;
            Color1_B = B;
            Color1_A = A;
        }
        public static void SetColor2(Color color2)
        {
            int A = color2.A.ToString().ToInt32();
            int R = color2.R.ToString().ToInt32();
            int G = color2.G.ToString().ToInt32();
            int B = color2.B.ToString().ToInt32();
            Color2_Name = @"#" + color2.A.ToString("X2") + color2.R.ToString("X2") + color2.G.ToString("X2") + color2.B.ToString("X2");
            Color2_R = R;
            Color2_G = G;
            Color2_B = B;
            Color2_A = A;
        }
        public static void SetColor3(Color color3)
        {
            int A = color3.A.ToString().ToInt32();
            int R = color3.R.ToString().ToInt32();
            int G = color3.G.ToString().ToInt32();
            int B = color3.B.ToString().ToInt32();
            Color3_Name = @"#" + color3.A.ToString("X2") + color3.R.ToString("X2") + color3.G.ToString("X2") + color3.B.ToString("X2");
            Color3_R = R;
            Color3_G = G;
            Color3_B = B;
            Color3_A = A;
        }
        public static void SetColor4(Color color4)
        {
            int A = color4.A.ToString().ToInt32();
            int R = color4.R.ToString().ToInt32();
            int G = color4.G.ToString().ToInt32();
            int B = color4.B.ToString().ToInt32();
            Color4_Name = @"#" + color4.A.ToString("X2") + color4.R.ToString("X2") + color4.G.ToString("X2") + color4.B.ToString("X2");
            Color4_R = R;
            Color4_G = G;
            Color4_B = B;
            Color4_A = A;
        }
        /// <summary>
        /// Parses a "#AARRGGBB"-style string back into a Color. After the "#" is removed, four
        /// two-character pieces are read in the order alpha, red, green, blue. Each piece is parsed
        /// as hex.
        /// </summary>
        public static Color GetColorFromHexString( string hexString)
        {
            hexString = hexString.Replace("#", "");

            // Opaque white is the fallback. It is replaced only after all four pieces parse, so
            // any exception inside the try (for example a piece that is not hex) leaves the result
            // as white rather than a partly filled colour.
            Color color = Color.FromArgb(255, 255, 255, 255);
            try
            {
                string c1 = hexString.Mid(1, 2);
                string c2 = hexString.Mid(3, 2);
                string c3 = hexString.Mid(5, 2);
                string c4 = hexString.Mid(7, 2);

                int A = int.Parse(c1, System.Globalization.NumberStyles.HexNumber);
                int R = int.Parse(c2, System.Globalization.NumberStyles.HexNumber);
                int G = int.Parse(c3, System.Globalization.NumberStyles.HexNumber);
                int B = int.Parse(c4, System.Globalization.NumberStyles.HexNumber);

                color = Color.FromArgb((byte)A, (byte)R, (byte)G, (byte)B);
            }
            catch
            {
                return color;
            }
            return color;
        }
        public static string GetHexStringFromColor(Color color)
        {
            // Together with GetColorFromHexString this forms a round trip: the string it returns
            // can be parsed back into the same four channels.
            return  @"#" + color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
        public static string GetTransparancyPercentage(Color color)
        {
           // The reverse of SetColorN_TPer, given as a whole-number string because the "0" format
           // rounds. For example, alpha 204 gives (51 / 255) * 100 = 20, which comes out as "20".
           return  ( (255- color.A) /255.0*100.0).ToString("0");
        }

        /// <summary>
        /// East, north and elevation offsets, all defaulting to zero (no shift).
        /// </summary>
        public static double EastShift { get; set; } = 0;
        public static double NorthShift { get; set; } = 0;
        public static double ELShift { get; set; } = 0;
        public static bool IsISOLink { get; set; } = true;
        public static string AltFolderTitle { get; set; } = "Stress ISO Link (GID)";
        /// <summary>
        /// "-" marks that no alternative folder has been chosen. IsAltFolder compares against
        /// exactly this text, so any other value counts as a chosen folder.
        /// </summary>
        public static string AltFolderPath { get; set; } = "-";
        public static bool IsAltFolder { get { return AltFolderPath != "-"; } }

    }
}
