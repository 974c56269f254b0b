// Stand-in for the PCM host's kernel and navigator: it holds the product ID, the data folder and
// the debug mode as settings, serves the tools registered with it by name, and creates navigator
// objects the way the host does (data object from the object type's properties, then its hooks).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Hooking;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Kernel
{
	public class PCMKernel : IPCMKernel
	{
		private readonly Dictionary<string, object> tools = new Dictionary<string, object>();
		private readonly Dictionary<string, IPCMTool> serviceTools = new Dictionary<string, IPCMTool>();
		private readonly Dictionary<string, IPCMObjectType> objectTypes = new Dictionary<string, IPCMObjectType>();

		public PCMKernel(string productID, string dataLocation)
		{
			ProductID = productID;
			PCMDataLocation = dataLocation;
			Navigator = new PCMNavigator(this);
		}

		public string ProductID { get; }
		public string PCMDataLocation { get; }
		public bool DebugModeEnabled { get; set; }
		public IPCMNavigator Navigator { get; }

		public void RegisterTool(string name, object tool) { tools[name] = tool; }
		public void RegisterServiceTool(string name, IPCMTool tool) { serviceTools[name] = tool; }

		/// <summary>Loads an object type: it is initialised with this kernel and served by its name.</summary>
		public void RegisterObjectType(IPCMObjectType objectType)
		{
			objectType.Initialize(this);
			objectTypes[objectType.Name] = objectType;
		}

		public object GetToolDescriptorInstance(string name) { return tools.TryGetValue(name, out object t) ? t : null; }
		public IPCMObjectType GetObjectTypeDescriptorInstance(string name) { return objectTypes.TryGetValue(name, out IPCMObjectType t) ? t : null; }
		public IPCMTool GetServiceTool(string name) { return serviceTools.TryGetValue(name, out IPCMTool t) ? t : null; }
	}

	public class PCMNavigator : IPCMNavigator
	{
		private readonly List<PCMNavigatorStructure> structures;

		public PCMNavigator(PCMKernel kernel)
		{
			structures = Enum.GetValues(typeof(DataStructureType)).Cast<DataStructureType>()
				.Select(t => new PCMNavigatorStructure(kernel, t)).ToList();
			ActiveStructure = structures[0];
		}

		public IPCMNavigatorStructure ActiveStructure { get; set; }
		public IPCMNavigatorStructure[] GetStructures() { return structures.ToArray(); }
		public IPCMNavigatorStructure GetStructure(DataStructureType structureType) { return structures.First(s => s.StructureType == structureType); }
	}

	public class PCMNavigatorStructure : IPCMNavigatorStructure
	{
		private readonly PCMKernel kernel;
		private readonly List<PCMNavigatorStructureObject> objects = new List<PCMNavigatorStructureObject>();

		public PCMNavigatorStructure(PCMKernel kernel, DataStructureType structureType)
		{
			this.kernel = kernel;
			StructureType = structureType;
		}

		public DataStructureType StructureType { get; }

		public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso) { return objects.FirstOrDefault(o => o.Dso == dso); }
		public IPCMNavigatorStructureObject GetObject(Guid guid) { return objects.FirstOrDefault(o => o.GuidValue == guid); }

		/// <summary>
		/// Creates an object of the given type below parent (null for the root): its data object
		/// holds the object type's settable properties with their attributes and current values,
		/// then ObjectCreate runs (Pre, Post) and, for PCM600 and PCMFRAME, InitializePropertyAttributes.
		/// </summary>
		public PCMNavigatorStructureObject CreateObject(PCMNavigatorStructureObject parent, IPCMObjectType objectType, string caption)
		{
			DataStructureObject dso = new DataStructureObject(objectType.Type);
			dso.DataStructureTypeCollection.Add(StructureType);
			PCMNavigatorStructureObject nso = new PCMNavigatorStructureObject(kernel, this, parent, objectType, dso, caption);
			foreach (PropertyDescriptor pd in objectType.GetProperties(nso))
			{
				if (pd.IsReadOnly)
					continue;
				Attribute[] attributes = new Attribute[pd.Attributes.Count];
				pd.Attributes.CopyTo(attributes, 0);
				object value = pd.GetValue(objectType);
				dso.CreatePropertySpec(new PropertySpec(pd.Name, pd.PropertyType) { Attributes = attributes, DefaultValue = value }, null, value);
			}
			IPCMStructureHooks hooks = objectType as IPCMStructureHooks;
			hooks?.ObjectCreate(parent, nso, HookPhase.Pre);
			objects.Add(nso);
			parent?.Children.Add(nso);
			dso.Nso = nso;
			hooks?.ObjectCreate(parent, nso, HookPhase.Post);
			if ((kernel.ProductID == "PCM600" || kernel.ProductID == "PCMFRAME") && objectType is IPCMObjectAccess access)
				access.InitializePropertyAttributes(dso, objectType);
			return nso;
		}
	}

	public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
	{
		private readonly PCMNavigatorStructureObject parent;

		public PCMNavigatorStructureObject(PCMKernel kernel, IPCMNavigatorStructure structure, PCMNavigatorStructureObject parent,
			IPCMObjectType objectType, IDataStructureObject dso, string caption)
		{
			Kernel = kernel;
			StructureType = structure.StructureType;
			this.parent = parent;
			PCMObjectType = objectType;
			Dso = dso;
			Caption = caption;
		}

		public IDataStructureObject Dso { get; }
		public IPCMKernel Kernel { get; }
		public string Caption { get; }
		public IPCMObjectType PCMObjectType { get; }
		public DataStructureType StructureType { get; }
		public Guid GuidValue { get; } = Guid.NewGuid();
		public List<PCMNavigatorStructureObject> Children { get; } = new List<PCMNavigatorStructureObject>();

		public IPCMNavigatorStructureObject GetParent() { return parent; }
		public IPCMNavigatorStructureObject[] GetAllNodesOnObject() { return Children.ToArray(); }
	}

	/// <summary>
	/// The host's own object types (folders, subnetworks, logical nodes): a name and a type; their
	/// objects get their properties from the caller through CreatePropertySpec.
	/// </summary>
	public class PlainObjectType : IPCMObjectType
	{
		public PlainObjectType(string name, DataStructureObjectType type)
		{
			Name = name;
			Type = type;
		}

		public string Name { get; }
		public DataStructureObjectType Type { get; }
		public void Initialize(IPCMKernel kernel) { }
		public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return PropertyDescriptorCollection.Empty; }
		public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return new PCMVerbCollection(); }
	}
}
