/*
 * Copies this generator's tables into a report object and rewrites every node reference in the
 * copies from old to new numbering, using REF_NODEMAPP_TBLs as the lookup from NODE_OLD to
 * NODE_NEW. Each table follows the same pattern: filter and copy the source rows into the report,
 * join the copies against the map, then overwrite their node fields. The restraint and hanger
 * tables are renumbered before derived report data is built from them. When all tables are done,
 * 3D element and support geometry is built from the finished report.
 */
using System;
using System.Linq;

using RalleTro.Tools;
using RalleTro;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Appends to the report's lists without clearing them, and each renumbering query runs
        /// over the whole target list, so rows already in the report before the call are remapped
        /// as well.
        /// </summary>
        public void ConverToSReport(SReport _sReport, bool isFrom3DCAD)
        {
            _sReport.ReportFileFullPath = OutFN;

            // Every element is copied.
            foreach (var _cii_el in CII_EL_TBLs)
            {
                // Each source row gets a fresh report row, and field values are copied into it, so
                // later renumbering changes only the copy.
                _sReport.CII_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL.CopyFieldValues(_cii_el, _sReport.CII_EL_TBLs.Last());
            }

            // Uses inner joins, so an element is renumbered only if both EL_FROM and EL_TO appear
            // in the map. An element with any unmapped end keeps its old numbers. If NODE_OLD
            // occurs twice in the map, the element matches twice and the last pair written wins.
            var el_cii = from _cii in _sReport.CII_EL_TBLs
                         join nmp in REF_NODEMAPP_TBLs on _cii.EL_FROM equals nmp.NODE_OLD
                         join nmp1 in REF_NODEMAPP_TBLs on _cii.EL_TO equals nmp1.NODE_OLD
                         select new { CII_EL = _cii, EL_FROM_NEW = nmp.NODE_NEW, EL_TO_NEW = nmp1.NODE_NEW };

            // ToList evaluates every match before any node field is overwritten.
            foreach (var c in el_cii.ToList())
            {
                c.CII_EL.EL_FROM = c.EL_FROM_NEW;
                c.CII_EL.EL_TO = c.EL_TO_NEW;
            }

            // Bends whose first node is not positive are left out of the report.
            foreach (var _cii_bend in CII_BEND_TBLs.Where(x => x.BEND_NODE1 > 0))
            {
                _sReport.CII_BEND_TBLs.Add(new CII_BEND_TBL());
                CII_BEND_TBL.CopyFieldValues(_cii_bend, _sReport.CII_BEND_TBLs.Last());
            }

            // Uses left joins, so an unmapped bend node becomes 0. For example, BEND_NODE3 = 30
            // with no map row for 30 is written as 0, while mapped nodes take their NODE_NEW.
            var bend_cii = from _cii in _sReport.CII_BEND_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.BEND_NODE1 equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           join nmp1 in REF_NODEMAPP_TBLs on _cii.BEND_NODE2 equals nmp1.NODE_OLD into sss2
                           from nmp1 in sss2.DefaultIfEmpty()
                           join nmp2 in REF_NODEMAPP_TBLs on _cii.BEND_NODE3 equals nmp2.NODE_OLD into sss3
                           from nmp2 in sss3.DefaultIfEmpty()
                           join nmp3 in REF_NODEMAPP_TBLs on _cii.BEND_REF_NODE equals nmp3.NODE_OLD into sss4
                           from nmp3 in sss4.DefaultIfEmpty()
                           select new { CII_BEND = _cii, NODE1 = nmp == null ? 0 : nmp.NODE_NEW, NODE2 = nmp1 == null ? 0 : nmp1.NODE_NEW, NODE3 = nmp2 == null ? 0 : nmp2.NODE_NEW, NODE_REF = nmp3 == null ? 0 : nmp3.NODE_NEW };

            foreach (var c in bend_cii.ToList())
            {
                c.CII_BEND.BEND_NODE1 = c.NODE1;
                c.CII_BEND.BEND_NODE2 = c.NODE2;
                c.CII_BEND.BEND_NODE3 = c.NODE3;
                c.CII_BEND.BEND_REF_NODE = c.NODE_REF;
            }
         

            // Only rows with a positive SIFS_REF_NODE are copied. Any reference node missing from
            // the map becomes 0.
            foreach (var _cii_sifs in CII_SIFS_TBLs.Where(x => x.SIFS_REF_NODE > 0))
            {
                _sReport.CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                CII_SIFS_TBL.CopyFieldValues(_cii_sifs, _sReport.CII_SIFS_TBLs.Last());
            }

            var sifs_cii = from _cii in _sReport.CII_SIFS_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.SIFS_REF_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           select new { CII_SIFS = _cii, NODE = nmp == null ? 0 : nmp.NODE_NEW };

            foreach (var c in sifs_cii.ToList())
            {
                c.CII_SIFS.SIFS_REF_NODE = c.NODE;
            }

            
            // Keeps restraints with a positive node and a connecting node of -1 or more. After
            // remapping, an unmapped connecting node, including -1 unless the map has an entry for
            // -1, becomes 0.
            foreach (var _cii in CII_REST_TBLs.Where(x => x.REST_NODE > 0 && x.REST_CNODE >= -1))
            {
                _sReport.CII_REST_TBLs.Add(new CII_REST_TBL());
                CII_REST_TBL.CopyFieldValues(_cii, _sReport.CII_REST_TBLs.Last());
            }

            var rest_cii = from _cii in _sReport.CII_REST_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.REST_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           join nmp1 in REF_NODEMAPP_TBLs on _cii.REST_CNODE equals nmp1.NODE_OLD into sss2
                           from nmp1 in sss2.DefaultIfEmpty()
                           select new { CII_REST = _cii, NODE = nmp == null ? 0 : nmp.NODE_NEW, CNODE = nmp1 == null ? 0 : nmp1.NODE_NEW };

            foreach (var c in rest_cii.ToList())
            {
                c.CII_REST.REST_NODE = c.NODE;
                c.CII_REST.REST_CNODE = c.CNODE;
            }
            // Runs only after the restraint nodes have been renumbered, so it sees the new
            // numbering.
            _sReport.TableUpgrade_INPUT_RESTRAINTS_CAESARII(false);
            

            // Hangers with a non-positive node are skipped. Unmapped node or connecting node
            // values become 0 in the join below.
            foreach (var _cii in CII_HGRD_TBLs.Where(x => x.HGRD_NODE > 0))
            {
                _sReport.CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                CII_HGRD_TBL.CopyFieldValues(_cii, _sReport.CII_HGRD_TBLs.Last());
            }

            var hgrd_cii = from _cii in _sReport.CII_HGRD_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.HGRD_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           join nmp1 in REF_NODEMAPP_TBLs on _cii.HGRD_CNODE equals nmp1.NODE_OLD into sss2
                           from nmp1 in sss2.DefaultIfEmpty()
                           select new { CII_HGRD = _cii, NODE = nmp == null ? 0 : nmp.NODE_NEW, CNODE = nmp1 == null ? 0 : nmp1.NODE_NEW };

            foreach (var c in hgrd_cii.ToList())
            {
                c.CII_HGRD.HGRD_NODE = c.NODE;
                c.CII_HGRD.HGRD_CNODE = c.CNODE;
            }
            // Builds the report's L_HANGERS_TBLs from the already renumbered hanger rows.
            CII_HGRD_TBL.TableFill_To_L_HANGERS_TBL(_sReport.CII_HGRD_TBLs, _sReport.L_HANGERS_TBLs);

            // Unlike the other tables, coordinates are filtered by the map itself: only rows whose
            // node has a NODE_OLD entry are copied, once per matching map row.
            var coor_cii = from _cii in CII_COOR_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.COOR_NODE equals nmp.NODE_OLD
                           select _cii;

            foreach (var _cii in coor_cii)
            {
                _sReport.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                CII_COOR_TBL.CopyFieldValues(_cii, _sReport.CII_COOR_TBLs.Last());
            }

            // Every copied coordinate row already has a map entry, so the fallback to 0 is not
            // reached for those rows.
            var coor_cli = from _cii in _sReport.CII_COOR_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.COOR_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           select new { CII_COOR = _cii, NODE = nmp == null ? 0 : nmp.NODE_NEW };

            foreach (var c in coor_cli.ToList())
            {
                c.CII_COOR.COOR_NODE = c.NODE;
            }



            // Copies rigid rows with a reference node of 0 or more. Input from 3D CAD forces each
            // copied RIGI_WGT to 1.
            foreach (var _cii in CII_RIGID_TBLs.Where(x => x.RIGI_REF_NODE >= 0))
            {
                _sReport.CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                CII_RIGID_TBL.CopyFieldValues(_cii, _sReport.CII_RIGID_TBLs.Last());
                if(isFrom3DCAD)
                {
                    _sReport.CII_RIGID_TBLs.Last().RIGI_WGT = 1d;
                }
            }
            // An unmapped rigid reference node becomes -1, not the 0 used by the other tables.
            var rigi_cii = from _cii in _sReport.CII_RIGID_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.RIGI_REF_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           select new { CII_RIGID = _cii, NODE = nmp == null ? -1 : nmp.NODE_NEW };

            foreach (var c in rigi_cii.ToList())
            {
                c.CII_RIGID.RIGI_REF_NODE = c.NODE;
            }

            // Notes are copied without filtering. An unmapped REST_NODE becomes 0.
            foreach (var _cii in REST_NOTE_TBLs)
            {
                _sReport.REST_NOTE_TBLs.Add(new REST_NOTE_TBL());
                REST_NOTE_TBL.CopyFieldValues(_cii, _sReport.REST_NOTE_TBLs.Last());
            }

            var note_cii = from _cii in _sReport.REST_NOTE_TBLs
                           join nmp in REF_NODEMAPP_TBLs on _cii.REST_NODE equals nmp.NODE_OLD into sss1
                           from nmp in sss1.DefaultIfEmpty()
                           select new { REST_NOTE = _cii, NODE = nmp == null ? 0 : nmp.NODE_NEW };

            foreach (var c in note_cii.ToList())
            {
                c.REST_NOTE.REST_NODE = c.NODE;
            }


            // Runs last so the 3D elements and supports use the renumbered tables. No SPDF object
            // is passed.
            PlotTools.Create_Elements3D_sReport(_sReport, (SPDF)null, true, false);
            PlotTools.Create_Supports3D_sReport(_sReport, true, false);
        }
    }
}
