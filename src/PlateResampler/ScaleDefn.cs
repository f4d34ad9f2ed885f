namespace PlateResampler
{
	/// <summary>
	/// What an image's scale is given by: degrees per pixel, the height of the image in degrees, or
	/// the degrees of the top tile that contains it.
	/// </summary>
	public enum ScaleDefn
	{
		Unknown,
		DegPerPix,
		DegHeightTile,
		DegHeightContainingTile
	}
}
