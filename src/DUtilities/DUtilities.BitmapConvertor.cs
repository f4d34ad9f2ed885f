namespace DUtilities
{
	using System.Drawing;

	/// <summary>
	/// Holds the pixels of one bitmap in memory, row after row, at index w + W*h.
	/// </summary>
	public class BitmapConvertor
	{
		private string oldFileName;
		private int Hold;
		private int Wold;
		
		Color[] temp;
		
		public BitmapConvertor(int W, int H)
		{	
			Hold = H;
			Wold = W;
			temp = new Color[Wold*Hold];
		}
		
		public Color getOldPixel(int w, int h)
		{
			return this.temp[w+Wold*h];
		}

		public void setOldPixel(int w, int h, Color c)
		{
			temp[w+Wold*h] = c; 
		}
		
		/// <summary>
		/// Reads only the first Wold by Hold pixels. A file smaller than that makes GetPixel throw.
		/// </summary>
		public void load(string bitmapFileName)
		{
			this.oldFileName = bitmapFileName;
			using (Bitmap inBitmap = new Bitmap(bitmapFileName))
			{
				for(int h = 0; h < this.Hold; h++)
				{
					for(int w = 0; w <this.Wold; w++)
					{
						this.setOldPixel(w,h,inBitmap.GetPixel(w,h));
					}  
				}
			}
		}

		public void save(string newFileName)
		{
			int realHeight = Hold;
			int realWidth = Wold;
			
			// The saved bitmap is one pixel smaller in each direction and is never filled with the
			// loaded pixels.
			realHeight -= 1;
			realWidth -= 1;

		
			Bitmap inBitmap = new Bitmap(this.oldFileName);
			Bitmap outBitmap = new Bitmap(realWidth, realHeight);
		
			outBitmap.Save(newFileName);
		}
	
	}
}
