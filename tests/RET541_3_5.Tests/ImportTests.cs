/*
 * Drives import and export of the IED through its verbs and ImportConfigurationFromWizard, with
 * Dialogs answering the file dialog and message boxes in order. An imported .cid file goes to the
 * host's SCLImport, while an .ar archive or a wizard block list is first turned into a generated
 * RET541_3_5_Spa.cid under the kernel's data folder, which is then passed on. Archives can also
 * write parameter values into LNs held by the parameter data server. IEDs in the conditioning
 * structure, and exports, go to the SCLHandler tool instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Kernel;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.RET;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using PCMHost;
using Xunit;

namespace RETTests
{
	/// <summary>Import from files and from the wizard's block list, and export.</summary>
	public class ImportTests
	{
		/// <summary>
		/// Each test instance gets a fresh folder under the temp path, so files from different
		/// tests never clash.
		/// </summary>
		private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RETImportTests", Guid.NewGuid().ToString("N"))).FullName;

		private string Cid(string iedName, string iedType)
		{
			// Writes a minimal SCL file with one IED element carrying the given name and type.
			string path = Path.Combine(dir, iedName + ".cid");
			File.WriteAllText(path, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><Header id=\"h\"/><IED name=\"" + iedName + "\" type=\"" + iedType + "\"/></SCL>");
			return path;
		}

		/// <summary>An IED archive made with ar: name.bin (header, then VALUES.MMI) and name.log (member table).</summary>
		private string Ar(string name, string objType, string values, bool project = false)
		{
			// Members are written in a work folder of their own, the .log lists each member with
			// its length in characters, and ar packs them into dir/name.ar, so ar must be on the
			// PATH; WaitForExit ensures the archive is complete before it is returned.
			string work = Directory.CreateDirectory(Path.Combine(dir, name)).FullName;
			string header = "OBJTYPE = " + objType + "\n[FUNCLIST]\nDIFF6T-1\nMECU1A-1\nMECU3A-1\n\n";
			File.WriteAllText(Path.Combine(work, name + ".bin"), header + values);
			File.WriteAllText(Path.Combine(work, name + ".log"), "\\IED\\HEADER.TXT," + header.Length + "\n\\IED\\VALUES.MMI," + values.Length + "\n");
			string members = name + ".bin " + name + ".log";
			if (project)
			{
				File.WriteAllText(Path.Combine(work, name + ".prj"), "project");
				members += " " + name + ".prj";
			}
			Process.Start(new ProcessStartInfo("ar", "rc ../" + name + ".ar " + members) { WorkingDirectory = work, UseShellExecute = false }).WaitForExit();
			return Path.Combine(dir, name + ".ar");
		}

		private static void Verb(Host host, string text, IPCMNavigatorStructureObject nso)
		{
			// Clicks the verb with the given text; First throws if that verb is not offered for
			// the object.
			host.ObjectType.GetVerbs(nso).First(v => v.Text == text).PerformClick(nso);
		}

		private static XmlDocument GeneratedCid(Host host)
		{
			XmlDocument doc = new XmlDocument();
			// Reads the CID that archive and wizard imports generate under the kernel's data
			// folder.
			doc.Load(Path.Combine(host.Kernel.PCMDataLocation, "FIConPackImportedCID", "RET541_3_5_Spa.cid"));
			return doc;
		}

		private static string[] Functions(XmlDocument cid, string source)
		{
			// Returns the names of the Function elements with the given source attribute, sorted
			// so their order in the file does not matter.
			return cid.GetElementsByTagName("Function").Cast<XmlElement>().Where(f => f.GetAttribute("source") == source)
				.Select(f => f.GetAttribute("name")).OrderBy(n => n).ToArray();
		}

		/// <summary>An LN below the IED whose parameters the data server holds, as read by GetParameters.</summary>
		private static IParameter[] LnWithParameters(Host host, string functionID)
		{
			PCMNavigatorStructureObject ln = DescriptionTests.Ln(host, functionID);
			// The same Parameter objects are stored in the data server and returned, so the test
			// sees whatever values an import writes into them.
			IParameter[] parameters = host.ObjectType.GetParameters(ln).Select(p => (IParameter)new Parameter(p)).ToArray();
			host.ParameterDataServer.SetParameters(ln, parameters);
			return parameters;
		}

		[Fact]
		public void CidImportHandsTheFileToSclImportAndTakesItsType()
		{
			Host host = Host.Create("COM_610");
			string cid = Cid("TR1", "RET541");
			// The single answer is the path typed into the file dialog; SCLImport records that
			// path, the IED name from the file, and the IED.
			using (new Dialogs(cid))
				Verb(host, "Import...", host.Ied);
			Assert.Equal(new object[] { cid, "TR1", host.Ied }, host.SCLImport.Imports.Single());
			Assert.Equal(RET541_3_5.RETType.RET541, host.Ied.Dso.GetPropertyValue("IEDType"));
		}

		[Fact]
		public void UnknownSclTypeAndOtherFilesAreNotTaken()
		{
			Host host = Host.Create("COM_610");
			StringWriter log = new StringWriter();
			TextWriter stderr = Console.Error;
			// Standard error is captured so the warning can be read, and it is restored in
			// finally.
			Console.SetError(log);
			try
			{
				using (new Dialogs(Cid("TR2", "REF615")))
					Verb(host, "Import...", host.Ied);
			}
			finally
			{
				Console.SetError(stderr);
			}
			// The REF615 file is still passed to SCLImport, but the type stays at the default
			// RET543.
			Assert.Single(host.SCLImport.Imports);
			Assert.Equal(RET541_3_5.RETType.RET543, host.Ied.Dso.GetPropertyValue("IEDType"));
			Assert.Contains("[Warning] The IED type of the SCL file is not valid: REF615", log.ToString());

			string txt = Path.Combine(dir, "notes.txt");
			File.WriteAllText(txt, "x");
			// A .txt file draws a message box, answered OK, and nothing more is imported.
			using (Dialogs dialogs = new Dialogs(txt, "OK"))
			{
				Verb(host, "Import...", host.Ied);
				Assert.StartsWith("The selected file is not of a type", dialogs.Messages.Single());
			}
			Assert.Single(host.SCLImport.Imports);
		}

		[Fact]
		public void ArImportGeneratesTheCidAndWritesTheArchiveValues()
		{
			Host host = Host.Create("COM_610");
			IParameter[] diff = LnWithParameters(host, "DIFF6T");
			// Archive values name each parameter after an _N_F prefix; answering Yes writes 5 and
			// 7, as strings, into the two DIFF6T parameters.
			string ar = Ar("tr3", "RET543", "_N_FDIFF6T_1_S1 = 5\n_N_FDIFF6T_1_S2 = 7\n");
			using (Dialogs dialogs = new Dialogs(ar, "Yes"))
			{
				Verb(host, "Import...", host.Ied);
				Assert.Equal(new[] { "Do you want to import the parameter values of the archive?" }, dialogs.Messages);
			}
			XmlDocument cid = GeneratedCid(host);
			Assert.Equal("RET543", ((XmlElement)cid.GetElementsByTagName("IED")[0]).GetAttribute("type"));
			// MECU1A is dropped beside MECU3A on the communication side; the system function is added.
			Assert.Equal(new[] { "DIFF6T_1", "MECU3A_1", "SYSTEM_1" }, Functions(cid, "Spa"));
			Assert.Equal(Path.Combine(host.Kernel.PCMDataLocation, "FIConPackImportedCID", "RET541_3_5_Spa.cid"), host.SCLImport.Imports.Single()[0]);
			Assert.Equal(new object[] { "5", "7" }, diff.Select(p => ((Parameter)p).Value));
			// The application function property holds four entries, one more than the functions in
			// the generated CID.
			Assert.Equal(4, ((System.Collections.ArrayList)host.Ied.Dso.GetPropertyValue(Import.APPLICATION_FUNCTIONS_PROPERTY, Import.FI_OBJECTTYPE_PROPERTY_TABLE)).Count);
		}

		[Fact]
		public void ArValueMissingIsListedInDebugMode()
		{
			Host host = Host.Create("COM_610");
			// In debug mode a value missing from the archive leaves its parameter null and is
			// listed in a non-modal form; Dialogs leaves that form alone, so the test closes it.
			host.Kernel.DebugModeEnabled = true;
			IParameter[] diff = LnWithParameters(host, "DIFF6T");
			using (new Dialogs(Ar("tr4", "RET543", "_N_FDIFF6T_1_S2 = 9\n"), "Yes"))
				Verb(host, "Import...", host.Ied);
			Assert.Equal(new object[] { null, "9" }, diff.Select(p => ((Parameter)p).Value));
			Form list = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Parameter Import Errors");
			ListView view = (ListView)list.Controls[0];
			Assert.Equal("DIFF6T_1_S1", view.Items.Cast<ListViewItem>().Single().Text);
			list.Close();
		}

		[Fact]
		public void ArchivesOfProjectsOrOtherFamiliesAreRefused()
		{
			Host host = Host.Create("COM_610");
			// A project archive is refused with one message; a REF archive first raises a
			// question, answered No, and then an OK box follows.
			using (Dialogs dialogs = new Dialogs(Ar("tr5", "RET543", "", project: true), "OK"))
			{
				Verb(host, "Import...", host.Ied);
				Assert.StartsWith("The selected archive is a project archive", dialogs.Messages.Single());
			}
			using (Dialogs dialogs = new Dialogs(Ar("ref6", "REF543", ""), "No", "OK"))
			{
				Verb(host, "Import...", host.Ied);
				Assert.StartsWith("The archive is for another IED family: REF, RET", dialogs.Messages[0]);
			}
			Assert.Empty(host.SCLImport.Imports);
		}

		[Fact]
		public void ListViewSorterSortsAscendingThenDescending()
		{
			ListView view = new ListView { View = View.Details };
			view.CreateControl();
			view.Columns.Add("Parameter");
			foreach (string s in new[] { "b", "c", "a" })
				view.Items.Add(s);
			new Import.ListViewSorter(view, new Import.ListViewSorter.Comparer[] { Import.ListViewSorter.CompareStrings });
			// OnColumnClick is protected, so it is called through reflection to raise ColumnClick
			// as a header click would; the first click sorts ascending and the second descending.
			System.Reflection.MethodInfo onColumnClick = typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Action click = () => onColumnClick.Invoke(view, new object[] { new ColumnClickEventArgs(0) });
			click();
			Assert.Equal("abc", string.Concat(view.Items.Cast<ListViewItem>().Select(i => i.Text)));
			click();
			Assert.Equal("cba", string.Concat(view.Items.Cast<ListViewItem>().Select(i => i.Text)));
		}

		[Fact]
		public void WizardImportGeneratesTheCidFromTheBlockNames()
		{
			Host host = Host.Create("COM_610");
			// An earlier archive import on the same object type is not used by the wizard's import.
			using (new Dialogs(Ar("tr7", "RET543", "")))
				Verb(host, "Import...", host.Ied);
			string mimic = Path.Combine(dir, "tr7.mmc");
			File.WriteAllText(mimic, "diagram");
			// Only the file path was answered for the earlier archive; here MECU1A_1 is dropped
			// and SYSTEM_1 added, the mimic path goes into the Private element, and the type
			// passed on is RET543.
			host.ObjectType.ImportConfigurationFromWizard(host.Ied, new[] { "MECU1A_1", "DIFF6T_1", "MECU3A_1" }, mimic);
			XmlDocument cid = GeneratedCid(host);
			Assert.Equal(new[] { "DIFF6T_1", "MECU3A_1", "SYSTEM_1" }, Functions(cid, "Spa"));
			Assert.Equal(mimic, cid.GetElementsByTagName("Private")[0].InnerText);
			Assert.Equal("RET543", host.SCLImport.Imports.Last()[1]);
		}

		[Fact]
		public void WizardImportReportsUnknownAndFaultyBlocks()
		{
			Host host = Host.Create("PCM600");
			using (Dialogs dialogs = new Dialogs("OK", "OK"))
			{
				// Each list draws one OK message, FOO_1 as unknown and MECU3A_2 as an unsupported
				// instance, and both imports still reach SCLImport.
				host.ObjectType.ImportConfigurationFromWizard(host.Ied, new[] { "DIFF6T_1", "FOO_1" }, null);
				host.ObjectType.ImportConfigurationFromWizard(host.Ied, new[] { "DIFF6T_1", "MECU3A_2" }, null);
				Assert.Equal(new[] { "These function blocks are unknown:\n\nFOO_1", "These function blocks are known, but their instance is not supported:\n\nMECU3A_2" }, dialogs.Messages);
			}
			Assert.Equal(2, host.SCLImport.Imports.Count);
		}

		[Fact]
		public void ConditioningImportGoesThroughTheSclHandler()
		{
			Host host = Host.Create("PCM600");
			PCMNavigatorStructure conditioning = (PCMNavigatorStructure)host.Kernel.Navigator.GetStructure(DataStructureType.Conditioning);
			PCMNavigatorStructureObject folder = conditioning.CreateObject(null, new PlainObjectType("Folder", DataStructureObjectType.Folder), "Folder");
			// An IED in the conditioning structure has no communication object; after Yes the
			// import goes to the SCLHandler with the IED, and SCLImport stays unused.
			PCMNavigatorStructureObject ied = conditioning.CreateObject(folder, host.ObjectType, "TR8");
			using (Dialogs dialogs = new Dialogs("Yes"))
			{
				host.ObjectType.ImportConfigurationFromWizard(ied, new[] { "DIFF6T_1" }, null);
				Assert.StartsWith("The IED is not linked to a communication object", dialogs.Messages.Single());
			}
			Assert.Same(ied, host.SCLHandler.Imports.Single()[0]);
			Assert.Empty(host.SCLImport.Imports);
		}

		[Fact]
		public void ExportGoesThroughTheSclHandler()
		{
			Host host = Host.Create("PCM600");
			Verb(host, "Export...", host.Ied);
			Assert.Same(host.Ied, host.SCLHandler.Exports.Single());

			// With the SCLHandler tool registered as null, ExportFile shows a message and returns
			// false.
			host.Kernel.RegisterTool("SCLHandler", null);
			using (Dialogs dialogs = new Dialogs("OK"))
			{
				Assert.False(new Import().ExportFile(host.Ied));
				Assert.EndsWith("The SCL handler tool was not found.", dialogs.Messages.Single());
			}
		}
	}
}
