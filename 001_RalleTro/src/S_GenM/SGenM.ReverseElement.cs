/*
 * Reverses the direction of one element record in the CII_EL_TBLs collection, and copies element
 * fields from one record onto another. ReverseElement_M finds the first record matching an element
 * ID, or an element ID within a segment. It swaps that record's EL_FROM and EL_TO in place and
 * negates its EL_DX/DY/DZ deltas and EL_REF_VX/VY/VZ components. The one-argument overload passes
 * segment 0, which means match by ID alone. Element_Copy assigns each listed field of eL1 onto
 * eL2.
 */
using RalleTro.Tools;
using System.CodeDom;
using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// A nonzero sEG_ID requires both EL_REF_SEGNO and EL_ID to match, while 0 matches on EL_ID
        /// only. If nothing matches, nothing changes. If several records match, only the first in
        /// collection order is reversed. Running it twice on the same record restores the original
        /// values.
        /// </summary>
        public void ReverseElement_M(int eL_ID, int sEG_ID)
        {
            int tmpFrom = 0;
            int temTo = 0;
            double dx = 0, dy = 0, dz = 0, vx = 0, vy = 0, vz = 0;
            if (sEG_ID != 0)
            {
                var element = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEG_ID && r.EL_ID == eL_ID).FirstOrDefault();
                if (element != null)
                {
                    // Both endpoints are read into locals before either is written. Assigning
                    // EL_FROM directly from EL_TO first would overwrite the old EL_FROM before
                    // EL_TO could take it.
                    tmpFrom = element.EL_TO;
                    temTo = element.EL_FROM;
                    // Each delta flips sign, for example EL_DX 150.0 becomes -150.0. A 0.0 delta
                    // becomes -0.0, which still compares equal to zero.
                    dx = element.EL_DX * (-1);
                    dy = element.EL_DY * (-1);
                    dz = element.EL_DZ * (-1);
                    // The EL_REF_VX/VY/VZ components are negated the same way as the deltas, so
                    // the record's numbers stay consistent with each other after the swap.
                    vx = element.EL_REF_VX * (-1);
                    vy = element.EL_REF_VY * (-1);
                    vz = element.EL_REF_VZ * (-1);

                    //wish is where FROM and TO become swapped
                    element.EL_FROM = tmpFrom;
                    element.EL_TO = temTo;
                    element.EL_DX = dx;
                    element.EL_DY = dy;
                    element.EL_DZ = dz;
                    element.EL_REF_VX = vx;
                    element.EL_REF_VY = vy;
                    element.EL_REF_VZ = vz;
                }
            }
            else
            {
                // These are the same steps as the segment branch. Because only EL_ID is matched, a
                // record with that ID in any segment can be the first one found.
                var element = CII_EL_TBLs.Where(r => r.EL_ID == eL_ID).FirstOrDefault();
                if (element != null)
                {
                    tmpFrom = element.EL_TO;
                    temTo = element.EL_FROM;
                    dx = element.EL_DX * (-1);
                    dy = element.EL_DY * (-1);
                    dz = element.EL_DZ * (-1);
                    vx = element.EL_REF_VX * (-1);
                    vy = element.EL_REF_VY * (-1);
                    vz = element.EL_REF_VZ * (-1);

                    //wish is where FROM and TO become swapped
                    element.EL_FROM = tmpFrom;
                    element.EL_TO = temTo;
                    element.EL_DX = dx;
                    element.EL_DY = dy;
                    element.EL_DZ = dz;
                    element.EL_REF_VX = vx;
                    element.EL_REF_VY = vy;
                    element.EL_REF_VZ = vz;
                }
            }
        }
        /// <summary>
        /// Passing 0 sends the call to the branch that ignores EL_REF_SEGNO.
        /// </summary>
        public void ReverseElement_M(int eL_ID)
        {
            ReverseElement_M(eL_ID, 0);
        }

        /// <summary>
        /// Values are copied field by field, so eL2 keeps its own identity but takes on eL1's data.
        /// eL2 is passed by ref, but only its fields are written and it is never reassigned.
        /// </summary>
        void Element_Copy(CII_EL_TBL eL1, ref CII_EL_TBL eL2)
        {
            // EL_ID is copied too, so afterwards both records share an ID. A later
            // ReverseElement_M by that ID then acts only on whichever record comes first in
            // CII_EL_TBLs.
            eL2.EL_ID = eL1.EL_ID;
            eL2.EL_REF_SEGNO = eL1.EL_REF_SEGNO;
            eL2.EL_REF_SORT = eL1.EL_REF_SORT;
            eL2.EL_REF_FID = eL1.EL_REF_FID;
            eL2.EL_FROM = eL1.EL_FROM;
            eL2.EL_TO = eL1.EL_TO;
            eL2.EL_DX = eL1.EL_DX;
            eL2.EL_DY = eL1.EL_DY;
            eL2.EL_DZ = eL1.EL_DZ;
            eL2.EL_OD = eL1.EL_OD;
            eL2.EL_THK = eL1.EL_THK;
            eL2.EL_INSULTHK = eL1.EL_INSULTHK;
            eL2.EL_CA = eL1.EL_CA;
            eL2.EL_T1 = eL1.EL_T1;
            eL2.EL_T2 = eL1.EL_T2;
            eL2.EL_T3 = eL1.EL_T3;
            eL2.EL_T4 = eL1.EL_T4;
            eL2.EL_T5 = eL1.EL_T5;
            eL2.EL_T6 = eL1.EL_T6;
            eL2.EL_T7 = eL1.EL_T7;
            eL2.EL_T8 = eL1.EL_T8;
            eL2.EL_T9 = eL1.EL_T9;
            eL2.EL_P1 = eL1.EL_P1;
            eL2.EL_P2 = eL1.EL_P2;
            eL2.EL_P3 = eL1.EL_P3;
            eL2.EL_P4 = eL1.EL_P4;
            eL2.EL_P5 = eL1.EL_P5;
            eL2.EL_P6 = eL1.EL_P6;
            eL2.EL_P7 = eL1.EL_P7;
            eL2.EL_P8 = eL1.EL_P8;
            eL2.EL_P9 = eL1.EL_P9;
            eL2.EL_HE1 = eL1.EL_HE1;
            eL2.EL_HE2 = eL1.EL_HE2;
            eL2.EL_HE3 = eL1.EL_HE3;
            eL2.EL_HE4 = eL1.EL_HE4;
            eL2.EL_HE5 = eL1.EL_HE5;
            eL2.EL_HE6 = eL1.EL_HE6;
            eL2.EL_HE7 = eL1.EL_HE7;
            eL2.EL_HE8 = eL1.EL_HE8;
            eL2.EL_HE9 = eL1.EL_HE9;
            eL2.EL_E = eL1.EL_E;
            eL2.EL_PR = eL1.EL_PR;
            eL2.EL_PD = eL1.EL_PD;
            eL2.EL_INSULD = eL1.EL_INSULD;
            eL2.EL_FD = eL1.EL_FD;
            eL2.EL_PMT = eL1.EL_PMT;
            eL2.EL_MMT = eL1.EL_MMT;
            eL2.EL_SW = eL1.EL_SW;
            eL2.EL_HP = eL1.EL_HP;
            eL2.EL_wL = eL1.EL_wL;
            eL2.EL_BENDAUX = eL1.EL_BENDAUX;
            eL2.EL_RBAUX = eL1.EL_RBAUX;
            eL2.EL_EJAUX = eL1.EL_EJAUX;
            eL2.EL_RESAUX = eL1.EL_RESAUX;
            eL2.EL_DISAUX = eL1.EL_DISAUX;
            eL2.EL_FORAUX = eL1.EL_FORAUX;
            eL2.EL_UNIAUX = eL1.EL_UNIAUX;
            eL2.EL_WINAUX = eL1.EL_WINAUX;
            eL2.EL_OFFAUX = eL1.EL_OFFAUX;
            eL2.EL_ALLOWAUX = eL1.EL_ALLOWAUX;
            eL2.EL_INTERSAUX = eL1.EL_INTERSAUX;
            eL2.EL_NNAMEAUX = eL1.EL_NNAMEAUX;
            eL2.EL_REDAUX = eL1.EL_REDAUX;
            eL2.EL_FLGAUX = eL1.EL_FLGAUX;
            eL2.EL_MATCODE = eL1.EL_MATCODE;
            eL2.EL_REF_CLASS = eL1.EL_REF_CLASS;
            eL2.EL_REF_PIPESPEC = eL1.EL_REF_PIPESPEC;
            eL2.EL_REF_PSIZE = eL1.EL_REF_PSIZE;
            eL2.EL_REF_PSCH = eL1.EL_REF_PSCH;
            eL2.EL_REF_LINENO = eL1.EL_REF_LINENO;
            eL2.EL_REF_AREA = eL1.EL_REF_AREA;
            eL2.EL_REF_COMP_NO = eL1.EL_REF_COMP_NO;
            eL2.EL_REF_GASKET = eL1.EL_REF_GASKET;
            eL2.EL_REF_BRAN = eL1.EL_REF_BRAN;
            eL2.EL_REF_RBL = eL1.EL_REF_RBL;
            // The EL_REF_VX/VY/VZ values are copied as they are, not negated, so eL2 keeps eL1's
            // direction.
            eL2.EL_REF_VX = eL1.EL_REF_VX;
            eL2.EL_REF_VY = eL1.EL_REF_VY;
            eL2.EL_REF_VZ = eL1.EL_REF_VZ;
            eL2.EL_REF_AVAIL = eL1.EL_REF_AVAIL;
            eL2.EL_REF_NTL_ID = eL1.EL_REF_NTL_ID;
            eL2.EL_UNIT_L = eL1.EL_UNIT_L;
        }
    }
}
