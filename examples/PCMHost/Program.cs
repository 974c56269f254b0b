// Does the PCM host's part for the RET541_3_5 object type: a stand-in kernel and navigator with a
// folder, an SPA subnetwork and one IED, and a window with the IED's properties and its verbs.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Kernel;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;

namespace PCMHost
{
	public class Host
	{
		public PCMKernel Kernel;
		public RET541_3_5 ObjectType;
		public PCMNavigatorStructureObject Ied;
		public SCLImportTool SCLImport = new SCLImportTool();
		public SCLHandlerTool SCLHandler = new SCLHandlerTool();
		public UserManagementTool UMS = new UserManagementTool();
		public ParameterDataServerTool ParameterDataServer = new ParameterDataServerTool();

		/// <summary>Loads the object type into a kernel for the product and creates one IED of it in the Configuration structure.</summary>
		public static Host Create(string productID)
		{
			Host host = new Host();
			host.Kernel = new PCMKernel(productID, Path.Combine(Path.GetTempPath(), "PCMHost"));
			host.Kernel.RegisterTool("SCLImport", host.SCLImport);
			host.Kernel.RegisterTool("SCLHandler", host.SCLHandler);
			host.Kernel.RegisterTool("UMS", host.UMS);
			host.Kernel.RegisterServiceTool("ParameterDataServer", host.ParameterDataServer);
			host.ObjectType = new RET541_3_5();
			host.Kernel.RegisterObjectType(host.ObjectType);

			PCMNavigatorStructure configuration = (PCMNavigatorStructure)host.Kernel.Navigator.GetStructure(DataStructureType.Configuration);
			PCMNavigatorStructureObject folder = configuration.CreateObject(null, new PlainObjectType("Folder", DataStructureObjectType.Folder), "Substation");
			PCMNavigatorStructureObject spa = configuration.CreateObject(folder, new PlainObjectType("SPA Subnetwork", DataStructureObjectType.FolderSPA), "SPA Subnetwork");
			spa.Dso.CreatePropertySpec(new PropertySpec("ProtocolName", typeof(string)), null, "Spa");
			host.Ied = configuration.CreateObject(spa, host.ObjectType, "RET543");
			return host;
		}
	}

	public class HostForm : Form
	{
		public HostForm(Host host)
		{
			Text = host.ObjectType.Caption + " - " + host.Kernel.ProductID;
			Width = 640;
			Height = 560;
			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new PropertyBag(host.Ied.Dso) };
			grid.PropertyValueChanged += delegate { grid.Refresh(); };
			FlowLayoutPanel verbs = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			foreach (PCMVerb verb in host.ObjectType.GetVerbs(host.Ied))
			{
				if (!verb.Visible)
					continue;
				PCMVerb v = verb;
				Button button = new Button { Text = v.Text, AutoSize = true };
				button.Click += delegate { v.PerformClick(host.Ied); grid.Refresh(); };
				verbs.Controls.Add(button);
			}
			foreach (PCMDocumentVerb doc in host.ObjectType.GetDocumentVerbs(host.Ied))
			{
				PCMDocumentVerb d = doc;
				Button button = new Button { Text = d.Text, AutoSize = true };
				button.Click += delegate { Process.Start(d.Path); };
				verbs.Controls.Add(button);
			}
			Controls.Add(grid);
			Controls.Add(verbs);
		}
	}

	static class Program
	{
		/// <summary>The first argument is the product ID (default PCM600).</summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new HostForm(Host.Create(args.Length > 0 ? args[0] : "PCM600")));
		}
	}
}
