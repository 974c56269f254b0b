/*
 * Checks the object type's name, caption, group, description, icon and property categories, the
 * tools it offers for each active navigator structure, and how Helper.GetInnerErrors joins the
 * messages of an exception chain.
 */
using System;
using System.ComponentModel;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Kernel;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.RET;
using PCMHost;
using Xunit;

namespace RETTests
{
	public class IdentityTests
	{
		[Fact]
		public void ObjectTypeDescribesItselfFromItsResources()
		{
			Host host = Host.Create("PCM600");
			RET541_3_5 ot = host.ObjectType;
			Assert.Equal("RET541_3_5", ot.Name);
			Assert.Equal("RET 541,543,545", ot.Caption);
			Assert.Equal("RET 54x", ot.Group);
			Assert.StartsWith("Transformer protection", ot.Description);
			Assert.Equal(DataStructureObjectType.IED, ot.Type);
			// Icon hands out an Image, which is disposed once it has been checked.
			using (System.Drawing.Image icon = ot.Icon)
				Assert.NotNull(icon);
			PropertyDescriptorCollection props = ot.GetProperties(host.Ied);
			Assert.Equal("Hardware", props["IEDType"].Category);
			Assert.Equal("Software", props["FunctionalityLevel"].Category);
			Assert.Equal("Order Number", props["OrderNumber"].Category);
			Assert.Equal("Order number", props["OrderNumber"].DisplayName);
		}

		[Fact]
		public void ObjectToolsFollowTheActiveStructure()
		{
			Assert.Null(new RET541_3_5().ObjectTools);
			Host host = Host.Create("PCM600");
			PCMNavigator navigator = (PCMNavigator)host.Kernel.Navigator;
			// A kernel with no active structure offers no tools; the model and design structures
			// each have their own list.
			Assert.Null(host.ObjectType.ObjectTools);
			navigator.ActiveStructure = navigator.GetStructure(DataStructureType.ModelType);
			Assert.Equal(new[] { "LNWizard" }, host.ObjectType.ObjectTools);
			navigator.ActiveStructure = navigator.GetStructure(DataStructureType.DesignType);
			Assert.Equal(new[] { "PST", "DRHToolPCM600", "Signal Monitoring" }, host.ObjectType.ObjectTools);
		}

		[Fact]
		public void InnerErrorsJoinTheNonEmptyMessagesOfTheChain()
		{
			// Null gives empty text and one exception gives its message plus a newline; the chain
			// A, empty, B, C gives the messages on separate lines, with the empty one as a blank
			// line and no newline at the end.
			Assert.Equal("", Helper.GetInnerErrors(null));
			Assert.Equal("A\n", Helper.GetInnerErrors(new Exception("A")));
			Exception chain = new Exception("A", new Exception("", new Exception("B", new Exception("C"))));
			Assert.Equal("A\n\nB\nC", Helper.GetInnerErrors(chain));
		}
	}
}
