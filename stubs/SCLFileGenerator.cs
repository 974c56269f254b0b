// Stand-ins for the IED tool set's SCL file generator and MIMIC (single-line diagram) decoder.
// The generator writes a small SCL document: the header id, IED name and IED type it is given and
// one Function entry per function description file (its name and folder), and the diagram source
// when a decoder is given.
// The decoder only keeps where its data came from.
using System.IO;
using System.Xml;

namespace MIMIC
{
	public class MIMICDecoder
	{
		public string Source { get; private set; }

		public void SetData(string arFile, string arExePath, string iedType) { Source = arFile; }

		public void SetData(Stream stream) { Source = stream is FileStream f ? f.Name : "stream"; }
	}
}

namespace SCLFileGenerator
{
	public class SCLFileGenerator
	{
		private const string Namespace = "http://www.iec.ch/61850/2003/SCL";

		public XmlDocument CreateSCLFile(string[] functionFiles, string[] parameterFiles, string headerID, string iedName, string iedType,
			string manufacturer, string configVersion, string objectTypeName, bool b1, bool b2, MIMIC.MIMICDecoder sld,
			string sclVersion, string schemaVersion)
		{
			XmlDocument doc = CreateSCLFile(functionFiles, parameterFiles, headerID, iedName, iedType, manufacturer, configVersion,
				objectTypeName, b1, b2, sclVersion, schemaVersion);
			XmlElement diagram = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("Private", Namespace));
			diagram.SetAttribute("type", "MIMIC");
			diagram.InnerText = sld.Source;
			return doc;
		}

		public XmlDocument CreateSCLFile(string[] functionFiles, string[] parameterFiles, string headerID, string iedName, string iedType,
			string manufacturer, string configVersion, string objectTypeName, bool b1, bool b2, string sclVersion, string schemaVersion)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement scl = (XmlElement)doc.AppendChild(doc.CreateElement("SCL", Namespace));
			XmlElement header = (XmlElement)scl.AppendChild(doc.CreateElement("Header", Namespace));
			header.SetAttribute("id", headerID);
			header.SetAttribute("version", sclVersion);
			XmlElement ied = (XmlElement)scl.AppendChild(doc.CreateElement("IED", Namespace));
			ied.SetAttribute("name", iedName);
			ied.SetAttribute("type", iedType);
			foreach (string file in functionFiles)
			{
				XmlElement function = (XmlElement)ied.AppendChild(doc.CreateElement("Function", Namespace));
				function.SetAttribute("name", Path.GetFileNameWithoutExtension(file));
				function.SetAttribute("source", Path.GetFileName(Path.GetDirectoryName(file)));
			}
			return doc;
		}
	}
}
