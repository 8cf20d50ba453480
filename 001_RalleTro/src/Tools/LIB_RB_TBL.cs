using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleTro.Extensions;


namespace RalleTro.Tools
{
    public static partial class LIB_RB_TBL

    {
        /// <summary>
        /// Shared across the whole application; every reader and writer sees one list instance,
        /// initialized empty.
        /// </summary>
        public static List<DB_RB_TBL> DB_RB_TBLs = new List<DB_RB_TBL>();

        /// <summary>
        /// Replaces the contents of dB_RB_TBLs with the rigid-body catalogue held in
        /// LIB_RB_TBL.csv beside the library's assembly: a header line of DB_RB_TBL field names,
        /// then one comma-separated row per entry. An empty cell leaves the field at its default
        /// (null for RB_REF1..3). A missing file gives an empty list. The catalogue is the same
        /// for every company.
        /// </summary>
        public static void Read(List<DB_RB_TBL> dB_RB_TBLs, Companies company)
        {
            dB_RB_TBLs.Clear();

            var path = Path.Combine(Path.GetDirectoryName(typeof(LIB_RB_TBL).Assembly.Location), "LIB_RB_TBL.csv");
            if (!File.Exists(path)) return;

            var lines = File.ReadAllLines(path).Where(r => r.Trim() != "").ToList();
            if (lines.Count == 0) return;

            var fields = lines[0].Split(',').Select(r => typeof(DB_RB_TBL).GetField(r.Trim())).ToList();
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                var r1 = new DB_RB_TBL();
                for (int i = 0; i < fields.Count && i < cells.Length; i++)
                {
                    var cell = cells[i].Trim();
                    if (fields[i] == null || cell == "") continue;

                    if (fields[i].FieldType == typeof(string)) fields[i].SetValue(r1, cell);
                    else if (fields[i].FieldType == typeof(int)) fields[i].SetValue(r1, cell.ToInt32());
                    else fields[i].SetValue(r1, cell.ToDouble());
                }
                dB_RB_TBLs.Add(r1);
            }
        }

        /// <summary>
        /// Selects the slip-on flange entries for an element's pipe size (psizen, the NPS, as the
        /// size code RB_PSIZE that the rigids' RIGI_REF_PSIZE is joined on) whose flange length
        /// RB_REF2, in the model's length unit (catalogue millimetres scaled to inches for inch
        /// models), fits within length. The catalogue is one for every file, so the element's
        /// reference file (refFid) selects nothing.
        /// </summary>
        public static Func<DB_RB_TBL, bool> EL_INFO(int refFid, double length, double psizen)
        {
            double n_Add = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.03937007874015748 : 1;
            var ofSize = EL_INFO(refFid, psizen);
            return r => ofSize(r) && n_Add * r.RB_REF2.Value <= length;
        }

        /// <summary>
        /// Selects the slip-on flange entries (RB_CONN SO, the flanges the callers add) for an
        /// element's pipe size (RB_PSIZE) that carry a flange length RB_REF2; the caller checks
        /// the fit.
        /// </summary>
        public static Func<DB_RB_TBL, bool> EL_INFO(int refFid, double psizen)
        {
            var pSIZE = psizen.ToString().PSize();
            return r => r.RB_TAG == "FLG" && r.RB_CONN == "SO" && r.RB_PSIZE == pSIZE && r.RB_REF2.HasValue;
        }
    }
}
