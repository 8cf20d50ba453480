/*
 * Formats pipe sizes for PCF output and splits segments so that no piece carries more than a given
 * number of support nodes. The split rewrites each over-limit segment row in place as its first
 * piece and appends rows for the rest. It then moves later SEGM_SORT values up so the new rows
 * sort straight after the original. Element rows are re-pointed to whichever piece now holds them.
 */
using RalleTro.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Returns the size as text with four leading spaces and four decimals, in the current
        /// length unit.
        /// </summary>
        private string pCF_NPS_SHOW(string pSIZE, double oD)
        {
            // "-1" means no nominal size was given, so the raw oD value is shown as it is.
            if (pSIZE == "-1")
            {
                return new string(' ', 4) + oD.ToString("0.0000");

            }
            else
            {
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    return new string(' ', 4) + pSIZE.PSize_NPS_INCH().ToString("0.0000");
                }
                else
                {
                    // Non-inch units are taken as millimetres: 25.4 mm per inch.
                    return new string(' ', 4) + (pSIZE.PSize_NPS_INCH() * 25.4).ToString("0.0000");
                }
            }
        }

   

        #region SEGMENT

        public void  Segments_SplitperMaxSupport_C2PCF(int maxSupp)
        {
            int Segm_ID;
            // Iterates a snapshot because rows are added to PCF_SEGM_TBLs inside the loop; the
            // appended rows are not revisited.
            foreach (REF_SEGM_TBL rOW in PCF_SEGM_TBLs.ToList())
            {
                // SEGM_MEMO holds node numbers joined by "-", e.g. "-10-20-30-".
                List<int> pSEGs = rOW.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
                int sRestCount = pSEGs.Where(r => RestNodes.Contains(r)).Count();
                // Read before each row's split so that new IDs continue from the highest ID at
                // that point.
                Segm_ID = PCF_SEGM_TBLs.Max(r => r.SEGM_ID);
                int segm_SORT = 0;
                if (sRestCount > maxSupp)
                {
                    // Even split of the support count: with 7 supports and maxSupp 3, splNo = 3,
                    // and the piece sizes are ceil(7/3) = 3, 3 and then 7 - 6 = 1.
                    int splNo = (Math.Ceiling((double)sRestCount / (double)maxSupp)).ToInt32();
                    List<int> sSPL = new List<int>();
                    for (int i = 0; i < splNo; i++)
                    {
                        if (i < splNo - 1)
                            sSPL.Add(Math.Ceiling((double)sRestCount / (double)splNo).ToInt32());
                        else
                            sSPL.Add(sRestCount - sSPL.Sum());
                    }
                    List<string> sMEMO_Splitted = new List<string>();
                    int counter = 0, counterEACH = 0;
                    string TEXT = "-";
                    foreach (int item in pSEGs)
                    {
                        TEXT += item + "-";
                        if (RestNodes.Contains(item))
                        {
                            counterEACH++;
                            // A piece closes at its support quota. The last quota is never
                            // checked, so every remaining node falls into the final piece.
                            if (counterEACH == sSPL[counter] && counter < sSPL.Count - 1)
                            {
                                sMEMO_Splitted.Add(TEXT);
                                counter++;
                                counterEACH = 0;
                                // The next piece starts with the support node that closed the
                                // previous one, so adjacent pieces share that node.
                                TEXT = "-" + item + "-";
                            }
                        }
                    }
                    sMEMO_Splitted.Add(TEXT);
                    for (int i = 0; i < sMEMO_Splitted.Count; i++)
                    {
                        List<int> _NODEs = sMEMO_Splitted[i].Split2("-").Select(r => r.ToInt32()).ToList();
                        if (i == 0)
                        {
                            segm_SORT = rOW.SEGM_SORT;
                            // Opens a gap of Count - 1 sort slots after the original row for the
                            // new pieces.
                            foreach (var itemS in PCF_SEGM_TBLs.Where(r => r.SEGM_SORT > segm_SORT).ToList())
                            {
                                itemS.SEGM_SORT += (sMEMO_Splitted.Count - 1);
                            }
                            rOW.SEGM_MEMO = sMEMO_Splitted[i];
                            rOW.SEGM_NUMEL = sMEMO_Splitted[i].Split2("-").Length;
                            rOW.SEGM_SNODE = _NODEs.First();
                            rOW.SEGM_ENODE = _NODEs.Last();
                            rOW.SEGM_HEADERTYPE = 0;
                            // Element IDs are recomputed from the new node range, and those
                            // elements take this segment's ID.
                            rOW.Update_ELIDs(PCF_EL_TBLs);
                            foreach (CII_EL_TBL _row in PCF_EL_TBLs.Where(r => rOW.SEGM_ELIDs.Contains(r.EL_ID)))
                            {
                                _row.EL_REF_SEGNO = rOW.SEGM_ID;
                            }
                        }
                        else
                        {
                            // Each extra piece gets the next ID and the next sort slot inside the
                            // gap opened above.
                            Segm_ID++;
                            segm_SORT++;
                            PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                            PCF_SEGM_TBLs.Last().SEGM_ID = Segm_ID;
                            PCF_SEGM_TBLs.Last().SEGM_SORT = segm_SORT;
                            PCF_SEGM_TBLs.Last().SEGM_MEMO = sMEMO_Splitted[i];
                            PCF_SEGM_TBLs.Last().SEGM_NUMEL = sMEMO_Splitted[i].Split2("-").Length;
                            PCF_SEGM_TBLs.Last().SEGM_SNODE = _NODEs.First();
                            PCF_SEGM_TBLs.Last().SEGM_ENODE = _NODEs.Last();
                            PCF_SEGM_TBLs.Last().SEGM_HEADERTYPE = 0;
                            PCF_SEGM_TBLs.Last().Update_ELIDs(PCF_EL_TBLs);
                            foreach (CII_EL_TBL _row in PCF_EL_TBLs.Where(r =>
                            PCF_SEGM_TBLs.Last().SEGM_ELIDs.Contains(r.EL_ID)))
                            {
                                _row.EL_REF_SEGNO = PCF_SEGM_TBLs.Last().SEGM_ID;
                            }
                        }
                    }
                }
            }
            }
        #endregion

    }
}
