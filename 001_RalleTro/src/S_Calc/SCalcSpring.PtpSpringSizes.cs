/*
 * Looks up spring dimensions from fixed tables held in code, keyed by a maker code, a size row and
 * a column index, and hands off one constant-spring load read to another routine. SpringHeight and
 * SpringBFlange each build a fresh two-dimensional table on every call, then return one cell. The
 * table shape depends on the maker code: 16 rows for code 3, 23 rows for anything else, always
 * five columns. SpringHeight divides its whole table by 25.4 before the lookup and, for maker 3
 * only, adds 15 to valid cells; SpringBFlange returns its cells unscaled. A cell of -1 marks a
 * size/column pair with no value in the maker 3 tables. Nothing is shared between calls, so they
 * can be made in any order.
 */
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;


namespace RalleTro.S_Calc
{
    public partial class SCalcSpring
    {
        /// <summary>
        /// Returns the height for a maker, size row and column. sIZE must be 0–15 for maker 3 and
        /// 0–22 otherwise, and fig must be 0–4. Nothing checks these first, so any index outside
        /// those bounds throws IndexOutOfRangeException from the array access. Maker 3 yields -1
        /// for an empty cell; other makers return the scaled cell with no added offset.
        /// </summary>
        private double SpringHeight(int sMaker, int sIZE, int fig)
        {
            // Built anew on each call and later rescaled in place by the division loop, so the
            // literal values written below are never what gets returned.
            double[,] zZZH;

            // Only 3 and 4 have their own tables; every other maker code, including 0 and
            // negatives, falls to the default table.
            switch (sMaker)
            {
                case 3:
                    // Maker 3 table: rows are sizes 0–15, columns the five fig values. Row 0 has a
                    // value only in column 1, and rows 1–15 only in columns 0–2; every other cell
                    // is -1.
                    zZZH = new double[16, 5];
                    zZZH[0, 0] = -1;
                    zZZH[0, 1] = 270;
                    zZZH[0, 2] = -1;
                    zZZH[0, 3] = -1;
                    zZZH[0, 4] = -1;
                    // Rows 1 and 2 hold identical values, so sizes 1 and 2 return the same heights
                    // for this maker.
                    zZZH[1, 0] = 195;
                    zZZH[1, 1] = 305;
                    zZZH[1, 2] = 550;
                    zZZH[1, 3] = -1;
                    zZZH[1, 4] = -1;
                    zZZH[2, 0] = 195;
                    zZZH[2, 1] = 305;
                    zZZH[2, 2] = 550;
                    zZZH[2, 3] = -1;
                    zZZH[2, 4] = -1;
                    zZZH[3, 0] = 200;
                    zZZH[3, 1] = 310;
                    zZZH[3, 2] = 540;
                    zZZH[3, 3] = -1;
                    zZZH[3, 4] = -1;
                    zZZH[4, 0] = 205;
                    zZZH[4, 1] = 310;
                    zZZH[4, 2] = 550;
                    zZZH[4, 3] = -1;
                    zZZH[4, 4] = -1;
                    zZZH[5, 0] = 240;
                    zZZH[5, 1] = 360;
                    zZZH[5, 2] = 615;
                    zZZH[5, 3] = -1;
                    zZZH[5, 4] = -1;
                    zZZH[6, 0] = 270;
                    zZZH[6, 1] = 370;
                    zZZH[6, 2] = 625;
                    zZZH[6, 3] = -1;
                    zZZH[6, 4] = -1;
                    zZZH[7, 0] = 305;
                    zZZH[7, 1] = 430;
                    zZZH[7, 2] = 730;
                    zZZH[7, 3] = -1;
                    zZZH[7, 4] = -1;
                    zZZH[8, 0] = 360;
                    zZZH[8, 1] = 500;
                    zZZH[8, 2] = 790;
                    zZZH[8, 3] = -1;
                    zZZH[8, 4] = -1;
                    zZZH[9, 0] = 400;
                    zZZH[9, 1] = 575;
                    zZZH[9, 2] = 965;
                    zZZH[9, 3] = -1;
                    zZZH[9, 4] = -1;
                    zZZH[10, 0] = 440;
                    zZZH[10, 1] = 625;
                    zZZH[10, 2] = 1010;
                    zZZH[10, 3] = -1;
                    zZZH[10, 4] = -1;
                    // Heights are not ordered by row: row 11 starts at 405, below row 10's 440.
                    // Code that searches these rows for a height cannot assume sorted order.
                    zZZH[11, 0] = 405;
                    zZZH[11, 1] = 535;
                    zZZH[11, 2] = 835;
                    zZZH[11, 3] = -1;
                    zZZH[11, 4] = -1;
                    zZZH[12, 0] = 450;
                    zZZH[12, 1] = 585;
                    zZZH[12, 2] = 880;
                    zZZH[12, 3] = -1;
                    zZZH[12, 4] = -1;
                    zZZH[13, 0] = 460;
                    zZZH[13, 1] = 595;
                    zZZH[13, 2] = 890;
                    zZZH[13, 3] = -1;
                    zZZH[13, 4] = -1;
                    zZZH[14, 0] = 505;
                    zZZH[14, 1] = 685;
                    zZZH[14, 2] = 1075;
                    zZZH[14, 3] = -1;
                    zZZH[14, 4] = -1;
                    // Row 15 is the last for maker 3; sIZE 16 or above throws here, even though
                    // other makers accept rows up to 22.
                    zZZH[15, 0] = 560;
                    zZZH[15, 1] = 750;
                    zZZH[15, 2] = 1135;
                    zZZH[15, 3] = -1;
                    zZZH[15, 4] = -1;
                    break;
                case 4:
                    // Maker 4 table: 23 size rows with a value in every column. No -1 marker
                    // appears, so any in-range lookup returns a positive height.
                    zZZH = new double[23, 5];
                    // Within each row of this table the five columns rise left to right, e.g. row
                    // 0 runs 165, 238, 392, 545, 697.
                    zZZH[0, 0] = 165;
                    zZZH[0, 1] = 238;
                    zZZH[0, 2] = 392;
                    zZZH[0, 3] = 545;
                    zZZH[0, 4] = 697;
                    zZZH[1, 0] = 171;
                    zZZH[1, 1] = 260;
                    zZZH[1, 2] = 435;
                    zZZH[1, 3] = 610;
                    zZZH[1, 4] = 786;
                    zZZH[2, 0] = 187;
                    zZZH[2, 1] = 279;
                    zZZH[2, 2] = 473;
                    zZZH[2, 3] = 667;
                    zZZH[2, 4] = 862;
                    zZZH[3, 0] = 176;
                    zZZH[3, 1] = 257;
                    zZZH[3, 2] = 427;
                    zZZH[3, 3] = 597;
                    zZZH[3, 4] = 767;
                    zZZH[4, 0] = 186;
                    zZZH[4, 1] = 273;
                    zZZH[4, 2] = 459;
                    zZZH[4, 3] = 645;
                    zZZH[4, 4] = 830;
                    zZZH[5, 0] = 195;
                    zZZH[5, 1] = 291;
                    zZZH[5, 2] = 494;
                    zZZH[5, 3] = 697;
                    zZZH[5, 4] = 900;
                    zZZH[6, 0] = 203;
                    zZZH[6, 1] = 297;
                    zZZH[6, 2] = 498;
                    zZZH[6, 3] = 700;
                    zZZH[6, 4] = 903;
                    zZZH[7, 0] = 219;
                    zZZH[7, 1] = 322;
                    zZZH[7, 2] = 548;
                    zZZH[7, 3] = 781;
                    zZZH[7, 4] = 1000;
                    zZZH[8, 0] = 225;
                    zZZH[8, 1] = 333;
                    zZZH[8, 2] = 572;
                    zZZH[8, 3] = 810;
                    zZZH[8, 4] = 1048;
                    zZZH[9, 0] = 262;
                    zZZH[9, 1] = 354;
                    zZZH[9, 2] = 591;
                    zZZH[9, 3] = 826;
                    zZZH[9, 4] = 1062;
                    zZZH[10, 0] = 275;
                    zZZH[10, 1] = 386;
                    zZZH[10, 2] = 652;
                    zZZH[10, 3] = 919;
                    zZZH[10, 4] = 1186;
                    // Row 11 starts below row 10 (241 against 275), another break in ordering by
                    // row.
                    zZZH[11, 0] = 241;
                    zZZH[11, 1] = 330;
                    zZZH[11, 2] = 541;
                    zZZH[11, 3] = 752;
                    zZZH[11, 4] = 976;
                    zZZH[12, 0] = 249;
                    zZZH[12, 1] = 346;
                    zZZH[12, 2] = 573;
                    zZZH[12, 3] = 800;
                    zZZH[12, 4] = 1027;
                    zZZH[13, 0] = 284;
                    zZZH[13, 1] = 411;
                    zZZH[13, 2] = 703;
                    zZZH[13, 3] = 995;
                    zZZH[13, 4] = 1295;
                    zZZH[14, 0] = 291;
                    zZZH[14, 1] = 414;
                    zZZH[14, 2] = 710;
                    zZZH[14, 3] = 1005;
                    zZZH[14, 4] = 1300;
                    zZZH[15, 0] = 297;
                    zZZH[15, 1] = 421;
                    zZZH[15, 2] = 713;
                    zZZH[15, 3] = 1005;
                    zZZH[15, 4] = 1297;
                    zZZH[16, 0] = 329;
                    zZZH[16, 1] = 479;
                    zZZH[16, 2] = 830;
                    zZZH[16, 3] = 1181;
                    zZZH[16, 4] = 1532;
                    zZZH[17, 0] = 360;
                    zZZH[17, 1] = 532;
                    zZZH[17, 2] = 935;
                    zZZH[17, 3] = 1338;
                    zZZH[17, 4] = 1741;
                    zZZH[18, 0] = 376;
                    zZZH[18, 1] = 522;
                    zZZH[18, 2] = 776;
                    zZZH[18, 3] = 1284;
                    zZZH[18, 4] = 1665;
                    zZZH[19, 0] = 402;
                    zZZH[19, 1] = 579;
                    zZZH[19, 2] = 1018;
                    zZZH[19, 3] = 1456;
                    zZZH[19, 4] = 1894;
                    zZZH[20, 0] = 456;
                    zZZH[20, 1] = 662;
                    zZZH[20, 2] = 1183;
                    zZZH[20, 3] = 1703;
                    zZZH[20, 4] = 2224;
                    zZZH[21, 0] = 483;
                    zZZH[21, 1] = 732;
                    zZZH[21, 2] = 1305;
                    zZZH[21, 3] = 1868;
                    zZZH[21, 4] = 2451;
                    zZZH[22, 0] = 591;
                    zZZH[22, 1] = 886;
                    zZZH[22, 2] = 1613;
                    zZZH[22, 3] = 2340;
                    zZZH[22, 4] = 3067;
                    break;
                default:
                    // Any maker code other than 3 or 4 gets this table. It has the same 23×5 shape
                    // as maker 4 with slightly different values, e.g. row 0 column 0 is 171 here
                    // against 165 there.
                    zZZH = new double[23, 5];
                    zZZH[0, 0] = 171;
                    zZZH[0, 1] = 240;
                    zZZH[0, 2] = 391;
                    zZZH[0, 3] = 562;
                    zZZH[0, 4] = 714;
                    // Rows 0 and 1 share column 0 (171), and rows 3 and 4 share columns 0 and 1
                    // (186, 273), so neighbouring sizes can give the same height for low fig
                    // values.
                    zZZH[1, 0] = 171;
                    zZZH[1, 1] = 262;
                    zZZH[1, 2] = 435;
                    zZZH[1, 3] = 629;
                    zZZH[1, 4] = 803;
                    zZZH[2, 0] = 187;
                    zZZH[2, 1] = 281;
                    zZZH[2, 2] = 473;
                    zZZH[2, 3] = 683;
                    zZZH[2, 4] = 879;
                    zZZH[3, 0] = 186;
                    zZZH[3, 1] = 273;
                    zZZH[3, 2] = 427;
                    zZZH[3, 3] = 614;
                    zZZH[3, 4] = 784;
                    zZZH[4, 0] = 186;
                    zZZH[4, 1] = 273;
                    zZZH[4, 2] = 459;
                    zZZH[4, 3] = 662;
                    zZZH[4, 4] = 848;
                    zZZH[5, 0] = 189;
                    zZZH[5, 1] = 291;
                    zZZH[5, 2] = 494;
                    zZZH[5, 3] = 714;
                    zZZH[5, 4] = 918;
                    zZZH[6, 0] = 203;
                    zZZH[6, 1] = 298;
                    zZZH[6, 2] = 498;
                    zZZH[6, 3] = 716;
                    zZZH[6, 4] = 918;
                    zZZH[7, 0] = 225;
                    zZZH[7, 1] = 329;
                    zZZH[7, 2] = 548;
                    zZZH[7, 3] = 791;
                    zZZH[7, 4] = 1018;
                    zZZH[8, 0] = 225;
                    zZZH[8, 1] = 329;
                    zZZH[8, 2] = 572;
                    zZZH[8, 3] = 826;
                    zZZH[8, 4] = 1064;
                    zZZH[9, 0] = 252;
                    zZZH[9, 1] = 346;
                    zZZH[9, 2] = 594;
                    zZZH[9, 3] = 841;
                    zZZH[9, 4] = 1076;
                    zZZH[10, 0] = 278;
                    zZZH[10, 1] = 389;
                    zZZH[10, 2] = 656;
                    zZZH[10, 3] = 935;
                    zZZH[10, 4] = 1202;
                    zZZH[11, 0] = 252;
                    zZZH[11, 1] = 346;
                    zZZH[11, 2] = 545;
                    zZZH[11, 3] = 768;
                    zZZH[11, 4] = 979;
                    zZZH[12, 0] = 252;
                    zZZH[12, 1] = 346;
                    zZZH[12, 2] = 576;
                    zZZH[12, 3] = 816;
                    zZZH[12, 4] = 1043;
                    zZZH[13, 0] = 291;
                    zZZH[13, 1] = 414;
                    zZZH[13, 2] = 710;
                    zZZH[13, 3] = 1011;
                    zZZH[13, 4] = 1303;
                    zZZH[14, 0] = 294;
                    zZZH[14, 1] = 414;
                    zZZH[14, 2] = 713;
                    zZZH[14, 3] = 1024;
                    zZZH[14, 4] = 1319;
                    // Rows 14 and 15 match in columns 0–2 (294, 414, 713) and differ only in
                    // columns 3 and 4.
                    zZZH[15, 0] = 294;
                    zZZH[15, 1] = 414;
                    zZZH[15, 2] = 713;
                    zZZH[15, 3] = 1021;
                    zZZH[15, 4] = 1313;
                    zZZH[16, 0] = 346;
                    zZZH[16, 1] = 494;
                    zZZH[16, 2] = 848;
                    zZZH[16, 3] = 1210;
                    zZZH[16, 4] = 1561;
                    zZZH[17, 0] = 378;
                    zZZH[17, 1] = 546;
                    zZZH[17, 2] = 953;
                    zZZH[17, 3] = 1367;
                    zZZH[17, 4] = 1770;
                    zZZH[18, 0] = 408;
                    zZZH[18, 1] = 554;
                    zZZH[18, 2] = 935;
                    zZZH[18, 3] = 1341;
                    zZZH[18, 4] = 1722;
                    zZZH[19, 0] = 433;
                    zZZH[19, 1] = 611;
                    zZZH[19, 2] = 1049;
                    zZZH[19, 3] = 1513;
                    zZZH[19, 4] = 1951;
                    zZZH[20, 0] = 487;
                    zZZH[20, 1] = 694;
                    zZZH[20, 2] = 1214;
                    zZZH[20, 3] = 1761;
                    zZZH[20, 4] = 2281;
                    zZZH[21, 0] = 537;
                    zZZH[21, 1] = 786;
                    zZZH[21, 2] = 1356;
                    zZZH[21, 3] = 1954;
                    zZZH[21, 4] = 2527;
                    zZZH[22, 0] = 645;
                    zZZH[22, 1] = 940;
                    zZZH[22, 2] = 1664;
                    zZZH[22, 3] = 2416;
                    zZZH[22, 4] = 3143;
                    break;
            }

            // Divides every cell of the chosen table by 25.4, the millimetres-per-inch factor. It
            // uses the array's own upper bounds, so both the 16-row and 23-row tables are covered.
            // Example: maker 3, row 1, column 0 becomes 195 / 25.4 ≈ 7.677. The -1 cells become
            // about -0.0394, which stays negative, so the sign test below still detects them.
            for (int zi = 0; zi <= zZZH.GetUpperBound(0); zi++)
            {
                // GetUpperBound(1) is 4 for every table built here, so all five columns are
                // scaled.
                for (int zj = 0; zj <= zZZH.GetUpperBound(1); zj++)
                {
                    zZZH[zi, zj] /= 25.4;
                }
            }

            // A second switch on the same maker code decides how the scaled cell is returned. It
            // runs only after every cell has been divided, so the +15 below is added to an already
            // scaled value.
            switch (sMaker)
            {
                case 3:
                    // Positive means a real entry, and the rescaled -1 markers fail this test. No
                    // cell in these tables is zero, so the else branch is reached only through a
                    // -1 marker.
                    if (zZZH[sIZE, fig] > 0)
                    {
                        // The 15 is added after scaling, not before. Maker 3, row 1, fig 0 gives
                        // 195 / 25.4 + 15 ≈ 22.677, not (195 + 15) / 25.4 ≈ 8.268.
                        double zSpringHeight = zZZH[sIZE, fig] + 15;
                        return zSpringHeight;
                    }
                    else
                    {
                        // Returns exactly -1 rather than the scaled marker (about -0.0394), so
                        // callers can test for -1 directly.
                        return -1;
                    }
                    
                default:
                    // Maker 4 and all other codes return the scaled cell as is, with no +15 and no
                    // sign check. For example, maker 4, row 0, fig 0 gives 165 / 25.4 ≈ 6.496.
                    return zZZH[sIZE, fig];
            }
        }

        /// <summary>
        /// Returns the flange dimension for a maker, size row and column, with a table chosen by
        /// maker code as in SpringHeight. The index ranges are the same: rows 0–15 for maker 3,
        /// 0–22 otherwise, columns 0–4, with the same exception outside them. Unlike SpringHeight,
        /// cells are returned exactly as written, with no 25.4 division and no offset.
        /// </summary>
        private double SpringBFlange(int sMaker, int sIZE, int fig)
        {

            double[,] zZZH;

            switch (sMaker)
            {
                case 3:
                    zZZH = new double[16, 5];
                    // Each -1 here sits at the same row and column as a -1 in SpringHeight's maker
                    // 3 table, so a size/fig pair has either both values or neither. This method
                    // hands the -1 back unchanged.
                    zZZH[0, 0] = -1;
                    zZZH[0, 1] = 4.125;
                    zZZH[0, 2] = -1;
                    zZZH[0, 3] = -1;
                    zZZH[0, 4] = -1;
                    // From row 1 on, each row repeats one value in columns 0–2. For maker 3, fig
                    // therefore only decides whether that value or -1 is returned.
                    zZZH[1, 0] = 4.875;
                    zZZH[1, 1] = 4.875;
                    zZZH[1, 2] = 4.875;
                    zZZH[1, 3] = -1;
                    zZZH[1, 4] = -1;
                    zZZH[2, 0] = 4.875;
                    zZZH[2, 1] = 4.875;
                    zZZH[2, 2] = 4.875;
                    zZZH[2, 3] = -1;
                    zZZH[2, 4] = -1;
                    zZZH[3, 0] = 5.875;
                    zZZH[3, 1] = 5.875;
                    zZZH[3, 2] = 5.875;
                    zZZH[3, 3] = -1;
                    zZZH[3, 4] = -1;
                    zZZH[4, 0] = 5.875;
                    zZZH[4, 1] = 5.875;
                    zZZH[4, 2] = 5.875;
                    zZZH[4, 3] = -1;
                    zZZH[4, 4] = -1;
                    zZZH[5, 0] = 7.5;
                    zZZH[5, 1] = 7.5;
                    zZZH[5, 2] = 7.5;
                    zZZH[5, 3] = -1;
                    zZZH[5, 4] = -1;
                    zZZH[6, 0] = 8.625;
                    zZZH[6, 1] = 8.625;
                    zZZH[6, 2] = 8.625;
                    zZZH[6, 3] = -1;
                    zZZH[6, 4] = -1;
                    zZZH[7, 0] = 10.25;
                    zZZH[7, 1] = 10.25;
                    zZZH[7, 2] = 10.25;
                    zZZH[7, 3] = -1;
                    zZZH[7, 4] = -1;
                    zZZH[8, 0] = 11.375;
                    zZZH[8, 1] = 11.375;
                    zZZH[8, 2] = 11.375;
                    zZZH[8, 3] = -1;
                    zZZH[8, 4] = -1;
                    zZZH[9, 0] = 11.375;
                    zZZH[9, 1] = 11.375;
                    zZZH[9, 2] = 11.375;
                    zZZH[9, 3] = -1;
                    zZZH[9, 4] = -1;
                    zZZH[10, 0] = 13.375;
                    zZZH[10, 1] = 13.375;
                    zZZH[10, 2] = 13.375;
                    zZZH[10, 3] = -1;
                    zZZH[10, 4] = -1;
                    zZZH[11, 0] = 20.75;
                    zZZH[11, 1] = 20.75;
                    zZZH[11, 2] = 20.75;
                    zZZH[11, 3] = -1;
                    zZZH[11, 4] = -1;
                    zZZH[12, 0] = 22.75;
                    zZZH[12, 1] = 22.75;
                    zZZH[12, 2] = 22.75;
                    zZZH[12, 3] = -1;
                    zZZH[12, 4] = -1;
                    zZZH[13, 0] = 24.75;
                    zZZH[13, 1] = 24.75;
                    zZZH[13, 2] = 24.75;
                    zZZH[13, 3] = -1;
                    zZZH[13, 4] = -1;
                    zZZH[14, 0] = 24.75;
                    zZZH[14, 1] = 24.75;
                    zZZH[14, 2] = 24.75;
                    zZZH[14, 3] = -1;
                    zZZH[14, 4] = -1;
                    zZZH[15, 0] = 24.75;
                    zZZH[15, 1] = 24.75;
                    zZZH[15, 2] = 24.75;
                    zZZH[15, 3] = -1;
                    zZZH[15, 4] = -1;
                    break;
                case 4:
                // case 4 shares the default body, so maker 4 and every other code read one
                // identical table. SpringHeight, by contrast, keeps separate tables for maker 4
                // and the rest.
                default:
                    // Each row is written once at column 0 and copied to columns 1–4, so fig never
                    // changes the result for these makers; only the row matters.
                    zZZH = new double[23, 5];
                    // Rows 0–5 hold 7.5, rows 6–8 hold 9, rows 9–17 hold 13.25 and rows 18–22 hold
                    // 17.25.
                    zZZH[0, 0] = 7.5;
                    // Each copy must come after its row's column 0 assignment; otherwise it would
                    // copy the array's default of 0.0.
                    zZZH[0, 1] = zZZH[0, 0];
                    zZZH[0, 2] = zZZH[0, 0];
                    zZZH[0, 3] = zZZH[0, 0];
                    zZZH[0, 4] = zZZH[0, 0];
                    zZZH[1, 0] = 7.5;
                    zZZH[1, 1] = zZZH[1, 0];
                    zZZH[1, 2] = zZZH[1, 0];
                    zZZH[1, 3] = zZZH[1, 0];
                    zZZH[1, 4] = zZZH[1, 0];
                    zZZH[2, 0] = 7.5;
                    zZZH[2, 1] = zZZH[2, 0];
                    zZZH[2, 2] = zZZH[2, 0];
                    zZZH[2, 3] = zZZH[2, 0];
                    zZZH[2, 4] = zZZH[2, 0];
                    zZZH[3, 0] = 7.5;
                    zZZH[3, 1] = zZZH[3, 0];
                    zZZH[3, 2] = zZZH[3, 0];
                    zZZH[3, 3] = zZZH[3, 0];
                    zZZH[3, 4] = zZZH[3, 0];
                    zZZH[4, 0] = 7.5;
                    zZZH[4, 1] = zZZH[4, 0];
                    zZZH[4, 2] = zZZH[4, 0];
                    zZZH[4, 3] = zZZH[4, 0];
                    zZZH[4, 4] = zZZH[4, 0];
                    zZZH[5, 0] = 7.5;
                    zZZH[5, 1] = zZZH[5, 0];
                    zZZH[5, 2] = zZZH[5, 0];
                    zZZH[5, 3] = zZZH[5, 0];
                    zZZH[5, 4] = zZZH[5, 0];
                    zZZH[6, 0] = 9;
                    zZZH[6, 1] = zZZH[6, 0];
                    zZZH[6, 2] = zZZH[6, 0];
                    zZZH[6, 3] = zZZH[6, 0];
                    zZZH[6, 4] = zZZH[6, 0];
                    zZZH[7, 0] = 9;
                    zZZH[7, 1] = zZZH[7, 0];
                    zZZH[7, 2] = zZZH[7, 0];
                    zZZH[7, 3] = zZZH[7, 0];
                    zZZH[7, 4] = zZZH[7, 0];
                    zZZH[8, 0] = 9;
                    zZZH[8, 1] = zZZH[8, 0];
                    zZZH[8, 2] = zZZH[8, 0];
                    zZZH[8, 3] = zZZH[8, 0];
                    zZZH[8, 4] = zZZH[8, 0];
                    zZZH[9, 0] = 13.25;
                    zZZH[9, 1] = zZZH[9, 0];
                    zZZH[9, 2] = zZZH[9, 0];
                    zZZH[9, 3] = zZZH[9, 0];
                    zZZH[9, 4] = zZZH[9, 0];
                    zZZH[10, 0] = 13.25;
                    zZZH[10, 1] = zZZH[10, 0];
                    zZZH[10, 2] = zZZH[10, 0];
                    zZZH[10, 3] = zZZH[10, 0];
                    zZZH[10, 4] = zZZH[10, 0];
                    zZZH[11, 0] = 13.25;
                    zZZH[11, 1] = zZZH[11, 0];
                    zZZH[11, 2] = zZZH[11, 0];
                    zZZH[11, 3] = zZZH[11, 0];
                    zZZH[11, 4] = zZZH[11, 0];
                    zZZH[12, 0] = 13.25;
                    zZZH[12, 1] = zZZH[12, 0];
                    zZZH[12, 2] = zZZH[12, 0];
                    zZZH[12, 3] = zZZH[12, 0];
                    zZZH[12, 4] = zZZH[12, 0];
                    zZZH[13, 0] = 13.25;
                    zZZH[13, 1] = zZZH[13, 0];
                    zZZH[13, 2] = zZZH[13, 0];
                    zZZH[13, 3] = zZZH[13, 0];
                    zZZH[13, 4] = zZZH[13, 0];
                    zZZH[14, 0] = 13.25;
                    zZZH[14, 1] = zZZH[14, 0];
                    zZZH[14, 2] = zZZH[14, 0];
                    zZZH[14, 3] = zZZH[14, 0];
                    zZZH[14, 4] = zZZH[14, 0];
                    zZZH[15, 0] = 13.25;
                    zZZH[15, 1] = zZZH[15, 0];
                    zZZH[15, 2] = zZZH[15, 0];
                    zZZH[15, 3] = zZZH[15, 0];
                    zZZH[15, 4] = zZZH[15, 0];
                    zZZH[16, 0] = 13.25;
                    zZZH[16, 1] = zZZH[16, 0];
                    zZZH[16, 2] = zZZH[16, 0];
                    zZZH[16, 3] = zZZH[16, 0];
                    zZZH[16, 4] = zZZH[16, 0];
                    zZZH[17, 0] = 13.25;
                    zZZH[17, 1] = zZZH[17, 0];
                    zZZH[17, 2] = zZZH[17, 0];
                    zZZH[17, 3] = zZZH[17, 0];
                    zZZH[17, 4] = zZZH[17, 0];
                    zZZH[18, 0] = 17.25;
                    zZZH[18, 1] = zZZH[18, 0];
                    zZZH[18, 2] = zZZH[18, 0];
                    zZZH[18, 3] = zZZH[18, 0];
                    zZZH[18, 4] = zZZH[18, 0];
                    zZZH[19, 0] = 17.25;
                    zZZH[19, 1] = zZZH[19, 0];
                    zZZH[19, 2] = zZZH[19, 0];
                    zZZH[19, 3] = zZZH[19, 0];
                    zZZH[19, 4] = zZZH[19, 0];
                    zZZH[20, 0] = 17.25;
                    zZZH[20, 1] = zZZH[20, 0];
                    zZZH[20, 2] = zZZH[20, 0];
                    zZZH[20, 3] = zZZH[20, 0];
                    zZZH[20, 4] = zZZH[20, 0];
                    zZZH[21, 0] = 17.25;
                    zZZH[21, 1] = zZZH[21, 0];
                    zZZH[21, 2] = zZZH[21, 0];
                    zZZH[21, 3] = zZZH[21, 0];
                    zZZH[21, 4] = zZZH[21, 0];
                    zZZH[22, 0] = 17.25;
                    zZZH[22, 1] = zZZH[22, 0];
                    zZZH[22, 2] = zZZH[22, 0];
                    zZZH[22, 3] = zZZH[22, 0];
                    zZZH[22, 4] = zZZH[22, 0];
                    break;
            }
            // One return serves both tables. For example, maker 4, row 9, fig 3 gives 13.25, and
            // maker 3, row 0, fig 0 gives -1.
            return zZZH[sIZE, fig];
        }

               
        /// <summary>
        /// Fills constant-spring load data by delegating wholly to ConstantSpringRead_ANVIL with
        /// the caller's array.
        /// </summary>
        private void ConstantSpringRead_PTP(ref double[,] cSLoad)
        {
            // Passing cSLoad by ref forwards the caller's own variable, so if
            // ConstantSpringRead_ANVIL assigns a new array to it, the caller sees that array.
            ConstantSpringRead_ANVIL(ref cSLoad);
        }
    }
}
