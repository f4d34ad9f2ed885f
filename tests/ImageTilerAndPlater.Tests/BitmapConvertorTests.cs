/*
 * Checks that BitmapConvertor round-trips a picture. A 3 by 2 PNG is written pixel by pixel, then
 * loaded, one pixel is changed with setOldPixel, and the result is saved and read back.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DUtilities;
using Xunit;

namespace ImageTilerAndPlater.Tests
{
	public class BitmapConvertorTests
	{
		[Fact]
		public void SavedPictureHoldsTheLoadedAndChangedPixels()
		{
			string folder = TestPictures.Folder();
			string loaded = Path.Combine(folder, "loaded.png");
			string saved = Path.Combine(folder, "saved.png");
			using (Bitmap bitmap = new Bitmap(3, 2))
			{
				for (int h = 0; h < 2; h++)
				{
					for (int w = 0; w < 3; w++)
					{
						// Red is 40 per column and green is 100 per row, so pixel (2,0) is
						// (80,0,7), the colour the first assertion expects.
						bitmap.SetPixel(w, h, Color.FromArgb(255, 40 * w, 100 * h, 7));
					}
				}
				bitmap.Save(loaded, ImageFormat.Png);
			}

			BitmapConvertor convertor = new BitmapConvertor(3, 2);
			convertor.load(loaded);
			convertor.setOldPixel(1, 1, Color.FromArgb(255, 1, 2, 3));
			convertor.save(saved);

			using (Bitmap result = new Bitmap(saved))
			{
				Assert.Equal(3, result.Width);
				Assert.Equal(2, result.Height);
				Assert.Equal(Color.FromArgb(255, 80, 0, 7).ToArgb(), result.GetPixel(2, 0).ToArgb());
				// Without setOldPixel this pixel would be (40,100,7).
				Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), result.GetPixel(1, 1).ToArgb());
			}
		}
	}
}
