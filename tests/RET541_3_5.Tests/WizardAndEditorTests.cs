/*
 * Checks the configuration wizard that the verb opens, the protocols and dispatchers the object
 * type supplies, and the single-choice editors and converter. Grid stands in for the property
 * grid: it gives an editor the edited property of a PropertyBag and a drop-down that selects the
 * item at Pick. Bag adds a Choice property with a given attribute to a fresh IED.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.RET;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using PCMHost;
using Xunit;

namespace RETTests
{
	/// <summary>Configuration wizard, communication, and the property-grid editors.</summary>
	public class WizardAndEditorTests
	{
		[Fact]
		public void WizardVerbOpensTheHostsWizardDialog()
		{
			// Under a PCMFRAME host the wizard is shown modal and closed by Dialogs; its Next
			// button starts disabled, and it has no minimize or maximize box.
			Host host = Host.Create("PCMFRAME");
			using (Dialogs dialogs = new Dialogs("Close"))
			{
				host.ObjectType.GetVerbs(host.Ied).First(v => v.Text == "Configuration Wizard...").PerformClick(host.Ied);
				PCMConfigurationWizard wizard = (PCMConfigurationWizard)dialogs.Closed.Single();
				Assert.Equal(Status.No, wizard.EnableNextButton);
				Assert.False(wizard.MinimizeBox || wizard.MaximizeBox);
			}
			// Each call builds a new wizard, just as each dispatcher getter below builds a new
			// dispatcher.
			Assert.NotSame(host.ObjectType.GetConfigurationWizard(), host.ObjectType.GetConfigurationWizard());
		}

		[Fact]
		public void CommunicationIsSpaAccessOverSpaOrLon()
		{
			Host host = Host.Create("PCM600");
			// There are two protocols, SPA and LON, each with its own file transfer type and both
			// using SPA parameter access.
			PCMProtocolDefinition[] protocols = host.ObjectType.SupportedProtocols;
			Assert.Equal(new[] { "SPA", "LON" }, protocols.Select(p => p.Name));
			Assert.Equal(new[] { FileTransferType.FtpSpa, FileTransferType.FtpLon }, protocols.Select(p => p.FileTransfer).ToArray());
			Assert.All(protocols, p => Assert.Equal(ParameterAccessType.SPA, p.ParameterAccess));
			Assert.Equal(DRAVEVIO.PCM.Data.DataTypes.ParameterTypeDataInterfaceVersion.V3, host.ObjectType.GetSelectedInterfaceVersion(host.Ied));
			Assert.NotSame(host.ObjectType.GetParameterDispatcher(), host.ObjectType.GetParameterDispatcher());
			Assert.NotSame(host.ObjectType.GetDRDispatcher(), host.ObjectType.GetDRDispatcher());
			Assert.NotSame(host.ObjectType.GetSignalMonitoringDispatcher(), host.ObjectType.GetSignalMonitoringDispatcher());
		}

		/// <summary>The property grid's side of an edit: the bag and property edited, and a drop-down that picks an item or none.</summary>
		private class Grid : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			public Grid(PropertyBag bag, string property)
			{
				Instance = bag;
				PropertyDescriptor = bag.GetProperties()[property];
			}

			public int Pick = -1;
			public string[] Shown;

			public object Instance { get; }
			public PropertyDescriptor PropertyDescriptor { get; }
			public IContainer Container { get { return null; } }
			/// <summary>
			/// Editors ask the context for IWindowsFormsEditorService, and this object answers only
			/// that request.
			/// </summary>
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }

			/// <summary>
			/// Records the items shown and selects the one at Pick; -1 selects none, so the editor
			/// returns the value it was given.
			/// </summary>
			public void DropDownControl(Control control)
			{
				ListBox list = (ListBox)control;
				Shown = list.Items.Cast<object>().Select(i => i.ToString()).ToArray();
				list.SelectedIndex = Pick;
			}
			public void CloseDropDown() { }
			public DialogResult ShowDialog(Form dialog) { return DialogResult.None; }
		}

		private static PropertyBag Bag(Attribute attribute)
		{
			Host host = Host.Create("PCM600");
			host.Ied.Dso.CreatePropertySpec(new PropertySpec("Choice", typeof(object)) { Attributes = new[] { attribute } }, null, null);
			return new PropertyBag(host.Ied.Dso);
		}

		[Fact]
		public void SingleChoiceEditorPicksAnEnumeratedValue()
		{
			EnumeratedValue low = new EnumeratedValue("Low"), high = new EnumeratedValue("High");
			// Pick 1 returns the second enumerated value as the same object; with no pick the old
			// value comes back unchanged.
			Grid grid = new Grid(Bag(new EnumeratedValuesAttribute(low, high)), "Choice") { Pick = 1 };
			SingleChoiceEditor editor = new SingleChoiceEditor();
			Assert.Same(high, editor.EditValue(grid, grid, low));
			Assert.Equal(new[] { "Low", "High" }, grid.Shown);
			grid.Pick = -1;
			Assert.Same(low, editor.EditValue(grid, grid, low));
			Assert.Equal(new[] { "Low", "High" }, grid.Shown);
		}

		[Fact]
		public void SingleChoiceDynamicEditorListsTheOwnersChoices()
		{
			// The dynamic attribute computes its choices from the owning object, here its order
			// number; the editor lists an empty entry first, so index 1 is the order number.
			PropertyBag bag = Bag(new DynamicEnumeratedValuesAttribute(dso => new[] { (string)dso.GetPropertyValue("OrderNumber"), "Other" }));
			Grid grid = new Grid(bag, "Choice") { Pick = 1 };
			SingleChoiceDynamicEditor editor = new SingleChoiceDynamicEditor();
			Assert.Equal("RET543AC240AAAA", editor.EditValue(grid, grid, "Other"));
			Assert.Equal(new[] { "", "RET543AC240AAAA", "Other" }, grid.Shown);
			grid.Pick = -1;
			Assert.Equal("Other", editor.EditValue(grid, grid, "Other"));
			Assert.Equal(3, grid.Shown.Length);
		}

		[Fact]
		public void SingleChoiceConverterShowsTheDescription()
		{
			SingleChoiceConverter converter = new SingleChoiceConverter();
			// An EnumeratedValue is shown by its description, and any other value by its text, so
			// 42 becomes "42".
			Assert.True(converter.CanConvertTo(null, typeof(string)));
			Assert.Equal("High", converter.ConvertTo(null, null, new EnumeratedValue("High"), typeof(string)));
			Assert.Equal("42", converter.ConvertTo(null, null, 42, typeof(string)));
		}
	}
}
