/*
 * Reads places from a small WTML-style catalogue and checks the parsed fields, name merging and
 * cloning. The first place carries a foreground image set, the second has an RA that is not a
 * number, and the third is an Earth place. Places parses the catalogue afresh on each call, so no
 * test sees objects that another test built or changed.
 */
using System.Globalization;
using System.Threading;
using System.Xml;
using FromTerraViewer;
using PlateResampler;
using Xunit;

namespace ImageTilerAndPlater.Tests
{
	public class PlaceItemTests
	{
		private const string Catalogue =
			"<Folder>" +
			"<Place Name=\"Orion Nebula\" RA=\"5.5881\" Dec=\"-5.391\" Classification=\"EmissionNebula\" Opacity=\"150\">" +
			"<ForegroundImageSet><ImageSet Name=\"Orion in X-rays\" Projection=\"Toast\" BandPass=\"XRay\" TileLevels=\"4\" " +
			"BaseDegreesPerTile=\"2\" Url=\"http://localhost/tiles.aspx?q={1},{2},{3},orionx\">" +
			"<Credits>Test Observatory</Credits></ImageSet></ForegroundImageSet></Place>" +
			"<Place Name=\"Crab\" RA=\"x\" Dec=\"22.01\" Classification=\"SupernovaRemnant\"/>" +
			"<Place Name=\"Quito\" DataSetType=\"Earth\" RA=\"-78.5\" Dec=\"-0.22\" ZoomLevel=\"0.5\"/>" +
			"</Folder>";

		private static XmlNodeList Places()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(Catalogue);
			return document.GetElementsByTagName("Place");
		}

		[Fact]
		public void CataloguePlaceIsReadWithItsImage()
		{
			// The catalogue's dot-decimal numbers read the same under a decimal-comma culture.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				XmlNodeList places = Places();
				PlaceItem orion = PlaceItem.FromPlaceItemNode(places[0]);
				Assert.Equal(5.5881, orion.RA, 9);
				Assert.Equal(-5.391, orion.Dec, 9);
				Assert.Equal(Classification.EmissionNebula, orion.Classification);
				// The catalogue's Opacity of 150 is expected to read back as 100.
				Assert.Equal(100, orion.Opacity);
				ImageItem image = orion.ForegroundImage;
				// These come from the nested ImageSet's TileLevels and BaseDegreesPerTile
				// attributes.
				Assert.Equal(4, image.MaxLevel());
				Assert.Equal(2, image.BaseTileDegrees());
				Assert.Equal(ProjectionType.Toast, image.Projection);
				Assert.Equal(BandPass.XRay, image.Band);
				Assert.Equal("Test Observatory", image.Credits);
				// The expected ID, orionx, is the last part of the tile URL's query.
				Assert.Equal("orionx", image.ID);

				// FirstChild twice steps from the Place through ForegroundImageSet to the ImageSet
				// element.
				ImageItem fromWtml = ImageItem.FromWtmlNode(places[0].FirstChild.FirstChild);
				Assert.Equal("Orion in X-rays", fromWtml.Title);
				Assert.Equal("http://localhost/tiles.aspx?q={1},{2},{3},orionx", fromWtml.ImageUrl);
				Assert.Equal(4, fromWtml.MaxLevel());
				Assert.Equal(2, fromWtml.BaseTileDegrees());

				PlaceItem crab = PlaceItem.FromPlaceItemNode(places[1]);
				// The RA "x" does not parse; RA is expected to be 0 while Dec and Classification
				// still read.
				Assert.Equal(0, crab.RA);
				Assert.Equal(22.01, crab.Dec, 9);
				Assert.Equal(Classification.SupernovaRemnant, crab.Classification);

				PlaceItem quito = PlaceItem.FromPlaceItemNode(places[2]);
				// For an Earth place the RA attribute holds -78.5 and is expected to read as it
				// stands.
				Assert.Equal(ImageSetType.Earth, quito.Type);
				Assert.Equal(-78.5, quito.RA, 9);
				Assert.Equal(0.5, quito.ZoomLevel, 9);

				XmlDocument unknownBand = new XmlDocument();
				// An unknown BandPass name is expected to fall back to Visible, and CenterX to
				// supply the RA.
				unknownBand.LoadXml("<ImageSet BandPass=\"FarInfrared\" CenterX=\"83.82\" Projection=\"Toast\" Url=\"http://localhost/fir.png\"/>");
				ImageItem farInfrared = ImageItem.FromImageItemNode(unknownBand.DocumentElement);
				Assert.Equal(BandPass.Visible, farInfrared.Band);
				Assert.Equal(83.82, farInfrared.RA, 9);
				Assert.Equal(ProjectionType.Toast, farInfrared.Projection);
				Assert.Equal("http://localhost/fir.png", farInfrared.ImageUrl);
			}
			finally
			{
				// Restoring the culture in finally keeps a failed assertion from leaving de-DE on
				// the thread for later tests.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void NamesAreMergedWithoutGapsOrDuplicates()
		{
			PlaceItem m42 = new PlaceItem();
			// A name that a later name in the same list starts with is dropped, so M42 gives way
			// to M42 Orion.
			m42.AddNames("M42;M42 Orion");
			Assert.Equal("M42 Orion", m42.GetNameString());
			m42.AddNames("Trapezium");
			Assert.Equal("M42 Orion;Trapezium", m42.GetNameString());

			PlaceItem jupiter = new PlaceItem();
			jupiter.AddNames("jupiter");
			// jupiter is dropped here too, although the longer names arrive in a later call.
			jupiter.AddNames("jupiterage;jupiter2010");
			Assert.Equal("jupiterage;jupiter2010", jupiter.GetNameString());

			PlaceItem io = new PlaceItem();
			io.AddNames("Jupiter");
			// A repeat that differs only in case is not added, and the first spelling, Jupiter, is
			// kept.
			io.AddNames("jupiter;Io");
			Assert.Equal("Jupiter;Io", io.GetNameString());
		}

		[Fact]
		public void CloneCopiesThePlaceAndAnyImage()
		{
			XmlNodeList places = Places();
			// A place without an image is expected to clone with a null ForegroundImage.
			PlaceItem quito = (PlaceItem) PlaceItem.FromPlaceItemNode(places[2]).Clone();
			Assert.Equal("Quito", quito.GetNameString());
			Assert.Equal(-78.5, quito.RA, 9);
			Assert.Null(quito.ForegroundImage);

			PlaceItem orion = PlaceItem.FromPlaceItemNode(places[0]);
			PlaceItem copy = (PlaceItem) orion.Clone();
			// The clone must carry its own copy of the image, not the same object.
			Assert.NotSame(orion.ForegroundImage, copy.ForegroundImage);
			Assert.Equal("orionx", copy.ForegroundImage.ID);
		}
	}
}
