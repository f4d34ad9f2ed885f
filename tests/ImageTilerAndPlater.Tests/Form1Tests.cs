/*
 * Builds Form1 from a tagged picture and a two-place catalogue. It checks that the list shows one
 * line per place: the picture's line first, then the catalogue places in file order.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ImageTilerAndPlater.Tests
{
	public class Form1Tests
	{
		[Fact]
		public void WindowListsOnePlaceALineInArgumentOrder()
		{
			string folder = TestPictures.Folder();
			string picture = TestPictures.Jpeg(folder, "orion.jpg", TestPictures.OrionPacket);
			string catalogue = Path.Combine(folder, "catalogue.WTML");
			File.WriteAllText(catalogue, "<Folder><Place Name=\"Crab\" RA=\"5.575\" Dec=\"22.01\"/>" +
				"<Place Name=\"Vega\" RA=\"18.6156\" Dec=\"38.78\"/></Folder>");

			using (Form1 form = new Form1(new string[] { picture, catalogue }))
			{
				ListBox list = (ListBox) form.Controls[0];
				Assert.Equal(3, list.Items.Count);
				// RA 5.588 is the packet's 83.8221 degrees divided by 15, in hours. "Orion Nebula"
				// is gone because the later name "Orion Nebula M42" starts with it.
				Assert.StartsWith("Orion Nebula M42;Nebula  RA 5.588", (string) list.Items[0]);
				// 1000x800 is the size of the JPEG that TestPictures writes.
				Assert.Contains("1000x800", (string) list.Items[0]);
				Assert.StartsWith("Crab  RA 5.575h", (string) list.Items[1]);
				Assert.StartsWith("Vega  RA 18.6156h", (string) list.Items[2]);
			}
		}
	}
}
