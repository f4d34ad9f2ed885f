/*
 * Describes a named place on the sky, optionally with a foreground ImageItem attached. It can be
 * built from a WTML Place node or from an ImageItem. Names are kept as a list of short names that
 * AddNames merges, dropping prefixes and letting longer names replace shorter ones. GetNameString
 * joins them back with semicolons. Attributes that are missing or fail to parse leave the defaults
 * from init in place.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Windows.Forms;
using System.Collections.Generic;
using FromTerraViewer;

namespace PlateResampler
{
	public class PlaceItem : ICloneable
	{
		public double RA;
		public double Dec;
		/// <summary>
		/// Stays null until AddNames runs. Clone copies the array, so the copy and the original can
		/// gain names separately.
		/// </summary>
		private string[] Names;
		public double Opacity;
		public double ZoomLevel;
		public double SearchDistance;
		public Classification Classification;
		public ImageSetType Type;
		public string Constellation;
		public double Magnitude;
		public double Angle;
		public double AngularSize;
		public double Rotation;
		/// <summary>
		/// The foreground image and the Names array are duplicated, so changes to a clone's image
		/// or names leave the original untouched.
		/// </summary>
		public object Clone()
		{
			PlaceItem p = new PlaceItem();
			p.Angle = this.Angle;
			p.AngularSize = this.AngularSize;
			p.Classification = this.Classification;
			p.Constellation = this.Constellation;
			p.Dec = this.Dec;
			if (this.ForegroundImage != null)
			{
				p.ForegroundImage = (ImageItem) this.ForegroundImage.Clone();
			}
			p.Magnitude = this.Magnitude;
			p.Opacity = this.Opacity;
			p.RA = this.RA;
			p.Rotation = this.Rotation;
			p.SearchDistance = this.SearchDistance;
			p.Type = this.Type;
			p.ZoomLevel = this.ZoomLevel;
			if (this.Names == null)
			{
				p.Names = null;
			}
			else
			{
				p.Names = new string[this.Names.Length];
				for (int i = 0; i < this.Names.Length; i++)
				{
					p.Names[i] = this.Names[i];
				}
			}
			return p;
		}

		/// <summary>
		/// Called to add more names to the place item, either from an AVM tag or the original image filename
		/// </summary>
		/// <param name="newNames"></param>
		public void AddNames(string newNames)
		{
			// some rules
			// ';' separates the short descriptions
			// if a candidate new short description is a prefix of a name that is already present, it is rejected ie cannot have
			//     jupiter, jupiterage
			// after a short description has been updated with a better one like (jupiter) becoming (jupiterage, jupiter2010) 
			//    no further pieces of text (jupiterage- jupiter2010-2002) can be considered
			string [] baseNames = newNames.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            // First pass: a candidate is dropped when any existing name starts with it, ignoring
            // case. With Names ["jupiter"], the candidate "jup" is rejected while "jupiterage"
            // passes.
            List<string> newShortNames = new List<string>(baseNames.Length);
			foreach(string baseName in baseNames)
			{
				string newName = baseName.Trim();

				if (newName.Length > 0)
				{
					bool match = false;
					if (this.Names != null)
					{
						// Only names already stored before this call are checked here. Candidates
						// in the same string are compared with each other in the second pass.
						foreach(string shortName in this.Names)
						{
							if (shortName.Equals(newName) || 
								shortName.StartsWith(newName, StringComparison.InvariantCultureIgnoreCase))
							{
								match = true;
								break;
							}
						}
					}
					if(!match)
					{
						newShortNames.Add(newName);
					}
				}
			}
			// Second pass: a candidate that starts with a name already in the result takes that
			// name's place. Otherwise it is appended.
			List<string> resultNames = new List<string>();
			{
				if (this.Names != null)
				{
					resultNames.AddRange(this.Names);
				}
				foreach(string candidateName in newShortNames)
				{
					bool overlap = false;
					if (resultNames != null)
					{
						for (int j = 0; j < resultNames.Count; j++)
						{
							// A candidate that extends an earlier name, old or new, overwrites it
							// in place instead of being added at the end.
							if (candidateName.StartsWith(resultNames[j], StringComparison.InvariantCultureIgnoreCase))
							{
								// Continuing the example, "jupiterage" replaces "jupiter" at index
								// 0. Input "a;ab" on an empty item ends as ["ab"], because "ab"
								// overwrites the "a" added just before it.
								resultNames[j] = candidateName;
								overlap = true;
								break;
							}
						}
					}
					if (!overlap)
					{
						resultNames.Add(candidateName);
					}
				}
				// The new array replaces Names even when no candidate survived.
				this.Names = resultNames.ToArray();
			}
		}

		/// <summary>
		/// returns the names in a string with semicolons to separate the short names
		/// </summary>
		/// <returns></returns>
		public string GetNameString()
		{
			// Returns an empty string when there are no names. ["jupiterage", "saturn"] becomes
			// "jupiterage;saturn".
			string rtn = "";
			if (this.Names != null && this.Names.Length > 0)
			{
				rtn = this.Names[0];
				for (int i = 1; i < this.Names.Length; i++)
				{
					rtn += ";";
					rtn += this.Names[i];
				}
			}
			return rtn;
		}

		private void init()
		{
			this.RA = 0;
			this.Dec = 0;
			this.Names = null;
			// Opacity runs from 0 to 100. FromPlaceItemNode accepts only values in that range.
			this.Opacity = 100;
			this.ZoomLevel = .1;
			this.SearchDistance = 0;
			this.Classification = Classification.Unfiltered;
			this.Type = ImageSetType.Sky;
			this.Constellation = "AND";
			this.Magnitude = 0;
			this.Angle = 0;
			this.AngularSize = 0;
			this.Rotation = 0;
		}

		public PlaceItem()
		{
			init();
		}
		/// <summary>
		/// The image is cloned so that later edits to the place's copy do not reach the caller's
		/// item. Its Title may hold several semicolon-separated names, and each one passes through
		/// AddNames.
		/// </summary>
		public static PlaceItem FromImageItem(ImageItem iit)
		{
			PlaceItem pit = new PlaceItem();
			pit.ForegroundImage = (ImageItem) iit.Clone();
			pit.AddNames(iit.Title);
			pit.Type = iit.Type;
			// The image's RA is divided by 15, the number of degrees per hour of right ascension.
			// For example, 150° becomes 10.
			pit.RA = iit.RA/15;
			pit.Dec = iit.Dec;
			// The zoom is twelve times the image height, capped at 360. A height of 0.977° gives
			// about 11.7.
			pit.ZoomLevel = Math.Min(360, iit.HeightDegrees()*6/.5);

			pit.Classification = iit.Classif;
			pit.Constellation = iit.Constellation; 
			return pit;
		}

		public ImageItem ForegroundImage; 

		/// <summary>
		/// Creates a PlaceItem from a wwt Place or Foreground wtml node
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static PlaceItem FromPlaceItemNode(XmlNode node)
		{			
			// The nested catches let one bad attribute leave its default while the others are
			// still read. The outer catch returns whatever was filled in before a failure.
			PlaceItem p = new PlaceItem();		
			try 
			{
				

				if (node.Attributes["Name"] != null)
				{
					p.AddNames(node.Attributes["Name"].Value);
				};
				if (node.Attributes["DataSetType"] != null)
				{
					try 
					{
						p.Type = (ImageSetType) Enum.Parse(typeof(ImageSetType),node.Attributes["DataSetType"].Value);
					} catch {}
				};

				
				if (node.Attributes["RA"] != null)
				{
					try 
					{
						p.RA = System.Convert.ToDouble(node.Attributes["RA"].Value, CultureInfo.InvariantCulture);
					} 
					catch {}
				} 
				if (node.Attributes["Dec"] != null)
				{
					try 
					{
						p.Dec = System.Convert.ToDouble(node.Attributes["Dec"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				if (node.Attributes["Constellation"] != null)
				{
					p.Constellation = node.Attributes["Constellation"].Value;
				};
				if (node.Attributes["Classification"] != null)
				{
					try 
					{
						p.Classification = (Classification) Enum.Parse(typeof(Classification),node.Attributes["Classification"].Value);
					} catch {}
				};
				if (node.Attributes["Magnitude"] != null)
				{
					try 
					{
						p.Magnitude = System.Convert.ToDouble(node.Attributes["Magnitude"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 


				if (node.Attributes["ZoomLevel"] != null)
				{
					try 
					{
						p.ZoomLevel = System.Convert.ToDouble(node.Attributes["ZoomLevel"].Value, CultureInfo.InvariantCulture);
					} catch {}
				}
				if (node.Attributes["Distance"] != null)
				{
					try 
					{
						p.SearchDistance = System.Convert.ToDouble(node.Attributes["Distance"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 

				if (node.Attributes["Rotation"] != null)
				{
					try 
					{
						p.Rotation = System.Convert.ToDouble(node.Attributes["Rotation"].Value, CultureInfo.InvariantCulture);
					} catch {}
				}
				if (node.Attributes["Angle"] != null)
				{
					try 
					{
						p.Angle = System.Convert.ToDouble(node.Attributes["Angle"].Value, CultureInfo.InvariantCulture);
					} catch {}
				}
 
				if (node.Attributes["Opacity"] != null)
				{
					try 
					{
						double op =  System.Convert.ToDouble(node.Attributes["Opacity"].Value, CultureInfo.InvariantCulture);
						// A value outside 0 to 100 is ignored, and the default of 100 stays.
						if (op >= 0 && op <= 100)
						{
							p.Opacity = op;
						}
					} catch {}
				} 
				if (node.Attributes["Rotation"] != null)
				{
					try 
					{
						p.Rotation = System.Convert.ToDouble(node.Attributes["Rotation"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 
				if (node.Attributes["AngularSize"] != null)
				{
					try 
					{
						p.AngularSize = System.Convert.ToDouble(node.Attributes["AngularSize"].Value, CultureInfo.InvariantCulture);
					} catch {}
				} 

				try 
				{
					if (node["ForegroundImageSet"] != null)
					{
						// Only the first child of ForegroundImageSet is parsed as the image.
						XmlNode imgNode = node["ForegroundImageSet"].FirstChild;
						ImageItem img =ImageItem.FromImageItemNode(imgNode);
						// Classification and Constellation are read from the place's attributes
						// above, so the image inherits them only because this block runs after
						// those attributes.
						img.Classif = p.Classification;
						img.Constellation = p.Constellation;
						p.ForegroundImage = (ImageItem) img.Clone();
					}
				} 
				catch {}
				
			} 
			catch {}
			return p;
		}
	}
}
