/*
 * Reads element data from a text file into the element, coordinate, bend and rigid tables, settles
 * the length unit, and rescales those tables to inch and pound when that unit is inch. It also
 * trims the element table to a bounding box: overlapping elements are kept, each touched segment
 * is passed on for its middle elements, and elements that follow a bend are pulled in until
 * nothing changes. A horizontal direction per node is taken from its connected element with the
 * smallest Y component. The methods share the class's table lists, VBoxes, COOR_UNIT_L and
 * EL_PRITERO.UNIT_L.
 */
namespace RalleTro.S_GenM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;

    using RalleTro.Tools;

    using Xbim.Ifc;
    using Xbim.Ifc4.ExternalReferenceResource;
    using Xbim.Ifc4.Interfaces;
    using Xbim.Ifc4.Kernel;
    using Xbim.Ifc4.MeasureResource;
    using Xbim.Ifc4.SharedBldgElements;
    using Xbim.Ifc4.UtilityResource;

    using Point = System.Windows.Point;
    using RalleTro.Extensions;

    using Microsoft.WindowsAPICodePack.Dialogs;

    public partial class SGenM
    {
        /// <summary>
        /// Anything not in the final kept list is removed from both CII_EL_TBLs and VBoxes, matched
        /// by EL_ID.
        /// </summary>
        public void RemoveOutofVBox(VBOX vBox)
        {
            List<int> elelements = GetOverwrappedELIDs(vBox, false);
            List<CII_EL_TBL> vBox_CII_EL_TBLs = CII_EL_TBLs.Where(r => elelements.Contains(r.EL_ID)).ToList();
            // Each reference segment touched by the box is passed, together with the kept list, to
            // AddMiddleELIDsForASegment.
            var refSegnos = vBox_CII_EL_TBLs.Select(r => r.EL_REF_SEGNO).Distinct().ToList();
            foreach (var refSegno in refSegnos)
            {
                AddMiddleELIDsForASegment(refSegno, vBox_CII_EL_TBLs);
            }

            bool isUpdated = false;
            // Each kept bend (EL_BENDAUX > 0) whose next sort number is not kept gets that element
            // from the full table appended. The appended element can itself be a bend, so the pass
            // repeats until none is added. Example: bend at sort 7 with 8 missing adds 8; if 8 is
            // a bend and 9 is missing, the next pass adds 9.
            do
            {
                isUpdated = false;
                var A = (from r1 in vBox_CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                         join r2 in vBox_CII_EL_TBLs on r1.EL_REF_SORT + 1 equals r2.EL_REF_SORT into r1_r2
                         from r2 in r1_r2.DefaultIfEmpty()
                         where r2 == null
                         select new { r1 = r1, r2 = r2 }).ToList();

                foreach (var r1 in A.Select(a => a.r1.EL_REF_SORT).ToList())
                {
                    // When no element has that sort number nothing is added, which lets the loop
                    // end at the last element.
                    var r2 = CII_EL_TBLs.Where(r => r.EL_REF_SORT == (r1 + 1)).FirstOrDefault();

                    if (r2 != null)
                    {
                        vBox_CII_EL_TBLs.Add(r2);
                        isUpdated = true;
                    }
                }
            }
            while (isUpdated == true);

            elelements = vBox_CII_EL_TBLs.Select(x => x.EL_ID).ToList();
            CII_EL_TBLs.RemoveAll(r => !elelements.Contains(r.EL_ID));
            VBoxes.RemoveAll(r => !elelements.Contains(r.EL_ID));
        }

        /// <summary>
        /// With isExtendedVBox the box grows on all six sides by 3000, or 3000 / 25.4 ≈ 118.1 when
        /// the unit is inch; duplicate IDs are dropped either way.
        /// </summary>
        public List<int> GetOverwrappedELIDs(VBOX vBox, bool isExtendedVBox)
        {
            List<int> elelements = new List<int>();
            if (isExtendedVBox)
            {
                double extBuffer = 3000.0;
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    extBuffer = 3000.0 / 25.4;
                }
                VBOX extVbox = new VBOX(vBox.NorthDir, vBox.EAST1 - extBuffer, vBox.EAST2 + extBuffer, vBox.NORTH1 - extBuffer, vBox.NORTH2 + extBuffer, vBox.EL1 - extBuffer, vBox.EL2 + extBuffer);

                elelements = extVbox.GetOverwrappedELIDs(VBoxes, false);
            }
            else
            {
                elelements = vBox.GetOverwrappedELIDs(VBoxes, false);
            }
            elelements = elelements.Distinct().ToList();
            return elelements;
        }

        public void ReadIDF_M(ref bool isError)
        {
            int i_LD = 0;
            int i_ID = 0;
            string n1 = "";
            string n2 = "";
            string n3 = "";

            // n3 starts as "KG" and is later handed to the rigid table fill as its weight unit.
            n3 = "KG";
            bool isCO_ORDS_inInch = false;
            // Sets i_ID, the bore unit (n1), the coordinate unit (n2) and the inch flag.
            SaveTextFileToDB_IDF_M(ref i_ID, ref n1, ref n2, ref n3, ref isCO_ORDS_inInch);
            UNITS_IDF_BORE = n1;
            UNITS_IDF_CO_ORDS = n2;
            // Case and dots are ignored, so "in." and "IN" give inch; any other text, empty
            // included, gives mm.
            if (UNITS_IDF_CO_ORDS.ToUpper().Replace(".", "") == "IN")
            {
                COOR_UNIT_L = Unit_Ls.inch;
            }
            else
            {
                COOR_UNIT_L = Unit_Ls.mm;
            }

            TableFill_IDF_ELEMENTS_M(ref i_ID, n1, n2, ref isError);
            if (isError)
                return;

            if (MyLicense.Company == Companies.VELRIVEX)
            {
                Manuplate_IDF_SGC_PipeExtendedToTEE_M();
            }
            
            TableFill_ELEMENTS_NEWSEGMENTS_M();
            Apply_Support_Mapping_Table_M(n2);
            Process_For_Dummy_Support_Addition_M();
            Elements_Sort();
            TableFill_IDF_ELEMENTS_RIGID_M(n3);


            // An undecided unit takes inch if the file flagged inch coordinates, otherwise the
            // coordinate unit.
            if (EL_PRITERO.UNIT_L == Unit_Ls.TBD)
            {
                if (isCO_ORDS_inInch == true)
                {
                    EL_PRITERO.UNIT_L = Unit_Ls.inch;
                }
                else
                {
                    EL_PRITERO.UNIT_L = COOR_UNIT_L;
                }
            }

            // Conversion runs once, after every table is filled, so all rows are rescaled together
            // and COOR_UNIT_L is set to match.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                TableUpdate_IDF_ToImperial_M();
                COOR_UNIT_L = Unit_Ls.inch;
            }

            TableFill_IDF_CONTINUATIONs();
        }

        /// <summary>
        /// Values are divided in place, so they must still be in mm and kg: 254 mm becomes 10 inch,
        /// 45.36 kg becomes 100 lb.
        /// </summary>
        private void TableUpdate_IDF_ToImperial_M()
        {
            string n1 = "INCH";
            foreach (var r in CII_EL_TBLs)
            {
                r.EL_DX = r.EL_DX / 25.4;
                r.EL_DY = r.EL_DY / 25.4;
                r.EL_DZ = r.EL_DZ / 25.4;
                r.EL_OD = r.EL_OD / 25.4;
                r.EL_UNIT_L = n1;
            }

            foreach (var r in CII_COOR_TBLs)
            {
                r.COOR_X = r.COOR_X / 25.4;
                r.COOR_Y = r.COOR_Y / 25.4;
                r.COOR_Z = r.COOR_Z / 25.4;
                r.COOR_UNIT_L = n1;
            }

            foreach (var r in CII_BEND_TBLs)
            {
                r.BEND_R = r.BEND_R / 25.4;
                r.BEND_UNIT_L = n1;
            }

            foreach (var r in CII_RIGID_TBLs)
            {
                r.RIGI_REF_RBL = r.RIGI_REF_RBL / 25.4;
                r.RIGI_UNIT_L = n1;
                r.RIGI_WGT_SOUR = r.RIGI_WGT_SOUR / 0.4536;
                r.RIGI_UNIT_WEIGHT = "LB";
            }
        }

        /// <summary>
        /// For each node, the connected element with the smallest |EL_REF_VY| is chosen. Above 0.99
        /// it counts as vertical and gets a zero vector; otherwise X and Z are kept and normalized,
        /// e.g. (0.6, 0.8, 0) gives (1, 0, 0). Nodes without an element keep their old COOR_VH.
        /// </summary>
        private void TableUpdate_CII_COOR_TBLs()
        {
            foreach (var r in CII_COOR_TBLs)
            {
                var m = CII_EL_TBLs.Where(r0 => r0.EL_FROM == r.COOR_NODE || r0.EL_TO == r.COOR_NODE).OrderBy(r0 => r0.EL_REF_VY.Abs()).FirstOrDefault();
                if (m != null)
                {
                    if (m.EL_REF_VY.Abs() > 0.99)
                    {
                        r.COOR_VH = new Vector3D(0, 0, 0);
                    }
                    else
                    {
                        var MM_dir = new Vector3D(m.EL_REF_VX, 0, m.EL_REF_VZ);
                        if (MM_dir.Length > 0)
                        {
                            MM_dir.Normalize();
                            r.COOR_VH = MM_dir;
                        }
                        else
                        {
                            r.COOR_VH = new Vector3D(0, 0, 0);
                        }
                    }
                }
            }
        }
    }
}
