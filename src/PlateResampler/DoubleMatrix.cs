/*
 * Converts plate pixel coordinates to RA/Dec in degrees and back, using a linear 2x2 matrix about
 * a reference pixel and sky centre; the constructor precomputes the inverse so that InvTransform
 * undoes Transform.
 */
using System;

namespace PlateResampler
{
	internal class DoubleMatrix
	{
		double m11;
		double m12;
		double m21;
		double m22;
		double xCenter;
		double yCenter;
		double centerRA;
		double centerDec;

		double[,] array = new double[2,2];
		double[,] invArray = new double[2,2];

		public DoubleMatrix(
			double m11,
			double m12,
			double m21,
			double m22,
			double xCenter,
			double yCenter,
			double centerRa,
			double centerDec)
		{
			array[0,0] = m11;
			array[0,1] = m12;
			array[1,0] = m21;
			array[1,1] = m22;

			// Adjugate of the matrix, scaled below by the inverse determinant; for example,
			// diag(2,2) has determinant 4 and gives inverse diag(0.5,0.5).
			invArray[0,0] = m22;
			invArray[0,1] = -m12;
			invArray[1,0] = -m21;
			invArray[1,1] = m11;
			
			this.xCenter = xCenter;
			this.yCenter = yCenter;
			this.centerDec = centerDec;
			this.centerRA = centerRa;

			double invDet = 1/(array[0,0]*array[1,1]-array[1,0]*array[0,1]);
			invArray[0,0] *= invDet;
			invArray[0,1] *= invDet;
			invArray[1,0] *= invDet;
			invArray[1,1] *= invDet;
		}

		public DoublePoint Transform(DoublePoint point)
		{
			point.X -= xCenter;
			// The y offset is negated, so rows counting down the image give offsets that grow
			// upward.
			point.Y = -(point.Y - yCenter);

			double dec = centerDec + (point.X*array[0,1] + point.Y*array[1,1]);
            // The RA offset is divided by cos(Dec), so one pixel step spans more RA near the
            // poles.
            double ra = centerRA + ((point.X * array[0, 0] + point.Y * array[1, 0]) *(1/Math.Cos(dec / 180 * Math.PI)));

            return new DoublePoint(ra, dec);
		}


		public DoublePoint InvTransform(DoublePoint point)
		{
			point.X -= centerRA;
			// This reverses the cos(Dec) scaling from Transform, using the given Dec, before the
			// inverse matrix is applied.
			point.X *= Math.Cos(point.Y/180*Math.PI);
			point.Y -= centerDec;

			double x = xCenter + (point.X*invArray[0,0] + point.Y*invArray[1,0]);
			double y = yCenter - ((point.X*invArray[0,1]) + point.Y*invArray[1,1]);

			return new DoublePoint(x,y);
		}

	}
}
