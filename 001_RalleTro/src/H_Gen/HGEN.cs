/*
 * Flattens a piping model into a 2D copy: Create2DELs clones the element, bend and coordinate
 * lists into their matching ...2s lists, folds each element's Z offset into its X length, drops
 * bends between nearly collinear elements, then lays the copied nodes out along X by walking
 * outward from the first element in EL_REF_SORT order. The original lists are only read, and all
 * results go into the ...2s lists.
 */
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Media3D;


namespace RalleTro.H_Gen
{
   public class HGen
    {
        public REF_SEGM_TBL REF_SEGM_TBL;
        
        public void Create2DELs()
        {
            foreach (var t in CII_EL_TBLs)
                CII_EL_TBL2s.Add(t.Clone());


            foreach (var t in CII_EL_TBL2s)
            {
                // Y is kept, while X and Z merge into one nonnegative length, so DX -3 and DZ 4
                // give DX 5 and DZ 0.
                if (t.EL_DX < 0 ) 
                    t.EL_DX = t.EL_DX.Abs();

                if (t.EL_DZ.Abs() > 0 )
                {
                    t.EL_DX = (Math.Pow(Math.Pow(t.EL_DX, 2) + Math.Pow(t.EL_DZ, 2), 0.5));
                    t.EL_DZ = 0;
                }

                // The reference vector is the folded offset divided by EL_LEN, not by its own
                // length, so it is unit length only when EL_LEN matches the offsets.
                var L = t.EL_LEN;
                t.EL_REF_VX = t.EL_DX / L;
                t.EL_REF_VY = t.EL_DY / L;
                t.EL_REF_VZ = t.EL_DZ / L;
            }

            foreach (var t in CII_BEND_TBLs)
                CII_BEND_TBL2s.Add(t.Clone());


            var BEND_IDs = new List<int>();

            // Pairs each bend-carrying element with the element starting at its end node; an
            // absolute dot product above 0.99 (about 8 degrees for unit vectors, either direction)
            // marks that bend as redundant.
            var l = (from r1 in CII_EL_TBL2s.Where(r => r.EL_BENDAUX > 0)
                     join r2 in CII_EL_TBL2s on r1.EL_TO equals r2.EL_FROM
                     join r3 in CII_BEND_TBL2s on r1.EL_BENDAUX equals r3.BEND_ID
                     where ((r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY *r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99)
                     select new { r1, r3}).ToList();

            foreach (var t in l)
            {
              t.r1.EL_BENDAUX = 0;
              BEND_IDs.Add(t.r3.BEND_ID);
            }

          
            // Together with the cleared EL_BENDAUX above, this keeps the copied elements and bends
            // consistent.
            CII_BEND_TBL2s.RemoveAll(r => BEND_IDs.Contains(r.BEND_ID));

            //Tacking COOR

            foreach (var t in CII_COOR_TBLs)
            {
                // COOR_FID -1 marks a node as unplaced and is the walk's only placed flag.
                CII_COOR_TBL2s.Add(t.Clone());
                CII_COOR_TBL2s.Last().COOR_FID = -1;
            }

            // The lowest-sorted element's start node seeds the layout at its existing X with Z 0;
            // First throws if a list is empty or that node has no coordinate.
            var EL_TBL2 = CII_EL_TBL2s.OrderBy(x => x.EL_REF_SORT).First();

            var COOR_TBL2 = CII_COOR_TBL2s.First(r => r.COOR_NODE == EL_TBL2.EL_FROM);
            COOR_TBL2.COOR_Z = 0;
            COOR_TBL2.COOR_FID = EL_TBL2.EL_REF_FID;


            if (COOR_TBL2.COOR_VH.Z != 0)
            { }

            
            bool hasChanges;
            // Each pass places one node through the first element, in sort order, with exactly one
            // placed end; nodes not connected to the seed stay at -1.
            do
            {
                hasChanges = false;

                var l3 = (from r1 in CII_EL_TBL2s.OrderBy(r => r.EL_REF_SORT)
                          join r2 in CII_COOR_TBL2s on r1.EL_FROM equals r2.COOR_NODE
                          join r3 in CII_COOR_TBL2s on r1.EL_TO equals r3.COOR_NODE
                          where (r2.COOR_FID != -1 && r3.COOR_FID == -1) || (r2.COOR_FID == -1 && r3.COOR_FID != -1)
                          select new
                          {
                              FID = r1.EL_REF_FID,
                              COOR_TBL_FROM = r2,
                              COOR_TBL_TO = r3,
                              DX = r1.EL_DX,
                          })
                          .FirstOrDefault();


                if (l3 != null)
                {
                    hasChanges = true;

                    if (l3.COOR_TBL_FROM.COOR_FID != -1)
                    {
                        // Forward placement: from X 0 with DX 5, the end node lands at X 5.
                        l3.COOR_TBL_TO.COOR_X = l3.COOR_TBL_FROM.COOR_X + l3.DX;
                        l3.COOR_TBL_TO.COOR_Z = 0;

                        if (l3.COOR_TBL_TO.COOR_VH.Z != 0)
                        { }

                        l3.COOR_TBL_TO.COOR_FID = l3.FID;
                    }
                    else
                    {
                        // Backward placement puts the start node at the end node's X minus DX.
                        l3.COOR_TBL_FROM.COOR_X = l3.COOR_TBL_TO.COOR_X - l3.DX;
                        l3.COOR_TBL_FROM.COOR_Z = 0;

                        if (l3.COOR_TBL_FROM.COOR_VH.Z != 0)
                        { }

                        l3.COOR_TBL_FROM.COOR_FID = l3.FID;
                    }
                }

            } while (hasChanges);

           
            // The placement FIDs were only markers, so each copied node gets its original FID
            // back; ToList fixes the set before any FID changes.
            var l5 = from r1 in CII_COOR_TBL2s
                     join r2 in CII_COOR_TBLs on r1.COOR_NODE equals r2.COOR_NODE
                     where r1.COOR_FID != r2.COOR_FID
                     select new { r1, FID = r2.COOR_FID};

            foreach (var t in l5.ToList())
            {
                t.r1.COOR_FID = t.FID;
            }
        }




        /// <summary>
        /// Each ...2s list is the 2D working copy of the list before it; Create2DELs appends
        /// without clearing, so a second call duplicates rows.
        /// </summary>
        public List<CII_EL_TBL> CII_EL_TBLs = new List<CII_EL_TBL>();
        public List<CII_EL_TBL> CII_EL_TBL2s = new List<CII_EL_TBL>();
        
        public List<CII_BEND_TBL> CII_BEND_TBLs = new List<CII_BEND_TBL>();
        public List<CII_BEND_TBL> CII_BEND_TBL2s = new List<CII_BEND_TBL>();

        public List<CII_RIGID_TBL> CII_RIGID_TBLs = new List<CII_RIGID_TBL>();
        public List<CII_EXPJT_TBL> CII_EXPJT_TBLs = new List<CII_EXPJT_TBL>();
        public List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
        public List<CII_COOR_TBL> CII_COOR_TBL2s = new List<CII_COOR_TBL>();

        public List<CII_SIFS_TBL> CII_SIFS_TBLs = new List<CII_SIFS_TBL>();

        public List<CII_REDU_TBL> CII_REDU_TBLs = new List<CII_REDU_TBL>();
    

        public List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        public List<EL_PRITERO> EL_PRITERO2s = new List<EL_PRITERO>();
    }
}
