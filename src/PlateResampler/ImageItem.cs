/*
 * Describes one image set: its sky position, pixel size, WCS matrix, tile scale and URLs. It can
 * be built from a WTML XML node, from a plain image file, or from an image carrying AVM tags in
 * XMP. The scale is stored in one of several forms, and ScaleDefinedBy says which one.
 * HeightDegrees and BaseTileDegrees convert between these forms through the pyramid side length.
 * MaxLevel derives that side length from SizeX and SizeY unless a caller has fixed it. Each
 * factory fills the public fields first and calls UpdateID near the end, so that any existing URLs
 * follow a changed ID.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using FromTerraViewer;


namespace PlateResampler
{
	public class ImageItem :  ICloneable
	{
		public string Title;
		public string Description = "";
		public string ObjectName; 
		public string Constellation = "";
		public string Credits;
		public double RA;
		public double Dec;
		public double ImageScaleX;
		public double ImageScaleY;
		public int SizeX;
		public int SizeY;
		public double FileSize;
		/// <summary>
		/// CenterPixel holds the WCS reference pixel and CenterRaDec the matching sky coordinate.
		/// Only FromAvmTaggedImage sets them from tag data, and CenterPixel feeds OffsetX and
		/// OffsetY.
		/// </summary>
		private DoublePoint CenterPixel;
		private DoublePoint CenterRaDec;
		public double OffsetX;
		public double OffsetY;
		public double Rotation;
		public double WcsCd11;
		public double WcsCd12;
		public double WcsCd21;
		public double WcsCd22;
		/// <summary>
		/// -1 means there is no level. MaxLevelRecalculateBasedOnImageDimensions produces it when
		/// both SizeX and SizeY are zero or less.
		/// </summary>
		private int maxLevel = -1;
		public int BaseTileLevel;
		public string ImageUrl;
		public string CreditsUrl;
		public string ThumbnailUrl;
		public string AltUrl;
		public string DemUrl;
		public string Ext = ".png";
		/// <summary>
		/// ImageBaseTileDegrees is read only under DegHeightContainingTile, ImageHeightDegrees only
		/// under DegHeightTile, and ImageScaleY under DegPerPix.
		/// </summary>
		public double ImageBaseTileDegrees;
		public double ImageHeightDegrees;
		/// <summary>
		/// Picks which stored scale field is authoritative. The one-argument HeightDegrees and
		/// BaseTileDegrees setters each switch it, so the last setter called decides.
		/// </summary>
		public ScaleDefn ScaleDefinedBy;

		public string ID;

		public string OriginalFile;
		public BandPass Band;
		public Classification Classif;
		public ProjectionType Projection;
		public ImageSetType Type;

        /// <summary>
        /// While this is false, MaxLevel recomputes the level from the current sizes on every call.
        /// MaxLevel(int) sets it to true and freezes the value.
        /// </summary>
        private bool maxLevelSetByCaller = false;

		public ImageItem()
		{
			this.Title = "";
			this.ObjectName = "";
			this.Credits = "";
			this.RA = 0;
			this.Dec = 0;
			this.ImageScaleX = 0;
			this.ImageScaleY = 0;
			this.SizeX = 0;
			this.SizeY = 0;
			this.FileSize = 0;
			this.CenterPixel = new DoublePoint();
			this.CenterRaDec = new DoublePoint();
			this.OffsetX = 0;
			this.OffsetY = 0;
			this.Rotation = 0;
			this.WcsCd11 = 0;
			this.WcsCd12 = 0;
			this.WcsCd21 = 0;
			this.WcsCd22 = 0;
			this.Description = "";
			this.ImageUrl = "";
			this.CreditsUrl = "";
			this.BaseTileLevel = 0;
			this.ThumbnailUrl = "";
			this.AltUrl = "";
			this.DemUrl = "";
			this.ID = "";
			this.OriginalFile = "";
			this.Band = BandPass.Visible;
			this.Classif = Classification.Unfiltered;
			this.Constellation = "AND";
			this.Projection = ProjectionType.Tangent;
			this.Type = ImageSetType.Sky;
			this.maxLevel = -1;
			this.maxLevelSetByCaller = false;
			this.ImageHeightDegrees = 0;
			this.ScaleDefinedBy = ScaleDefn.Unknown;
		}

		/// <summary>
		/// A fresh item is built and each field is assigned across, including the private level and
		/// its flag. A clone of an item with a caller-fixed level therefore does not start
		/// recalculating.
		/// </summary>
		public object Clone()
		{
			ImageItem ii = new ImageItem();
			ii.ObjectName = this.ObjectName;
			ii.AltUrl = this.AltUrl;
			ii.Band = this.Band;
			ii.BaseTileLevel = this.BaseTileLevel;
			ii.CenterPixel = this.CenterPixel;
			ii.CenterRaDec = this.CenterRaDec;
			ii.Classif = this.Classif;
			ii.Constellation = this.Constellation;
			ii.Credits = this.Credits;
			ii.CreditsUrl = this.CreditsUrl;
			ii.Dec = this.Dec;
			ii.DemUrl = this.DemUrl;
			ii.Description = this.Description;
			ii.Ext = this.Ext;
			ii.FileSize = this.FileSize;
			ii.ID = this.ID;
			ii.ImageBaseTileDegrees = this.ImageBaseTileDegrees;
			ii.ImageHeightDegrees = this.ImageHeightDegrees;
			ii.ImageScaleX = this.ImageScaleX;
			ii.ImageScaleY = this.ImageScaleY;
			ii.ImageUrl = this.ImageUrl;
			ii.WcsCd11 = this.WcsCd11;
			ii.WcsCd12 = this.WcsCd12;
			ii.WcsCd21 = this.WcsCd21;
			ii.WcsCd22 = this.WcsCd22;
			ii.maxLevel = this.maxLevel;
			ii.maxLevelSetByCaller = this.maxLevelSetByCaller;
			ii.ObjectName = this.ObjectName;
			ii.OffsetX = this.OffsetX;
			ii.OffsetY = this.OffsetY;
			ii.OriginalFile = this.OriginalFile;
			ii.Projection = this.Projection;
			ii.RA = this.RA;
			ii.Rotation = Rotation;
			ii.ScaleDefinedBy = this.ScaleDefinedBy;
			ii.SizeX = this.SizeX;
			ii.SizeY = this.SizeY;
			ii.ThumbnailUrl = this.ThumbnailUrl;
			ii.Title = this.Title;
			ii.Type = this.Type;
			return ii;
		}

		public override string ToString()
		{
			// Only arguments 0, 3 and 4 are formatted: the object name left-aligned in 40
			// characters, then ":(1000,500)" for a 1000 by 500 image. RA and Dec do not appear in
			// the text.
			return string.Format("{0,-40}:({3},{4})", this.ObjectName, RA, Dec, SizeX, SizeY);
		}

		public string HashID()
		{
			// Only the file name without folder or extension is hashed, so two files with the same
			// name in different folders get the same ID.
			int id = Path.GetFileNameWithoutExtension(this.OriginalFile).GetHashCode();
			id = Math.Abs(id);
			return id.ToString();
		}

		public string OrigFilenameID()
		{
			// For example, "My Image.png" becomes "my_image".
			string id = Path.GetFileNameWithoutExtension(this.OriginalFile).ToLower();
			id = id.Replace(" ", "_");
			return id;
		}

		public double HeightDegrees()
		{
			// Returns the image height in degrees from whichever scale form is active. Unknown, or
			// any other value, gives 0.
			if (this.ScaleDefinedBy.Equals(ScaleDefn.DegHeightTile))
			{
				return this.ImageHeightDegrees;
			}
			else if (this.ScaleDefinedBy.Equals(ScaleDefn.DegHeightContainingTile))
			{
				if (SizeY > 0)
                {
                    // Takes the image's share of the pyramid side. With base tile 2°, SizeY 500
                    // and SizeX 1000 (level 2, side 1024), the height is 2 × 500 / 1024 ≈ 0.977°.
                    return (this.ImageBaseTileDegrees * SizeY) / SidePowerOfTwoContainingSquare();
                }
				else
                {
                    return this.ImageBaseTileDegrees;
                }
			} 
			else if(this.ScaleDefinedBy.Equals(ScaleDefn.DegPerPix))
			{
				// Degrees per pixel times the number of rows: 0.001 × 500 = 0.5°.
				return this.ImageScaleY*SizeY;
			}
			else
			{
				return 0;
			}
		}
		public void HeightDegrees(double d)
		{
			this.ImageHeightDegrees = d;
			this.ScaleDefinedBy = ScaleDefn.DegHeightTile;
		}

		/// <summary>
		/// With a level of 2, the side is 2² × 256 = 1024 pixels. The cast applies to the power
		/// before the multiply, so a level of -1 gives (int)0.5 = 0 and a side of 0. When the level
		/// is computed rather than fixed, the SizeY &gt; 0 guards in the callers keep it at 0 or
		/// more.
		/// </summary>
		public int SidePowerOfTwoContainingSquare()
        {
            return (int) Math.Pow(2, MaxLevel()) * 256;
        }

		/// <summary>
		/// Returns the degrees spanned by the whole pyramid side, that is, the single level-0 tile
		/// covering the image.
		/// </summary>
		public double BaseTileDegrees()
		{
			if (this.ScaleDefinedBy.Equals(ScaleDefn.Unknown))
			{
				return 0;
			}
			else if(this.ScaleDefinedBy.Equals(ScaleDefn.DegPerPix))
			{
				if (SizeY > 0)
				{
					int size = SidePowerOfTwoContainingSquare();
					// With 0.001° per pixel and a side of 1024, the result is 1.024°.
					double deg = ImageScaleY*size;
					return deg;
				}
				return 0;
			}
			else if (this.ScaleDefinedBy.Equals(ScaleDefn.DegHeightTile))
			{
				if (SizeY > 0)
				{
                    int size = SidePowerOfTwoContainingSquare();
					// Scales the height up to the pyramid side. A height of 0.5° over 500 rows
					// with a side of 1024 gives 1.024°, which matches the DegPerPix example.
					double deg = (size * ImageHeightDegrees)/SizeY;
					return deg;
				}
				return 0;
			}
			else if (this.ScaleDefinedBy.Equals(ScaleDefn.DegHeightContainingTile))
			{
				return this.ImageBaseTileDegrees;
			}
			else
			{
				return 0;
			}
		}

		public void BaseTileDegrees(double btd)
		{
			this.ImageBaseTileDegrees = btd;
			this.ScaleDefinedBy = ScaleDefn.DegHeightContainingTile;
		}

		private string XmlEncode(string input)
		{
			string output = input.Replace("&", "and").Replace("\"", "&quot;");
			return output;
		}

		public void MaxLevelRecalculateBasedOnImageDimensions()
		{
			// Picks the smallest level whose side of 256 × 2^level pixels covers the longer edge.
			// For k = 1000: log2 ≈ 9.97, minus 8 ≈ 1.97, ceiling 2, so the side is 1024. For k =
			// 256 the level is 0, and for k = 257 it is 1.
			int k = Math.Max(SizeX, SizeY);
			if (k <= 0)
			{
				maxLevel = -1;
			}
			else
			{
				maxLevel = Math.Max(0, (int)Math.Ceiling(Math.Log(k) / Math.Log(2.0) - 8));
			}

        }
		public int MaxLevel()
		{
			// Because the level is recomputed on each call, a change to SizeX or SizeY shows up in
			// the next MaxLevel, SidePowerOfTwoContainingSquare or BaseTileDegrees result.
			if (!this.maxLevelSetByCaller)
			{
				MaxLevelRecalculateBasedOnImageDimensions();
			}
            return this.maxLevel;
		}

		public void MaxLevel(int m)
		{
			this.maxLevel = m;
            this.maxLevelSetByCaller = true;
		}

		/// <summary>
		/// Calculates the scale with the correct sign
		/// </summary>
		/// <param name="CD1_1">CD1_1</param>
		/// <param name="CD1_2">CD1_2</param>
		/// <param name="CD2_1">CD2_1</param>
		/// <param name="CD2_2">CD2_2</param>
		/// <returns></returns>
		private double GetImageScale(double CD1_1, double CD1_2, double CD2_1, double CD2_2)
		{
			// The length of the matrix's first column, carrying the sign of its determinant. With
			// CD1_1 = CD2_2 = 0.001 and the off-diagonal terms 0, the determinant is positive and
			// the result is 0.001.
			return Math.Sqrt(CD1_1*CD1_1 + CD2_1*CD2_1)*Math.Sign(CD1_1*CD2_2-CD1_2*CD2_1);							
		}

		/// <summary>
		/// Calculates the rotation angle
		/// </summary>
		/// <param name="CD1_1">CD1_1</param>
		/// <param name="CD1_2">CD1_2</param>
		/// <param name="CD2_1">CD2_1</param>
		/// <param name="CD2_2">CD2_2</param>
		/// <returns></returns>
		private double GetImageRotation(double CD1_1, double CD1_2, double CD2_1, double CD2_2)
		{
			double s;
			// The determinant sign takes out the flip of a mirrored image before the angle is
			// measured. The two-argument angle from the second column is returned, in radians.
			s = Math.Sign(CD1_1*CD2_2-CD1_2*CD2_1);
			// With a positive determinant, CD1_2 = -0.001 and CD2_2 = 0.001, this is Atan2(0.001,
			// 0.001) = π/4, which FromAvmTaggedImage turns into 45°.
			return Math.Atan2(s*-CD1_2, CD2_2);
		}

		public void UpdateID(string newid)
		{
			// Every occurrence of the old ID inside ImageUrl and ThumbnailUrl is replaced.
			// String.Replace throws on an empty search string, so the first ID set on an item
			// leaves the URLs as they are.
			string oldid = this.ID;
			this.ID = newid;
			if (oldid.Length > 0)
			{
				this.ImageUrl = this.ImageUrl.Replace(oldid, newid);
				this.ThumbnailUrl = this.ThumbnailUrl.Replace(oldid, newid);
			}
		}

		public static ImageItem FromWtmlNode(XmlNode node)
		{
			return FromImageItemNode(node);
		}

		/// <summary>
		/// Creates an imageitem from an entity like a Place or ForegroundImageSet or Background in a wtml
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static ImageItem FromImageItemNode(XmlNode node)
		{
			ImageItem i = new ImageItem();
			// Any exception not caught inside, such as a node with no attribute collection, stops
			// the reading here. The item keeps whatever was already set and still goes on to the
			// ID derivation below.
			try
			{
				if (node.Attributes["Name"] != null)
				{
                    i.Title = node.Attributes["Name"].Value;
				} ;
				if (node.Attributes["Credits"] != null)
				{
					i.Credits = node.Attributes["Credits"].Value;
				};

				if (node.Attributes["CenterX"] != null)
				{
					try 
					{
						// Numbers are read with the invariant culture, so "12.5" parses the same
						// way in any locale. A value that fails to parse leaves the default in
						// place.
						i.RA = System.Convert.ToDouble(node.Attributes["CenterX"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				if (node.Attributes["CenterY"] != null)
				{
					try 
					{
						i.Dec = System.Convert.ToDouble(node.Attributes["CenterY"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				
				if (node.Attributes["OffsetX"] != null)
				{
					try 
					{
						i.OffsetX = System.Convert.ToDouble(node.Attributes["OffsetX"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				if (node.Attributes["OffsetY"] != null)
				{
					try 
					{
						i.OffsetY = System.Convert.ToDouble(node.Attributes["OffsetY"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				

				if (node.Attributes["BandPass"] != null)
				{
					try 
					{
						// Enum.Parse is case-sensitive. An unknown name throws, and the catch
						// keeps Visible.
						i.Band =(BandPass) Enum.Parse(typeof(BandPass),node.Attributes["BandPass"].Value);
					} catch {}
				};
				if (node.Attributes["Description"] != null)
				{
					i.Description = node.Attributes["Description"].Value;
				};

				if (node.Attributes["Rotation"] != null)
				{
					try 
					{
						i.Rotation = System.Convert.ToDouble(node.Attributes["Rotation"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 

				if (node.Attributes["TileLevels"] != null)
				{
					try 
					{
                        // This one is parsed with the current culture. Passing it to MaxLevel(int)
                        // fixes the level, so later size changes no longer affect it.
                        int tileLevels = System.Convert.ToInt32(node.Attributes["TileLevels"].Value);
						i.MaxLevel(tileLevels);
					} catch {}
				} 
				if (node.Attributes["BaseDegreesPerTile"] != null)
				{
					try 
					{
                        double btd = System.Convert.ToDouble(node.Attributes["BaseDegreesPerTile"].Value, CultureInfo.InvariantCulture);
						// The BaseTileDegrees setter also switches ScaleDefinedBy to
						// DegHeightContainingTile.
						i.BaseTileDegrees(btd);
					} catch {}
				} 

				if (node.Attributes["Url"] != null)
				{
					i.ImageUrl = node.Attributes["Url"].Value;
				};
				if (node.Attributes["AltUrl"] != null)
				{
					i.AltUrl = node.Attributes["AltUrl"].Value;
				};
				if (node.Attributes["DemUrl"] != null)
				{
					i.DemUrl = node.Attributes["DemUrl"].Value;
				};

				if (node.Attributes["Projection"] != null)
				{
					try 
					{
						i.Projection = (ProjectionType) Enum.Parse(typeof(ProjectionType),node.Attributes["Projection"].Value);
					} catch {}
				};
				if (node.Attributes["DataSetType"] != null)
				{
					try 
					{
						i.Type = (ImageSetType) Enum.Parse(typeof(ImageSetType),node.Attributes["DataSetType"].Value);
					} catch {}
				};
				
				// A Credits child element is read after the Credits attribute, so it overrides the
				// attribute when both are present.
				try 
				{
					if (node["Credits"] != null)
					{
						i.Credits = node["Credits"].InnerText ;
					}
				} 
				catch{}

				try 
				{
					if (node["CreditsUrl"] != null)
					{
						i.CreditsUrl =node["CreditsUrl"].InnerText ;
					}
				} 
				catch{}

				try 
				{
					if (node["ThumbnailUrl"] != null)
					{
						i.ThumbnailUrl = node["ThumbnailUrl"].InnerText ;
					}
				} 
				catch{}
			} 
			catch {}

			string id = "";

            // Derives the ID from the URL. A tiles.aspx URL gives the text after its "{3},"
            // marker. Any other URL is prefixed with the set type. An empty result falls back to
            // Title, then to ImageUrl.
            if (i.ImageUrl.Length > 0)
            {
            if (i.ImageUrl.Contains("tiles.aspx"))
            {
                // For a URL ending "tiles.aspx?q={1},{2},{3},m31", loc lands just past "{3}," and
                // the ID becomes "m31". With nothing after the marker, the length is 0 and the ID
                // stays empty.
                int loc = i.ImageUrl.IndexOf("{3},");
                if (loc >= 0)
                {
                    loc += 4;
                    int len = i.ImageUrl.Length - loc;
                    if (len > 0)
                    {
                        id = i.ImageUrl.Substring(loc, len);
                    }
                }
            }
            else
            {
                // For example, type Sky with URL "m31.png" gives "Sky:m31.png".
                id = i.Type.ToString() + ":" + i.ImageUrl;
            }
            }
			if (id.Length == 0)
			{
				id = i.Title;
			}
            if (id.Length == 0)
            {
                id = i.ImageUrl;
            }
			// ID is still empty at this point, so UpdateID only stores the new ID and rewrites no
			// URL.
			i.UpdateID(id);

			return i;
		}
		/// <summary>
		/// Creates an imageset from an image file.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static ImageItem FromImage(string filename)
		{
			ImageItem i = new ImageItem();
			i.OriginalFile = filename;
			// The ID comes from the hashed file name before any tag data is read.
			// FromAvmTaggedImage keeps this ID.
			i.UpdateID(i.HashID());
			i.Title = Path.GetFileNameWithoutExtension(filename);	
			if (System.IO.File.Exists(filename))
			{
				FileInfo info = new FileInfo(filename);
				// The size is in bytes, and it is 0 when the path does not exist.
				i.FileSize = info.Length;
			}
			else
			{
				i.FileSize = 0;
			}
			return i;
		}
		public static ImageItem FromAvmTaggedImage(string filename)
		{
			ImageItem i = ImageItem.FromImage(filename);
			string xmp = VampWCSImageReader.ExtractXMPFromFile(filename);
			// Without XMP data, the item stays as FromImage built it, with no position, scale or
			// size.
			if (!(xmp == null || xmp == string.Empty || xmp.Length == 0))
			{
				VampWCSImageReader avmTag = new VampWCSImageReader();
                avmTag.ExtractXMPParameters(xmp);

                // Credits become the credit line and the description, joined by a line break.
                i.Credits = avmTag.credit + System.Environment.NewLine + avmTag.Description;
				i.Title = "";
				// Each keyword that differs from the title, ignoring case, is appended after a
				// semicolon. Title "M31" with keywords "m31;Andromeda" gives "M31;Andromeda".
				if (avmTag.title.Trim().Length > 0)
				{
					string title = avmTag.title.Trim();
					i.Title = title;
					title = title.ToLower();
					string[] keywords = avmTag.KeywordList.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
					foreach(string keyword in keywords)
					{
						if (!keyword.ToLower().Equals(title))
						{
							i.Title = i.Title + ";" + keyword;
						}
					}
				}
				else if (avmTag.headline.Length > 0)
				{
					i.Title = avmTag.headline;				
				}
				else
				{
                    i.Title = avmTag.KeywordList;
				}



				i.RA = avmTag.centerX;
				i.Dec = avmTag.centerY;
				// Only the magnitude of the scale is kept. The flip and orientation are carried by
				// Rotation, which is taken from the CD matrix or the tag.
				i.ImageScaleX = Math.Abs(avmTag.scaleX);
				i.ImageScaleY = Math.Abs(avmTag.scaleY);
				i.CenterPixel = new DoublePoint(avmTag.referenceX, avmTag.referenceY);
				i.CenterRaDec = new DoublePoint(avmTag.centerX, avmTag.centerY);
				
				i.WcsCd11 = avmTag.CD1_1;
				i.WcsCd12 = avmTag.CD1_2;
				i.WcsCd21 = avmTag.CD2_1;
				i.WcsCd22 = avmTag.CD2_2;
				// Marks the per-pixel scale as authoritative, so HeightDegrees becomes ImageScaleY
				// × SizeY once the size is read below.
				i.ScaleDefinedBy = ScaleDefn.DegPerPix;

                // The matrix is used only when all four terms are non-zero. A matrix with zero
                // off-diagonal terms falls back to the tag's own rotation, negated.
                if (i.WcsCd11 != 0 && i.WcsCd12 != 0 && i.WcsCd21 != 0 && i.WcsCd22 != 0)
                {
                    i.Rotation = (i.GetImageRotation(i.WcsCd11, i.WcsCd12, i.WcsCd21, i.WcsCd22) / Math.PI) * 180;
                }
                else
                {
                    i.Rotation = -avmTag.rotation;
                }
				i.ObjectName = avmTag.KeywordList;
				i.CreditsUrl = avmTag.referenceUrl;				
				// The offsets are measured from the middle of the picture's own pixels.
				using (System.Drawing.Image picture = System.Drawing.Image.FromFile(filename))
				{
					i.SizeX = picture.Width;
					i.SizeY = picture.Height;
				}
				// The offset of the reference pixel from the picture's middle, in degrees. With
				// SizeX 1000, a reference x of 400 and scale 0.001, the result is (500 − 400) ×
				// 0.001 = 0.1.
				i.OffsetX = (i.SizeX / 2.0 - i.CenterPixel.X) * i.ImageScaleX;
				i.OffsetY =  (i.SizeY / 2.0 - i.CenterPixel.Y) * i.ImageScaleY;				
			}
			return i;
		}
   
	}
}
