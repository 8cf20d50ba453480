namespace RalleTro.Tools
{
    #region "PIPESTRESS 주요 변수 저장 클래스 정의부"

    public class DB_MATL_TBL
    {
        public string MATL_SPEC, MATL_GRADE;

        /// <summary>재료분류코드 : A105(SW), A234(BW), A182(SF), A20G(BT)</summary>
        public string MATL_ID_AP;

        public bool MATL_AVAIL;                 // 재료사용여부
        public string MATL_C2_DESC { get; set; }          // 재료복합규격 : ASTM A106 Gr. B(SEAMLESS)

        /// <summary>
        /// Stays 0 until a value is assigned, so 0 marks a row without an identifier.
        /// </summary>
        public int MATL_ID = 0;
    }

    public class DB_RB_TBL
    {
        public string RB_CATE, RB_TAG, RB_CONN, RB_PSIZE;               // RB_TAG : 100A, 150A, 200A
        public int RB_RATI;                                             // RB_RATI : 50%, 75%, 100%
        /// <summary>
        /// Defaults to 0.0 when no unit weight is set.
        /// </summary>
        public double RB_WGT = 0.0;                                     // 단위 중량
        public string RB_REF_FILE, RB_NPS;
        public double RB_OD;
        /// <summary>
        /// Null means no target length is set for that axis, as distinct from a length of zero.
        /// </summary>
        public double? RB_REF1, RB_REF2, RB_REF3;                       // 용접부 목표값 : X,Y,Z의 길이
        public string RB_CODE, RB_REMA;                                 // 비고 항목

    }

    #endregion
}
