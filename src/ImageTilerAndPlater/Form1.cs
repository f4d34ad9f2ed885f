/*
 * Fills the window's list from the command-line paths, in their order. A .wtml catalogue adds one
 * line for each Place element, and any other path adds one line for the place made from its tagged
 * picture. A place with a foreground image also shows that image's size, levels, top tile degrees,
 * rotation and ID.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using PlateResampler;

namespace ImageTilerAndPlater
{
	/// <summary>
	/// Main window: one line for each place read from the pictures and catalogues named on the
	/// command line, in their order.
	/// </summary>
	public partial class Form1 : Form
	{
		public Form1(string[] args)
		{
			InitializeComponent();
			foreach (string path in args)
			{
				// Chosen by extension alone, ignoring case.
				if (path.EndsWith(".wtml", StringComparison.OrdinalIgnoreCase))
				{
					XmlDocument catalogue = new XmlDocument();
					catalogue.Load(path);
					// GetElementsByTagName finds Place elements at any depth, in document order.
					foreach (XmlNode node in catalogue.GetElementsByTagName("Place"))
					{
						this.AddPlace(PlaceItem.FromPlaceItemNode(node));
					}
				}
				else
				{
					this.AddPlace(PlaceItem.FromImageItem(ImageItem.FromAvmTaggedImage(path)));
				}
			}
		}

		private void AddPlace(PlaceItem place)
		{
			string line = string.Format("{0}  RA {1}h  Dec {2}  zoom {3}",
				place.GetNameString(), place.RA, place.Dec, place.ZoomLevel);
			ImageItem image = place.ForegroundImage;
			if (image != null)
			{
				line += string.Format("  {0}x{1}  levels {2}  top tile {3} deg  rotation {4}  ID {5}",
					image.SizeX, image.SizeY, image.MaxLevel(), image.BaseTileDegrees(), image.Rotation, image.ID);
			}
			this.placeList.Items.Add(line);
		}
	}
}
