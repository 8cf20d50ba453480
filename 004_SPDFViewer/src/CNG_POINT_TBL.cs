/*
 * Holds one changed point: its ids, node numbers, coordinates, old and new tag and type strings,
 * layout and support notes, and the related CII records. Almost every property is a plain stored
 * value. Two things are computed: the id is derived from CNG_SPDF2 on each read, and the new tags
 * are normalised whenever they are set.
 */
using RalleTro.Tools;
using RalleTro.Extensions;
using SPDFViewer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SPDFViewer
{
    public class CNG_POINT_TBL
    {
        public int CNG_ID { get; set; } = 0;
        /// <summary>
        /// Nothing is stored for this id; each read recomputes it from CNG_SPDF2 with
        /// SPDF.IdDelimiter, so it follows any later change to CNG_SPDF2.
        /// </summary>
        public string CNG_SPDFID { get { return SPDF.GetNameID(CNG_SPDF2, SPDF.IdDelimiter); } }
        public string CNG_SPDF2 { get; set; } = "";
        public int CNG_NODE2 { get; set; } = 0;
        public int CNG_NODE1 { get; set; } = 0;
        public string CNG_NODE_SHOW { get; set; } = "N/A";
        public int CNG_SORT { get; set; }
        public int CNG_MODEL2_FID { get; set; } = 0;
        public double CNG_EAST { get; set; } = 0;
        public double CNG_NORTH { get; set; } = 0;
        public double CNG_EL { get; set; } = 0;
        public string CNG_OLD_TAGs { get; set; } = "";
        private string cNG_NEW_TAGs = "";
        public string CNG_NEW_TAGs { get
            {
                return cNG_NEW_TAGs;
            }
            set { 
                // A value without ":PART-" is kept exactly as given, including its order and any
                // repeats. Otherwise every ";"-separated piece keeps only the text before its
                // first ":PART-", and the pieces are sorted, de-duplicated and joined with "; ".
                if (!value.Contains(":PART-"))
                {
                    cNG_NEW_TAGs = value;
                }
                else {
                    List<string> tags = value.Split2(";").ToList();
                    for (int i = 0; i < tags.Count ; i++)
                    {
                        tags[i] = tags[i].Split2(":PART-")[0];
                    }
                    cNG_NEW_TAGs = String.Join("; ", tags.OrderBy(r => r).Distinct());
                }
            }
        }
        public string CNG_OLD_TYPEs { get; set; } = "";
        public string CNG_NEW_TYPEs { get; set; } = "";
        public string CNG_NOTES_LAYOUT { get; set; } = "";
        public string CNG_NOTES_SUPPORT { get; set; } = "";

        /// <summary>
        /// Only the empty string counts as no change here. A null note would read as changed.
        /// </summary>
        public bool IsLayoutChanged { get { return CNG_NOTES_LAYOUT != "" ; } }
        public bool IsSupportChanged { get { return CNG_NOTES_SUPPORT != ""; } }

        public List<CII_EL_TBL> CNG_CII_EL_TBLs { get; set; }
        public List<CII_RIGID_TBL> CNG_CII_RIGID_TBLs { get; set; }
        public CII_COOR_TBL CNG_CII_COOR_TBL { get; set; }

    }
}
