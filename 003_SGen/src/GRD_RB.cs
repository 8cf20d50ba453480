/*
 * Holds one record of string values under the three-digit codes 001 to 154, with a companion
 * PIPE_nnn_TT value for each code, and filters the main values against AVAIL_PSIZES as they are
 * assigned. Each PIPE_nnn setter passes its own code and the incoming value to
 * ReturnValueifAvailable. That method keeps the value when AVAIL_PSIZES is null or when the InStr
 * helper reports a positive result for the code, and otherwise stores an empty string. The filter
 * reads AVAIL_PSIZES at the moment of assignment, so AVAIL_PSIZES must be set before the PIPE
 * values, and changing it later does not re-filter values already stored. GetValuebyName and
 * SetValuebyName reach any public property by its exact name through reflection, so callers can
 * walk the numbered properties by building names such as PIPE_042.
 */
using System;


namespace S_Gen
{

    /// <summary>
    /// Every property is a string except ID. The PIPE_nnn backing fields start as empty strings,
    /// while every auto-property other than ID starts as null. That difference matters for
    /// GetValuebyName, which calls ToString on whatever it reads and so throws for any property
    /// still holding null.
    /// </summary>
    public class GRD_RB
    {
        /// <summary>
        /// This is the only non-string property. SetValuebyName always passes a string to
        /// PropertyInfo.SetValue, and reflection rejects a string for an int property with an
        /// ArgumentException, so ID has to be assigned directly in code. GetValuebyName returns its
        /// decimal text, which is "0" on a new object.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// A plain auto-property with no filtering; it holds whatever is assigned, including null.
        /// It is null until assigned, so reading it by name on a fresh object throws rather than
        /// returning an empty string.
        /// </summary>
        public string CLASS { get; set; }

        private string rATI = "0";
        /// <summary>
        /// An auto-property with its own compiler-generated storage, starting as null. Like CLASS
        /// and DESC, it is read and written by name through the reflection helpers under the exact
        /// name RATI.
        /// </summary>
        public string RATI { get; set; }

        /// <summary>
        /// Takes any string and is never checked or altered by this class. The AVAIL_PSIZES filter
        /// applies only to the PIPE_nnn properties, not to this one or the other descriptive
        /// fields.
        /// </summary>
        public string DESC { get; set; }

        /// <summary>
        /// This value controls every PIPE_nnn setter. While it is null, any value passes through
        /// unchanged. Once it holds text, a value is kept only for codes the InStr helper reports
        /// as present in it. An empty string counts as non-null, so it goes through the InStr check
        /// and not the pass-through branch. Assign it first when filling an object. Values assigned
        /// earlier were filtered against the old setting and keep whatever was stored then.
        /// </summary>
        public string AVAIL_PSIZES { get; set; }

        /// <summary>
        /// Starting as an empty string means an unassigned or filtered-out PIPE value reads back as
        /// "" rather than null, so GetValuebyName can read it without throwing.
        /// </summary>
        private string pIPE_001 = "";
        /// <summary>
        /// PIPE_001 through PIPE_154 follow this same pattern. They differ only in the backing
        /// field and in the three-digit code literal handed to the filter. That literal has to
        /// equal the property's own number, or the value would be kept or blanked according to a
        /// different code.
        /// </summary>
        public string PIPE_001
        {
            get { return pIPE_001; }
            // Worked example: with AVAIL_PSIZES null, assigning "A" stores "A". With AVAIL_PSIZES
            // set and InStr returning a value above zero for "001", "A" is also stored. If InStr
            // returns zero or less, "" is stored and "A" is discarded. A later read cannot recover
            // it, even if AVAIL_PSIZES is changed afterwards.
            set { pIPE_001 = ReturnValueifAvailable("001", value); }
        }

        /// <summary>
        /// Same pattern with the code "002". Each code is tested on its own, so one object can end
        /// up with some PIPE values kept and others blanked by the same AVAIL_PSIZES text.
        /// </summary>
        private string pIPE_002 = "";
        public string PIPE_002
        {
            get { return pIPE_002; }
            set { pIPE_002 = ReturnValueifAvailable("002", value); }
        }

        private string pIPE_003 = "";
        public string PIPE_003
        {
            get { return pIPE_003; }
            set { pIPE_003 = ReturnValueifAvailable("003", value); }
        }

        private string pIPE_004 = "";
        public string PIPE_004
        {
            get { return pIPE_004; }
            set { pIPE_004 = ReturnValueifAvailable("004", value); }
        }

        private string pIPE_005 = "";
        public string PIPE_005
        {
            get { return pIPE_005; }
            set { pIPE_005 = ReturnValueifAvailable("005", value); }
        }

        private string pIPE_006 = "";
        public string PIPE_006
        {
            get { return pIPE_006; }
            set { pIPE_006 = ReturnValueifAvailable("006", value); }
        }

        private string pIPE_007 = "";
        public string PIPE_007
        {
            get { return pIPE_007; }
            set { pIPE_007 = ReturnValueifAvailable("007", value); }
        }

        private string pIPE_008 = "";
        public string PIPE_008
        {
            get { return pIPE_008; }
            set { pIPE_008 = ReturnValueifAvailable("008", value); }
        }

        private string pIPE_009 = "";
        public string PIPE_009
        {
            get { return pIPE_009; }
            set { pIPE_009 = ReturnValueifAvailable("009", value); }
        }

        private string pIPE_010 = "";
        public string PIPE_010
        {
            get { return pIPE_010; }
            set { pIPE_010 = ReturnValueifAvailable("010", value); }
        }

        private string pIPE_011 = "";
        public string PIPE_011
        {
            get { return pIPE_011; }
            set { pIPE_011 = ReturnValueifAvailable("011", value); }
        }

        private string pIPE_012 = "";
        public string PIPE_012
        {
            get { return pIPE_012; }
            set { pIPE_012 = ReturnValueifAvailable("012", value); }
        }

        private string pIPE_013 = "";
        public string PIPE_013
        {
            get { return pIPE_013; }
            set { pIPE_013 = ReturnValueifAvailable("013", value); }
        }

        private string pIPE_014 = "";
        public string PIPE_014
        {
            get { return pIPE_014; }
            set { pIPE_014 = ReturnValueifAvailable("014", value); }
        }

        private string pIPE_015 = "";
        public string PIPE_015
        {
            get { return pIPE_015; }
            set { pIPE_015 = ReturnValueifAvailable("015", value); }
        }

        private string pIPE_016 = "";
        public string PIPE_016
        {
            get { return pIPE_016; }
            set { pIPE_016 = ReturnValueifAvailable("016", value); }
        }

        private string pIPE_017 = "";
        public string PIPE_017
        {
            get { return pIPE_017; }
            set { pIPE_017 = ReturnValueifAvailable("017", value); }
        }

        private string pIPE_018 = "";
        public string PIPE_018
        {
            get { return pIPE_018; }
            set { pIPE_018 = ReturnValueifAvailable("018", value); }
        }

        private string pIPE_019 = "";
        public string PIPE_019
        {
            get { return pIPE_019; }
            set { pIPE_019 = ReturnValueifAvailable("019", value); }
        }

        private string pIPE_020 = "";
        public string PIPE_020
        {
            get { return pIPE_020; }
            set { pIPE_020 = ReturnValueifAvailable("020", value); }
        }

        private string pIPE_021 = "";
        public string PIPE_021
        {
            get { return pIPE_021; }
            set { pIPE_021 = ReturnValueifAvailable("021", value); }
        }

        private string pIPE_022 = "";
        public string PIPE_022
        {
            get { return pIPE_022; }
            set { pIPE_022 = ReturnValueifAvailable("022", value); }
        }

        private string pIPE_023 = "";
        public string PIPE_023
        {
            get { return pIPE_023; }
            set { pIPE_023 = ReturnValueifAvailable("023", value); }
        }

        private string pIPE_024 = "";
        public string PIPE_024
        {
            get { return pIPE_024; }
            set { pIPE_024 = ReturnValueifAvailable("024", value); }
        }

        private string pIPE_025 = "";
        public string PIPE_025
        {
            get { return pIPE_025; }
            set { pIPE_025 = ReturnValueifAvailable("025", value); }
        }

        private string pIPE_026 = "";
        public string PIPE_026
        {
            get { return pIPE_026; }
            set { pIPE_026 = ReturnValueifAvailable("026", value); }
        }

        private string pIPE_027 = "";
        public string PIPE_027
        {
            get { return pIPE_027; }
            set { pIPE_027 = ReturnValueifAvailable("027", value); }
        }

        private string pIPE_028 = "";
        public string PIPE_028
        {
            get { return pIPE_028; }
            set { pIPE_028 = ReturnValueifAvailable("028", value); }
        }

        private string pIPE_029 = "";
        public string PIPE_029
        {
            get { return pIPE_029; }
            set { pIPE_029 = ReturnValueifAvailable("029", value); }
        }

        private string pIPE_030 = "";
        public string PIPE_030
        {
            get { return pIPE_030; }
            set { pIPE_030 = ReturnValueifAvailable("030", value); }
        }

        private string pIPE_031 = "";
        public string PIPE_031
        {
            get { return pIPE_031; }
            set { pIPE_031 = ReturnValueifAvailable("031", value); }
        }

        private string pIPE_032 = "";
        public string PIPE_032
        {
            get { return pIPE_032; }
            set { pIPE_032 = ReturnValueifAvailable("032", value); }
        }

        private string pIPE_033 = "";
        public string PIPE_033
        {
            get { return pIPE_033; }
            set { pIPE_033 = ReturnValueifAvailable("033", value); }
        }

        private string pIPE_034 = "";
        public string PIPE_034
        {
            get { return pIPE_034; }
            set { pIPE_034 = ReturnValueifAvailable("034", value); }
        }

        private string pIPE_035 = "";
        public string PIPE_035
        {
            get { return pIPE_035; }
            set { pIPE_035 = ReturnValueifAvailable("035", value); }
        }

        private string pIPE_036 = "";
        public string PIPE_036
        {
            get { return pIPE_036; }
            set { pIPE_036 = ReturnValueifAvailable("036", value); }
        }

        private string pIPE_037 = "";
        public string PIPE_037
        {
            get { return pIPE_037; }
            set { pIPE_037 = ReturnValueifAvailable("037", value); }
        }

        private string pIPE_038 = "";
        public string PIPE_038
        {
            get { return pIPE_038; }
            set { pIPE_038 = ReturnValueifAvailable("038", value); }
        }

        private string pIPE_039 = "";
        public string PIPE_039
        {
            get { return pIPE_039; }
            set { pIPE_039 = ReturnValueifAvailable("039", value); }
        }

        private string pIPE_040 = "";
        public string PIPE_040
        {
            get { return pIPE_040; }
            set { pIPE_040 = ReturnValueifAvailable("040", value); }
        }

        private string pIPE_041 = "";
        public string PIPE_041
        {
            get { return pIPE_041; }
            set { pIPE_041 = ReturnValueifAvailable("041", value); }
        }

        private string pIPE_042 = "";
        public string PIPE_042
        {
            get { return pIPE_042; }
            set { pIPE_042 = ReturnValueifAvailable("042", value); }
        }

        private string pIPE_043 = "";
        public string PIPE_043
        {
            get { return pIPE_043; }
            set { pIPE_043 = ReturnValueifAvailable("043", value); }
        }

        private string pIPE_044 = "";
        public string PIPE_044
        {
            get { return pIPE_044; }
            set { pIPE_044 = ReturnValueifAvailable("044", value); }
        }

        private string pIPE_045 = "";
        public string PIPE_045
        {
            get { return pIPE_045; }
            set { pIPE_045 = ReturnValueifAvailable("045", value); }
        }

        private string pIPE_046 = "";
        public string PIPE_046
        {
            get { return pIPE_046; }
            set { pIPE_046 = ReturnValueifAvailable("046", value); }
        }

        private string pIPE_047 = "";
        public string PIPE_047
        {
            get { return pIPE_047; }
            set { pIPE_047 = ReturnValueifAvailable("047", value); }
        }

        private string pIPE_048 = "";
        public string PIPE_048
        {
            get { return pIPE_048; }
            set { pIPE_048 = ReturnValueifAvailable("048", value); }
        }

        private string pIPE_049 = "";
        public string PIPE_049
        {
            get { return pIPE_049; }
            set { pIPE_049 = ReturnValueifAvailable("049", value); }
        }

        private string pIPE_050 = "";
        public string PIPE_050
        {
            get { return pIPE_050; }
            set { pIPE_050 = ReturnValueifAvailable("050", value); }
        }

        private string pIPE_051 = "";
        public string PIPE_051
        {
            get { return pIPE_051; }
            set { pIPE_051 = ReturnValueifAvailable("051", value); }
        }

        private string pIPE_052 = "";
        public string PIPE_052
        {
            get { return pIPE_052; }
            set { pIPE_052 = ReturnValueifAvailable("052", value); }
        }

        private string pIPE_053 = "";
        public string PIPE_053
        {
            get { return pIPE_053; }
            set { pIPE_053 = ReturnValueifAvailable("053", value); }
        }

        private string pIPE_054 = "";
        public string PIPE_054
        {
            get { return pIPE_054; }
            set { pIPE_054 = ReturnValueifAvailable("054", value); }
        }

        private string pIPE_055 = "";
        public string PIPE_055
        {
            get { return pIPE_055; }
            set { pIPE_055 = ReturnValueifAvailable("055", value); }
        }

        private string pIPE_056 = "";
        public string PIPE_056
        {
            get { return pIPE_056; }
            set { pIPE_056 = ReturnValueifAvailable("056", value); }
        }

        private string pIPE_057 = "";
        public string PIPE_057
        {
            get { return pIPE_057; }
            set { pIPE_057 = ReturnValueifAvailable("057", value); }
        }

        private string pIPE_058 = "";
        public string PIPE_058
        {
            get { return pIPE_058; }
            set { pIPE_058 = ReturnValueifAvailable("058", value); }
        }

        private string pIPE_059 = "";
        public string PIPE_059
        {
            get { return pIPE_059; }
            set { pIPE_059 = ReturnValueifAvailable("059", value); }
        }

        private string pIPE_060 = "";
        public string PIPE_060
        {
            get { return pIPE_060; }
            set { pIPE_060 = ReturnValueifAvailable("060", value); }
        }

        private string pIPE_061 = "";
        public string PIPE_061
        {
            get { return pIPE_061; }
            set { pIPE_061 = ReturnValueifAvailable("061", value); }
        }

        private string pIPE_062 = "";
        public string PIPE_062
        {
            get { return pIPE_062; }
            set { pIPE_062 = ReturnValueifAvailable("062", value); }
        }

        private string pIPE_063 = "";
        public string PIPE_063
        {
            get { return pIPE_063; }
            set { pIPE_063 = ReturnValueifAvailable("063", value); }
        }

        private string pIPE_064 = "";
        public string PIPE_064
        {
            get { return pIPE_064; }
            set { pIPE_064 = ReturnValueifAvailable("064", value); }
        }

        private string pIPE_065 = "";
        public string PIPE_065
        {
            get { return pIPE_065; }
            set { pIPE_065 = ReturnValueifAvailable("065", value); }
        }

        private string pIPE_066 = "";
        public string PIPE_066
        {
            get { return pIPE_066; }
            set { pIPE_066 = ReturnValueifAvailable("066", value); }
        }

        private string pIPE_067 = "";
        public string PIPE_067
        {
            get { return pIPE_067; }
            set { pIPE_067 = ReturnValueifAvailable("067", value); }
        }

        private string pIPE_068 = "";
        public string PIPE_068
        {
            get { return pIPE_068; }
            set { pIPE_068 = ReturnValueifAvailable("068", value); }
        }

        private string pIPE_069 = "";
        public string PIPE_069
        {
            get { return pIPE_069; }
            set { pIPE_069 = ReturnValueifAvailable("069", value); }
        }

        private string pIPE_070 = "";
        public string PIPE_070
        {
            get { return pIPE_070; }
            set { pIPE_070 = ReturnValueifAvailable("070", value); }
        }

        private string pIPE_071 = "";
        public string PIPE_071
        {
            get { return pIPE_071; }
            set { pIPE_071 = ReturnValueifAvailable("071", value); }
        }

        private string pIPE_072 = "";
        public string PIPE_072
        {
            get { return pIPE_072; }
            set { pIPE_072 = ReturnValueifAvailable("072", value); }
        }

        private string pIPE_073 = "";
        public string PIPE_073
        {
            get { return pIPE_073; }
            set { pIPE_073 = ReturnValueifAvailable("073", value); }
        }

        private string pIPE_074 = "";
        public string PIPE_074
        {
            get { return pIPE_074; }
            set { pIPE_074 = ReturnValueifAvailable("074", value); }
        }

        private string pIPE_075 = "";
        public string PIPE_075
        {
            get { return pIPE_075; }
            set { pIPE_075 = ReturnValueifAvailable("075", value); }
        }

        private string pIPE_076 = "";
        public string PIPE_076
        {
            get { return pIPE_076; }
            set { pIPE_076 = ReturnValueifAvailable("076", value); }
        }

        private string pIPE_077 = "";
        public string PIPE_077
        {
            get { return pIPE_077; }
            set { pIPE_077 = ReturnValueifAvailable("077", value); }
        }

        private string pIPE_078 = "";
        public string PIPE_078
        {
            get { return pIPE_078; }
            set { pIPE_078 = ReturnValueifAvailable("078", value); }
        }

        private string pIPE_079 = "";
        public string PIPE_079
        {
            get { return pIPE_079; }
            set { pIPE_079 = ReturnValueifAvailable("079", value); }
        }

        private string pIPE_080 = "";
        public string PIPE_080
        {
            get { return pIPE_080; }
            set { pIPE_080 = ReturnValueifAvailable("080", value); }
        }

        private string pIPE_081 = "";
        public string PIPE_081
        {
            get { return pIPE_081; }
            set { pIPE_081 = ReturnValueifAvailable("081", value); }
        }

        private string pIPE_082 = "";
        public string PIPE_082
        {
            get { return pIPE_082; }
            set { pIPE_082 = ReturnValueifAvailable("082", value); }
        }

        private string pIPE_083 = "";
        public string PIPE_083
        {
            get { return pIPE_083; }
            set { pIPE_083 = ReturnValueifAvailable("083", value); }
        }

        private string pIPE_084 = "";
        public string PIPE_084
        {
            get { return pIPE_084; }
            set { pIPE_084 = ReturnValueifAvailable("084", value); }
        }

        private string pIPE_085 = "";
        public string PIPE_085
        {
            get { return pIPE_085; }
            set { pIPE_085 = ReturnValueifAvailable("085", value); }
        }

        private string pIPE_086 = "";
        public string PIPE_086
        {
            get { return pIPE_086; }
            set { pIPE_086 = ReturnValueifAvailable("086", value); }
        }

        private string pIPE_087 = "";
        public string PIPE_087
        {
            get { return pIPE_087; }
            set { pIPE_087 = ReturnValueifAvailable("087", value); }
        }

        private string pIPE_088 = "";
        public string PIPE_088
        {
            get { return pIPE_088; }
            set { pIPE_088 = ReturnValueifAvailable("088", value); }
        }

        private string pIPE_089 = "";
        public string PIPE_089
        {
            get { return pIPE_089; }
            set { pIPE_089 = ReturnValueifAvailable("089", value); }
        }

        private string pIPE_090 = "";
        public string PIPE_090
        {
            get { return pIPE_090; }
            set { pIPE_090 = ReturnValueifAvailable("090", value); }
        }

        private string pIPE_091 = "";
        public string PIPE_091
        {
            get { return pIPE_091; }
            set { pIPE_091 = ReturnValueifAvailable("091", value); }
        }

        private string pIPE_092 = "";
        public string PIPE_092
        {
            get { return pIPE_092; }
            set { pIPE_092 = ReturnValueifAvailable("092", value); }
        }

        private string pIPE_093 = "";
        public string PIPE_093
        {
            get { return pIPE_093; }
            set { pIPE_093 = ReturnValueifAvailable("093", value); }
        }

        private string pIPE_094 = "";
        public string PIPE_094
        {
            get { return pIPE_094; }
            set { pIPE_094 = ReturnValueifAvailable("094", value); }
        }

        private string pIPE_095 = "";
        public string PIPE_095
        {
            get { return pIPE_095; }
            set { pIPE_095 = ReturnValueifAvailable("095", value); }
        }

        private string pIPE_096 = "";
        public string PIPE_096
        {
            get { return pIPE_096; }
            set { pIPE_096 = ReturnValueifAvailable("096", value); }
        }

        private string pIPE_097 = "";
        public string PIPE_097
        {
            get { return pIPE_097; }
            set { pIPE_097 = ReturnValueifAvailable("097", value); }
        }

        private string pIPE_098 = "";
        public string PIPE_098
        {
            get { return pIPE_098; }
            set { pIPE_098 = ReturnValueifAvailable("098", value); }
        }

        private string pIPE_099 = "";
        public string PIPE_099
        {
            get { return pIPE_099; }
            set { pIPE_099 = ReturnValueifAvailable("099", value); }
        }

        /// <summary>
        /// From here the code literals no longer start with zeros, but they are still exactly three
        /// characters. The string handed to the filter therefore has the same length for every
        /// property from 001 to 154.
        /// </summary>
        private string pIPE_100 = "";
        public string PIPE_100
        {
            get { return pIPE_100; }
            set { pIPE_100 = ReturnValueifAvailable("100", value); }
        }

        private string pIPE_101 = "";
        public string PIPE_101
        {
            get { return pIPE_101; }
            set { pIPE_101 = ReturnValueifAvailable("101", value); }
        }

        private string pIPE_102 = "";
        public string PIPE_102
        {
            get { return pIPE_102; }
            set { pIPE_102 = ReturnValueifAvailable("102", value); }
        }

        private string pIPE_103 = "";
        public string PIPE_103
        {
            get { return pIPE_103; }
            set { pIPE_103 = ReturnValueifAvailable("103", value); }
        }

        private string pIPE_104 = "";
        public string PIPE_104
        {
            get { return pIPE_104; }
            set { pIPE_104 = ReturnValueifAvailable("104", value); }
        }

        private string pIPE_105 = "";
        public string PIPE_105
        {
            get { return pIPE_105; }
            set { pIPE_105 = ReturnValueifAvailable("105", value); }
        }

        private string pIPE_106 = "";
        public string PIPE_106
        {
            get { return pIPE_106; }
            set { pIPE_106 = ReturnValueifAvailable("106", value); }
        }

        private string pIPE_107 = "";
        public string PIPE_107
        {
            get { return pIPE_107; }
            set { pIPE_107 = ReturnValueifAvailable("107", value); }
        }

        private string pIPE_108 = "";
        public string PIPE_108
        {
            get { return pIPE_108; }
            set { pIPE_108 = ReturnValueifAvailable("108", value); }
        }

        private string pIPE_109 = "";
        public string PIPE_109
        {
            get { return pIPE_109; }
            set { pIPE_109 = ReturnValueifAvailable("109", value); }
        }

        private string pIPE_110 = "";
        public string PIPE_110
        {
            get { return pIPE_110; }
            set { pIPE_110 = ReturnValueifAvailable("110", value); }
        }

        private string pIPE_111 = "";
        public string PIPE_111
        {
            get { return pIPE_111; }
            set { pIPE_111 = ReturnValueifAvailable("111", value); }
        }

        private string pIPE_112 = "";
        public string PIPE_112
        {
            get { return pIPE_112; }
            set { pIPE_112 = ReturnValueifAvailable("112", value); }
        }

        private string pIPE_113 = "";
        public string PIPE_113
        {
            get { return pIPE_113; }
            set { pIPE_113 = ReturnValueifAvailable("113", value); }
        }

        private string pIPE_114 = "";
        public string PIPE_114
        {
            get { return pIPE_114; }
            set { pIPE_114 = ReturnValueifAvailable("114", value); }
        }

        private string pIPE_115 = "";
        public string PIPE_115
        {
            get { return pIPE_115; }
            set { pIPE_115 = ReturnValueifAvailable("115", value); }
        }

        private string pIPE_116 = "";
        public string PIPE_116
        {
            get { return pIPE_116; }
            set { pIPE_116 = ReturnValueifAvailable("116", value); }
        }

        private string pIPE_117 = "";
        public string PIPE_117
        {
            get { return pIPE_117; }
            set { pIPE_117 = ReturnValueifAvailable("117", value); }
        }

        private string pIPE_118 = "";
        public string PIPE_118
        {
            get { return pIPE_118; }
            set { pIPE_118 = ReturnValueifAvailable("118", value); }
        }

        private string pIPE_119 = "";
        public string PIPE_119
        {
            get { return pIPE_119; }
            set { pIPE_119 = ReturnValueifAvailable("119", value); }
        }

        private string pIPE_120 = "";
        public string PIPE_120
        {
            get { return pIPE_120; }
            set { pIPE_120 = ReturnValueifAvailable("120", value); }
        }

        private string pIPE_121 = "";
        public string PIPE_121
        {
            get { return pIPE_121; }
            set { pIPE_121 = ReturnValueifAvailable("121", value); }
        }

        private string pIPE_122 = "";
        public string PIPE_122
        {
            get { return pIPE_122; }
            set { pIPE_122 = ReturnValueifAvailable("122", value); }
        }

        private string pIPE_123 = "";
        public string PIPE_123
        {
            get { return pIPE_123; }
            set { pIPE_123 = ReturnValueifAvailable("123", value); }
        }

        private string pIPE_124 = "";
        public string PIPE_124
        {
            get { return pIPE_124; }
            set { pIPE_124 = ReturnValueifAvailable("124", value); }
        }

        private string pIPE_125 = "";
        public string PIPE_125
        {
            get { return pIPE_125; }
            set { pIPE_125 = ReturnValueifAvailable("125", value); }
        }

        private string pIPE_126 = "";
        public string PIPE_126
        {
            get { return pIPE_126; }
            set { pIPE_126 = ReturnValueifAvailable("126", value); }
        }

        private string pIPE_127 = "";
        public string PIPE_127
        {
            get { return pIPE_127; }
            set { pIPE_127 = ReturnValueifAvailable("127", value); }
        }

        private string pIPE_128 = "";
        public string PIPE_128
        {
            get { return pIPE_128; }
            set { pIPE_128 = ReturnValueifAvailable("128", value); }
        }

        private string pIPE_129 = "";
        public string PIPE_129
        {
            get { return pIPE_129; }
            set { pIPE_129 = ReturnValueifAvailable("129", value); }
        }

        private string pIPE_130 = "";
        public string PIPE_130
        {
            get { return pIPE_130; }
            set { pIPE_130 = ReturnValueifAvailable("130", value); }
        }

        private string pIPE_131 = "";
        public string PIPE_131
        {
            get { return pIPE_131; }
            set { pIPE_131 = ReturnValueifAvailable("131", value); }
        }

        private string pIPE_132 = "";
        public string PIPE_132
        {
            get { return pIPE_132; }
            set { pIPE_132 = ReturnValueifAvailable("132", value); }
        }

        private string pIPE_133 = "";
        public string PIPE_133
        {
            get { return pIPE_133; }
            set { pIPE_133 = ReturnValueifAvailable("133", value); }
        }

        private string pIPE_134 = "";
        public string PIPE_134
        {
            get { return pIPE_134; }
            set { pIPE_134 = ReturnValueifAvailable("134", value); }
        }

        private string pIPE_135 = "";
        public string PIPE_135
        {
            get { return pIPE_135; }
            set { pIPE_135 = ReturnValueifAvailable("135", value); }
        }

        private string pIPE_136 = "";
        public string PIPE_136
        {
            get { return pIPE_136; }
            set { pIPE_136 = ReturnValueifAvailable("136", value); }
        }

        private string pIPE_137 = "";
        public string PIPE_137
        {
            get { return pIPE_137; }
            set { pIPE_137 = ReturnValueifAvailable("137", value); }
        }

        private string pIPE_138 = "";
        public string PIPE_138
        {
            get { return pIPE_138; }
            set { pIPE_138 = ReturnValueifAvailable("138", value); }
        }

        private string pIPE_139 = "";
        public string PIPE_139
        {
            get { return pIPE_139; }
            set { pIPE_139 = ReturnValueifAvailable("139", value); }
        }

        private string pIPE_140 = "";
        public string PIPE_140
        {
            get { return pIPE_140; }
            set { pIPE_140 = ReturnValueifAvailable("140", value); }
        }

        private string pIPE_141 = "";
        public string PIPE_141
        {
            get { return pIPE_141; }
            set { pIPE_141 = ReturnValueifAvailable("141", value); }
        }

        private string pIPE_142 = "";
        public string PIPE_142
        {
            get { return pIPE_142; }
            set { pIPE_142 = ReturnValueifAvailable("142", value); }
        }

        private string pIPE_143 = "";
        public string PIPE_143
        {
            get { return pIPE_143; }
            set { pIPE_143 = ReturnValueifAvailable("143", value); }
        }

        private string pIPE_144 = "";
        public string PIPE_144
        {
            get { return pIPE_144; }
            set { pIPE_144 = ReturnValueifAvailable("144", value); }
        }

        private string pIPE_145 = "";
        public string PIPE_145
        {
            get { return pIPE_145; }
            set { pIPE_145 = ReturnValueifAvailable("145", value); }
        }

        private string pIPE_146 = "";
        public string PIPE_146
        {
            get { return pIPE_146; }
            set { pIPE_146 = ReturnValueifAvailable("146", value); }
        }

        private string pIPE_147 = "";
        public string PIPE_147
        {
            get { return pIPE_147; }
            set { pIPE_147 = ReturnValueifAvailable("147", value); }
        }

        private string pIPE_148 = "";
        public string PIPE_148
        {
            get { return pIPE_148; }
            set { pIPE_148 = ReturnValueifAvailable("148", value); }
        }

        private string pIPE_149 = "";
        public string PIPE_149
        {
            get { return pIPE_149; }
            set { pIPE_149 = ReturnValueifAvailable("149", value); }
        }

        private string pIPE_150 = "";
        public string PIPE_150
        {
            get { return pIPE_150; }
            set { pIPE_150 = ReturnValueifAvailable("150", value); }
        }

        private string pIPE_151 = "";
        public string PIPE_151
        {
            get { return pIPE_151; }
            set { pIPE_151 = ReturnValueifAvailable("151", value); }
        }

        private string pIPE_152 = "";
        public string PIPE_152
        {
            get { return pIPE_152; }
            set { pIPE_152 = ReturnValueifAvailable("152", value); }
        }

        private string pIPE_153 = "";
        public string PIPE_153
        {
            get { return pIPE_153; }
            set { pIPE_153 = ReturnValueifAvailable("153", value); }
        }

        /// <summary>
        /// This is the last filtered property. A new code would need a backing field starting at ""
        /// and a property whose setter passes the new three-digit literal to
        /// ReturnValueifAvailable. The reflection helpers find members only by name and hold no
        /// list of codes, so nothing else picks up a new code automatically.
        /// </summary>
        private string pIPE_154 = "";
        public string PIPE_154
        {
            get { return pIPE_154; }
            // A value assigned while AVAIL_PSIZES is null is stored exactly as given, including
            // null. So this property, like every PIPE_nnn property, can hold null and not only ""
            // or text.
            set { pIPE_154 = ReturnValueifAvailable("154", value); }
        }

        /// <summary>
        /// This is the first of the auto-properties PIPE_001_TT through PIPE_154_TT. Unlike the
        /// PIPE_nnn properties, they are not filtered by AVAIL_PSIZES and start as null rather than
        /// "". GetValuebyName therefore throws if one is read before being assigned.
        /// </summary>
        public string PIPE_001_TT { get; set; }

        public string PIPE_002_TT { get; set; }

        public string PIPE_003_TT { get; set; }

        public string PIPE_004_TT { get; set; }

        public string PIPE_005_TT { get; set; }

        public string PIPE_006_TT { get; set; }

        public string PIPE_007_TT { get; set; }

        public string PIPE_008_TT { get; set; }

        public string PIPE_009_TT { get; set; }

        public string PIPE_010_TT { get; set; }

        public string PIPE_011_TT { get; set; }

        public string PIPE_012_TT { get; set; }

        public string PIPE_013_TT { get; set; }

        public string PIPE_014_TT { get; set; }

        public string PIPE_015_TT { get; set; }

        public string PIPE_016_TT { get; set; }

        public string PIPE_017_TT { get; set; }

        public string PIPE_018_TT { get; set; }

        public string PIPE_019_TT { get; set; }

        public string PIPE_020_TT { get; set; }

        public string PIPE_021_TT { get; set; }

        public string PIPE_022_TT { get; set; }

        public string PIPE_023_TT { get; set; }

        public string PIPE_024_TT { get; set; }

        public string PIPE_025_TT { get; set; }

        public string PIPE_026_TT { get; set; }

        public string PIPE_027_TT { get; set; }

        public string PIPE_028_TT { get; set; }

        public string PIPE_029_TT { get; set; }

        public string PIPE_030_TT { get; set; }

        public string PIPE_031_TT { get; set; }

        public string PIPE_032_TT { get; set; }

        public string PIPE_033_TT { get; set; }

        public string PIPE_034_TT { get; set; }

        public string PIPE_035_TT { get; set; }

        public string PIPE_036_TT { get; set; }

        public string PIPE_037_TT { get; set; }

        public string PIPE_038_TT { get; set; }

        public string PIPE_039_TT { get; set; }

        public string PIPE_040_TT { get; set; }

        public string PIPE_041_TT { get; set; }

        public string PIPE_042_TT { get; set; }

        public string PIPE_043_TT { get; set; }

        public string PIPE_044_TT { get; set; }

        public string PIPE_045_TT { get; set; }

        public string PIPE_046_TT { get; set; }

        public string PIPE_047_TT { get; set; }

        public string PIPE_048_TT { get; set; }

        public string PIPE_049_TT { get; set; }

        public string PIPE_050_TT { get; set; }

        public string PIPE_051_TT { get; set; }

        public string PIPE_052_TT { get; set; }

        public string PIPE_053_TT { get; set; }

        public string PIPE_054_TT { get; set; }

        public string PIPE_055_TT { get; set; }

        public string PIPE_056_TT { get; set; }

        public string PIPE_057_TT { get; set; }

        public string PIPE_058_TT { get; set; }

        public string PIPE_059_TT { get; set; }

        public string PIPE_060_TT { get; set; }

        public string PIPE_061_TT { get; set; }

        public string PIPE_062_TT { get; set; }

        public string PIPE_063_TT { get; set; }

        public string PIPE_064_TT { get; set; }

        public string PIPE_065_TT { get; set; }

        public string PIPE_066_TT { get; set; }

        public string PIPE_067_TT { get; set; }

        public string PIPE_068_TT { get; set; }

        public string PIPE_069_TT { get; set; }

        public string PIPE_070_TT { get; set; }

        public string PIPE_071_TT { get; set; }

        public string PIPE_072_TT { get; set; }

        public string PIPE_073_TT { get; set; }

        public string PIPE_074_TT { get; set; }

        public string PIPE_075_TT { get; set; }

        public string PIPE_076_TT { get; set; }

        public string PIPE_077_TT { get; set; }

        public string PIPE_078_TT { get; set; }

        public string PIPE_079_TT { get; set; }

        public string PIPE_080_TT { get; set; }

        public string PIPE_081_TT { get; set; }

        public string PIPE_082_TT { get; set; }

        public string PIPE_083_TT { get; set; }

        public string PIPE_084_TT { get; set; }

        public string PIPE_085_TT { get; set; }

        public string PIPE_086_TT { get; set; }

        public string PIPE_087_TT { get; set; }

        public string PIPE_088_TT { get; set; }

        public string PIPE_089_TT { get; set; }

        public string PIPE_090_TT { get; set; }

        public string PIPE_091_TT { get; set; }

        public string PIPE_092_TT { get; set; }

        public string PIPE_093_TT { get; set; }

        public string PIPE_094_TT { get; set; }

        public string PIPE_095_TT { get; set; }

        public string PIPE_096_TT { get; set; }

        public string PIPE_097_TT { get; set; }

        public string PIPE_098_TT { get; set; }

        public string PIPE_099_TT { get; set; }

        public string PIPE_100_TT { get; set; }

        public string PIPE_101_TT { get; set; }

        public string PIPE_102_TT { get; set; }

        public string PIPE_103_TT { get; set; }

        public string PIPE_104_TT { get; set; }

        public string PIPE_105_TT { get; set; }

        public string PIPE_106_TT { get; set; }

        public string PIPE_107_TT { get; set; }

        public string PIPE_108_TT { get; set; }

        public string PIPE_109_TT { get; set; }

        public string PIPE_110_TT { get; set; }

        public string PIPE_111_TT { get; set; }

        public string PIPE_112_TT { get; set; }

        public string PIPE_113_TT { get; set; }

        public string PIPE_114_TT { get; set; }

        public string PIPE_115_TT { get; set; }

        public string PIPE_116_TT { get; set; }

        public string PIPE_117_TT { get; set; }

        public string PIPE_118_TT { get; set; }

        public string PIPE_119_TT { get; set; }

        public string PIPE_120_TT { get; set; }

        public string PIPE_121_TT { get; set; }

        public string PIPE_122_TT { get; set; }

        public string PIPE_123_TT { get; set; }

        public string PIPE_124_TT { get; set; }

        public string PIPE_125_TT { get; set; }

        public string PIPE_126_TT { get; set; }

        public string PIPE_127_TT { get; set; }

        public string PIPE_128_TT { get; set; }

        public string PIPE_129_TT { get; set; }

        public string PIPE_130_TT { get; set; }

        public string PIPE_131_TT { get; set; }

        public string PIPE_132_TT { get; set; }

        public string PIPE_133_TT { get; set; }

        public string PIPE_134_TT { get; set; }

        public string PIPE_135_TT { get; set; }

        public string PIPE_136_TT { get; set; }

        public string PIPE_137_TT { get; set; }

        public string PIPE_138_TT { get; set; }

        public string PIPE_139_TT { get; set; }

        public string PIPE_140_TT { get; set; }

        public string PIPE_141_TT { get; set; }

        public string PIPE_142_TT { get; set; }

        public string PIPE_143_TT { get; set; }

        public string PIPE_144_TT { get; set; }

        public string PIPE_145_TT { get; set; }

        public string PIPE_146_TT { get; set; }

        public string PIPE_147_TT { get; set; }

        public string PIPE_148_TT { get; set; }

        public string PIPE_149_TT { get; set; }

        public string PIPE_150_TT { get; set; }

        public string PIPE_151_TT { get; set; }

        public string PIPE_152_TT { get; set; }

        public string PIPE_153_TT { get; set; }

        /// <summary>
        /// The last companion property. Names built as PIPE_ plus a three-digit number plus _TT
        /// reach these properties through SetValuebyName and GetValuebyName. Any number outside 001
        /// to 154 matches no property and follows the unknown-name behaviour of each helper.
        /// </summary>
        public string PIPE_154_TT { get; set; }

        /// <summary>
        /// Returns the text of the public property whose name equals fldName exactly, found by
        /// reflection on GRD_RB. The lookup is case-sensitive, so "pipe_001" does not find
        /// PIPE_001. Private backing fields such as pIPE_001 are never found. For example, once a
        /// direct assignment of "X" to PIPE_007 is kept by the filter, GetValuebyName("PIPE_007")
        /// returns "X". On a new object, GetValuebyName("ID") returns "0".
        /// </summary>
        public string GetValuebyName(string fldName)
        {

            // The local shares the method's name and only carries the result from the read to the
            // return. Its initial "" is always overwritten or the method throws first, so "" never
            // reaches the caller from here.
            string GetValuebyName = "";

            // The lookup uses typeof(GRD_RB), not the runtime type. On an instance of a derived
            // class, only properties visible on GRD_RB are searched.
            Type tBuild = typeof(GRD_RB);
            // GetProperty returns null for a name that matches nothing, and there is no check
            // before the next line, which then throws NullReferenceException. A null fldName makes
            // GetProperty itself throw ArgumentNullException.
            System.Reflection.PropertyInfo propFldName = tBuild.GetProperty(fldName);
            // GetValue returns the value as an object. Calling ToString on a null value throws
            // NullReferenceException. That happens for any auto-property not yet assigned, and for
            // a PIPE_nnn property assigned null while AVAIL_PSIZES was null. For ID, ToString
            // gives the decimal text of the boxed int.
            GetValuebyName = propFldName.GetValue(this).ToString();

            return GetValuebyName;

        }

        /// <summary>
        /// Assigns val to the property named fldName through that property's setter. PIPE_nnn names
        /// therefore pass through ReturnValueifAvailable exactly as a direct assignment would.
        /// Setting AVAIL_PSIZES by name changes the filter for every later call. A name that
        /// matches no property is ignored without error. ID, being an int, cannot take the string
        /// val, and reflection throws ArgumentException for it.
        /// </summary>
        public void SetValuebyName(string fldName, string val)

        {

            // Same lookup as GetValuebyName: exact, case-sensitive, and limited to public
            // properties reachable from GRD_RB.
            Type tBuild = typeof(GRD_RB);
            System.Reflection.PropertyInfo propFldName = tBuild.GetProperty(fldName);
            // This null check turns an unknown name into a silent no-op. GetValuebyName, by
            // contrast, throws for the same name, so a failed write and a failed read behave
            // differently.
            if (propFldName != null)
                propFldName.SetValue(this, val);

        }

        /// <summary>
        /// Decides what a PIPE_nnn setter stores. pSIZES is the three-digit code of the property
        /// being set, and st1 is the incoming value. The method returns either st1 itself or an
        /// empty string, never any other text. It reads AVAIL_PSIZES at call time and stores
        /// nothing, so the outcome depends on the order in which properties are assigned.
        /// </summary>
        private string ReturnValueifAvailable(string pSIZES, string st1)
        {
            // A null AVAIL_PSIZES turns filtering off completely, and that is the state of a newly
            // created object. Any PIPE value assigned before AVAIL_PSIZES is therefore kept, null
            // included.
            if (AVAIL_PSIZES == null)
            {
                return st1;
            }
            else
            {
                // Only a result greater than zero from the InStr helper keeps the value; a zero or
                // negative result blanks it. Example: if InStr locates "012" in AVAIL_PSIZES at
                // any positive position, PIPE_012 keeps its value. If InStr returns 0 for "013",
                // PIPE_013 is blanked.
                if (RalleTro.Extensions.StringExtensions.InStr(AVAIL_PSIZES, pSIZES) > 0)
                {
                    return st1;
                }
                else
                {
                    // An empty string, not null, marks a filtered-out code, so the stored value
                    // stays readable by GetValuebyName. A caller seeing "" cannot tell a rejected
                    // code from one that was never assigned, since both read back as "".
                    return "";
                }
            }


        }

    }

}
