/*
 * Holds the small predicates, key selectors and result builders for queries over source,
 * coordinate, element, category, material and SIF rows, with no fields of their own: each method
 * reads only its arguments. They form chains by type: source rows are paired with a coordinate row
 * on SOUR_NODE, then with a second coordinate row on SOUR_NODE2, then left-matched to material
 * rows on (FID, MATL_ID), and each builder's result is the argument type of the next step. Other
 * sets find nodes touched by exactly three element ends, nearly parallel element pairs, gaps
 * between nearby components, and node ranges with no matching SIF row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen {
    public partial class SGen {
        private sealed partial class agj {
            /// <summary>
            /// True when exactly one of the two rows has equal start and end nodes. Example: second
            /// with nodes 4,4 and third with 4,9 gives true != false, so true; 4,4 and 7,7 gives
            /// false. Lifted nullable == counts two nulls as equal and null against a value as
            /// unequal.
            /// </summary>
            internal bool HasMismatchedNodePairs(d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL>, RalleTro.Tools.SOURCE_TBL> row) {
                RalleTro.Tools.SOURCE_TBL second = row.axl().r2;
                RalleTro.Tools.SOURCE_TBL third = row.r3;
                bool secondSameNodes = second.SOUR_NODE == second.SOUR_NODE2;
                bool thirdSameNodes = third.SOUR_NODE == third.SOUR_NODE2;
                return secondSameNodes != thirdSameNodes;
            }
            /// <summary>
            /// Flattens the nested row into three source rows in order: r1 and r2 from the inner
            /// part reached through axl(), then r3.
            /// </summary>
            internal nx<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL> SelectTriple(d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL>, RalleTro.Tools.SOURCE_TBL> row) {
                return new nx<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL>(row.axl().r1, row.axl().r2, row.r3);
            }
            /// <summary>
            /// C# string == is ordinal and case-sensitive, so "ribw" does not match, and a null
            /// category simply yields false.
            /// </summary>
            internal bool IsRibw(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "RIBW";
            }
            internal bool IsElbw(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "ELBW";
            }
            /// <summary>
            /// Grouping key for source rows; with HasThreeItems and GetGroupKey it picks component
            /// numbers shared by exactly three rows.
            /// </summary>
            internal int GetCompNo(RalleTro.Tools.SOURCE_TBL gr) {
                return gr.SOUR_COMP_NO;
            }
            /// <summary>
            /// Count() walks the grouping; only a count of exactly 3 passes, so groups of 2 or 4
            /// are both dropped.
            /// </summary>
            internal bool HasThreeItems(IGrouping<int, RalleTro.Tools.SOURCE_TBL> gr) {
                return gr.Count() == 3;
            }
            internal int GetGroupKey(IGrouping<int, RalleTro.Tools.SOURCE_TBL> gr) {
                return gr.Key;
            }
            /// <summary>
            /// string.Contains(string) is an ordinal, case-sensitive substring test, so "ETBW"
            /// anywhere in SOUR_CONTENTS matches.
            /// </summary>
            internal bool ContainsEtbw(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CONTENTS.Contains("ETBW");
            }
            /// <summary>
            /// Identity projection over an int sequence.
            /// </summary>
            internal int SelectCompNo(int r1) {
                return r1;
            }
            /// <summary>
            /// Join key compared against the int component number returned by SelectCompNo.
            /// </summary>
            internal int GetSourceCompNo(RalleTro.Tools.SOURCE_TBL r2) {
                return r2.SOUR_COMP_NO;
            }
            /// <summary>
            /// Result selector that keeps only the int side; the matched source row r2 is
            /// discarded, so a number matching several rows appears once per match.
            /// </summary>
            internal int SelectMatchedCompNo(int r1, RalleTro.Tools.SOURCE_TBL r2) {
                return r1;
            }
            /// <summary>
            /// Typed int? so it compares with GetCoordNode's value; a null SOUR_NODE equals no
            /// wrapped coordinate node, so such a row finds no match.
            /// </summary>
            internal int? GetSourceNode(RalleTro.Tools.SOURCE_TBL r1) {
                return r1.SOUR_NODE;
            }
            /// <summary>
            /// Wraps the non-nullable COOR_NODE in int? so both sides of the node comparison share
            /// one type.
            /// </summary>
            internal int? GetCoordNode(RalleTro.Tools.CII_COOR_TBL r2) {
                return new int?(r2.COOR_NODE);
            }
            /// <summary>
            /// First stage of the source-to-coordinate chain: r2 is the coordinate row whose node
            /// equals the source's start node.
            /// </summary>
            internal c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL> PairSourceWithCoord(RalleTro.Tools.SOURCE_TBL r1, RalleTro.Tools.CII_COOR_TBL r2) {
                return new c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL>(r1, r2);
            }
            /// <summary>
            /// Second-stage key: the source's end node, to be compared with GetEndCoordNode.
            /// </summary>
            internal int? GetPairedSecondNode(c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL> row) {
                return row.r1.SOUR_NODE2;
            }
            internal int? GetEndCoordNode(RalleTro.Tools.CII_COOR_TBL r3) {
                return new int?(r3.COOR_NODE);
            }
            /// <summary>
            /// Adds the end-node coordinate row r3 beside the start pair, giving the shape read by
            /// GetSegmentLength and GetSegmentSource.
            /// </summary>
            internal d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> AddEndCoord(c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL> row, RalleTro.Tools.CII_COOR_TBL r3) {
                return new d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>(row, r3);
            }
            /// <summary>
            /// Passes the start coordinate row's X, Y, Z and then the end row's X, Y, Z to
            /// MyFunctions.Dis and returns its result unchanged.
            /// </summary>
            internal double GetSegmentLength(d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> row) {
                return MyFunctions.Dis(row.axl().r2.COOR_X, row.axl().r2.COOR_Y, row.axl().r2.COOR_Z, row.r3.COOR_X, row.r3.COOR_Y, row.r3.COOR_Z);
            }
            internal RalleTro.Tools.SOURCE_TBL GetSegmentSource(d<c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> row) {
                return row.axl().r1;
            }
            /// <summary>
            /// Narrower than IsRfbw: a row with either node null is rejected here, so it cannot
            /// enter the node-keyed coordinate matches.
            /// </summary>
            internal bool IsRfbwWithNodes(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "RFBW" && r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue;
            }
            internal bool IsRfbw(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "RFBW";
            }
            /// <summary>
            /// Only category rows whose IDFC_ISEL flag is set pass.
            /// </summary>
            internal bool IsCategorySelected(RalleTro.Tools.IDF_CATES_TBL r) {
                return r.IDFC_ISEL;
            }
            /// <summary>
            /// Category string on the source side, compared with IDFC_CLASS from GetCategoryClass.
            /// </summary>
            internal string GetSourceCategory(RalleTro.Tools.SOURCE_TBL r1) {
                return r1.SOUR_CATE;
            }
            internal string GetCategoryClass(RalleTro.Tools.IDF_CATES_TBL r2) {
                return r2.IDFC_CLASS;
            }
            /// <summary>
            /// Copies twelve source fields and takes only IDFC_ISRB from the category row; the
            /// result is what GetRowNode, GetRowSecondNode, GetMaterialKey and SelectElementRow
            /// read from later.
            /// </summary>
            internal pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool> SelectSourceWithCategory(RalleTro.Tools.SOURCE_TBL r1, RalleTro.Tools.IDF_CATES_TBL r2) {
                return new pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>(r1.SOUR_COMP_NO, r1.SOUR_NODE, r1.SOUR_NODE2, r1.SOUR_PSIZEN, r1.SOUR_LINENO, r1.SOUR_AREA, r1.SOUR_CATE, r1.SOUR_CATEN, r1.SOUR_FID, r1.SOUR_LN, r1.SOUR_MATL_ID, r1.SOUR_PIPESPEC, r2.IDFC_ISRB);
            }
            /// <summary>
            /// Start-node key for the category-filtered rows, mirroring GetSourceNode but on the
            /// projected type.
            /// </summary>
            internal int? GetRowNode(pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool> r1) {
                return r1.SOUR_NODE;
            }
            internal int? GetRowCoordNode(RalleTro.Tools.CII_COOR_TBL r2) {
                return new int?(r2.COOR_NODE);
            }
            /// <summary>
            /// Start stage of the second coordinate chain; r2 holds the coordinates of SOUR_NODE.
            /// </summary>
            internal c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL> PairRowWithCoord(pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool> r1, RalleTro.Tools.CII_COOR_TBL r2) {
                return new c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>(r1, r2);
            }
            /// <summary>
            /// End-node key, compared with GetRowEndCoordNode to fetch the second coordinate row.
            /// </summary>
            internal int? GetRowSecondNode(c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL> row) {
                return row.r1.SOUR_NODE2;
            }
            internal int? GetRowEndCoordNode(RalleTro.Tools.CII_COOR_TBL r3) {
                return new int?(r3.COOR_NODE);
            }
            /// <summary>
            /// The result carries start coordinates in the inner r2 and end coordinates in r3, the
            /// places SelectElementRow reads them from.
            /// </summary>
            internal d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> AddRowEndCoord(c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL> row, RalleTro.Tools.CII_COOR_TBL r3) {
                return new d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>(row, r3);
            }
            /// <summary>
            /// Two-part key with FID first and material id second; GetRefMaterialKey builds it in
            /// the same order, which is needed for the keys to compare equal.
            /// </summary>
            internal ny<int, int> GetMaterialKey(d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> row) {
                return new ny<int, int>(row.axl().r1.SOUR_FID, row.axl().r1.SOUR_MATL_ID);
            }
            /// <summary>
            /// Reference-side key in (MATL_FID, MATL_ID) order to match GetMaterialKey.
            /// </summary>
            internal ny<int, int> GetRefMaterialKey(RalleTro.Tools.REF_MATL_TBL r4) {
                return new ny<int, int>(r4.MATL_FID, r4.MATL_ID);
            }
            /// <summary>
            /// Keeps the coordinate-bearing row together with every material row that matched its
            /// key; that set may be empty.
            /// </summary>
            internal pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>> GroupWithMaterials(d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL> row, IEnumerable<RalleTro.Tools.REF_MATL_TBL> rs1_Left) {
                return new pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>(row, rs1_Left);
            }
            /// <summary>
            /// DefaultIfEmpty turns an empty match set into one null element, so a row with no
            /// material still yields one output row instead of vanishing.
            /// </summary>
            internal IEnumerable<RalleTro.Tools.REF_MATL_TBL> GetMaterialsOrDefault(pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>> row) {
                return row.rs1_Left.DefaultIfEmpty<RalleTro.Tools.REF_MATL_TBL>();
            }
            /// <summary>
            /// r4 is null when GetMaterialsOrDefault supplied the default, which SelectElementRow
            /// has to handle.
            /// </summary>
            internal ff<pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>, RalleTro.Tools.REF_MATL_TBL> PairWithMaterial(pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>> row, RalleTro.Tools.REF_MATL_TBL r4) {
                return new ff<pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>, RalleTro.Tools.REF_MATL_TBL>(row, r4);
            }
            /// <summary>
            /// Reads SOUR_FID through three levels of nesting down to the projected source row.
            /// </summary>
            internal int GetRowFid(ff<pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>, RalleTro.Tools.REF_MATL_TBL> row) {
                return row.bwe().dnr().axl().r1.SOUR_FID;
            }
            internal int GetRowLn(ff<pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>, RalleTro.Tools.REF_MATL_TBL> row) {
                return row.bwe().dnr().axl().r1.SOUR_LN;
            }
            /// <summary>
            /// Builds the final row from the projected source fields, start coordinates, end
            /// coordinates and material fields. A null r4 gives MATL_ID 0, MATL_MATCODE 0 and
            /// MATL_PSCH null. The source's SOUR_LN and SOUR_MATL_ID are not copied; the material
            /// id comes from r4.
            /// </summary>
            internal pc<int?, int?, double, string, string, string, string, int, int, int, bool, double, double, double, double, double, double, int, int, string> SelectElementRow(ff<pb<d<c<pa<int, int?, int?, double, string, string, string, int, int, int, int, string, bool>, RalleTro.Tools.CII_COOR_TBL>, RalleTro.Tools.CII_COOR_TBL>, IEnumerable<RalleTro.Tools.REF_MATL_TBL>>, RalleTro.Tools.REF_MATL_TBL> row) {
                return new pc<int?, int?, double, string, string, string, string, int, int, int, bool, double, double, double, double, double, double, int, int, string>(row.bwe().dnr().axl().r1.SOUR_NODE, row.bwe().dnr().axl().r1.SOUR_NODE2, row.bwe().dnr().axl().r1.SOUR_PSIZEN, row.bwe().dnr().axl().r1.SOUR_LINENO, row.bwe().dnr().axl().r1.SOUR_AREA, row.bwe().dnr().axl().r1.SOUR_CATE, row.bwe().dnr().axl().r1.SOUR_PIPESPEC, row.bwe().dnr().axl().r1.SOUR_COMP_NO, row.bwe().dnr().axl().r1.SOUR_FID, row.bwe().dnr().axl().r1.SOUR_CATEN, row.bwe().dnr().axl().r1.IDFC_ISRB, row.bwe().dnr().axl().r2.COOR_X, row.bwe().dnr().axl().r2.COOR_Y, row.bwe().dnr().axl().r2.COOR_Z, row.bwe().dnr().r3.COOR_X, row.bwe().dnr().r3.COOR_Y, row.bwe().dnr().r3.COOR_Z, (row.r4 == null) ? 0 : row.r4.MATL_ID, (row.r4 == null) ? 0 : row.r4.MATL_MATCODE, (row.r4 == null) ? null : row.r4.MATL_PSCH);
            }
            internal pd<int> SelectLn(RalleTro.Tools.SOURCE_TBL r) {
                return new pd<int>(r.SOUR_LN);
            }
            /// <summary>
            /// SelectNodePair1 through SelectNodePair4 each build the same (SOUR_NODE, SOUR_NODE2)
            /// pair with nulls kept.
            /// </summary>
            internal pe<int?, int?> SelectNodePair1(RalleTro.Tools.SOURCE_TBL r) {
                return new pe<int?, int?>(r.SOUR_NODE, r.SOUR_NODE2);
            }
            internal pe<int?, int?> SelectNodePair2(RalleTro.Tools.SOURCE_TBL r) {
                return new pe<int?, int?>(r.SOUR_NODE, r.SOUR_NODE2);
            }
            internal pe<int?, int?> SelectNodePair3(RalleTro.Tools.SOURCE_TBL r) {
                return new pe<int?, int?>(r.SOUR_NODE, r.SOUR_NODE2);
            }
            internal pe<int?, int?> SelectNodePair4(RalleTro.Tools.SOURCE_TBL r) {
                return new pe<int?, int?>(r.SOUR_NODE, r.SOUR_NODE2);
            }
            /// <summary>
            /// Each element yields one record per end; SelectFromNode uses EL_FROM and SelectToNode
            /// uses EL_TO. Example: element 10 from node 5 to node 6 gives (fid, 10, 5) and (fid,
            /// 10, 6).
            /// </summary>
            internal pf<int, int, int> SelectFromNode(RalleTro.Tools.CII_EL_TBL r) {
                return new pf<int, int, int>(r.EL_REF_FID, r.EL_ID, r.EL_FROM);
            }
            internal pf<int, int, int> SelectToNode(RalleTro.Tools.CII_EL_TBL r) {
                return new pf<int, int, int>(r.EL_REF_FID, r.EL_ID, r.EL_TO);
            }
            /// <summary>
            /// Returns the node value from the records built by SelectFromNode and SelectToNode, so
            /// grouping on it counts element ends per node.
            /// </summary>
            internal int GetElementNode(pf<int, int, int> gr) {
                return gr.NODE;
            }
            /// <summary>
            /// Exactly three element ends must meet at the node; a node with two or four fails.
            /// </summary>
            internal bool IsThreeWayNode(IGrouping<int, pf<int, int, int>> gr) {
                return gr.Count() == 3;
            }
            internal int GetNodeGroupKey(IGrouping<int, pf<int, int, int>> gr) {
                return gr.Key;
            }
            internal c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> PairElements(RalleTro.Tools.CII_EL_TBL r1, RalleTro.Tools.CII_EL_TBL r2) {
                return new c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>(r1, r2);
            }
            /// <summary>
            /// Requires the lower EL_ID first, so each pair is kept once. The absolute dot product
            /// must exceed 0.99, so opposite directions pass: (1,0,0) with (-1,0,0) gives 1, while
            /// (1,0,0) with (0,1,0) gives 0 and fails. EL_REF_BRAN values must sum to 1, such as 0
            /// and 1.
            /// </summary>
            internal bool IsCollinearBranchPair(c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> row) {
                return row.r1.EL_ID < row.r2.EL_ID && (row.r1.EL_REF_VX * row.r2.EL_REF_VX + row.r1.EL_REF_VY * row.r2.EL_REF_VY + row.r1.EL_REF_VZ * row.r2.EL_REF_VZ).Abs() > 0.99 && row.r1.EL_REF_BRAN + row.r2.EL_REF_BRAN == 1;
            }
            internal pg<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> SelectElementPair(c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> row) {
                return new pg<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>(row.r1, row.r2);
            }
            /// <summary>
            /// Both tests use an ordinal category match plus an exact SOUR_CATEN; IsEubw35 and
            /// IsEubw36 differ only in that number.
            /// </summary>
            internal bool IsEubw35(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 35;
            }
            internal bool IsEubw36(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 36;
            }
            /// <summary>
            /// GetFirstFid and GetSecondFid give the FID keys, so only rows with the same SOUR_FID
            /// are paired.
            /// </summary>
            internal int GetFirstFid(RalleTro.Tools.SOURCE_TBL r1) {
                return r1.SOUR_FID;
            }
            internal int GetSecondFid(RalleTro.Tools.SOURCE_TBL r2) {
                return r2.SOUR_FID;
            }
            internal c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL> PairSources(RalleTro.Tools.SOURCE_TBL r1, RalleTro.Tools.SOURCE_TBL r2) {
                return new c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL>(r1, r2);
            }
            /// <summary>
            /// Keeps pairs whose component numbers rise by 1 or 2. Example: 5 and 7 pass; 7 and 5
            /// fail the ordering test; 5 and 8 differ by 3 and fail.
            /// </summary>
            internal bool IsAdjacentComponent(c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL> row) {
                return Math.Abs(row.r1.SOUR_COMP_NO - row.r2.SOUR_COMP_NO) <= 2 && row.r1.SOUR_COMP_NO < row.r2.SOUR_COMP_NO;
            }
            /// <summary>
            /// The gap runs from r1's end node SOUR_NODE2 to r2's start node SOUR_NODE; every
            /// descriptive field comes from r1.
            /// </summary>
            internal ph<int?, double, int?, string, string, string, string, int, int> SelectGapRow(c<RalleTro.Tools.SOURCE_TBL, RalleTro.Tools.SOURCE_TBL> row) {
                return new ph<int?, double, int?, string, string, string, string, int, int>(row.r1.SOUR_NODE2, row.r1.SOUR_PSIZEN, row.r2.SOUR_NODE, row.r1.SOUR_LINENO, row.r1.SOUR_AREA, row.r1.SOUR_PIPESPEC, row.r1.SOUR_CATE, row.r1.SOUR_FID, row.r1.SOUR_COMP_NO);
            }
            /// <summary>
            /// Start key of the gap, compared with GetGapCoordNode to fetch the coordinates at r1's
            /// end node.
            /// </summary>
            internal int? GetGapStartNode(ph<int?, double, int?, string, string, string, string, int, int> r1) {
                return r1.SOUR_NODE2;
            }
            internal int? GetGapCoordNode(RalleTro.Tools.CII_COOR_TBL r2) {
                return new int?(r2.COOR_NODE);
            }
            internal c<ph<int?, double, int?, string, string, string, string, int, int>, RalleTro.Tools.CII_COOR_TBL> PairGapWithCoord(ph<int?, double, int?, string, string, string, string, int, int> r1, RalleTro.Tools.CII_COOR_TBL r2) {
                return new c<ph<int?, double, int?, string, string, string, string, int, int>, RalleTro.Tools.CII_COOR_TBL>(r1, r2);
            }
            /// <summary>
            /// End key of the gap: the value taken from r2's SOUR_NODE in SelectGapRow.
            /// </summary>
            internal int? GetGapEndNode(c<ph<int?, double, int?, string, string, string, string, int, int>, RalleTro.Tools.CII_COOR_TBL> row) {
                return row.r1.NODE_B;
            }
            internal int? GetGapEndCoordNode(RalleTro.Tools.CII_COOR_TBL r3) {
                return new int?(r3.COOR_NODE);
            }
            /// <summary>
            /// Takes size, unit and reference size only from the start coordinate row r2; the end
            /// row r3 supplies just its X, Y, Z.
            /// </summary>
            internal pi<double, int?, int?, string, string, string, string, int, int, double, double, double, double, string, double, double, double> SelectGapWithCoords(c<ph<int?, double, int?, string, string, string, string, int, int>, RalleTro.Tools.CII_COOR_TBL> row, RalleTro.Tools.CII_COOR_TBL r3) {
                return new pi<double, int?, int?, string, string, string, string, int, int, double, double, double, double, string, double, double, double>(row.r1.SOUR_PSIZEN, row.r1.SOUR_NODE2, row.r1.NODE_B, row.r1.SOUR_LINENO, row.r1.SOUR_AREA, row.r1.SOUR_PIPESPEC, row.r1.SOUR_CATE, row.r1.SOUR_FID, row.r1.SOUR_COMP_NO, row.r2.COOR_X, row.r2.COOR_Y, row.r2.COOR_Z, row.r2.COOR_REF_PSIZEN, row.r2.COOR_UNIT_L, r3.COOR_X, r3.COOR_Y, r3.COOR_Z);
            }
            /// <summary>
            /// Three categories are accepted, each by an ordinal, case-sensitive match.
            /// </summary>
            internal bool IsTeeOrRfbw(RalleTro.Tools.SOURCE_TBL r) {
                return r.SOUR_CATE == "TESO" || r.SOUR_CATE == "TERF" || r.SOUR_CATE == "RFBW";
            }
            /// <summary>
            /// Groups rows by category, component number and start node together; rows differing in
            /// any one form separate groups.
            /// </summary>
            internal pj<string, int, int?> GetCategoryNodeKey(RalleTro.Tools.SOURCE_TBL r1) {
                return new pj<string, int, int?>(r1.SOUR_CATE, r1.SOUR_COMP_NO, r1.SOUR_NODE);
            }
            /// <summary>
            /// GroupBy never yields an empty group, so Min and Max always have values. Example:
            /// sizes 4, 6, 6 give MIN 4 and MAX 6.
            /// </summary>
            internal pk<string, int, int?, double, double> SelectSizeRange(IGrouping<pj<string, int, int?>, RalleTro.Tools.SOURCE_TBL> g) {
                return new pk<string, int, int?, double, double>(g.Key.SOUR_CATE, g.Key.SOUR_COMP_NO, g.Key.SOUR_NODE, g.Min((RalleTro.Tools.SOURCE_TBL r) => r.SOUR_PSIZEN), g.Max((RalleTro.Tools.SOURCE_TBL r) => r.SOUR_PSIZEN));
            }
            /// <summary>
            /// Accepts SIF rows with type code 1 or 2; IsWeldingTeeSif accepts only 2.
            /// </summary>
            internal bool IsTeeSif(RalleTro.Tools.CII_SIFS_TBL r) {
                return r.SIFS_REF_TYPECODE == 2 || r.SIFS_REF_TYPECODE == 1;
            }
            /// <summary>
            /// Node key of the size range, compared with GetSifNode.
            /// </summary>
            internal int? GetRangeNode(pk<string, int, int?, double, double> r1) {
                return r1.SOUR_NODE;
            }
            internal int? GetSifNode(RalleTro.Tools.CII_SIFS_TBL r2) {
                return new int?(r2.SIFS_REF_NODE);
            }
            /// <summary>
            /// Keeps each range with all SIF rows at its node; the set can be empty.
            /// </summary>
            internal dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>> GroupRangeWithSifs(pk<string, int, int?, double, double> r1, IEnumerable<RalleTro.Tools.CII_SIFS_TBL> rs2D) {
                return new dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>(r1, rs2D);
            }
            /// <summary>
            /// DefaultIfEmpty yields one null SIF for a range without matches; HasNoSif later keeps
            /// exactly those.
            /// </summary>
            internal IEnumerable<RalleTro.Tools.CII_SIFS_TBL> GetSifsOrDefault(dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>> row) {
                return row.rs2D.DefaultIfEmpty<RalleTro.Tools.CII_SIFS_TBL>();
            }
            internal au<dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>, RalleTro.Tools.CII_SIFS_TBL> PairRangeWithSif(dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>> row, RalleTro.Tools.CII_SIFS_TBL r2) {
                return new au<dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>, RalleTro.Tools.CII_SIFS_TBL>(row, r2);
            }
            /// <summary>
            /// Turns the grouped left match into an anti-match: only rows where DefaultIfEmpty
            /// produced null survive.
            /// </summary>
            internal bool HasNoSif(au<dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>, RalleTro.Tools.CII_SIFS_TBL> row) {
                return row.r2 == null;
            }
            /// <summary>
            /// Output order is minimum size, node, category, component number, then maximum size,
            /// unlike the range's own field order.
            /// </summary>
            internal pl<double, int?, string, int, double> SelectMissingSif(au<dn<pk<string, int, int?, double, double>, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>, RalleTro.Tools.CII_SIFS_TBL> row) {
                pk<string, int, int?, double, double> range = row.beu().r1;
                return new pl<double, int?, string, int, double>(range.MIN_PSIZEN, range.SOUR_NODE, range.SOUR_CATE, range.SOUR_COMP_NO, range.MAX_PSIZEN);
            }
            /// <summary>
            /// Builds the same pair shape as PairElements, so the result fits AddStubElement.
            /// </summary>
            internal c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> PairStraightElements(RalleTro.Tools.CII_EL_TBL r1, RalleTro.Tools.CII_EL_TBL r2) {
                return new c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>(r1, r2);
            }
            internal d<c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>, RalleTro.Tools.CII_EL_TBL> AddStubElement(c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL> row, RalleTro.Tools.CII_EL_TBL r3) {
                return new d<c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>, RalleTro.Tools.CII_EL_TBL>(row, r3);
            }
            /// <summary>
            /// r1 and r2 have ascending ids and equal OD, with |dot| above 0.99; r3 is a third
            /// element with OD no larger and |dot| with r2 below 0.9. Example: r1 and r2 along
            /// (1,0,0), r3 along (0,0,1): dots 1 and 0, so it passes.
            /// </summary>
            internal bool IsStubIn(d<c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>, RalleTro.Tools.CII_EL_TBL> row) {
                RalleTro.Tools.CII_EL_TBL r = row.axl().r1;
                RalleTro.Tools.CII_EL_TBL r2 = row.axl().r2;
                RalleTro.Tools.CII_EL_TBL r3 = row.r3;
                return r.EL_ID < r2.EL_ID && r.EL_ID != r3.EL_ID && r2.EL_ID != r3.EL_ID && r.EL_OD == r2.EL_OD && r3.EL_OD <= r.EL_OD && (r.EL_REF_VX * r2.EL_REF_VX + r.EL_REF_VY * r2.EL_REF_VY + r.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99 && (r3.EL_REF_VX * r2.EL_REF_VX + r3.EL_REF_VY * r2.EL_REF_VY + r3.EL_REF_VZ * r2.EL_REF_VZ).Abs() < 0.9;
            }
            /// <summary>
            /// GetStubOd and GetStubElement both read only the third element r3.
            /// </summary>
            internal double GetStubOd(d<c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>, RalleTro.Tools.CII_EL_TBL> row) {
                return row.r3.EL_OD;
            }
            internal RalleTro.Tools.CII_EL_TBL GetStubElement(d<c<RalleTro.Tools.CII_EL_TBL, RalleTro.Tools.CII_EL_TBL>, RalleTro.Tools.CII_EL_TBL> row) {
                return row.r3;
            }
            /// <summary>
            /// Lifted == means a row with both nodes null also passes the node test.
            /// </summary>
            internal bool IsSingleNodeTesi(RalleTro.Tools.SOURCE_TBL r) {
                return (r.SOUR_CATE == "TESI") && (r.SOUR_CATEN == 46) && r.SOUR_NODE == r.SOUR_NODE2;
            }
            internal bool IsWeldingTeeSif(RalleTro.Tools.CII_SIFS_TBL r) {
                return r.SIFS_REF_TYPECODE == 2;
            }
            /// <summary>
            /// Start-node key compared with GetSifRefNode's wrapped SIFS_REF_NODE.
            /// </summary>
            internal int? GetSourceNodeForSif(RalleTro.Tools.SOURCE_TBL r1) {
                return r1.SOUR_NODE;
            }
            internal int? GetSifRefNode(RalleTro.Tools.CII_SIFS_TBL r2) {
                return new int?(r2.SIFS_REF_NODE);
            }
            internal dn<RalleTro.Tools.SOURCE_TBL, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>> GroupSourceWithSifs(RalleTro.Tools.SOURCE_TBL r1, IEnumerable<RalleTro.Tools.CII_SIFS_TBL> rs2D) {
                return new dn<RalleTro.Tools.SOURCE_TBL, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>>(r1, rs2D);
            }
            /// <summary>
            /// A source with no SIF at its node yields a single null entry, so it still appears
            /// once.
            /// </summary>
            internal IEnumerable<RalleTro.Tools.CII_SIFS_TBL> GetSourceSifsOrDefault(dn<RalleTro.Tools.SOURCE_TBL, IEnumerable<RalleTro.Tools.CII_SIFS_TBL>> row) {
                return row.rs2D.DefaultIfEmpty<RalleTro.Tools.CII_SIFS_TBL>();
            }
        }
    }
}
