namespace RalleTro.Extensions
{
    /// <summary>
    /// What a 3D view shows (per window) and the scales shared by all views: text and support size
    /// factors and the transparency (0 opaque ... 100 clear) given to elements.
    /// </summary>
    public class ViewOptions
    {
        public static double TxtGPS { get; set; } = 1.0;
        public static double TxtNodeNoGPS { get; set; } = 1.0;
        public static double SupGPS { get; set; } = 1.0;
        public static double Transparency { get; set; } = 0.0;

        public bool IsShowColumn { get; set; }
        public bool IsShowDim { get; set; }
        public bool IsShowDispl { get; set; }
        public bool IsShowLoad { get; set; }
        public bool IsShowNode { get; set; }
        public bool IsShowAnnotation { get; set; }
        public bool IsShowHotDeformed { get; set; }
        public bool IsShowCoordinates { get; set; }
    }
}
