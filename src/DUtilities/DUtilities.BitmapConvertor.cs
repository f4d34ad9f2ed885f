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
			
			using (Bitmap outBitmap = new Bitmap(realWidth, realHeight))
			{
				for(int h = 0; h < realHeight; h++)
				{
					for(int w = 0; w < realWidth; w++)
					{
						outBitmap.SetPixel(w,h,this.getOldPixel(w,h));
					}
				}
				outBitmap.Save(newFileName);
			}
		}
	
	}
}
