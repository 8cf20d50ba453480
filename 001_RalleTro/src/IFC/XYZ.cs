namespace RalleTro.IFC
{
    /// <summary>A point or direction in model space by its X, Y and Z components.</summary>
    public readonly struct XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
