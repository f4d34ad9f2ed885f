/*
 * Writes test inputs to disk. Each call to Folder creates a new, uniquely named temp directory,
 * and Jpeg writes a blank picture there, splicing in an XMP packet when one is given. OrionPacket
 * spreads its tags over two rdf:Description blocks, and the ImageItem and Form1 tests read them
 * back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace ImageTilerAndPlater.Tests
{
	/// <summary>
	/// Writes the pictures and catalogues that the tests read, in a folder of their own.
	/// </summary>
	static class TestPictures
	{
		/// <summary>
		/// The reference pixel (500,400) is the centre of the 1000 by 800 picture that Jpeg writes.
		/// </summary>
		public const string OrionPacket =
			"<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
			"<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:photoshop=\"http://ns.adobe.com/photoshop/1.0/\">" +
			"<dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">Orion Nebula</rdf:li></rdf:Alt></dc:title>" +
			"<dc:subject><rdf:Bag><rdf:li>Orion Nebula</rdf:li><rdf:li>Orion Nebula M42</rdf:li><rdf:li>Nebula</rdf:li></rdf:Bag></dc:subject>" +
			"<dc:description><rdf:Alt><rdf:li xml:lang=\"x-default\">Stars being born.</rdf:li></rdf:Alt></dc:description>" +
			"<photoshop:Credit>Test Observatory</photoshop:Credit></rdf:Description>" +
			"<rdf:Description rdf:about=\"\" xmlns:avm=\"http://www.communicatingastronomy.org/avm/1.0/\">" +
			"<avm:Spatial.ReferenceValue><rdf:Seq><rdf:li>83.8221</rdf:li><rdf:li>-5.3911</rdf:li></rdf:Seq></avm:Spatial.ReferenceValue>" +
			"<avm:Spatial.ReferencePixel><rdf:Seq><rdf:li>500</rdf:li><rdf:li>400</rdf:li></rdf:Seq></avm:Spatial.ReferencePixel>" +
			"<avm:Spatial.Scale><rdf:Seq><rdf:li>-0.0005</rdf:li><rdf:li>0.0005</rdf:li></rdf:Seq></avm:Spatial.Scale>" +
			"<avm:Spatial.Rotation>30</avm:Spatial.Rotation></rdf:Description></rdf:RDF></x:xmpmeta>";

		public static string Folder()
		{
			// The "N" format gives 32 hex digits with no hyphens, which keeps the folder name free
			// of separators.
			string folder = Path.Combine(Path.GetTempPath(), "ImageTilerAndPlater.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// A 1000 by 800 JPEG; a packet, where given, goes in an APP1 segment after the first two bytes.
		/// </summary>
		public static string Jpeg(string folder, string name, string packet)
		{
			byte[] jpeg;
			using (Bitmap bitmap = new Bitmap(1000, 800))
			using (MemoryStream stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Jpeg);
				jpeg = stream.ToArray();
			}
			string path = Path.Combine(folder, name);
			using (FileStream file = File.Create(path))
			{
				// The first two bytes are the JPEG start-of-image marker, so the new segment sits
				// directly after it.
				file.Write(jpeg, 0, 2);
				if (packet != null)
				{
					// The XMP namespace header is written with its terminating zero byte, 29 bytes
					// in all.
					byte[] header = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");
					byte[] body = Encoding.UTF8.GetBytes(packet);
					// The segment length counts its own two length bytes, the header and the body,
					// but not the marker. It is written high byte first; for example, a 500-byte
					// body gives 2 + 29 + 500 = 531, written as bytes 0x02 and 0x13.
					int length = 2 + header.Length + body.Length;
					file.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
					file.Write(header, 0, header.Length);
					file.Write(body, 0, body.Length);
				}
				// The rest of the encoded JPEG follows unchanged, so the picture still decodes at
				// 1000 by 800.
				file.Write(jpeg, 2, jpeg.Length - 2);
			}
			return path;
		}
	}
}
