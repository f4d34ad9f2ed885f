/*
 * Holds a fixed-size grid of colors for a bitmap. The constructor sets the width and height, load
 * copies that many pixels from an image file, and save writes the grid to a new file at the same
 * size, so load must come before save for the output to carry the image.
 */
namespace DUtilities
{
	using System.Drawing;

	public class BitmapConvertor
	{
		private string oldFileName;
		private int oldHeight;
		private int oldWidth;
		
		/// <summary>
		/// Row-major storage: pixel (w, h) sits at w + width × h. With width 4, pixel (1, 2) is at
		/// index 9.
		/// </summary>
		Color[] oldPixels;
		
		public BitmapConvertor(int W, int H)
		{	
			oldHeight = H;
			oldWidth = W;
			oldPixels = new Color[oldWidth*oldHeight];
		}
		
		public Color getOldPixel(int w, int h)
		{
			return this.oldPixels[w+oldWidth*h];
		}

		public void setOldPixel(int w, int h, Color c)
		{
			oldPixels[w+oldWidth*h] = c; 
		}
		
		/// <summary>
		/// Reads only the first oldWidth by oldHeight pixels. A file smaller than that makes GetPixel
		/// throw.
		/// </summary>
		public void load(string bitmapFileName)
		{
			this.oldFileName = bitmapFileName;
			using (Bitmap inBitmap = new Bitmap(bitmapFileName))
			{
				for(int h = 0; h < this.oldHeight; h++)
				{
					for(int w = 0; w <this.oldWidth; w++)
					{
						this.setOldPixel(w,h,inBitmap.GetPixel(w,h));
					}  
				}
			}
		}

		public void save(string newFileName)
		{
			using (Bitmap outBitmap = new Bitmap(this.oldWidth, this.oldHeight))
			{
				for(int h = 0; h < this.oldHeight; h++)
				{
					for(int w = 0; w < this.oldWidth; w++)
					{
						outBitmap.SetPixel(w,h,this.getOldPixel(w,h));
					}
				}
				outBitmap.Save(newFileName);
			}
		}
	
	}
}
