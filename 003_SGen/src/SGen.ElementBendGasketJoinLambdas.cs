/*
 * Small predicates, join-key selectors and row projections over element, bend, coordinate, SIF,
 * source-line and material rows, each shaped like a delegate handed to a LINQ Where, Join,
 * GroupJoin, GroupBy or SelectMany step. The methods fall into chains that only make sense
 * together: a key selector pair for each side of a join, a result selector that combines the
 * matched rows, then further key selectors that read the combined value for the next join. Nothing
 * here holds state; every method reads only its arguments, so results depend on nothing but the
 * rows given. Comparisons are exact for strings and integers, while vector tests use fixed
 * tolerances such as 0.001 and 0.99.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using System.Windows;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class SGen
    {
        private sealed partial class agj
        {
            /// <summary>
            /// Combines a grouped source row with one SIF row, or with null when that row's group
            /// was empty, so uld can pick out the unmatched ones.
            /// </summary>
            internal au<dn<SOURCE_TBL, IEnumerable<CII_SIFS_TBL>>, CII_SIFS_TBL>
                ulc(dn<SOURCE_TBL, IEnumerable<CII_SIFS_TBL>> a,
                    CII_SIFS_TBL r2) => new au<dn<SOURCE_TBL, IEnumerable<CII_SIFS_TBL>>, CII_SIFS_TBL>(a, r2);

            /// <summary>
            /// True only for the left-join rows where no SIF row matched, which is the null second
            /// slot stored by ulc.
            /// </summary>
            internal bool
                uld(au<dn<SOURCE_TBL, IEnumerable<CII_SIFS_TBL>>, CII_SIFS_TBL>
                    a) => a.r2 == null;

            /// <summary>
            /// Reads the source row through beu() and builds a three-part key of node, category and
            /// component number; SOUR_NODE is carried as int? in the result.
            /// </summary>
            internal pm<int?, string, int>
                ule(au<dn<SOURCE_TBL, IEnumerable<CII_SIFS_TBL>>, CII_SIFS_TBL>
                    a) => new pm<int?, string, int>(a.beu().r1.SOUR_NODE, a.beu().r1.SOUR_CATE,
                        a.beu().r1.SOUR_COMP_NO);

            /// <summary>
            /// Exact equality with 0.0, so a branch OD of 0.0001 does not count as zero.
            /// </summary>
            internal bool ulf(CII_SIFS_TBL r) => r.SIFS_BR_OD == 0.0;
            internal double ulg(CII_EL_TBL r) => r.EL_OD;

            /// <summary>
            /// Element length is MyFunctions.Len of the three delta components, not a stored
            /// column.
            /// </summary>
            internal double ulh(CII_EL_TBL r) =>
                MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ);

            internal double uli(CII_EL_TBL r) => r.EL_OD;

            /// <summary>
            /// Matches a reference class beginning with "EL" or "PB", or exactly "EUBW"; uln
            /// applies the same test.
            /// </summary>
            internal bool ulj(CII_EL_TBL r) => r.EL_REF_CLASS.StartsWith("EL") ||
                                               r.EL_REF_CLASS.StartsWith("PB") ||
                                               r.EL_REF_CLASS == "EUBW";

            /// <summary>
            /// First bend join: the bend's reference node is matched to an element's EL_TO node,
            /// that is, the element entering the bend node.
            /// </summary>
            internal int ulk(CII_BEND_TBL r1) => r1.BEND_REF_NODE;
            internal int ull(CII_EL_TBL r2) => r2.EL_TO;

            internal c<CII_BEND_TBL, CII_EL_TBL> ulm(CII_BEND_TBL r1, CII_EL_TBL r2) =>
                new c<CII_BEND_TBL, CII_EL_TBL>(r1, r2);

            internal bool uln(CII_EL_TBL r) => r.EL_REF_CLASS.StartsWith("EL") ||
                                               r.EL_REF_CLASS.StartsWith("PB") ||
                                               r.EL_REF_CLASS == "EUBW";

            /// <summary>
            /// Second bend join: the same bend reference node is matched to another element's
            /// EL_FROM node, the element leaving it.
            /// </summary>
            internal int ulo(c<CII_BEND_TBL, CII_EL_TBL> a) => a.r1.BEND_REF_NODE;
            internal int ulp(CII_EL_TBL r3) => r3.EL_FROM;

            /// <summary>
            /// Collects the bend id, its reference node, the FROM node of the element that ends at
            /// the bend and the TO node of the element that starts there, giving the three nodes
            /// needed for the coordinate joins that follow.
            /// </summary>
            internal pn<int, int, int, int> ulq(c<CII_BEND_TBL, CII_EL_TBL> a, CII_EL_TBL r3) =>
                new pn<int, int, int, int>(a.r1.BEND_ID, a.r1.BEND_REF_NODE, a.r2.EL_FROM, r3.EL_TO);

            /// <summary>
            /// The next three joins look up a coordinate row for NODE0, NODE1 and NODE2 in turn,
            /// each keyed on COOR_NODE; a node without a coordinate row drops the whole bend from
            /// an inner join.
            /// </summary>
            internal int ulr(pn<int, int, int, int> r1) => r1.NODE0;
            internal int uls(CII_COOR_TBL r2) => r2.COOR_NODE;

            internal c<pn<int, int, int, int>, CII_COOR_TBL> ult(pn<int, int, int, int> r1, CII_COOR_TBL r2) =>
                new c<pn<int, int, int, int>, CII_COOR_TBL>(r1, r2);

            internal int ulu(c<pn<int, int, int, int>, CII_COOR_TBL> a) => a.r1.NODE1;
            internal int ulv(CII_COOR_TBL r3) => r3.COOR_NODE;

            internal d<c<pn<int, int, int, int>, CII_COOR_TBL>, CII_COOR_TBL> ulw(
                c<pn<int, int, int, int>, CII_COOR_TBL> a, CII_COOR_TBL r3) =>
                new d<c<pn<int, int, int, int>, CII_COOR_TBL>, CII_COOR_TBL>(a, r3);

            /// <summary>
            /// The third node key is read through axl() on the value built by ulw.
            /// </summary>
            internal int ulx(d<c<pn<int, int, int, int>, CII_COOR_TBL>, CII_COOR_TBL> a) => a.axl().r1.NODE2;
            internal int uly(CII_COOR_TBL r4) => r4.COOR_NODE;

            /// <summary>
            /// Flattens the bend id, the pipe size of the first looked-up coordinate row, and the
            /// X, Y, Z of all three coordinate rows in join order into one eleven-field result.
            /// </summary>
            internal
                po<int, double, double, double, double, double, double, double, double, double, double>
                ulz(d<c<pn<int, int, int, int>, CII_COOR_TBL>, CII_COOR_TBL> a, CII_COOR_TBL r4) =>
                new
                    po<int, double, double, double, double, double, double, double, double, double, double>(
                        a.axl().r1.BEND_ID, a.axl().r2.COOR_REF_PSIZEN, a.axl().r2.COOR_X, a.axl().r2.COOR_Y,
                        a.axl().r2.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z, r4.COOR_X, r4.COOR_Y, r4.COOR_Z);

            /// <summary>
            /// Bends whose elements carry the "BEFL" class follow a shorter chain: bend to element
            /// on the reference node, then one coordinate lookup for that node's pipe size.
            /// </summary>
            internal bool uma(CII_EL_TBL r) => r.EL_REF_CLASS == "BEFL";
            internal int umb(CII_BEND_TBL r1) => r1.BEND_REF_NODE;
            internal int umc(CII_EL_TBL r2) => r2.EL_TO;

            internal c<CII_BEND_TBL, CII_EL_TBL> umd(CII_BEND_TBL r1, CII_EL_TBL r2) =>
                new c<CII_BEND_TBL, CII_EL_TBL>(r1, r2);

            internal int ume(c<CII_BEND_TBL, CII_EL_TBL> a) => a.r1.BEND_REF_NODE;
            internal int umf(CII_COOR_TBL r3) => r3.COOR_NODE;

            /// <summary>
            /// Keeps only bend id, reference node and the coordinate row's COOR_REF_PSIZEN; no
            /// positions are carried.
            /// </summary>
            internal pp<int, int, double> umg(c<CII_BEND_TBL, CII_EL_TBL> a, CII_COOR_TBL r3) =>
                new pp<int, int, double>(a.r1.BEND_ID, a.r1.BEND_REF_NODE, r3.COOR_REF_PSIZEN);

            /// <summary>
            /// Source and material rows are joined on the pair (file id, material id), so equal
            /// material ids in different files do not match; umj keeps only the description.
            /// </summary>
            internal mh<int, int> umh(SOURCE_TBL r1) => new mh<int, int>(r1.SOUR_FID, r1.SOUR_MATL_ID);
            internal mh<int, int> umi(REF_MATL_TBL r2) => new mh<int, int>(r2.MATL_FID, r2.MATL_ID);
            internal pq<string> umj(SOURCE_TBL r1, REF_MATL_TBL r2) => new pq<string>(r2.MATL_DESC);

            /// <summary>
            /// Gasket elements with EL_REF_GASKET equal to 0; umr repeats the same test.
            /// </summary>
            internal bool umk(CII_EL_TBL r) => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0;

            internal c<CII_EL_TBL, CII_EL_TBL> umm(CII_EL_TBL r1, CII_EL_TBL r2) =>
                new c<CII_EL_TBL, CII_EL_TBL>(r1, r2);

            /// <summary>
            /// Two elements touch when any endpoint of one equals any endpoint of the other; a row
            /// paired with itself also passes since its FROM equals its own FROM.
            /// </summary>
            internal bool umn(c<CII_EL_TBL, CII_EL_TBL> a) => a.r1.EL_FROM == a.r2.EL_FROM ||
                                                              a.r1.EL_FROM == a.r2.EL_TO ||
                                                              a.r1.EL_TO == a.r2.EL_FROM ||
                                                              a.r1.EL_TO == a.r2.EL_TO;

            /// <summary>
            /// umo and ump give the two element ids of a touching pair.
            /// </summary>
            internal int umo(c<CII_EL_TBL, CII_EL_TBL> a) => a.r1.EL_ID;
            internal int ump(c<CII_EL_TBL, CII_EL_TBL> a) => a.r2.EL_ID;

            /// <summary>
            /// Copies id, both end nodes and the three deltas of each element in the pair, first
            /// element then second.
            /// </summary>
            internal pr<int, int, int, double, double, double, int, int, int, double, double, double>
                umq(c<CII_EL_TBL, CII_EL_TBL> a) =>
                new
                    pr<int, int, int, double, double, double, int, int, int, double, double, double>(a.r1.EL_ID,
                        a.r1.EL_FROM, a.r1.EL_TO, a.r1.EL_DX, a.r1.EL_DY, a.r1.EL_DZ, a.r2.EL_ID, a.r2.EL_FROM,
                        a.r2.EL_TO, a.r2.EL_DX, a.r2.EL_DY, a.r2.EL_DZ);

            internal bool umr(CII_EL_TBL r) => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0;

            internal c<CII_EL_TBL, CII_EL_TBL> umt(CII_EL_TBL r1, CII_EL_TBL r2) =>
                new c<CII_EL_TBL, CII_EL_TBL>(r1, r2);

            /// <summary>
            /// Same shared-endpoint test as umn, used with the umt pairs.
            /// </summary>
            internal bool umu(c<CII_EL_TBL, CII_EL_TBL> a) => a.r1.EL_FROM == a.r2.EL_FROM ||
                                                              a.r1.EL_FROM == a.r2.EL_TO ||
                                                              a.r1.EL_TO == a.r2.EL_FROM ||
                                                              a.r1.EL_TO == a.r2.EL_TO;

            internal
                ps<int, int, int, double, double, double, int, int, int, double, double, double>
                umv(c<CII_EL_TBL, CII_EL_TBL> a) =>
                new
                    ps<int, int, int, double, double, double, int, int, int, double, double, double>(a.r1.EL_ID,
                        a.r1.EL_FROM, a.r1.EL_TO, a.r1.EL_DX, a.r1.EL_DY, a.r1.EL_DZ, a.r2.EL_ID, a.r2.EL_FROM,
                        a.r2.EL_TO, a.r2.EL_DX, a.r2.EL_DY, a.r2.EL_DZ);

            /// <summary>
            /// Unlike umk, this accepts every gasket element regardless of EL_REF_GASKET.
            /// </summary>
            internal bool umw(CII_EL_TBL r) => r.EL_REF_CLASS == "GASK";
            /// <summary>
            /// Keeps elements whose Len is positive, so zero-length elements are dropped.
            /// </summary>
            internal bool umx(CII_EL_TBL r) => MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ) > 0.0;

            /// <summary>
            /// True when the element runs with some X or Z component while its reference vector has
            /// X and Z both under 0.001 in magnitude; for example DX=100, DZ=0, VX=0.0005, VZ=0
            /// passes, while VX=0.002 fails.
            /// </summary>
            internal bool umy(CII_EL_TBL r) => (Math.Abs(r.EL_DX) > 0.0 || Math.Abs(r.EL_DZ) > 0.0) &&
                                               Math.Abs(r.EL_REF_VX) < 0.001 && Math.Abs(r.EL_REF_VZ) < 0.001;

            internal pt<double> umz(CII_EL_TBL r) => new pt<double>(r.EL_OD);
            internal pu<double> una(CII_SIFS_TBL r) => new pu<double>(r.SIFS_BR_OD);
            /// <summary>
            /// EL_REF_BRAN equal to 1 marks the rows kept; unq applies the same test.
            /// </summary>
            internal bool unb(CII_EL_TBL r) => r.EL_REF_BRAN == 1;

            /// <summary>
            /// SIF rows are matched to elements on (branch element id, SIF node) against (element
            /// id, element TO node), so the branch element must end at the SIF node; une then keeps
            /// just the element.
            /// </summary>
            internal pv<int, int> unc(CII_SIFS_TBL r1) => new pv<int, int>(r1.SIFS_BR_ELID, r1.SIFS_REF_NODE);
            internal pv<int, int> und(CII_EL_TBL r2) => new pv<int, int>(r2.EL_ID, r2.EL_TO);
            internal CII_EL_TBL une(CII_SIFS_TBL r1, CII_EL_TBL r2) => r2;
            internal int unf(CII_SIFS_TBL r) => r.SIFS_REF_NODE;
            /// <summary>
            /// Groups SIF rows by node and keeps nodes that carry more than one SIF row; unh
            /// returns just that node.
            /// </summary>
            internal bool ung(IGrouping<int, CII_SIFS_TBL> g) => Enumerable.Count(g) > 1;
            internal ev<int> unh(IGrouping<int, CII_SIFS_TBL> g) => new ev<int>(g.Key);
            internal double uni(CII_SIFS_TBL r) => r.SIFS_BR_OD;
            internal double unj(CII_SIFS_TBL r) => r.SIFS_BR_OD;
            internal int unk(CII_SIFS_TBL r) => r.SIFS_ID;
            internal string unl(SOURCE_TBL r) => r.SOUR_CATE;
            internal int unm(CII_EL_TBL r) => r.EL_ID;
            internal int unn(REF_REST_TBL r) => r.REST_NODE;
            internal double uno(CII_EL_TBL r) => r.EL_OD;
            /// <summary>
            /// Uses the absolute value of the Y reference component, so upward and downward vectors
            /// rank the same.
            /// </summary>
            internal double unp(CII_EL_TBL r) => Math.Abs(r.EL_REF_VY);
            internal bool unq(CII_EL_TBL r) => r.EL_REF_BRAN == 1;

            internal c<CII_EL_TBL, CII_EL_TBL> unr(CII_EL_TBL r1, CII_EL_TBL r2) =>
                new c<CII_EL_TBL, CII_EL_TBL>(r1, r2);

            /// <summary>
            /// Pairs two different elements where the first ends at either end of the second, they
            /// differ in line number or pipe spec, and their component numbers differ.
            /// </summary>
            internal bool uns(c<CII_EL_TBL, CII_EL_TBL> a) => a.r1.EL_ID != a.r2.EL_ID &&
                                                              (a.r1.EL_TO == a.r2.EL_FROM ||
                                                               a.r1.EL_TO == a.r2.EL_TO) &&
                                                              (a.r1.EL_REF_LINENO != a.r2.EL_REF_LINENO ||
                                                               a.r1.EL_REF_PIPESPEC != a.r2.EL_REF_PIPESPEC) &&
                                                              a.r1.EL_REF_COMP_NO !=
                                                              a.r2.EL_REF_COMP_NO;

            /// <summary>
            /// Returns the first element's id with the second element's line number, pipe spec and
            /// area.
            /// </summary>
            internal pw<int, string, string, string> unt(c<CII_EL_TBL, CII_EL_TBL> a) =>
                new pw<int, string, string, string>(a.r1.EL_ID, a.r2.EL_REF_LINENO,
                    a.r2.EL_REF_PIPESPEC, a.r2.EL_REF_AREA);

            /// <summary>
            /// SIF rows with type code 3 are the ones paired with elements in the chain below.
            /// </summary>
            internal bool unu(CII_SIFS_TBL r) => r.SIFS_REF_TYPECODE == 3;

            internal c<CII_SIFS_TBL, CII_EL_TBL> unw(CII_SIFS_TBL r1, CII_EL_TBL r2) =>
                new c<CII_SIFS_TBL, CII_EL_TBL>(r1, r2);

            /// <summary>
            /// An element belongs to a SIF row when either end node equals the SIF node.
            /// </summary>
            internal bool unx(c<CII_SIFS_TBL, CII_EL_TBL> a) => a.r1.SIFS_REF_NODE == a.r2.EL_FROM ||
                                                                a.r1.SIFS_REF_NODE == a.r2.EL_TO;

            /// <summary>
            /// Captures the SIF node and the element's id, component number, end nodes, line, spec
            /// and reference vector so the next join can compare against them.
            /// </summary>
            internal
                px<int, int, int?, int, int, string, string, double, double, double>
                uny(c<CII_SIFS_TBL, CII_EL_TBL> a) =>
                new
                    px<int, int, int?, int, int, string, string, double, double, double>(a.r1.SIFS_REF_NODE,
                        a.r2.EL_ID, a.r2.EL_REF_COMP_NO, a.r2.EL_FROM, a.r2.EL_TO, a.r2.EL_REF_LINENO,
                        a.r2.EL_REF_PIPESPEC, a.r2.EL_REF_VX, a.r2.EL_REF_VY, a.r2.EL_REF_VZ);

            internal c<px<int, int, int?, int, int, string, string, double, double, double>, CII_EL_TBL>
                unz(px<int, int, int?, int, int, string, string, double, double, double> r1, CII_EL_TBL r2) =>
                new c<px<int, int, int?, int, int, string, string, double, double, double>, CII_EL_TBL>(r1, r2);

            /// <summary>
            /// Besides the shared-node, line or spec and component tests of uns, the two reference
            /// vectors must have an absolute dot product above 0.99; (0,1,0) with (0,-1,0) gives 1
            /// and passes, (1,0,0) with (0,1,0) gives 0 and fails.
            /// </summary>
            internal bool
                uoa(c<px<int, int, int?, int, int, string, string, double, double, double>, CII_EL_TBL>
                    a) => a.r1.EL_ID != a.r2.EL_ID &&
                          (a.r1.EL_FROM == a.r2.EL_FROM || a.r1.EL_FROM == a.r2.EL_TO ||
                           a.r1.EL_TO == a.r2.EL_FROM || a.r1.EL_TO == a.r2.EL_TO) &&
                          (a.r1.EL_REF_LINENO != a.r2.EL_REF_LINENO || a.r1.EL_REF_PIPESPEC !=
                              a.r2.EL_REF_PIPESPEC) && a.r1.EL_REF_COMP_NO != a.r2.EL_REF_COMP_NO &&
                          Math.Abs(a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY +
                                   a.r1.EL_REF_VZ * a.r2.EL_REF_VZ) > 0.99;

            internal
                py<int, string, string>
                uob(c<px<int, int, int?, int, int, string, string, double, double, double>, CII_EL_TBL> a) =>
                new py<int, string, string>(a.r1.EL_ID, a.r2.EL_REF_LINENO, a.r2.EL_REF_PIPESPEC);

            /// <summary>
            /// Only elements with a non-null EL_REF_PSCH reach uod.
            /// </summary>
            internal bool uoc(CII_EL_TBL r) => r.EL_REF_PSCH != null;

            internal pz<double, string, string> uod(CII_EL_TBL r) =>
                new pz<double, string, string>(r.EL_OD, r.EL_REF_LINENO, r.EL_REF_PSCH);

            /// <summary>
            /// Excludes material code 1; uof then carries size, line, material code, schedule, spec
            /// and area.
            /// </summary>
            internal bool uoe(CII_EL_TBL r) => r.EL_MATCODE != 1;

            internal
                qa<string, string, int, string, string, string>
                uof(CII_EL_TBL r) =>
                new
                    qa<string, string, int, string, string, string>(r.EL_REF_PSIZE, r.EL_REF_LINENO,
                        r.EL_MATCODE, r.EL_REF_PSCH, r.EL_REF_PIPESPEC, r.EL_REF_AREA);

            internal bool uxp(REF_FILES_TBL r) => r.SOURCE_TYPE == "PCF";

            /// <summary>
            /// Source rows whose category ends in "-3WAY" with node type 2; uxr and uxs then group
            /// them by component number and keep the highest line number in each group.
            /// </summary>
            internal bool uxq(SOURCE_TBL r) => r.SOUR_CATE.EndsWith("-3WAY") && r.SOUR_NODE_TYPE == 2;
            internal int uxr(SOURCE_TBL r) => r.SOUR_COMP_NO;

            internal ro<int, int> uxs(IGrouping<int, SOURCE_TBL> gr) =>
                new ro<int, int>(gr.Key, Enumerable.Max(gr, r => r.SOUR_LN));

            /// <summary>
            /// The trailing space makes this match the ITEM-CODE keyword itself and not a longer
            /// word beginning with those letters.
            /// </summary>
            internal bool uxu(SOURCE_TBL r) => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ");
            internal bool uxv(SOURCE_TBL r) => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION");
            internal rp<int, int> uxw(SOURCE_TBL r1) => new rp<int, int>(r1.SOUR_FID, r1.SOUR_LN);
            internal rp<int, int> uxx(SOURCE_TBL r2) => new rp<int, int>(r2.SOUR_FID, r2.SOUR_LN - 1);

            internal
                rq<int, int, string, string>
                uxy(SOURCE_TBL r1, SOURCE_TBL r2) =>
                new rq<int, int, string, string>(r1.SOUR_FID, r1.SOUR_LN, r1.SOUR_CONTENTS,
                    r2.SOUR_CONTENTS);

            /// <summary>
            /// Pipe source rows and rows starting with "PIPING-SPEC " are matched on component
            /// number through uyb and uyc.
            /// </summary>
            internal bool uxz(SOURCE_TBL r) => r.SOUR_CATE == "PIPE";
            internal bool uya(SOURCE_TBL r) => r.SOUR_CONTENTS.StartsWith("PIPING-SPEC ");
            internal int uyb(SOURCE_TBL r1) => r1.SOUR_COMP_NO;
            internal int uyc(SOURCE_TBL r2) => r2.SOUR_COMP_NO;

            internal at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>
                uyd(SOURCE_TBL r1, IEnumerable<SOURCE_TBL> r2D) =>
                new at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>(r1, r2D);

            /// <summary>
            /// An empty group yields one default element, null for this row type, so the flattening
            /// step still emits the left row paired with null.
            /// </summary>
            internal IEnumerable<SOURCE_TBL> uye(at<SOURCE_TBL, IEnumerable<SOURCE_TBL>> a) =>
                a.r2D.DefaultIfEmpty();

            internal
                au<at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>, SOURCE_TBL>
                uyf(at<SOURCE_TBL, IEnumerable<SOURCE_TBL>> a, SOURCE_TBL r2) =>
                new au<at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>, SOURCE_TBL>(a, r2);

            /// <summary>
            /// Keeps the rows that found no match, and uyh returns their component number.
            /// </summary>
            internal bool
                uyg(au<at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>, SOURCE_TBL>
                    a) => a.r2 == null;

            internal int uyh(au<at<SOURCE_TBL, IEnumerable<SOURCE_TBL>>, SOURCE_TBL> a) =>
                a.beu().r1.SOUR_COMP_NO;

            /// <summary>
            /// Non-support ITEM-CODE lines; uyj applies the same test to the other side of the
            /// join.
            /// </summary>
            internal bool uyi(SOURCE_TBL r) =>
                r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE ");

            internal bool uyj(SOURCE_TBL r) =>
                r.SOUR_CATE != "SUPPORT" && r.SOUR_CONTENTS.StartsWith("ITEM-CODE ");

            /// <summary>
            /// Both sides are keyed by (file id, component number), so lines match only within one
            /// component of one file.
            /// </summary>
            internal rr<int, int> uyk(SOURCE_TBL r1) => new rr<int, int>(r1.SOUR_FID, r1.SOUR_COMP_NO);
            internal rr<int, int> uyl(SOURCE_TBL r2) => new rr<int, int>(r2.SOUR_FID, r2.SOUR_COMP_NO);

            internal c<SOURCE_TBL, SOURCE_TBL> uym(SOURCE_TBL r1, SOURCE_TBL r2) =>
                new c<SOURCE_TBL, SOURCE_TBL>(r1, r2);

            /// <summary>
            /// Keeps pairs where the first line comes before the second, so a line paired with
            /// itself is dropped.
            /// </summary>
            internal bool uyn(c<SOURCE_TBL, SOURCE_TBL> a) => a.r1.SOUR_LN < a.r2.SOUR_LN;

            internal rs<int, int, int> uyo(c<SOURCE_TBL, SOURCE_TBL> a) =>
                new rs<int, int, int>(a.r1.SOUR_COMP_NO, a.r1.SOUR_FID, a.r1.SOUR_LN);

            /// <summary>
            /// Either bolt keyword at the start of a line.
            /// </summary>
            internal bool uyp(SOURCE_TBL r) => r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-DESCRIPTION") ||
                                               r.SOUR_CONTENTS.StartsWith("BOLT-ITEM-CODE");

            /// <summary>
            /// Material rows grouped by (file id, item code); groups with more than one row are
            /// kept with their row count.
            /// </summary>
            internal rt<int, string> uyq(REF_MATL_TBL r) => new rt<int, string>(r.MATL_FID, r.MATL_ITEM_CODE);

            internal
                bool uyr(IGrouping<rt<int, string>, REF_MATL_TBL> gr) => Enumerable.Count(gr) > 1;

            internal
                ru<int, string, int> uys(IGrouping<rt<int, string>, REF_MATL_TBL> gr) =>
                new ru<int, string, int>(gr.Key.MATL_FID, gr.Key.MATL_ITEM_CODE, Enumerable.Count(gr));

            /// <summary>
            /// The duplicate groups are joined back to their material rows on the same (file id,
            /// item code) pair to recover each description.
            /// </summary>
            internal rt<int, string> uyt(ru<int, string, int> r1) =>
                new rt<int, string>(r1.MATL_FID, r1.MATL_ITEM_CODE);

            internal rt<int, string> uyu(REF_MATL_TBL r2) => new rt<int, string>(r2.MATL_FID, r2.MATL_ITEM_CODE);

            internal
                c<ru<int, string, int>, REF_MATL_TBL>
                uyv(ru<int, string, int> r1, REF_MATL_TBL r2) =>
                new c<ru<int, string, int>, REF_MATL_TBL>(r1, r2);

            internal int uyw(c<ru<int, string, int>, REF_MATL_TBL> a) => a.r1.MATL_FID;
            internal string uyx(c<ru<int, string, int>, REF_MATL_TBL> a) => a.r1.MATL_ITEM_CODE;
            internal string uyy(c<ru<int, string, int>, REF_MATL_TBL> a) => a.r2.MATL_DESC;

            internal
                rv<int, string, string>
                uyz(c<ru<int, string, int>, REF_MATL_TBL> a) =>
                new rv<int, string, string>(a.r1.MATL_FID, a.r1.MATL_ITEM_CODE, a.r2.MATL_DESC);

            internal rr<int, int> uza(SOURCE_TBL r1) => new rr<int, int>(r1.SOUR_FID, r1.SOUR_COMP_NO);
            internal rr<int, int> uzb(SOURCE_TBL r2) => new rr<int, int>(r2.SOUR_FID, r2.SOUR_COMP_NO);

            /// <summary>
            /// Returns the first row's file id and component number and ignores the second row.
            /// </summary>
            internal
                rr<int, int>
                uzc(SOURCE_TBL r1, SOURCE_TBL r2) =>
                new rr<int, int>(r1.SOUR_FID, r1.SOUR_COMP_NO);

            /// <summary>
            /// Groups materials by (file id, material id, item code) and keeps groups with more
            /// than one row, recording the smallest MATL_LN in each group.
            /// </summary>
            internal rw<int, int, string> uzd(REF_MATL_TBL r) =>
                new rw<int, int, string>(r.MATL_FID, r.MATL_ID, r.MATL_ITEM_CODE);

            internal bool uze(IGrouping<rw<int, int, string>, REF_MATL_TBL> gr) => Enumerable.Count(gr) > 1;

            internal
                rx<int, int, string, int>
                uzf(IGrouping<rw<int, int, string>, REF_MATL_TBL> gr) =>
                new rx<int, int, string, int>(gr.Key.MATL_FID, gr.Key.MATL_ID, gr.Key.MATL_ITEM_CODE,
                    Enumerable.Min(gr, r => r.MATL_LN));

            /// <summary>
            /// Keys a material row by file id, material id and line number.
            /// </summary>
            internal
                ry<int, int, int>
                uzh(REF_MATL_TBL r) => new ry<int, int, int>(r.MATL_FID, r.MATL_ID, r.MATL_LN);

            /// <summary>
            /// Only materials with a description reach uzj.
            /// </summary>
            internal bool uzi(REF_MATL_TBL r) => r.MATL_DESC != null;

            internal
                rz<int, int, string, string>
                uzj(REF_MATL_TBL r) =>
                new rz<int, int, string, string>(r.MATL_FID, r.MATL_ID, r.MATL_ITEM_CODE, r.MATL_DESC);

            /// <summary>
            /// Same ITEM-CODE test as uxu, with the trailing space required.
            /// </summary>
            internal bool uzk(SOURCE_TBL r) => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ");
        }
    }
}
