/*
 * Reconciles pipe-support records between a source and a target model, and loads connected
 * analysis data from XML files that tagged support files point to.
 * GlobalAlphabeticalSuppNamesChange and DifferentSupportDataWithDataGrid rename supports by
 * prefix, suffix or '@'-separated replace. The merge methods combine dictionaries keyed by node or
 * id. The GetTag* methods read each tagged file, follow it to a library XML, and parse that XML's
 * ConnectedDATA into a ConnectedCii. ConnectCii and SetTagToAccordWithPSIZEN build and relabel
 * CiiItem notations from the coordinate and segment tables.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Path = System.IO.Path;

namespace RalleTro
{
    public static partial class ModelComparison
    {
        #region RIGID LINKS

        /// <summary>
        /// Renames every entry in place, acting only on GeneralInfoData (SUPP_NAME) and
        /// ORI_REST_TBL (REST_NAME) values and skipping any other type. An unknown macro leaves all
        /// names unchanged.
        /// </summary>
        public static void GlobalAlphabeticalSuppNamesChange<T>(
            this Dictionary<int, T> enumerable, string macro, string input)
        {
            switch (macro)
            {
                case "PREFIX":
                    foreach (var item in enumerable)
                        if (item.Value is GeneralInfoData ginfo)
                            ginfo.SUPP_NAME = input + ginfo.SUPP_NAME;
                        else if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = input + restOri.REST_NAME;
                    break;

                case "SUFFIX":
                    foreach (var item in enumerable)
                        if (item.Value is GeneralInfoData ginfo)
                            ginfo.SUPP_NAME = ginfo.SUPP_NAME + input;
                        else if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = restOri.REST_NAME + input;
                    break;

                // Input has the form "old@new": for "A@B" every "A" in a name becomes "B". Input
                // without '@' throws IndexOutOfRangeException at splitInput[1], and any text after
                // a second '@' is ignored.
                case "REPLACE":
                    var splitInput = input.Split('@');
                    var replaceWith = splitInput[0];
                    var needToReplace = splitInput[1];

                    foreach (var item in enumerable)
                        if (item.Value is GeneralInfoData ginfo)
                            ginfo.SUPP_NAME = ginfo.SUPP_NAME.Replace(replaceWith, needToReplace);
                        else if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = restOri.REST_NAME.Replace(replaceWith, needToReplace);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Mutates and returns the same susupDict: only rest keys it lacks get a new
        /// GeneralInfoData, and existing entries are never replaced.
        /// </summary>
        public static Dictionary<int, GeneralInfoData> MergeSusupDictAndRestDict(
            this Dictionary<int, GeneralInfoData> susupDict,
            Dictionary<int, ORI_REST_TBL> restDict)
        {
            foreach (var rest in restDict)
            {
                if (susupDict.ContainsKey(rest.Key)) continue;
                else CreateGIFrom(susupDict, rest);
            }

            return susupDict;
        }

        static void CreateGIFrom(Dictionary<int, GeneralInfoData> susupDict, KeyValuePair<int, ORI_REST_TBL> rest)
        {
            var gi = new GeneralInfoData(rest);

            susupDict.Add(rest.Key, gi);
        }

        /// <summary>
        /// Returns target supports whose node also exists in the source but whose Compare result
        /// against the source record is false, renamed by the macro. Target-only and source-only
        /// nodes are dropped.
        /// </summary>
        public static Dictionary<int, ORI_REST_TBL> DifferentSupportDataWithDataGrid(
            ORI_REST_TBL[] oriRestSource,
            ORI_REST_TBL[] oriRestTarget,
            string macro, string input)
        {
            var dict3 = new Dictionary<int, ORI_REST_TBL>();

            // ToDictionary throws if two records in either array share a REST_NODE.
            var dict1 = oriRestSource.ToDictionary(key => key.REST_NODE);
            var dict2 = oriRestTarget.ToDictionary(key => key.REST_NODE);

            // 모델의 노드에 매치된 값만 남겨둔다
            foreach (var item in dict1)
            {
                if (dict2.ContainsKey(item.Value.REST_NODE))
                {
                    var first = dict2[item.Value.REST_NODE];
                    var second = item.Value;

                    // The value kept is the target record, so later renaming acts on the same
                    // objects the caller passed in oriRestTarget.
                    if (!first.Compare(second)) dict3.Add(first.REST_NODE, first);
                }
            }

            switch (macro)
            {
                case "PREFIX":
                    foreach (var item in dict3)
                        if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = input + restOri.REST_NAME;
                    break;

                case "SUFFIX":
                    foreach (var item in dict3)
                        if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = restOri.REST_NAME + input;
                    break;

                case "REPLACE":
                    var splitInput = input.Split('@');
                    var replaceWith = splitInput[0];
                    var needToReplace = splitInput[1];

                    foreach (var item in dict3)
                        if (item.Value is ORI_REST_TBL restOri)
                            restOri.REST_NAME = restOri.REST_NAME.Replace(replaceWith, needToReplace);
                    break;

                default:
                    break;
            }

            return dict3;
        }

        /// <summary>
        /// Takes the viewport's axis-aligned bounds under the identity matrix and copies its
        /// minimum and maximum corners into a new box.
        /// </summary>
        public static AxisAlignedBoundingBox GetCompiledBoundingBox(this HelixViewport3D vp)
        {
            var scanPosition = Matrix3D.Identity.Transform(vp.GetAABB(Matrix3D.Identity));

            var maximum = new Point3D(scanPosition.Maximum.X, scanPosition.Maximum.Y, scanPosition.Maximum.Z);
            var minimum = new Point3D(scanPosition.Minimum.X, scanPosition.Minimum.Y, scanPosition.Minimum.Z);

            var fAxis = new AxisAlignedBoundingBox(minimum, maximum);

            return fAxis;
        }

        /// <summary>
        /// Collects target supports that need writing back: those whose node is absent from the
        /// source, plus those whose Compare against the source record is false. Matching records
        /// are left out.
        /// </summary>
        public static Dictionary<int,ORI_REST_TBL> TakeOldRestFromNewRepo(
          ORI_REST_TBL[] oriRestSource, ORI_REST_TBL[] oriRestTarget)
        {
            var restOriDict = new Dictionary<int, ORI_REST_TBL>();

            var dict1 = oriRestSource.ToDictionary(key => key.REST_NODE);
            var dict2 = oriRestTarget.ToDictionary(key => key.REST_NODE);

            foreach (var trg in dict2)
            {
                if (dict1.ContainsKey(trg.Value.REST_NODE))
                {
                    var first = dict1[trg.Value.REST_NODE];
                    var second = trg.Value;

                    if (!first.Compare(second)) 
                        restOriDict.Add(trg.Value.REST_NODE, second);
                }
                else
                    restOriDict.Add(trg.Value.REST_NODE, trg.Value);
            }

            return restOriDict;
        }

        /// <summary>
        /// Groups records by (REST_FID, REST_ID, REST_NODE), orders the groups by REST_ID and
        /// rebuilds a dictionary keyed by REST_NODE with the same record objects. The idx + 1 value
        /// is not stored in the result. Two records with one REST_NODE but different FID or ID
        /// still collide in ToDictionary and throw.
        /// </summary>
        public static Dictionary<int, ORI_REST_TBL> ChangeTheDesignationOfSupport(
            Dictionary<int, ORI_REST_TBL> dictToChangeDesignation)
        {
            return dictToChangeDesignation
                  .Select(kvp => kvp.Value)
                  .GroupBy(resttbl => (resttbl.REST_FID, resttbl.REST_ID, resttbl.REST_NODE))
                  .OrderBy(gr => gr.Key.REST_ID)
                  .SelectMany(gr => gr.Select((resttbl, idx) => new { REST_TBL = resttbl, REST_ID = idx + 1 }))
                  .ToDictionary(key => key.REST_TBL.REST_NODE, val => val.REST_TBL);
        }

        /// <summary>
        /// Starts from a copy of serverData so the server dictionary itself is not modified. Local
        /// entries are then laid over it.
        /// </summary>
        public static Dictionary<int, GeneralInfoData> MergeGeneralInfoDictionaries(
            Dictionary<int, GeneralInfoData> serverData, 
            Dictionary<int, GeneralInfoData> localData, string macro)
        {
            var mergedDict = new Dictionary<int, GeneralInfoData>(serverData);
            var serverDataNames = serverData.Select(x => x.Value.SUPP_NAME).ToList();

            foreach (var (key, localValue) in localData)
            {
                if (mergedDict.TryGetValue(key, out var serverValue))
                {
                    // A local entry replaces the server entry on a key clash when the macro is a
                    // tag-matching mode, or when its name is not already a server name. Otherwise
                    // it is kept under a shifted key.
                    if (OverrideNameInSameTag(macro) 
                       || !serverDataNames.Contains(localValue.SUPP_NAME))
                    {
                        mergedDict[key] = localValue;
                    }
                    else
                    {
                        // Offsets the key by 100000, e.g. key 12 becomes 100012. The indexer
                        // overwrites whatever already sits at that key instead of throwing.
                        mergedDict[(int)(key + 1e5)] = localValue;
                    }
                }
                else
                {
                    mergedDict[key] = localValue;
                }
            }

            return mergedDict;
        }

        private static bool OverrideNameInSameTag(string macro) => macro switch
        {
            "TAGMATCH" or
            "ONLY SEG 1" or
            "ONLY SEG 2" or
            "ALL SEGMENTS" => true,
            _ => false
        };

        /// <summary>
        /// Only texts containing "Supports.S2T" are parsed. The library path is built as
        /// Library\[XML]\&lt;SUPNAME&gt;.xml from the root's SUPNAME attribute, with TAGNO as the
        /// tag. Other texts yield a default XmlLoadInfo.
        /// </summary>
        public static XmlLoadInfo GetXmlLoadInfo(string text)
        {
            if (text.Contains("Supports.S2T"))
            {
                var xDoc = XDocument.Parse(text);

                return new XmlLoadInfo(Path.Combine(BStatic.Library, $@"[XML]\{xDoc.Root.Attribute("SUPNAME").Value}.xml"),
                    xDoc.Root.Attribute("TAGNO").Value);
            }
            return new XmlLoadInfo();
        }

        public readonly record struct ConnectedCii(string[] strA, ORI_REST_TBL[] restA, CII_EL_TBL[] elA, CII_EL_TBL[] checks) { }

        /// <summary>
        /// Each path is read, followed to its library XML, and skipped if that XML does not exist.
        /// The query is lazy, so every file is read only when ToArray runs.
        /// </summary>
        public static ConnectedCii[] GetTagWithConnectedCii(this IEnumerable<string> paths)
        {
            var source = paths
                  .Select(s => GetXmlLoadInfo(File.ReadAllText(s)))
                  .Where(t => File.Exists(t.XmlPath))
                  .Select(t => (Doc: XDocument.Parse(File.ReadAllText(t.XmlPath)), t.TagNo));

            // Grouping by TagNo and flattening again keeps all documents but places those with the
            // same tag next to each other, in order of each tag's first appearance.
            var groups = from doc in source
                         group doc by doc.TagNo into g
                         from innerDoc in g
                         select innerDoc;

            var cii = from root in groups
                      select ConnectCii(XDocument.Parse(root.Doc.Element("ConnectedDATA").Value));

            return cii.ToArray();
        }

        /// <summary>
        /// Same pipeline as the path overload, but only the first path of each list is read. An
        /// empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public static ConnectedCii[] GetTagWithConnectedCii(this Dictionary<string, List<string>> dict)
        {
            var source = dict.Values
                  .Select(s => GetXmlLoadInfo(File.ReadAllText(s[0])))
                  .Where(t => File.Exists(t.XmlPath))
                  .Select(t => (Doc: XDocument.Parse(File.ReadAllText(t.XmlPath)), t.TagNo));

            var groups = from doc in source
                         group doc by doc.TagNo into g
                         from innerDoc in g
                         select innerDoc;

            var cii = from root in groups
                      select ConnectCii(XDocument.Parse(root.Doc.Element("ConnectedDATA").Value));

            return cii.ToArray();
        }

        /// <summary>
        /// Builds notations from the coordinate/segment join, then reads the support and element
        /// tables. It derives the "checks" elements and stamps load-case tags on them from the
        /// limit table.
        /// </summary>
        public static ConnectedCii ConnectCii(XDocument doc)
        {
            var tags = doc.StepToCiiModelWithReference();
            var cooA = doc.StepToCoorTable().ToArray();
            var restA = doc.Root.Element("ORI_REST_TBL").ReadAsArray<ORI_REST_TBL>().ToArray();
            var elA = doc.Root.Element("CII_EL_TBL")?.ReadAsArray<CII_EL_TBL>()?.ToArray();

            List<ST2M_LIMIT_TABLE>? listLimitTable 
                = doc.StepToLimitTable();

            // Self-join over the elements: el1 is kept when the coordinate row of its EL_TO node
            // is the same row as that of some el2's EL_FROM, and the two have different
            // EL_REF_SORT. An el1 appears once per such el2, so repeats are possible.
            var checks =
            (from el1 in elA
             let node1Cii = cooA.FirstOrDefault(row => row.COOR_NODE == el1.EL_TO)
             from el2 in elA
             let node2Cii = cooA.FirstOrDefault(row => row.COOR_NODE == el2.EL_FROM)
             where node1Cii == node2Cii && el1.EL_REF_SORT != el2.EL_REF_SORT
             select el1).ToArray();

            if (listLimitTable is not null)
            {
                // Groups are per (FID, TAG), so when one FID has several tags, each later group
                // overwrites EL_LOADCASEDESCRIPTION and the last tag wins.
                var groups = listLimitTable.GroupBy(x => (x.FID, x.TAG));
                foreach (var group in groups)
                    foreach (var item in checks)
                    {
                        if (item.EL_REF_FID == group.Key.FID)
                            item.EL_LOADCASEDESCRIPTION = group.Key.TAG;
                    }
            }
            return new ConnectedCii(tags.Select(t => t.Notation).ToArray(), restA, elA, checks);
        }

        /// <summary>
        /// Mirrors GetTagWithConnectedCii, but each document goes through ConnectCiiFromRigidLink,
        /// which computes no checks.
        /// </summary>
        public static ConnectedCii[] GetTagWithRigidLinkCii(this IEnumerable<string> paths)
        {
            var source = paths
                  .Select(s => GetXmlLoadInfo(File.ReadAllText(s)))
                  .Where(t => File.Exists(t.XmlPath))
                  .Select(t => (Doc: XDocument.Parse(File.ReadAllText(t.XmlPath)), t.TagNo));

            var groups = from doc in source
                         group doc by doc.TagNo into g
                         from innerDoc in g
                         select innerDoc;

            var cii = from root in groups
                      select ConnectCiiFromRigidLink(XDocument.Parse(root.Doc.Element("ConnectedDATA").Value));

            return cii.ToArray();
        }

        /// <summary>
        /// As with the other dictionary overload, only the first path in each list is read.
        /// </summary>
        public static ConnectedCii[] GetTagWithRigidLinkCii(this Dictionary<string, List<string>> dict)
        {
            var source = dict.Values
                  .Select(s => GetXmlLoadInfo(File.ReadAllText(s[0])))
                  .Where(t => File.Exists(t.XmlPath))
                  .Select(t => (Doc: XDocument.Parse(File.ReadAllText(t.XmlPath)), t.TagNo));

            var groups = from doc in source
                         group doc by doc.TagNo into g
                         from innerDoc in g
                         select innerDoc;

            var cii = from root in groups
                      select ConnectCiiFromRigidLink(XDocument.Parse(root.Doc.Element("ConnectedDATA").Value));

            return cii.ToArray();
        }

        /// <summary>
        /// Reads only notations, supports and elements; checks is always null in the result.
        /// </summary>
        public static ConnectedCii ConnectCiiFromRigidLink(XDocument doc)
        {
            var tags = doc.StepToCiiModelWithReference();
            var restA = doc.Root.Element("ORI_REST_TBL").ReadAsArray<ORI_REST_TBL>().ToArray();
            var elA = doc.Root.Element("CII_EL_TBL")?.ReadAsArray<CII_EL_TBL>()?.ToArray();

            return new ConnectedCii(tags.Select(t => t.Notation).ToArray(), restA, elA, null);
        }

        /// <summary>
        /// Logs the load, then left-joins coordinates to segments whose start node matches. A node
        /// with several segments yields several items, and one with none still yields an item with
        /// a null segment.
        /// </summary>
        public static IEnumerable<CiiItem> StepToCiiModelWithReference(this XDocument doc)
        {
            var callerName = nameof(CiiItem);
            XLoadLogWriter.XDocLogWriteLine(doc, nameof(StepToCiiModelWithReference), callerName);

            var ciiModel =
            from coor in doc.StepToCoorTable()
            join numb in doc.StepToSegmTable()
                on coor.COOR_NODE equals numb.SEGM_SNODE into grp
            from jReturn in grp.DefaultIfEmpty()
            select new CiiItem(coor.COOR_VH, coor.COOR_X,
                               coor.COOR_Y, coor.COOR_Z,
                               $"{jReturn?.SEGM_MEMO.Split('@')[0].Replace(":PART-1", "").Replace(":PART-2", "")}", coor.COOR_FID, jReturn);

            return ciiModel;
        }

        /// <summary>
        /// Reads ST2M_LIMIT_DATA into a list of limit rows.
        /// </summary>
        public static List<ST2M_LIMIT_TABLE> StepToLimitTable(this XDocument doc)
        {
            var limitTable = doc.Root.Element("ST2M_LIMIT_DATA").ReadAsArray<ST2M_LIMIT_TABLE>().ToArray().ToList();

            return limitTable;
        }

        /// <summary>
        /// Save이동한 씨원 지지점 코드들도 로딩시 변경해줘야만 한다.
        /// </summary>
        public static IEnumerable<CiiItem> SetTagToAccordWithPSIZEN(
        this IEnumerable<CiiItem> ciis, CII_EL_TBL elTA = default)
        {
            // Renames an item only on an exact notation match and logs the old and new names.
            static void updateNotation(CiiItem c, string old, string revise)
            {
                if (c.Notation.Equals(old))
                {
                    c.Notation = revise;
                    XLoadLogWriter.XLoadLogWrite($"{old}=>{revise}");
                }
            }

            // A reducer tag at either end node becomes a support-piping tag. It points to the FROM
            // node when EL_OD exceeds EL_OD2 and to the TO node when EL_OD is smaller; equal
            // diameters leave the tag unchanged.
            static void updateNotationPSIZE(CiiItem changeNotation, CII_EL_TBL elTA)
            {
                if (changeNotation.Notation.Equals($"REDU:{elTA.EL_FROM}")
                    || changeNotation.Notation.Equals($"REDU:{elTA.EL_TO}"))
                {
                    if (elTA.EL_OD > elTA.EL_OD2) changeNotation.Notation = $"SUPPORT PIPING:{elTA.EL_FROM}";
                    if (elTA.EL_OD < elTA.EL_OD2) changeNotation.Notation = $"SUPPORT PIPING:{elTA.EL_TO}";
                }
            }

            // Lazy projection that mutates the items themselves, so each enumeration repeats the
            // rewrites and the log lines. Null items pass through as null.
            IEnumerable<CiiItem> setCiiTag(IEnumerable<CiiItem>? query)
            {
                return query
                .Select(c =>
                {
                    XLoadLogWriter.XLoadLogWrite(nameof(setCiiTag));

                    if (c is null) return null;

                    // Notations for the fixed NODE numbers 6666666 and 7777777 are renamed to the
                    // blind-flange tag at the element's TO and FROM node respectively.
                    updateNotation(c, $"NODE:{6666666}", $"{FEMUtility.blindFlangeTagName}:{elTA.EL_TO}");
                    updateNotation(c, $"NODE:{7777777}", $"{FEMUtility.blindFlangeTagName}:{elTA.EL_FROM}");

                    updateNotationPSIZE(c, elTA);

                    return c;
                });
            }


            // Without an element nothing is filtered or renamed and the input sequence is returned
            // unchanged.
            if (elTA == default)
                return ciis;

            // Only items whose COOR_REF_PSIZEN equals the element's EL_RESAUX are kept and
            // relabelled. All other items are dropped from the result.
            var query = ciis.Where(c => c.COOR_REF_PSIZEN == elTA.EL_RESAUX);

            return setCiiTag(query);
        }
        #endregion
    }
}
