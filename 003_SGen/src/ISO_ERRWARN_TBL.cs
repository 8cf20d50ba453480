namespace S_Gen
{
	public class ISO_ERRWARN_TBL
    {
        public int F_ID;
        public int CODE;
        public int NODE;
        /// <summary>
        /// Parameter order is ID, node, code, which differs from the field order.
        /// </summary>
        public ISO_ERRWARN_TBL(int _f_ID, int _nODE, int _cODE) // CODE 가 어떤 NODE 때문에 ERR 되었는지 기억해둠.
        {
            F_ID = _f_ID;
            CODE = _cODE;
            NODE = _nODE;
        } 
    } 
}
