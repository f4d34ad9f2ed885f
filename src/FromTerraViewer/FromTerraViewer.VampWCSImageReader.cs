namespace FromTerraViewer
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Xml;

	/// <summary>
	/// Reads the AVM tags of a picture: the XMP packet that the file holds as plain text, and from it
	/// the place on the sky, scale, rotation, title and credits. Strings start as "" and numbers as
	/// 0; a property that the packet lacks leaves its member as it was.
	/// </summary>
	public class VampWCSImageReader
	{
		public string title = "";
		public string Description = "";
		public string headline = "";
		public string credit = "";
		public string referenceUrl = "";
		public string KeywordList = "";
		public double centerX;
		public double centerY;
		public double referenceX;
		public double referenceY;
		public double scaleX;
		public double scaleY;
		public double rotation;
		public double CD1_1;
		public double CD1_2;
		public double CD2_1;
		public double CD2_2;

		private XmlDocument document;
		private XmlNamespaceManager namespaces;

		/// <summary>
		/// The x:xmpmeta packet of the file, else its rdf:RDF block; null when there is neither or
		/// the file does not exist.
		/// </summary>
		public static string ExtractXMPFromFile(string filename)
		{
			if (!File.Exists(filename))
			{
				return null;
			}
			byte[] bytes = File.ReadAllBytes(filename);
			// One character a byte, so that places in the text are places in the file.
			string text = Encoding.GetEncoding(28591).GetString(bytes);
			string end = "</x:xmpmeta>";
			int start = text.IndexOf("<x:xmpmeta", StringComparison.Ordinal);
			if (start < 0)
			{
				end = "</rdf:RDF>";
				start = text.IndexOf("<rdf:RDF", StringComparison.Ordinal);
			}
			int stop = start < 0 ? -1 : text.IndexOf(end, start, StringComparison.Ordinal);
			if (stop < 0)
			{
				return null;
			}
			return Encoding.UTF8.GetString(bytes, start, stop + end.Length - start);
		}

		public void ExtractXMPParameters(string xmp)
		{
			this.document = new XmlDocument();
			this.document.LoadXml(xmp);
			this.namespaces = new XmlNamespaceManager(this.document.NameTable);
			this.namespaces.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			this.namespaces.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
			this.namespaces.AddNamespace("photoshop", "http://ns.adobe.com/photoshop/1.0/");
			this.namespaces.AddNamespace("avm", "http://www.communicatingastronomy.org/avm/1.0/");

			this.title = this.Text("dc:title", this.title);
			this.Description = this.Text("dc:description", this.Description);
			this.headline = this.Text("photoshop:Headline", this.headline);
			this.credit = this.Text("photoshop:Credit", this.credit);
			this.referenceUrl = this.Text("avm:ReferenceURL", this.referenceUrl);
			string[] keywords = this.Values("dc:subject");
			if (keywords.Length > 0)
			{
				this.KeywordList = string.Join(";", keywords);
			}

			string[] center = this.Values("avm:Spatial.ReferenceValue");
			this.centerX = Number(center, 0, this.centerX);
			this.centerY = Number(center, 1, this.centerY);
			string[] reference = this.Values("avm:Spatial.ReferencePixel");
			this.referenceX = Number(reference, 0, this.referenceX);
			this.referenceY = Number(reference, 1, this.referenceY);
			string[] scale = this.Values("avm:Spatial.Scale");
			this.scaleX = Number(scale, 0, this.scaleX);
			this.scaleY = Number(scale, 1, this.scaleY);
			this.rotation = Number(this.Values("avm:Spatial.Rotation"), 0, this.rotation);
			string[] cd = this.Values("avm:Spatial.CDMatrix");
			this.CD1_1 = Number(cd, 0, this.CD1_1);
			this.CD1_2 = Number(cd, 1, this.CD1_2);
			this.CD2_1 = Number(cd, 2, this.CD2_1);
			this.CD2_2 = Number(cd, 3, this.CD2_2);
		}

		/// <summary>
		/// The values of a property of any rdf:Description, given as an element or an attribute:
		/// the rdf:li items of its rdf:Alt, rdf:Bag or rdf:Seq, else its own text.
		/// </summary>
		private string[] Values(string property)
		{
			XmlNode node = this.document.SelectSingleNode(
				"//rdf:Description/" + property + " | //rdf:Description/@" + property, this.namespaces);
			if (node == null)
			{
				return new string[0];
			}
			XmlNodeList items = node.SelectNodes("*/rdf:li", this.namespaces);
			if (items.Count == 0)
			{
				return new string[] { node.InnerText.Trim() };
			}
			string[] values = new string[items.Count];
			for (int i = 0; i < items.Count; i++)
			{
				values[i] = items[i].InnerText.Trim();
			}
			return values;
		}

		private string Text(string property, string old)
		{
			string[] values = this.Values(property);
			return values.Length > 0 ? values[0] : old;
		}

		private static double Number(string[] values, int index, double old)
		{
			return values.Length > index ? double.Parse(values[index], CultureInfo.InvariantCulture) : old;
		}
	}
}
