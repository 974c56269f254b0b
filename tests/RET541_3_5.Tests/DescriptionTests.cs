/*
 * Checks how the object type reads parameter descriptions, menus, language texts, supported
 * cultures and documents, using the Parameters folder beside its assembly and the Documents
 * folder. Ln builds an LN below the host IED carrying the function ID and revision that these
 * lookups use to find their files; the ForLNs methods read those values from the table named by
 * Table. Cultures without a folder of their own, such as fi-FI, sv-SE or de-DE, end up in the EN
 * folders.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Kernel;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using PCMHost;
using Xunit;

namespace RETTests
{
	/// <summary>Parameter type data, parameter menus, language mappings and documents.</summary>
	public class DescriptionTests
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each test, so every test gets its own
		/// PCM600 host.
		/// </summary>
		private readonly Host host = Host.Create("PCM600");

		/// <summary>An LN below the IED with its function ID and revision in the given table (null: the default one).</summary>
		private PCMNavigatorStructureObject Ln(string functionID, string table = null) { return Ln(host, functionID, table); }

		/// <summary>
		/// Names the LN functionID + " node", which is the caption a menu falls back to; a given
		/// table is created first so both properties land in it, and revision 1 matches the _1 in
		/// names such as DIFF6T_1.xml and DIFF6T_1_S1.
		/// </summary>
		internal static PCMNavigatorStructureObject Ln(Host host, string functionID, string table = null)
		{
			PCMNavigatorStructure configuration = (PCMNavigatorStructure)host.Kernel.Navigator.GetStructure(DataStructureType.Configuration);
			PCMNavigatorStructureObject ln = configuration.CreateObject(host.Ied, new PlainObjectType("LN", DataStructureObjectType.LN), functionID + " node");
			if (table != null)
				ln.Dso.CreatePropertyTable(table);
			ln.Dso.CreatePropertySpec(new PropertySpec("FunctionID", typeof(string)), table, functionID);
			ln.Dso.CreatePropertySpec(new PropertySpec("FunctionRevision", typeof(string)), table, "1");
			return ln;
		}

		private const string Table = "DRAVEVIOParameterDataPropertyTable";

		private static string Parameters { get { return Path.Combine(Path.GetDirectoryName(typeof(DRAVEVIO.PCM.ObjectTypes.FI.RET541_3_5).Assembly.Location), "Parameters"); } }

		[Fact]
		public void ParametersAreReadFromTheDescriptionOfTheLn()
		{
			// DIFF6T_1 describes two parameters, and Cases keeps the listed case numbers as text.
			IParameterTypeData[] parameters = host.ObjectType.GetParameters(Ln("DIFF6T"));
			Assert.Equal(new[] { "1", "1,2" }, parameters.Cast<ParameterData>().Select(p => p.Cases));
			Assert.Equal(new[] { "DIFF6T_1_S1", "DIFF6T_1_S2" }, parameters.Select(p => p.NativeName));
		}

		[Fact]
		public void ParametersNeedAnLnAndBothFiles()
		{
			// Returns null when there is no LN, when there is no description (NOSUCH), and for
			// NORES, which gets a copied description only, so its second file is missing; finally
			// deletes the copy so later runs start without it.
			Assert.Null(host.ObjectType.GetParameters(host.Ied));
			Assert.Null(host.ObjectType.GetParameters(Ln("NOSUCH")));
			string xml = Path.Combine(Parameters, "NORES_1.xml");
			File.Copy(Path.Combine(Parameters, "DIFF6T_1.xml"), xml, true);
			try
			{
				Assert.Null(host.ObjectType.GetParameters(Ln("NORES")));
				Assert.Null(host.ObjectType.GetParametersForLNs(Ln("NORES"), out string dir));
			}
			finally
			{
				File.Delete(xml);
			}
		}

		[Fact]
		public void ParametersForLnsComeFromTheParameterDataTable()
		{
			string dir;
			// Both ForLNs methods throw a plain Exception for the IED, and Assert.Throws checks
			// that exact type.
			Assert.Throws<Exception>(() => host.ObjectType.GetParametersForLNs(host.Ied, out dir));
			Assert.Throws<Exception>(() => host.ObjectType.GetLanguageMappedParametersForLNs(host.Ied, out dir));

			// fi-FI has no language folder, so the directory returned is the English IEC one.
			host.UMS.Culture = CultureInfo.GetCultureInfo("fi-FI");
			IParameterTypeData[] parameters = host.ObjectType.GetParametersForLNs(Ln("MECU3A"), out dir);
			Assert.Equal(Path.Combine(Parameters, "Language Support", "EN", "IEC"), dir);
			Assert.Equal("MECU3A_1_S1", parameters.Single().NativeName);

			// The language-mapped result keeps a reference to the LN it was read for.
			PCMNavigatorStructureObject ln = Ln("MECU3A", Table);
			ParameterData mapped = (ParameterData)host.ObjectType.GetLanguageMappedParametersForLNs(ln, out dir).Single();
			Assert.Same(ln, mapped.Nso);
			Assert.Equal(Path.Combine(Parameters, "Language Support", "EN", "IEC"), dir);
		}

		[Fact]
		public void MenusTakeTheirCaptionFromTheDescriptionOrTheNode()
		{
			// DIFF6T falls back to the node's name, while MECU3A gets its description text.
			Assert.Equal("DIFF6T node", host.ObjectType.GetMenu(Ln("DIFF6T")).Caption);
			Assert.Equal("Three-phase current measurement", host.ObjectType.GetMenu(Ln("MECU3A")).Caption);
			Assert.Null(host.ObjectType.GetMenu(host.Ied));

			string dir;
			PCMNavigatorStructureObject ln = Ln("MECU3A", Table);
			// The plain ForLNs call keeps the menu id MECU3A_menu; the language-mapped call
			// replaces it with the text that the language files map to that id.
			Assert.Equal("MECU3A_menu", host.ObjectType.GetMenusForLNs(ln, out dir).Caption);
			Assert.Equal("Three-phase current measurement", host.ObjectType.GetLanguageMappedMenusForLNs(ln, out dir).Caption);
			Assert.Equal(Path.Combine(Parameters, "Language Support", "EN", "IEC"), dir);
			Assert.Equal("DIFF6T node", host.ObjectType.GetLanguageMappedMenusForLNs(Ln("DIFF6T", Table), out dir).Caption);
			Assert.Null(host.ObjectType.GetMenusForLNs(Ln("NOSUCH", Table), out dir));
			Assert.Null(host.ObjectType.GetLanguageMappedMenusForLNs(Ln("NOSUCH", Table), out dir));
		}

		[Fact]
		public void CommunicationEventTextsAreReadAsIdEqualsText()
		{
			// Texts are read into a Hashtable keyed by ID; de-DE with ANSI yields the same four
			// entries, compared after sorting because Hashtable order is undefined.
			Hashtable texts = host.ObjectType.GetCommunicationEventDescriptions(CultureInfo.GetCultureInfo("en-US"), "IEC");
			Assert.Equal(4, texts.Count);
			Assert.Equal("Self-supervision alarm", texts["SYS_1"]);
			Assert.Equal("Start when I>=1.5 x In", texts["SYS_3"]);
			Hashtable fallback = host.ObjectType.GetCommunicationEventDescriptions(CultureInfo.GetCultureInfo("de-DE"), "ANSI");
			Assert.Equal(texts.Cast<DictionaryEntry>().OrderBy(e => e.Key), fallback.Cast<DictionaryEntry>().OrderBy(e => e.Key));
		}

		[Fact]
		public void ParameterTextsAndCulturesComeFromTheLanguageFolders()
		{
			// The seven entries include both parameter texts and menu ids; the only supported
			// culture is the specific culture for en, which is en-US.
			Hashtable texts = host.ObjectType.GetParameterDescriptions(CultureInfo.GetCultureInfo("sv-SE"), "IEC");
			Assert.Equal("Start ratio", texts["DIFF6T_1_S2"]);
			Assert.Equal("Three-phase current measurement", texts["MECU3A_menu"]);
			Assert.Equal(7, texts.Count);
			Assert.Equal(new[] { CultureInfo.CreateSpecificCulture("en") }, host.ObjectType.GetSupportedCultures().Cast<CultureInfo>());
		}

		[Fact]
		public void DocumentsComeFromTheLanguageFolderOrEnglish()
		{
			host.UMS.Culture = CultureInfo.GetCultureInfo("fi-FI");
			// Expects five documents in this order, each an existing file; under fi-FI the first
			// one comes from the EN IEC folder.
			PCMDocumentVerbCollection docs = host.ObjectType.GetDocumentVerbs(host.Ied);
			Assert.Equal(new[] { "User's Guide", "Configuration Guideline", "Installation Manual", "Operator's Manual", "Technical Reference Manual" }, docs.Select(d => d.Text));
			Assert.All(docs, d => Assert.True(File.Exists(d.Path)));
			Assert.EndsWith(Path.Combine("Documents", "EN", "IEC", "FI_ConnPack_RET54x.pdf"), docs[0].Path);
		}
	}
}
