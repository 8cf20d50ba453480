/*
 * Supplies a fixed reducer length table: Read empties the given list and refills it with 28 rows,
 * each linking an NPS text and a three-digit size code to a length.
 */
using System.Collections.Generic;

namespace RalleTro.Tools
{
    public class DB_RED_TBL
    {
        /// <summary>
        /// These defaults apply only to rows not built by Read: NPS "-", size code "000", length
        /// zero.
        /// </summary>
        public string RED_NPS { get; set; } = "-";
        public string RED_PSIZE { get; set; } = "000";
        public double RED_LEN { get; set; } = 0;

        /// <summary>
        /// Clearing first means repeated calls leave exactly one copy of each row; any rows the
        /// caller put in the list earlier are lost.
        /// </summary>
        public static void Read(List<DB_RED_TBL> dB_RED_TBLs)
        {
            dB_RED_TBLs.Clear();
            // NPS text is kept as written, most entries with a trailing space and "1", "10" and
            // "12" without, so an exact comparison against RED_NPS sees that space.
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "3/4 ", RED_PSIZE = "005", RED_LEN = 38 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "1", RED_PSIZE = "006", RED_LEN = 51 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "1.1/4 ", RED_PSIZE = "007", RED_LEN = 51 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "1.1/2 ", RED_PSIZE = "008", RED_LEN = 64 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "2 ", RED_PSIZE = "009", RED_LEN = 76 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "2.1/2 ", RED_PSIZE = "010", RED_LEN = 89 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "3 ", RED_PSIZE = "011", RED_LEN = 89 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "3.1/2 ", RED_PSIZE = "012", RED_LEN = 102 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "4 ", RED_PSIZE = "013", RED_LEN = 102 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "5 ", RED_PSIZE = "014", RED_LEN = 127 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "6 ", RED_PSIZE = "015", RED_LEN = 140 });
            // Size codes ascend but skip 016, 018 and the other even codes up to 042, then run 043
            // to 046 without gaps; a code between entries finds no row.
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "8 ", RED_PSIZE = "017", RED_LEN = 152 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "10", RED_PSIZE = "019", RED_LEN = 178 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "12", RED_PSIZE = "021", RED_LEN = 203 });
            // Length never drops as size grows, e.g. code 013 gives 102 and 023 gives 330; from
            // code 035 on every length is 610.
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "14 ", RED_PSIZE = "023", RED_LEN = 330 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "16 ", RED_PSIZE = "025", RED_LEN = 356 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "18 ", RED_PSIZE = "027", RED_LEN = 381 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "20 ", RED_PSIZE = "029", RED_LEN = 508 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "22 ", RED_PSIZE = "031", RED_LEN = 508 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "24 ", RED_PSIZE = "033", RED_LEN = 508 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "26 ", RED_PSIZE = "035", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "28 ", RED_PSIZE = "037", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "30 ", RED_PSIZE = "039", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "32 ", RED_PSIZE = "041", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "34 ", RED_PSIZE = "043", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "36 ", RED_PSIZE = "044", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "38 ", RED_PSIZE = "045", RED_LEN = 610 });
            dB_RED_TBLs.Add(new DB_RED_TBL() { RED_NPS = "40 ", RED_PSIZE = "046", RED_LEN = 610 });
        }
    }
}
