/*
 * Checks ImageItem's tile-pyramid arithmetic, its pixel-to-sky matrix, and its ID and URL
 * handling. It also checks the reading of AVM tags from a JPEG into an ImageItem and then into a
 * PlaceItem. Each picture is written by TestPictures into a fresh folder, so the tests share no
 * files.
 */
using System;
using System.IO;
using System.Xml;
using PlateResampler;
using Xunit;

namespace ImageTilerAndPlater.Tests
{
	public class ImageItemTests
	{
		[Fact]
		public void TilePyramidFollowsWhatDefinesTheScale()
		{
			ImageItem image = new ImageItem();
			image.SizeX = 1000;
			image.SizeY = 800;
			image.ScaleDefinedBy = ScaleDefn.DegPerPix;
			image.ImageScaleY = 0.0005;
			// 1024 is the smallest power of two that is not below the 1000-pixel width.
			Assert.Equal(2, image.MaxLevel());
			Assert.Equal(1024, image.SidePowerOfTwoContainingSquare());
			// The height is 800 pixels × 0.0005 degrees = 0.4, and the base tile is the 1024-pixel
			// square × 0.0005 = 0.512.
			Assert.Equal(0.4, image.HeightDegrees(), 9);
			Assert.Equal(0.512, image.BaseTileDegrees(), 9);

			// Setting the height switches ScaleDefinedBy, and the base tile follows by the ratio
			// 1024/800: 1.0 × 1.28 = 1.28.
			image.HeightDegrees(1.0);
			Assert.Equal(ScaleDefn.DegHeightTile, image.ScaleDefinedBy);
			Assert.Equal(1.28, image.BaseTileDegrees(), 9);

			// Setting the base tile switches ScaleDefinedBy again, and the height becomes 2.0 ×
			// 800/1024 = 1.5625.
			image.BaseTileDegrees(2.0);
			Assert.Equal(ScaleDefn.DegHeightContainingTile, image.ScaleDefinedBy);
			Assert.Equal(1.5625, image.HeightDegrees(), 9);

			// An explicit level is kept after SizeX changes, while a fresh item with no size
			// reports -1.
			image.MaxLevel(5);
			image.SizeX = 10;
			Assert.Equal(5, image.MaxLevel());
			Assert.Equal(-1, new ImageItem().MaxLevel());
		}

		[Fact]
		public void PixelAndSkyMapBothWays()
		{
			double angle = 30 * Math.PI / 180;
			double scale = 0.001;
			// Builds a 0.001-degree pixel rotated by 30 degrees about reference pixel (500,400),
			// which maps to sky point (83.8, -5.4).
			DoubleMatrix matrix = new DoubleMatrix(scale * Math.Cos(angle), -scale * Math.Sin(angle),
				scale * Math.Sin(angle), scale * Math.Cos(angle), 500, 400, 83.8, -5.4);

			DoublePoint centre = matrix.Transform(new DoublePoint(500, 400));
			Assert.Equal(83.8, centre.X, 9);
			Assert.Equal(-5.4, centre.Y, 9);

			// A round trip through Transform and then InvTransform is expected to return the pixel
			// to within 1e-6.
			DoublePoint back = matrix.InvTransform(matrix.Transform(new DoublePoint(100, 700)));
			Assert.Equal(100, back.X, 6);
			Assert.Equal(700, back.Y, 6);
		}

		[Fact]
		public void IdsComeFromTheFileAndFollowIntoTheUrls()
		{
			// A file that does not exist still yields an item: its title is the name without the
			// extension, its size is 0 and its ID comes from HashID.
			ImageItem missing = ImageItem.FromImage(Path.Combine(TestPictures.Folder(), "No Such Picture.jpg"));
			Assert.Equal("No Such Picture", missing.Title);
			Assert.Equal(0, missing.FileSize);
			Assert.Equal(missing.HashID(), missing.ID);

			ImageItem image = new ImageItem();
			// The expected ID lowercases the name, drops the extension and turns the space into an
			// underscore.
			image.OriginalFile = "My Picture.JPG";
			Assert.Equal("my_picture", image.OrigFilenameID());

			image.UpdateID("old");
			image.ImageUrl = "http://localhost/old/{1}.png";
			image.ThumbnailUrl = "http://localhost/old.jpg";
			// Changing the ID is expected to replace "old" with "new" in both ImageUrl and
			// ThumbnailUrl.
			image.UpdateID("new");
			Assert.Equal("new", image.ID);
			Assert.Equal("http://localhost/new/{1}.png", image.ImageUrl);
			Assert.Equal("http://localhost/new.jpg", image.ThumbnailUrl);
		}

		[Fact]
		public void AvmTaggedPictureBecomesAnImageAndAPlace()
		{
			string folder = TestPictures.Folder();
			ImageItem image = ImageItem.FromAvmTaggedImage(TestPictures.Jpeg(folder, "orion.jpg", TestPictures.OrionPacket));
			Assert.Equal(83.8221, image.RA, 9);
			Assert.Equal(-5.3911, image.Dec, 9);
			// The packet's X scale is -0.0005 and its rotation is 30, yet the test expects a
			// positive scale and a rotation of -30.
			Assert.Equal(0.0005, image.ImageScaleX, 9);
			Assert.Equal(0.0005, image.ImageScaleY, 9);
			Assert.Equal(-30, image.Rotation, 9);
			Assert.Equal(1000, image.SizeX);
			Assert.Equal(800, image.SizeY);
			// The reference pixel (500,400) is the centre of the 1000 by 800 picture, and both
			// offsets are expected to be 0.
			Assert.Equal(0, image.OffsetX, 9);
			Assert.Equal(0, image.OffsetY, 9);
			Assert.Equal(2, image.MaxLevel());
			Assert.Equal(0.512, image.BaseTileDegrees(), 9);
			// Title joins the dc:subject keywords with semicolons; Credits is the photoshop
			// credit, a new line, then dc:description.
			Assert.Equal("Orion Nebula;Orion Nebula M42;Nebula", image.Title);
			Assert.Equal("Test Observatory" + Environment.NewLine + "Stars being born.", image.Credits);

			PlaceItem place = PlaceItem.FromImageItem(image);
			// 5.58814 is 83.8221 degrees divided by 15, in hours.
			Assert.Equal(5.58814, place.RA, 9);
			Assert.Equal(4.8, place.ZoomLevel, 9);
			Assert.Equal("Orion Nebula M42;Nebula", place.GetNameString());

			string attributes =
				"<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
				"<rdf:Description rdf:about=\"\" xmlns:photoshop=\"http://ns.adobe.com/photoshop/1.0/\" photoshop:Headline=\"Horsehead\"/>" +
				"<rdf:Description rdf:about=\"\" xmlns:avm=\"http://www.communicatingastronomy.org/avm/1.0/\" avm:Spatial.Rotation=\"30\">" +
				"<avm:Spatial.CDMatrix><rdf:Seq><rdf:li>0.00046984631</rdf:li><rdf:li>-0.00017101007</rdf:li>" +
				"<rdf:li>0.00017101007</rdf:li><rdf:li>0.00046984631</rdf:li></rdf:Seq></avm:Spatial.CDMatrix>" +
				"</rdf:Description></rdf:RDF></x:xmpmeta>";
			// This packet gives Headline and Spatial.Rotation as attributes and has a CD matrix
			// but no Scale. Its entries are 0.0005 × cos 20° and 0.0005 × sin 20°, and the
			// expected rotation is 20, not the attribute's 30.
			ImageItem horsehead = ImageItem.FromAvmTaggedImage(TestPictures.Jpeg(folder, "horsehead.jpg", attributes));
			Assert.Equal("Horsehead", horsehead.Title);
			Assert.Equal(20, horsehead.Rotation, 6);

			// With no packet, the title is the file name, Credits and RA keep their defaults, and
			// the scale source is Unknown.
			ImageItem plain = ImageItem.FromAvmTaggedImage(TestPictures.Jpeg(folder, "plain.jpg", null));
			Assert.Equal("plain", plain.Title);
			Assert.Equal("", plain.Credits);
			Assert.Equal(0, plain.RA);
			Assert.Equal(ScaleDefn.Unknown, plain.ScaleDefinedBy);
		}
	}
}
