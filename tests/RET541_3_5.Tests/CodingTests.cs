/*
 * Tests how the RET541_3_5 object type is placed, how its order number and its parts stay in step,
 * which revision property is browsable, and which navigator verbs it offers. Each test starts from
 * a fresh Host, whose IED begins as RET543 with hardware 240 and order number RET543AC240AAAA, and
 * the expected values are traced from that state. Writes go through Set, and the tests rely on
 * SetPropertyValue running the object type's change handling so that dependent properties follow.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Kernel;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using PCMHost;
using Xunit;

namespace RETTests
{
	/// <summary>Placement hooks, order-number coding, revision visibility and navigator verbs.</summary>
	public class CodingTests
	{
		/// <summary>
		/// Reads a property of the host IED's data structure object by name; the ordering parts
		/// come back as their RET541_3_5 enum values, so Assert.Equal can compare them directly.
		/// </summary>
		static object Get(Host host, string name) { return host.Ied.Dso.GetPropertyValue(name); }

		static void Set(Host host, string name, object value) { host.Ied.Dso.SetPropertyValue(name, value); }

		/// <summary>
		/// Collects the names of properties starting with Revision whose first BrowsableAttribute
		/// is true, in table order; First throws InvalidOperationException if such a property has
		/// no BrowsableAttribute.
		/// </summary>
		static string[] ShownRevisions(IDataStructureObject dso)
		{
			return dso.GetPropertyTable().Properties.Where(p => p.Name.StartsWith("Revision")
				&& p.Attributes.OfType<BrowsableAttribute>().First().Browsable).Select(p => p.Name).ToArray();
		}

		[Fact]
		public void PlacementHooksAcceptTheirParentsAndCreateRecordsTheKernel()
		{
			RET541_3_5 ot = new RET541_3_5();
			// Accepted parents depend on the structure: in the model the type sits under an LON or
			// SPA folder or an IED, and in the design structure under a bay.
			Assert.Equal(new[] { DataStructureObjectType.FolderLON, DataStructureObjectType.FolderSPA, DataStructureObjectType.IED },
				ot.GetAcceptedParentsByType(DataStructureType.ModelType));
			Assert.Equal(new[] { DataStructureObjectType.BAY }, ot.GetAcceptedParentsByType(DataStructureType.DesignType));
			// The configuration structure gives no parent type, so placement there is decided by
			// name, such as SPA Subnetwork; each child hook, called with null, refuses delete,
			// rename, move and copy.
			Assert.Null(ot.GetAcceptedParentsByType(DataStructureType.Configuration));
			Assert.Contains("SPA Subnetwork", ot.GetAcceptedParentsByName(DataStructureType.Configuration));
			Assert.False(ot.AcceptChildDelete(null) || ot.AcceptChildCaptionChange(null) || ot.AcceptChildMove(null) || ot.AcceptChildCopy(null));

			// Not initialised: the kernel comes from the parent in the Pre phase of ObjectCreate.
			PCMKernel kernel = new PCMKernel("PCM600", Path.GetTempPath());
			PCMNavigator navigator = (PCMNavigator)kernel.Navigator;
			PCMNavigatorStructure model = (PCMNavigatorStructure)navigator.GetStructure(DataStructureType.ModelType);
			// The model must be the active structure, because the tools offered follow it; the SPA
			// folder is one of the accepted model parents.
			navigator.ActiveStructure = model;
			PCMNavigatorStructureObject folder = model.CreateObject(null, new PlainObjectType("SPA", DataStructureObjectType.FolderSPA), "SPA");
			// ObjectTools stays null until CreateObject has run, and afterwards it lists the model
			// structure's tool.
			Assert.Null(ot.ObjectTools);
			model.CreateObject(folder, ot, "IED");
			Assert.Equal(new[] { "LNWizard" }, ot.ObjectTools);
		}

		[Fact]
		public void HardwareNumberMovesTheTypeAndTheOrderNumber()
		{
			Host host = Host.Create("PCM600");
			// Hardware 230 lies in the RET541 range, so the type follows it; the order number
			// becomes RET541 + AC + 230 + AAAA, with the other fields kept from the default.
			Set(host, "HardwareNumber", RET541_3_5.HardwareNumberEnum._230);
			Assert.Equal(RET541_3_5.RETType.RET541, Get(host, "IEDType"));
			Assert.Equal("RET541AC230AAAA", Get(host, "OrderNumber"));
		}

		[Fact]
		public void TypeMovesTheHardwareNumberIntoItsRange()
		{
			Host host = Host.Create("PCM600");
			// A type whose range excludes the current hardware moves the hardware into its own
			// range: going from 240 to RET543R gives 243.
			Set(host, "IEDType", RET541_3_5.RETType.RET543R);
			Assert.Equal(RET541_3_5.HardwareNumberEnum._243, Get(host, "HardwareNumber"));
			Assert.Equal("RET543AC243AAAA", Get(host, "OrderNumber"));
			Set(host, "HardwareNumber", RET541_3_5.HardwareNumberEnum._244);
			Assert.Equal(RET541_3_5.RETType.RET543R, Get(host, "IEDType"));
			// The remote hardware 233 of RET541R is not read as RET543R on the way to RET543.
			Set(host, "IEDType", RET541_3_5.RETType.RET541R);
			// Going from a remote type back to plain RET543 lands on 240, not on a remote number.
			Set(host, "IEDType", RET541_3_5.RETType.RET543);
			Assert.Equal(RET541_3_5.HardwareNumberEnum._240, Get(host, "HardwareNumber"));
			Assert.Equal("RET543AC240AAAA", Get(host, "OrderNumber"));
		}

		[Fact]
		public void TypeGivenAsTextIsMatchedOrReset()
		{
			Host host = Host.Create("PCM600");
			// Text is matched against the type names regardless of case, so ret545 gives RET545
			// with hardware 250.
			Set(host, "IEDType", "ret545");
			Assert.Equal(RET541_3_5.RETType.RET545, Get(host, "IEDType"));
			Assert.Equal("RET545AC250AAAA", Get(host, "OrderNumber"));

			// An unmatched name resets the type to RET543, and that moves the hardware from 250
			// back to 240.
			Set(host, "IEDType", "RET999");
			Assert.Equal(RET541_3_5.RETType.RET543, Get(host, "IEDType"));
			Assert.Equal("RET543AC240AAAA", Get(host, "OrderNumber"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._240, Get(host, "HardwareNumber"));
		}

		[Fact]
		public void EachPartWritesItsFieldOfTheOrderNumber()
		{
			Host host = Host.Create("PCM600");
			// Each part owns one character: the functionality level follows RET543A, the auxiliary
			// voltage follows the hardware digits, and the display support is last, so
			// RET543AC240AAAA becomes RET543AM240CAAB.
			Set(host, "FunctionalityLevel", RET541_3_5.FunctionalityLevelEnum.M);
			Set(host, "AuxiliarVoltage", RET541_3_5.AuxilaryVoltageEnum.C);
			Set(host, "DisplaySupport", RET541_3_5.DisplaySupportEnum.B);
			Assert.Equal("RET543AM240CAAB", Get(host, "OrderNumber"));
		}

		[Fact]
		public void TypedOrderNumberSetsEachPart()
		{
			Host host = Host.Create("PCM600");
			// Parsing splits the fifteen characters into type RET541, functionality B, hardware
			// 231, auxiliary voltage B and display B; writing the parts back yields the same text.
			Set(host, "OrderNumber", "RET541AB231BAAB");
			Assert.Equal(RET541_3_5.RETType.RET541, Get(host, "IEDType"));
			Assert.Equal(RET541_3_5.FunctionalityLevelEnum.B, Get(host, "FunctionalityLevel"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._231, Get(host, "HardwareNumber"));
			Assert.Equal(RET541_3_5.AuxilaryVoltageEnum.B, Get(host, "AuxiliarVoltage"));
			Assert.Equal(RET541_3_5.DisplaySupportEnum.B, Get(host, "DisplaySupport"));
			Assert.Equal("RET541AB231BAAB", Get(host, "OrderNumber"));

			// The remote variant is read from the hardware digits.
			Set(host, "OrderNumber", "RET541AB234BAAB");
			// Hardware 234 is in the remote range, so the type becomes RET541R even though the
			// text starts with RET541.
			Assert.Equal(RET541_3_5.RETType.RET541R, Get(host, "IEDType"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._234, Get(host, "HardwareNumber"));
		}

		[Fact]
		public void PlaceholdersInTheOrderNumberLeaveTheirParts()
		{
			Host host = Host.Create("PCM600");
			// An X in a field leaves that part as it was, so hardware XXX keeps 240, while M, C
			// and B are taken.
			Set(host, "OrderNumber", "RET543XMXXXCAXB");
			Assert.Equal(RET541_3_5.RETType.RET543, Get(host, "IEDType"));
			Assert.Equal(RET541_3_5.FunctionalityLevelEnum.M, Get(host, "FunctionalityLevel"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._240, Get(host, "HardwareNumber"));
			Assert.Equal(RET541_3_5.AuxilaryVoltageEnum.C, Get(host, "AuxiliarVoltage"));
			Assert.Equal(RET541_3_5.SensorSupportEnum.A, Get(host, "SensorSupport"));
			Assert.Equal(RET541_3_5.DisplaySupportEnum.B, Get(host, "DisplaySupport"));

			// Unlisted values, and the fields past the end of a short order number, leave theirs too.
			Set(host, "OrderNumber", "RET543AC239DABC");
			// Hardware 239, auxiliary voltage D and display C are not listed values, so 240, C and
			// B stay; only functionality level C is read.
			Assert.Equal(RET541_3_5.FunctionalityLevelEnum.C, Get(host, "FunctionalityLevel"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._240, Get(host, "HardwareNumber"));
			Assert.Equal(RET541_3_5.AuxilaryVoltageEnum.C, Get(host, "AuxiliarVoltage"));
			Assert.Equal(RET541_3_5.SensorSupportEnum.A, Get(host, "SensorSupport"));
			Assert.Equal(RET541_3_5.DisplaySupportEnum.B, Get(host, "DisplaySupport"));
			// A ten-character number ends inside the hardware field: functionality B is read,
			// while the auxiliary voltage and sensor support keep their earlier values.
			Set(host, "OrderNumber", "RET543AB24");
			Assert.Equal(RET541_3_5.FunctionalityLevelEnum.B, Get(host, "FunctionalityLevel"));
			Assert.Equal(RET541_3_5.AuxilaryVoltageEnum.C, Get(host, "AuxiliarVoltage"));
			Assert.Equal(RET541_3_5.SensorSupportEnum.A, Get(host, "SensorSupport"));
		}

		[Fact]
		public void TooLongOrderNumberIsRefused()
		{
			Host host = Host.Create("PCM600");
			Set(host, "OrderNumber", "RET541AB231BAAB1");
			// Sixteen characters are one too many, so the whole value is refused and every part
			// keeps the fresh host's default.
			Assert.Equal("RET543AC240AAAA", Get(host, "OrderNumber"));
			Assert.Equal(RET541_3_5.RETType.RET543, Get(host, "IEDType"));
			Assert.Equal(RET541_3_5.HardwareNumberEnum._240, Get(host, "HardwareNumber"));
		}

		[Fact]
		public void OnlyTheRevisionOfTheTypeIsShown()
		{
			Host host = Host.Create("PCM600");
			Assert.Equal(new[] { "RevisionRET543" }, ShownRevisions(host.Ied.Dso));
			// Outside the deprecated mode a type change leaves the visibility as it was.
			Set(host, "IEDType", RET541_3_5.RETType.RET545);
			Assert.Equal(new[] { "RevisionRET543" }, ShownRevisions(host.Ied.Dso));

			// Under COM_610 a type change does move the visibility, so RET541 shows RevisionRET541
			// alone.
			host = Host.Create("COM_610");
			Set(host, "IEDType", RET541_3_5.RETType.RET541);
			Assert.Equal(new[] { "RevisionRET541" }, ShownRevisions(host.Ied.Dso));
		}

		[Fact]
		public void VerbsDependOnProductAndStructure()
		{
			Host host = Host.Create("PCM600");
			// In PCM600 the host's IED lists Import as hidden but still present, followed by a
			// visible Export and Configuration Wizard.
			PCMVerbCollection verbs = host.ObjectType.GetVerbs(host.Ied);
			Assert.Equal(new[] { "Import...", "Export...", "Configuration Wizard..." }, verbs.Select(v => v.Text));
			Assert.Equal(new[] { false, true, true }, verbs.Select(v => v.Visible));

			PCMNavigatorStructure model = (PCMNavigatorStructure)host.Kernel.Navigator.GetStructure(DataStructureType.ModelType);
			PCMNavigatorStructureObject folder = model.CreateObject(null, new PlainObjectType("SPA", DataStructureObjectType.FolderSPA), "SPA");
			// The same type placed in the model structure under an SPA folder leaves Import out
			// entirely.
			PCMNavigatorStructureObject modelIed = model.CreateObject(folder, host.ObjectType, "IED");
			Assert.Equal(new[] { "Export...", "Configuration Wizard..." }, host.ObjectType.GetVerbs(modelIed).Select(v => v.Text));

			host = Host.Create("COM_610");
			// COM_610 offers no wizard, and there Import is visible.
			verbs = host.ObjectType.GetVerbs(host.Ied);
			Assert.Equal(new[] { "Import...", "Export..." }, verbs.Select(v => v.Text));
			Assert.True(verbs.All(v => v.Visible));
		}
	}
}
