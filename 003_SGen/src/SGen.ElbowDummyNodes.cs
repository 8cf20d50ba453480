/*
 * Inserts an extra node ahead of an elbow and removes it again, working on the shared element,
 * coordinate, bend, segment and dummy-record lists of SGen. The insert method splits the element
 * ending at the elbow: one part runs from the new node to the elbow, and one runs from the old
 * start to the new node. It also adds an element from the new node to the node before the elbow,
 * records the pair in REF_DUMMY_TBLs, and writes the new node into segment memo strings and a
 * coordinate row. The delete method uses that dummy record to merge the two parallel parts back,
 * strip the node from the memos and drop its elements and coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;

namespace S_Gen
{


    public partial class SGen
    {


        /// <summary>
        /// Reverses an elbow dummy-node insertion for the given elbow node, using the first elbow
        /// dummy record whose reference node is that elbow; with no such record nothing changes.
        /// </summary>
        private void Add_Dummy_Nodes_Elements_Elbow_Node_AP_Delete(Int32 eLBOW_NODE)
        {
            Int32 eL_ID = 0; string tmpStr = ""; Boolean fromBool = false;
            var refDEl = REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW == true && r.DUM_NODE_REF == eLBOW_NODE).FirstOrDefault();
            if (refDEl != null)
            {
                // Element joining the dummy node and the elbow in either direction; for an
                // insertion made by the method below this is the split element running from the
                // dummy node to the elbow.
                var el1r = CII_EL_TBLs.Where(r => (r.EL_FROM == refDEl.DUM_NODE && r.EL_TO == refDEl.DUM_NODE_REF) ||
                        (r.EL_TO == refDEl.DUM_NODE && r.EL_FROM == refDEl.DUM_NODE_REF)).FirstOrDefault();
                if (el1r != null)
                {
                    // fromBool records which end of that element sits on the dummy node, and later
                    // selects the memo pattern that must be collapsed.
                    if (el1r.EL_FROM == refDEl.DUM_NODE) { fromBool = true; } else { fromBool = false; }
                    // Partner element: same segment number, a different ID, and a direction whose
                    // dot product with the first exceeds 0.99 in magnitude, so parallel and
                    // antiparallel pieces both qualify.
                    var el2r = CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VX * el1r.EL_REF_VX + r.EL_REF_VY * el1r.EL_REF_VY +
                            r.EL_REF_VZ * el1r.EL_REF_VZ) > 0.99
                            && r.EL_ID != el1r.EL_ID && r.EL_REF_SEGNO == el1r.EL_REF_SEGNO);
                    // The partner must meet the dummy node from the opposite end, so the two
                    // pieces run straight through it.
                    if (fromBool) { el2r = el2r.Where(r => r.EL_TO == refDEl.DUM_NODE); }
                    else { el2r = el2r.Where(r => r.EL_FROM == refDEl.DUM_NODE); }                     
                    var el2rs = el2r.FirstOrDefault();
                    if (el2rs != null)
                    {
                        // Merge: the first element takes over the partner's far node and the
                        // deltas add, e.g. 9 + 301 gives back 310 along X.
                        if (fromBool) { el1r.EL_FROM = el2rs.EL_FROM; } else { el1r.EL_TO = el2rs.EL_TO; }
                        el1r.EL_DX += el2rs.EL_DX; el1r.EL_DY += el2rs.EL_DY; el1r.EL_DZ += el2rs.EL_DZ;
                        eL_ID = el2rs.EL_ID;
                    }
                }
                // eL_ID stays 0 unless a partner was found and merged, so the table edits below
                // run only after a successful merge.
                if (eL_ID > 0)
                {
                    CII_EL_TBLs.RemoveAll(r => r.EL_ID == eL_ID);
                    var rg = REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 0 || r.SEGM_HEADERTYPE == 1);
                    // With dummy 110 and elbow 20, memo "-10-110-20-30-" contains "-110-20-",
                    // which becomes "-20-", giving "-10-20-30-".
                    if (fromBool) { tmpStr = "-" + refDEl.DUM_NODE.ToString() + "-" + refDEl.DUM_NODE_REF.ToString() + "-"; }
                    else { tmpStr = "-" + refDEl.DUM_NODE_REF.ToString() + "-" + refDEl.DUM_NODE.ToString() + "-"; }
                    var rg1 = rg.Where(r => r.SEGM_MEMO.Contains(tmpStr)).FirstOrDefault();
                    if (rg1 != null) { rg1.SEGM_MEMO = rg1.SEGM_MEMO.Replace(tmpStr, "-" + refDEl.DUM_NODE_REF.ToString() + "-"); }
                    var rgn = REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 19 && r.SEGM_SNODE == refDEl.DUM_NODE).FirstOrDefault();
                    if (rgn != null)
                    {
                        // For memo "-110-19-25-", Split gives "", "110", "19", "25", "", so the
                        // start node becomes 19 and "-110-" collapses to "-", leaving "-19-25-".
                        string[] Numbers = rgn.SEGM_MEMO.Split('-');
                        rgn.SEGM_SNODE = Convert.ToInt32(Numbers[2]);
                        rgn.SEGM_MEMO = rgn.SEGM_MEMO.Replace("-" + Numbers[1] + "-", "-");
                    }
                    // Removes the leftover element that starts at the dummy node, along with the
                    // dummy node's coordinate row.
                    CII_EL_TBLs.RemoveAll(r => r.EL_FROM == refDEl.DUM_NODE);
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == refDEl.DUM_NODE);
                }
                // Every elbow dummy record for this elbow is removed even when no merge happened,
                // so a later insertion starts clean.
                REF_DUMMY_TBLs.RemoveAll(r => r.DUM_ELBOW == true && r.DUM_NODE_REF == eLBOW_NODE);              
            }         
        }

        /// <summary>
        /// Adds a dummy node before the elbow when a header-19 segment starts at the elbow node
        /// minus one and a bend, an incoming element and a dummy record all refer to the elbow.
        /// </summary>
        private void Add_Dummy_Nodes_Elements_Elbow_Node_AP(Int32 eLBOW_NODE)
        {
            Int32 nODE_MAX = 0; Int32 eL_ID = 0;  Int32 eL_IDMax;    
            Int32 dUM_NODE_REF = 0; Boolean tOWARD = false;
            Double vx = 0; Double vz = 0;
            Double dx = 0; Double dy = 0; Double dz = 0; Double sx = 0; Double sy = 0; Double sz = 0;
            Double pi = 3.1415926535897931; Int32 cII_EL_FROM = 0; Int32 cII_EL_TO = 0;
            Double l = 0; Int32 minComp=0;
            // New elements get component numbers counting down from min(0, smallest existing
            // value), e.g. a minimum of 5 gives -1, -2, and a minimum of -4 gives -5, -6.
            if (CII_EL_TBLs.Where(r=>r.EL_REF_COMP_NO .HasValue ==true ).Count ()>0)
                { minComp = CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue == true).Min(r => r.EL_REF_COMP_NO.Value); }
            Int32 minCompOrg=Math.Min(0,minComp);
          
            List<CII_EL_TBL> CEL = new List<CII_EL_TBL>();
            // l is an extra length added to the bend radius; for these unit sets it is 1/25.4
            // (about 0.0394), otherwise 1.0.
            switch( config_SGen.UNITS_CII.ToUpper ())
            {
                case "ENGLISH":
                case "ENGLISH-C":
                case "SI-KPA-INCH":
                    l = 1 / 25.4; break;
                default:
                    l = 1.0; break;
            }           
            // Highest node number and element ID in use; Max throws on an empty sequence, so the
            // element list must not be empty.
            nODE_MAX = CII_EL_TBLs.Select(r => new { NODE = r.EL_FROM }).Union(CII_EL_TBLs.Select (r=>new { NODE = r.EL_TO })).Max(r=>r.NODE );
            eL_IDMax = CII_EL_TBLs.Max(r => r.EL_ID);
            // All four joins key on SEGM_SNODE + 1 equal to the elbow, so the bend radius and
            // angle, the incoming element ID and its direction come back only when each table has
            // a matching row.
            var qres = REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL == true && r.SEGM_HEADERTYPE == 19 && r.SEGM_SNODE == eLBOW_NODE - 1).Join(
                    CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eLBOW_NODE), r1 => r1.SEGM_SNODE + 1, r2 => r2.BEND_REF_NODE,
                    (r1, r2) => new { r1, r2}).Join(CII_EL_TBLs.Where(r => r.EL_TO == eLBOW_NODE), a => a.r1.SEGM_SNODE + 1,
                    r3 => r3.EL_TO, (a, r3) => new {a,r3}).Join(REF_DUMMY_TBLs.Where(r => r.DUM_NODE_REF == eLBOW_NODE), a => a.a.r1.SEGM_SNODE + 1,
                    r4 => r4.DUM_NODE_REF, (a, r4) => new {
                        bEND_R = a.a.r2.BEND_R,bEND_DEG = a.a.r2.BEND_DEG,
                        eL_ID = a.r3.EL_ID,vx = a.r3.EL_REF_VX,vy = a.r3.EL_REF_VY,vz = a.r3.EL_REF_VZ
                    }).FirstOrDefault();
            if (qres != null)
            {
                eL_ID = 0; dUM_NODE_REF = eLBOW_NODE;
                vx = qres.vx; vz = qres.vz  ; tOWARD = true;eL_ID= qres.eL_ID;
                // Tangent offset (R + l)·tan(θ/2) along the incoming direction. Example: R = 300,
                // θ = 90, l = 1 gives 301·tan 45° = 301, split into its X, Y and Z parts.
                dx = (qres.bEND_R + l) * Math.Tan(qres.bEND_DEG / 2 * pi / 180) * vx;
                dy = (qres.bEND_R + l) * Math.Tan(qres.bEND_DEG / 2 * pi / 180) * qres.vy;
                dz = (qres.bEND_R + l) * Math.Tan(qres.bEND_DEG / 2 * pi / 180) * vz;              
                if (eL_ID > 0)
                {
                    // The new node number is 10 above the highest existing node, and the first new
                    // element takes the next free ID.
                    nODE_MAX += 10;eL_IDMax++;
                    // dud is the plain tangent length R·tan(θ/2) without l, used for the element
                    // toward the node before the elbow.
                    Double dud=qres.bEND_R * Math.Tan(qres.bEND_DEG / 2 * pi / 180);
                    var qel = CII_EL_TBLs.Where(r => r.EL_ID == eL_ID).FirstOrDefault();
                    if (qel != null)
                    {
                        cII_EL_FROM = qel.EL_FROM; cII_EL_TO = nODE_MAX;
                        qel.EL_FROM = nODE_MAX;
                        // The incoming element is reused as the new-node-to-elbow piece with the
                        // tangent delta, and the remainder goes to a new element; e.g. an X delta
                        // of 310 minus 301 leaves 9.
                        sx =qel.EL_DX - dx; sy = qel.EL_DY - dy; sz = qel.EL_DZ - dz; 
                        qel.EL_DX = dx; qel.EL_DY = dy; qel.EL_DZ = dz;                       
                        // A remainder shorter than 1.1·l is replaced by a length-l step along the
                        // element direction, e.g. 301.5 − 301 = 0.5 becomes 1.0 when l is 1.
                        if (MyFunctions .Len (sx,sy,sz)<1.1 *l)
                        {
                            sx = qel.EL_REF_VX * l; sy = qel.EL_REF_VY * l; sz = qel.EL_REF_VZ * l;
                        }
                        // The new piece runs from the incoming element's old start node to the new
                        // node and copies its pipe, class, segment and direction data.
                        CEL.Add(new RalleTro.Tools.CII_EL_TBL());
                        CEL[CEL.Count -1].EL_ID = eL_IDMax;
                        CEL[CEL.Count -1].EL_FROM =cII_EL_FROM;CEL[CEL.Count - 1].EL_TO = cII_EL_TO;
                        CEL[CEL.Count -1].EL_DX = sx; CEL[CEL.Count -1].EL_DY = sy; CEL[CEL.Count  -1].EL_DZ = sz;
                        CEL[CEL.Count - 1].EL_REF_FID = qel.EL_REF_FID; CEL[CEL.Count - 1].EL_MATCODE = qel.EL_MATCODE;
                        CEL[CEL.Count - 1].EL_OD = qel.EL_OD; CEL[CEL.Count - 1].EL_THK = qel.EL_THK;
                        CEL[CEL.Count - 1].EL_REF_CLASS = qel.EL_REF_CLASS;
                        CEL[CEL.Count - 1].EL_REF_PIPESPEC = qel.EL_REF_PIPESPEC;
                        CEL[CEL.Count - 1].EL_REF_PSIZE = qel.EL_REF_PSIZE; CEL[CEL.Count - 1].EL_REF_PSCH = qel.EL_REF_PSCH;
                        CEL[CEL.Count - 1].EL_REF_LINENO = qel.EL_REF_LINENO; CEL[CEL.Count - 1].EL_REF_AREA = qel.EL_REF_AREA;
                        CEL[CEL.Count - 1].EL_REF_BRAN = qel.EL_REF_BRAN;
                        CEL[CEL.Count - 1].EL_REF_SEGNO = qel.EL_REF_SEGNO;
                        CEL[CEL.Count - 1].EL_REF_VX = qel.EL_REF_VX;
                        CEL[CEL.Count - 1].EL_REF_VY = qel.EL_REF_VY; CEL[CEL.Count - 1].EL_REF_VZ = qel.EL_REF_VZ;
                        CEL[CEL.Count - 1].EL_UNIT_L = qel.EL_UNIT_L;
                        minCompOrg--; CEL[CEL.Count - 1].EL_REF_COMP_NO = minCompOrg;
                    }
                    // The element that starts at the node before the elbow supplies the direction
                    // and properties for a new element from the dummy node to that node, of length
                    // dud.
                    var q1 = CII_EL_TBLs.Where(r => r.EL_FROM == dUM_NODE_REF - 1).FirstOrDefault();
                    if (q1 != null)
                    {                        
                        cII_EL_FROM = nODE_MAX; cII_EL_TO = dUM_NODE_REF - 1;
                        eL_IDMax++;
                        CEL.Add(new RalleTro.Tools.CII_EL_TBL());
                        CEL[CEL.Count - 1].EL_ID = eL_IDMax ;
                        CEL[CEL.Count - 1].EL_FROM = cII_EL_FROM; CEL[CEL.Count - 1].EL_TO = cII_EL_TO;
                        CEL[CEL.Count - 1].EL_DX = dud * q1.EL_REF_VX; CEL[CEL.Count - 1].EL_DY = dud * q1.EL_REF_VY; CEL[CEL.Count - 1].EL_DZ = dud * q1.EL_REF_VZ;
                        CEL[CEL.Count - 1].EL_REF_FID = q1.EL_REF_FID; CEL[CEL.Count - 1].EL_MATCODE = q1.EL_MATCODE;
                        CEL[CEL.Count - 1].EL_OD = q1.EL_OD; CEL[CEL.Count - 1].EL_THK = q1.EL_THK;
                        CEL[CEL.Count - 1].EL_REF_CLASS = q1.EL_REF_CLASS;
                        CEL[CEL.Count - 1].EL_REF_PIPESPEC = q1.EL_REF_PIPESPEC;
                        CEL[CEL.Count - 1].EL_REF_PSIZE = q1.EL_REF_PSIZE; CEL[CEL.Count - 1].EL_REF_PSCH = q1.EL_REF_PSCH;
                        CEL[CEL.Count - 1].EL_REF_LINENO = q1.EL_REF_LINENO; CEL[CEL.Count - 1].EL_REF_AREA = q1.EL_REF_AREA;
                        CEL[CEL.Count - 1].EL_REF_BRAN = q1.EL_REF_BRAN;
                        CEL[CEL.Count - 1].EL_REF_VX = q1.EL_REF_VX;
                        CEL[CEL.Count - 1].EL_REF_VY = q1.EL_REF_VY; CEL[CEL.Count - 1].EL_REF_VZ = q1.EL_REF_VZ;
                        CEL[CEL.Count - 1].EL_UNIT_L = q1.EL_UNIT_L;
                        minCompOrg--; CEL[CEL.Count - 1].EL_REF_COMP_NO = minCompOrg;
                    }
                  
                    // This dummy record links the new node to the elbow and is what the delete
                    // method looks up by DUM_NODE_REF.
                    REF_DUMMY_TBLs.Add(new RalleTro.Tools.REF_DUMMY_TBL());
                    REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE_REF = dUM_NODE_REF;
                    REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE = nODE_MAX;
                    REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_ELBOW = true;
                    REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_TOWARD = tOWARD;
                    var qmemdel = REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE == 0 || r.SEGM_HEADERTYPE == 1) 
                        && r.SEGM_MEMO.Contains("-" + dUM_NODE_REF.ToString() + "-")).FirstOrDefault();
                    if (qmemdel != null)
                    {
                        // tOWARD is true here, so the new node goes ahead of the elbow:
                        // "-10-20-30-" with new node 110 and elbow 20 becomes "-10-110-20-30-".
                        if (tOWARD) { qmemdel.SEGM_MEMO = qmemdel.SEGM_MEMO.Replace("-" + dUM_NODE_REF.ToString() + "-",
                        "-" + nODE_MAX.ToString() + "-" + dUM_NODE_REF.ToString() + "-"); }
                        else { qmemdel.SEGM_MEMO = qmemdel.SEGM_MEMO.Replace("-" + dUM_NODE_REF.ToString() + "-", 
                            "-" + dUM_NODE_REF.ToString() + "-" + nODE_MAX.ToString() + "-"); }        
                        // A memo with n nodes framed by dashes splits into n + 2 parts, so Length
                        // − 3 counts the n − 1 elements, e.g. 5 parts give 2.
                        string[] Numbers = qmemdel.SEGM_MEMO.Split('-');
                        qmemdel.SEGM_NUMEL = Numbers.Length - 3;
                    }
                    var q2 = REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19) &&
                        r.SEGM_SNODE == dUM_NODE_REF - 1).FirstOrDefault();
                    if (q2 != null)
                    {
                        // The segment starting at the node before the elbow is re-anchored at the
                        // new node, which is prefixed to its memo; its start vector takes the
                        // incoming X and Z components with Y set to 0.
                        q2.SEGM_MEMO = "-" + nODE_MAX.ToString() + q2.SEGM_MEMO;
                        q2.SEGM_SNODE = nODE_MAX; q2.SEGM_SVX = vx; q2.SEGM_SVY = 0.0; q2.SEGM_SVZ = vz;
                        string[] Numbers = q2.SEGM_MEMO.Split('-');
                        q2.SEGM_NUMEL = Numbers.Length - 3;
                    }
                }
            }
            // The new node's coordinate is the elbow's coordinate minus the split element's delta,
            // e.g. elbow X 1000 and delta 301 give 699; with no insertion no element from nODE_MAX
            // reaches the elbow, so nothing is added.
            var qrescoor = CII_EL_TBLs.Where(r => r.EL_FROM == nODE_MAX && r.EL_TO == eLBOW_NODE).Join(CII_COOR_TBLs.Where (r=>r.COOR_NODE ==eLBOW_NODE ),
                r1=>r1.EL_TO,r2=>r2.COOR_NODE,(r1,r2)=>new {r1.EL_DX ,r1.EL_DY ,r1.EL_DZ ,r2.COOR_X ,r2.COOR_Y ,r2.COOR_Z  }).FirstOrDefault();
            if (qrescoor != null)
            {
                CII_COOR_TBLs.Add(new RalleTro.Tools.CII_COOR_TBL());
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = nODE_MAX;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = qrescoor.COOR_X - qrescoor.EL_DX;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = qrescoor.COOR_Y- qrescoor.EL_DY;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = qrescoor.COOR_Z- qrescoor.EL_DZ;           
            }
            // New elements are appended only at the end, so none of the lookups above can match
            // them.
            for (int i = 0; i < CEL.Count; i++) { CII_EL_TBLs.Add(CEL[i]); }            
        }

        
    }
    }   
