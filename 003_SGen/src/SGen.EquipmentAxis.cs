/*
 * Turns an equipment type code and a north direction into a signed axis string on the partial SGen
 * class. Types 0 and 20 to 22 ignore the north direction, types 10 to 13 depend on it, and any
 * other input gives an empty string.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Data.OleDb;
using HelixToolkit.Wpf;
using System.Data.SqlClient;
using System.Windows.Controls.Primitives;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf;
using PdfSharp.Drawing;


namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Maps an equipment type number and north orientation to the signed global axis the
        /// equipment lies along, such as "+Z".
        /// </summary>
        public string EQ_XYZ(string north_Dir, int eQ_TYPE_NO) {


            // The empty string is what is returned for any type or north direction that no case
            // below matches, so unknown input gives "" rather than an error.
            string EQ_XYZ = "";


            switch (eQ_TYPE_NO) {
                case 0:
                case 20:
                case 21:
                case 22:

                    EQ_XYZ = "+Y";
                    break;

                case 10:
                case 11:
                case 12:
                case 13:

                    // Only "-X" and "-Z" are handled here, so any other north value leaves the
                    // result empty for types 10 to 13.
                    switch (north_Dir) {
                        case "-X":
                            // With north along "-X", types 10 and 11 take the Z axis, while 12 and
                            // 13 stay on X; for example, type 11 gives "-Z".
                            switch (eQ_TYPE_NO) {
                                case 10:
                                    EQ_XYZ = "+Z";
                                    break;

                                case 11:
                                    EQ_XYZ = "-Z";
                                    break;

                                case 12:
                                    EQ_XYZ = "+X";
                                    break;

                                case 13:
                                    EQ_XYZ = "-X";
                                    break;
                            }

                            break;

                        case "-Z":
                            // With north along "-Z", types 10 and 11 move to X and types 12 and 13
                            // to Z, so type 13 always takes the north direction's own value.
                            switch (eQ_TYPE_NO) {
                                case 10:
                                    EQ_XYZ = "-X";
                                    break;

                                case 11:
                                    EQ_XYZ = "+X";
                                    break;

                                case 12:
                                    EQ_XYZ = "+Z";
                                    break;

                                case 13:
                                    EQ_XYZ = "-Z";
                                    break;
                            }

                            break;
                    }

                    break;
            }

            return EQ_XYZ;
        }
    }
}
