// Stand-ins for the parameter setting tool's description readers: ParameterData, one parameter
// read from a commonSA:Parameter element of a parameter description file, and MenuBuilder, the
// parameter menu read from such a file. Both are built from the XML they are given.
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
	public class ParameterData : IParameterTypeData
	{
		/// <param name="innerXml">The element's content; its NativeName element names the parameter in the device.</param>
		public ParameterData(string cases, string innerXml, ResourceManager rm)
		{
			Cases = cases;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Parameter>" + innerXml + "</Parameter>");
			NativeName = doc.DocumentElement.SelectSingleNode("*[local-name()='NativeName']")?.InnerText;
		}

		public ParameterData(string cases, string innerXml, ResourceManager rm, IPCMNavigatorStructureObject nso)
			: this(cases, innerXml, rm)
		{
			Nso = nso;
		}

		public string Cases { get; }
		public string NativeName { get; }
		public IPCMNavigatorStructureObject Nso { get; }
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
	public class ParameterMenu : IParameterMenu
	{
		public string Caption { get; set; }
	}

	public class MenuBuilder
	{
		/// <summary>
		/// The menu's caption is the caption attribute of the document's root, looked up in rm
		/// when one is given; empty when the document has none.
		/// </summary>
		public IParameterMenu GetMenu(XmlDocument doc, ResourceManager rm)
		{
			string caption = doc.DocumentElement?.GetAttribute("caption") ?? "";
			if (rm != null && caption != "")
				caption = rm.GetString(caption) ?? caption;
			return new ParameterMenu { Caption = caption };
		}
	}
}
