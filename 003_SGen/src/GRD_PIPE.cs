using System;

namespace S_Gen
{
    /// <summary>
    /// One pipe-properties grid row: area, line number, spec, the row kind (ID_REF 0..5: material,
    /// schedule/thickness, corrosion allowance, fluid S.G., insulation density, insulation
    /// thickness) and a value per pipe size PIPE_001..PIPE_154, all held as strings, like GRD_RB.
    /// </summary>
    public class GRD_PIPE
    {
        public int ID { get; set; }

        public int ID_REF { get; set; }

        public string AREA { get; set; } = "_";

        public string LINENO { get; set; } = "";

        public string PIPESPEC { get; set; } = "";

        public string DESC { get; set; } = "";

        /// <summary>
        /// Set this before any PIPE_ value: an unlisted size then stores "" instead of the value.
        /// </summary>
        public string AVAIL_PSIZES { get; set; }

        private readonly string[] pIPE = CreateEmptyValues();

        private static string[] CreateEmptyValues()
        {
            string[] values = new string[155];
            for (int i = 0; i < values.Length; i++) values[i] = "";
            return values;
        }

        public string PIPE_001 { get { return pIPE[1]; } set { pIPE[1] = ReturnValueifAvailable("001", value); } }
        public string PIPE_002 { get { return pIPE[2]; } set { pIPE[2] = ReturnValueifAvailable("002", value); } }
        public string PIPE_003 { get { return pIPE[3]; } set { pIPE[3] = ReturnValueifAvailable("003", value); } }
        public string PIPE_004 { get { return pIPE[4]; } set { pIPE[4] = ReturnValueifAvailable("004", value); } }
        public string PIPE_005 { get { return pIPE[5]; } set { pIPE[5] = ReturnValueifAvailable("005", value); } }
        public string PIPE_006 { get { return pIPE[6]; } set { pIPE[6] = ReturnValueifAvailable("006", value); } }
        public string PIPE_007 { get { return pIPE[7]; } set { pIPE[7] = ReturnValueifAvailable("007", value); } }
        public string PIPE_008 { get { return pIPE[8]; } set { pIPE[8] = ReturnValueifAvailable("008", value); } }
        public string PIPE_009 { get { return pIPE[9]; } set { pIPE[9] = ReturnValueifAvailable("009", value); } }
        public string PIPE_010 { get { return pIPE[10]; } set { pIPE[10] = ReturnValueifAvailable("010", value); } }
        public string PIPE_011 { get { return pIPE[11]; } set { pIPE[11] = ReturnValueifAvailable("011", value); } }
        public string PIPE_012 { get { return pIPE[12]; } set { pIPE[12] = ReturnValueifAvailable("012", value); } }
        public string PIPE_013 { get { return pIPE[13]; } set { pIPE[13] = ReturnValueifAvailable("013", value); } }
        public string PIPE_014 { get { return pIPE[14]; } set { pIPE[14] = ReturnValueifAvailable("014", value); } }
        public string PIPE_015 { get { return pIPE[15]; } set { pIPE[15] = ReturnValueifAvailable("015", value); } }
        public string PIPE_016 { get { return pIPE[16]; } set { pIPE[16] = ReturnValueifAvailable("016", value); } }
        public string PIPE_017 { get { return pIPE[17]; } set { pIPE[17] = ReturnValueifAvailable("017", value); } }
        public string PIPE_018 { get { return pIPE[18]; } set { pIPE[18] = ReturnValueifAvailable("018", value); } }
        public string PIPE_019 { get { return pIPE[19]; } set { pIPE[19] = ReturnValueifAvailable("019", value); } }
        public string PIPE_020 { get { return pIPE[20]; } set { pIPE[20] = ReturnValueifAvailable("020", value); } }
        public string PIPE_021 { get { return pIPE[21]; } set { pIPE[21] = ReturnValueifAvailable("021", value); } }
        public string PIPE_022 { get { return pIPE[22]; } set { pIPE[22] = ReturnValueifAvailable("022", value); } }
        public string PIPE_023 { get { return pIPE[23]; } set { pIPE[23] = ReturnValueifAvailable("023", value); } }
        public string PIPE_024 { get { return pIPE[24]; } set { pIPE[24] = ReturnValueifAvailable("024", value); } }
        public string PIPE_025 { get { return pIPE[25]; } set { pIPE[25] = ReturnValueifAvailable("025", value); } }
        public string PIPE_026 { get { return pIPE[26]; } set { pIPE[26] = ReturnValueifAvailable("026", value); } }
        public string PIPE_027 { get { return pIPE[27]; } set { pIPE[27] = ReturnValueifAvailable("027", value); } }
        public string PIPE_028 { get { return pIPE[28]; } set { pIPE[28] = ReturnValueifAvailable("028", value); } }
        public string PIPE_029 { get { return pIPE[29]; } set { pIPE[29] = ReturnValueifAvailable("029", value); } }
        public string PIPE_030 { get { return pIPE[30]; } set { pIPE[30] = ReturnValueifAvailable("030", value); } }
        public string PIPE_031 { get { return pIPE[31]; } set { pIPE[31] = ReturnValueifAvailable("031", value); } }
        public string PIPE_032 { get { return pIPE[32]; } set { pIPE[32] = ReturnValueifAvailable("032", value); } }
        public string PIPE_033 { get { return pIPE[33]; } set { pIPE[33] = ReturnValueifAvailable("033", value); } }
        public string PIPE_034 { get { return pIPE[34]; } set { pIPE[34] = ReturnValueifAvailable("034", value); } }
        public string PIPE_035 { get { return pIPE[35]; } set { pIPE[35] = ReturnValueifAvailable("035", value); } }
        public string PIPE_036 { get { return pIPE[36]; } set { pIPE[36] = ReturnValueifAvailable("036", value); } }
        public string PIPE_037 { get { return pIPE[37]; } set { pIPE[37] = ReturnValueifAvailable("037", value); } }
        public string PIPE_038 { get { return pIPE[38]; } set { pIPE[38] = ReturnValueifAvailable("038", value); } }
        public string PIPE_039 { get { return pIPE[39]; } set { pIPE[39] = ReturnValueifAvailable("039", value); } }
        public string PIPE_040 { get { return pIPE[40]; } set { pIPE[40] = ReturnValueifAvailable("040", value); } }
        public string PIPE_041 { get { return pIPE[41]; } set { pIPE[41] = ReturnValueifAvailable("041", value); } }
        public string PIPE_042 { get { return pIPE[42]; } set { pIPE[42] = ReturnValueifAvailable("042", value); } }
        public string PIPE_043 { get { return pIPE[43]; } set { pIPE[43] = ReturnValueifAvailable("043", value); } }
        public string PIPE_044 { get { return pIPE[44]; } set { pIPE[44] = ReturnValueifAvailable("044", value); } }
        public string PIPE_045 { get { return pIPE[45]; } set { pIPE[45] = ReturnValueifAvailable("045", value); } }
        public string PIPE_046 { get { return pIPE[46]; } set { pIPE[46] = ReturnValueifAvailable("046", value); } }
        public string PIPE_047 { get { return pIPE[47]; } set { pIPE[47] = ReturnValueifAvailable("047", value); } }
        public string PIPE_048 { get { return pIPE[48]; } set { pIPE[48] = ReturnValueifAvailable("048", value); } }
        public string PIPE_049 { get { return pIPE[49]; } set { pIPE[49] = ReturnValueifAvailable("049", value); } }
        public string PIPE_050 { get { return pIPE[50]; } set { pIPE[50] = ReturnValueifAvailable("050", value); } }
        public string PIPE_051 { get { return pIPE[51]; } set { pIPE[51] = ReturnValueifAvailable("051", value); } }
        public string PIPE_052 { get { return pIPE[52]; } set { pIPE[52] = ReturnValueifAvailable("052", value); } }
        public string PIPE_053 { get { return pIPE[53]; } set { pIPE[53] = ReturnValueifAvailable("053", value); } }
        public string PIPE_054 { get { return pIPE[54]; } set { pIPE[54] = ReturnValueifAvailable("054", value); } }
        public string PIPE_055 { get { return pIPE[55]; } set { pIPE[55] = ReturnValueifAvailable("055", value); } }
        public string PIPE_056 { get { return pIPE[56]; } set { pIPE[56] = ReturnValueifAvailable("056", value); } }
        public string PIPE_057 { get { return pIPE[57]; } set { pIPE[57] = ReturnValueifAvailable("057", value); } }
        public string PIPE_058 { get { return pIPE[58]; } set { pIPE[58] = ReturnValueifAvailable("058", value); } }
        public string PIPE_059 { get { return pIPE[59]; } set { pIPE[59] = ReturnValueifAvailable("059", value); } }
        public string PIPE_060 { get { return pIPE[60]; } set { pIPE[60] = ReturnValueifAvailable("060", value); } }
        public string PIPE_061 { get { return pIPE[61]; } set { pIPE[61] = ReturnValueifAvailable("061", value); } }
        public string PIPE_062 { get { return pIPE[62]; } set { pIPE[62] = ReturnValueifAvailable("062", value); } }
        public string PIPE_063 { get { return pIPE[63]; } set { pIPE[63] = ReturnValueifAvailable("063", value); } }
        public string PIPE_064 { get { return pIPE[64]; } set { pIPE[64] = ReturnValueifAvailable("064", value); } }
        public string PIPE_065 { get { return pIPE[65]; } set { pIPE[65] = ReturnValueifAvailable("065", value); } }
        public string PIPE_066 { get { return pIPE[66]; } set { pIPE[66] = ReturnValueifAvailable("066", value); } }
        public string PIPE_067 { get { return pIPE[67]; } set { pIPE[67] = ReturnValueifAvailable("067", value); } }
        public string PIPE_068 { get { return pIPE[68]; } set { pIPE[68] = ReturnValueifAvailable("068", value); } }
        public string PIPE_069 { get { return pIPE[69]; } set { pIPE[69] = ReturnValueifAvailable("069", value); } }
        public string PIPE_070 { get { return pIPE[70]; } set { pIPE[70] = ReturnValueifAvailable("070", value); } }
        public string PIPE_071 { get { return pIPE[71]; } set { pIPE[71] = ReturnValueifAvailable("071", value); } }
        public string PIPE_072 { get { return pIPE[72]; } set { pIPE[72] = ReturnValueifAvailable("072", value); } }
        public string PIPE_073 { get { return pIPE[73]; } set { pIPE[73] = ReturnValueifAvailable("073", value); } }
        public string PIPE_074 { get { return pIPE[74]; } set { pIPE[74] = ReturnValueifAvailable("074", value); } }
        public string PIPE_075 { get { return pIPE[75]; } set { pIPE[75] = ReturnValueifAvailable("075", value); } }
        public string PIPE_076 { get { return pIPE[76]; } set { pIPE[76] = ReturnValueifAvailable("076", value); } }
        public string PIPE_077 { get { return pIPE[77]; } set { pIPE[77] = ReturnValueifAvailable("077", value); } }
        public string PIPE_078 { get { return pIPE[78]; } set { pIPE[78] = ReturnValueifAvailable("078", value); } }
        public string PIPE_079 { get { return pIPE[79]; } set { pIPE[79] = ReturnValueifAvailable("079", value); } }
        public string PIPE_080 { get { return pIPE[80]; } set { pIPE[80] = ReturnValueifAvailable("080", value); } }
        public string PIPE_081 { get { return pIPE[81]; } set { pIPE[81] = ReturnValueifAvailable("081", value); } }
        public string PIPE_082 { get { return pIPE[82]; } set { pIPE[82] = ReturnValueifAvailable("082", value); } }
        public string PIPE_083 { get { return pIPE[83]; } set { pIPE[83] = ReturnValueifAvailable("083", value); } }
        public string PIPE_084 { get { return pIPE[84]; } set { pIPE[84] = ReturnValueifAvailable("084", value); } }
        public string PIPE_085 { get { return pIPE[85]; } set { pIPE[85] = ReturnValueifAvailable("085", value); } }
        public string PIPE_086 { get { return pIPE[86]; } set { pIPE[86] = ReturnValueifAvailable("086", value); } }
        public string PIPE_087 { get { return pIPE[87]; } set { pIPE[87] = ReturnValueifAvailable("087", value); } }
        public string PIPE_088 { get { return pIPE[88]; } set { pIPE[88] = ReturnValueifAvailable("088", value); } }
        public string PIPE_089 { get { return pIPE[89]; } set { pIPE[89] = ReturnValueifAvailable("089", value); } }
        public string PIPE_090 { get { return pIPE[90]; } set { pIPE[90] = ReturnValueifAvailable("090", value); } }
        public string PIPE_091 { get { return pIPE[91]; } set { pIPE[91] = ReturnValueifAvailable("091", value); } }
        public string PIPE_092 { get { return pIPE[92]; } set { pIPE[92] = ReturnValueifAvailable("092", value); } }
        public string PIPE_093 { get { return pIPE[93]; } set { pIPE[93] = ReturnValueifAvailable("093", value); } }
        public string PIPE_094 { get { return pIPE[94]; } set { pIPE[94] = ReturnValueifAvailable("094", value); } }
        public string PIPE_095 { get { return pIPE[95]; } set { pIPE[95] = ReturnValueifAvailable("095", value); } }
        public string PIPE_096 { get { return pIPE[96]; } set { pIPE[96] = ReturnValueifAvailable("096", value); } }
        public string PIPE_097 { get { return pIPE[97]; } set { pIPE[97] = ReturnValueifAvailable("097", value); } }
        public string PIPE_098 { get { return pIPE[98]; } set { pIPE[98] = ReturnValueifAvailable("098", value); } }
        public string PIPE_099 { get { return pIPE[99]; } set { pIPE[99] = ReturnValueifAvailable("099", value); } }
        public string PIPE_100 { get { return pIPE[100]; } set { pIPE[100] = ReturnValueifAvailable("100", value); } }
        public string PIPE_101 { get { return pIPE[101]; } set { pIPE[101] = ReturnValueifAvailable("101", value); } }
        public string PIPE_102 { get { return pIPE[102]; } set { pIPE[102] = ReturnValueifAvailable("102", value); } }
        public string PIPE_103 { get { return pIPE[103]; } set { pIPE[103] = ReturnValueifAvailable("103", value); } }
        public string PIPE_104 { get { return pIPE[104]; } set { pIPE[104] = ReturnValueifAvailable("104", value); } }
        public string PIPE_105 { get { return pIPE[105]; } set { pIPE[105] = ReturnValueifAvailable("105", value); } }
        public string PIPE_106 { get { return pIPE[106]; } set { pIPE[106] = ReturnValueifAvailable("106", value); } }
        public string PIPE_107 { get { return pIPE[107]; } set { pIPE[107] = ReturnValueifAvailable("107", value); } }
        public string PIPE_108 { get { return pIPE[108]; } set { pIPE[108] = ReturnValueifAvailable("108", value); } }
        public string PIPE_109 { get { return pIPE[109]; } set { pIPE[109] = ReturnValueifAvailable("109", value); } }
        public string PIPE_110 { get { return pIPE[110]; } set { pIPE[110] = ReturnValueifAvailable("110", value); } }
        public string PIPE_111 { get { return pIPE[111]; } set { pIPE[111] = ReturnValueifAvailable("111", value); } }
        public string PIPE_112 { get { return pIPE[112]; } set { pIPE[112] = ReturnValueifAvailable("112", value); } }
        public string PIPE_113 { get { return pIPE[113]; } set { pIPE[113] = ReturnValueifAvailable("113", value); } }
        public string PIPE_114 { get { return pIPE[114]; } set { pIPE[114] = ReturnValueifAvailable("114", value); } }
        public string PIPE_115 { get { return pIPE[115]; } set { pIPE[115] = ReturnValueifAvailable("115", value); } }
        public string PIPE_116 { get { return pIPE[116]; } set { pIPE[116] = ReturnValueifAvailable("116", value); } }
        public string PIPE_117 { get { return pIPE[117]; } set { pIPE[117] = ReturnValueifAvailable("117", value); } }
        public string PIPE_118 { get { return pIPE[118]; } set { pIPE[118] = ReturnValueifAvailable("118", value); } }
        public string PIPE_119 { get { return pIPE[119]; } set { pIPE[119] = ReturnValueifAvailable("119", value); } }
        public string PIPE_120 { get { return pIPE[120]; } set { pIPE[120] = ReturnValueifAvailable("120", value); } }
        public string PIPE_121 { get { return pIPE[121]; } set { pIPE[121] = ReturnValueifAvailable("121", value); } }
        public string PIPE_122 { get { return pIPE[122]; } set { pIPE[122] = ReturnValueifAvailable("122", value); } }
        public string PIPE_123 { get { return pIPE[123]; } set { pIPE[123] = ReturnValueifAvailable("123", value); } }
        public string PIPE_124 { get { return pIPE[124]; } set { pIPE[124] = ReturnValueifAvailable("124", value); } }
        public string PIPE_125 { get { return pIPE[125]; } set { pIPE[125] = ReturnValueifAvailable("125", value); } }
        public string PIPE_126 { get { return pIPE[126]; } set { pIPE[126] = ReturnValueifAvailable("126", value); } }
        public string PIPE_127 { get { return pIPE[127]; } set { pIPE[127] = ReturnValueifAvailable("127", value); } }
        public string PIPE_128 { get { return pIPE[128]; } set { pIPE[128] = ReturnValueifAvailable("128", value); } }
        public string PIPE_129 { get { return pIPE[129]; } set { pIPE[129] = ReturnValueifAvailable("129", value); } }
        public string PIPE_130 { get { return pIPE[130]; } set { pIPE[130] = ReturnValueifAvailable("130", value); } }
        public string PIPE_131 { get { return pIPE[131]; } set { pIPE[131] = ReturnValueifAvailable("131", value); } }
        public string PIPE_132 { get { return pIPE[132]; } set { pIPE[132] = ReturnValueifAvailable("132", value); } }
        public string PIPE_133 { get { return pIPE[133]; } set { pIPE[133] = ReturnValueifAvailable("133", value); } }
        public string PIPE_134 { get { return pIPE[134]; } set { pIPE[134] = ReturnValueifAvailable("134", value); } }
        public string PIPE_135 { get { return pIPE[135]; } set { pIPE[135] = ReturnValueifAvailable("135", value); } }
        public string PIPE_136 { get { return pIPE[136]; } set { pIPE[136] = ReturnValueifAvailable("136", value); } }
        public string PIPE_137 { get { return pIPE[137]; } set { pIPE[137] = ReturnValueifAvailable("137", value); } }
        public string PIPE_138 { get { return pIPE[138]; } set { pIPE[138] = ReturnValueifAvailable("138", value); } }
        public string PIPE_139 { get { return pIPE[139]; } set { pIPE[139] = ReturnValueifAvailable("139", value); } }
        public string PIPE_140 { get { return pIPE[140]; } set { pIPE[140] = ReturnValueifAvailable("140", value); } }
        public string PIPE_141 { get { return pIPE[141]; } set { pIPE[141] = ReturnValueifAvailable("141", value); } }
        public string PIPE_142 { get { return pIPE[142]; } set { pIPE[142] = ReturnValueifAvailable("142", value); } }
        public string PIPE_143 { get { return pIPE[143]; } set { pIPE[143] = ReturnValueifAvailable("143", value); } }
        public string PIPE_144 { get { return pIPE[144]; } set { pIPE[144] = ReturnValueifAvailable("144", value); } }
        public string PIPE_145 { get { return pIPE[145]; } set { pIPE[145] = ReturnValueifAvailable("145", value); } }
        public string PIPE_146 { get { return pIPE[146]; } set { pIPE[146] = ReturnValueifAvailable("146", value); } }
        public string PIPE_147 { get { return pIPE[147]; } set { pIPE[147] = ReturnValueifAvailable("147", value); } }
        public string PIPE_148 { get { return pIPE[148]; } set { pIPE[148] = ReturnValueifAvailable("148", value); } }
        public string PIPE_149 { get { return pIPE[149]; } set { pIPE[149] = ReturnValueifAvailable("149", value); } }
        public string PIPE_150 { get { return pIPE[150]; } set { pIPE[150] = ReturnValueifAvailable("150", value); } }
        public string PIPE_151 { get { return pIPE[151]; } set { pIPE[151] = ReturnValueifAvailable("151", value); } }
        public string PIPE_152 { get { return pIPE[152]; } set { pIPE[152] = ReturnValueifAvailable("152", value); } }
        public string PIPE_153 { get { return pIPE[153]; } set { pIPE[153] = ReturnValueifAvailable("153", value); } }
        public string PIPE_154 { get { return pIPE[154]; } set { pIPE[154] = ReturnValueifAvailable("154", value); } }

        public string GetValuebyName(string fldName)
        {
            System.Reflection.PropertyInfo propFldName = typeof(GRD_PIPE).GetProperty(fldName);
            return propFldName.GetValue(this).ToString();
        }

        public void SetValuebyName(string fldName, string val)
        {
            System.Reflection.PropertyInfo propFldName = typeof(GRD_PIPE).GetProperty(fldName);
            if (propFldName != null)
                propFldName.SetValue(this, val);
        }

        private string ReturnValueifAvailable(string pSIZES, string st1)
        {
            if (AVAIL_PSIZES == null) return st1;
            return RalleTro.Extensions.StringExtensions.InStr(AVAIL_PSIZES, pSIZES) > 0 ? st1 : "";
        }
    }
}
