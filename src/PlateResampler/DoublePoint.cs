namespace PlateResampler
{
	/// <summary>
	/// A pixel position or an RA and Dec pair, copied by value.
	/// </summary>
	public struct DoublePoint
	{
		public double X;
		public double Y;

		public DoublePoint(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}
	}
}
