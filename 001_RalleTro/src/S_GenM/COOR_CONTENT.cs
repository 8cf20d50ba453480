namespace RalleTro.S_GenM
{
    public class COOR_CONTENT
    {
        public int FID = -1;
        public int NODE = 0;
        public string CONTENT = "";
        public double PSIZEN = 0;



        /// <summary>
        /// Leaves every field at its initializer value, such as FID at -1.
        /// </summary>
        public COOR_CONTENT()
        {
        }


    }
}
