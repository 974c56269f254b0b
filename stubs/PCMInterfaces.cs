// Stand-in for the PCM host's interface assembly (DRAVEVIO.PCM.PCMInterfaces and its sub-namespaces):
// the interfaces, verbs and attributes that the object type, the example host and the tests use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Hooking;

namespace DRAVEVIO.PCM.PCMInterfaces
{
	public interface IPCMObjectType
	{
		string Name { get; }
		DataStructureObjectType Type { get; }
		void Initialize(IPCMKernel kernel);
		PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
		PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMStructureHooks
	{
		void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso);
		void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
	}

	public interface IPCMObjectAccess
	{
		void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType);
	}

	public interface IPCMDocumentViewer
	{
		PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
	}

	// Brokers the host asks the object type for; the host stand-in calls none of their members.
	public interface IPCMParameterTypeDataBroker { }
	public interface IPCMParameterTypeDataInterfaceVersionBroker { }
	public interface IPCMParameterDispatcherBroker { }
	public interface IPCMConfigurationWizardBroker { }
	public interface IPCMDRDispatcherBroker { }
	public interface IPCMCommunicationMode { }
	public interface IPCMSignalMonitoringDispatcherBroker { }
	public interface IPCMParameterForCommunicationBroker { }
	public interface IPCMLanguageMappingBroker { }
	public interface IPCMMenuForCommunicationBroker { }
	public interface IPCMGetLanguageMappedParameterDataBroker { }
	public interface IPCMConfigurationWizard { }
	public interface IPCMParameterDispatcher { }
	public interface IPCMTool { }

	public interface IPCMKernel
	{
		string ProductID { get; }
		IPCMNavigator Navigator { get; }
		string PCMDataLocation { get; }
		bool DebugModeEnabled { get; }
		object GetToolDescriptorInstance(string name);
		IPCMObjectType GetObjectTypeDescriptorInstance(string name);
		IPCMTool GetServiceTool(string name);
	}

	public interface IPCMNavigator
	{
		IPCMNavigatorStructure ActiveStructure { get; }
		IPCMNavigatorStructure[] GetStructures();
		IPCMNavigatorStructure GetStructure(DataStructureType structureType);
	}

	public interface IPCMNavigatorStructure
	{
		DataStructureType StructureType { get; }
		IPCMNavigatorStructureObject GetObject(IDataStructureObject dso);
		IPCMNavigatorStructureObject GetObject(Guid guid);
	}

	public interface IPCMNavigatorStructureObject
	{
		IDataStructureObject Dso { get; }
		IPCMKernel Kernel { get; }
		string Caption { get; }
		IPCMObjectType PCMObjectType { get; }
		DataStructureType StructureType { get; }
		Guid GuidValue { get; }
		IPCMNavigatorStructureObject GetParent();
		IPCMNavigatorStructureObject[] GetAllNodesOnObject();
	}

	public interface ISCLImport
	{
		void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso);
	}

	public interface IPCMSCLHandler
	{
		void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName);
		void ExportSCL(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMUserManagement
	{
		CultureInfo GetCurrentCulture();
	}

	public interface IParameterTypeData
	{
		string NativeName { get; }
	}

	public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

	public class PCMVerbEventArgs : EventArgs
	{
		public PCMVerbEventArgs(IPCMNavigatorStructureObject nso) { Nso = nso; }
		public IPCMNavigatorStructureObject Nso { get; }
	}

	public class PCMVerb
	{
		public PCMVerb(string text) { Text = text; }
		public string Text { get; }
		public bool Visible { get; set; } = true;
		public event PCMVerbEventHandler Click;
		/// <summary>What the host does when the verb is chosen in the navigator.</summary>
		public void PerformClick(IPCMNavigatorStructureObject nso) { Click?.Invoke(this, new PCMVerbEventArgs(nso)); }
	}

	public class PCMVerbCollection : List<PCMVerb> { }

	public class PCMDocumentVerb
	{
		public PCMDocumentVerb(string text, string path) { Text = text; Path = path; }
		public string Text { get; }
		public string Path { get; }
	}

	public class PCMDocumentVerbCollection : List<PCMDocumentVerb> { }

	[AttributeUsage(AttributeTargets.Property)]
	public class PCMPropertyAppendContentAttribute : Attribute
	{
		public PCMPropertyAppendContentAttribute(bool append) { }
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
	public enum FileTransferType { FtpSpa, FtpLon }
	public enum ParameterAccessType { SPA }

	public class PCMProtocolDefinition
	{
		public PCMProtocolDefinition(string name, int priority, string version, FileTransferType fileTransfer, ParameterAccessType parameterAccess)
		{
			Name = name;
			FileTransfer = fileTransfer;
			ParameterAccess = parameterAccess;
		}
		public string Name { get; }
		public FileTransferType FileTransfer { get; }
		public ParameterAccessType ParameterAccess { get; }
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
	public interface IParameter
	{
		IParameterTypeData TypeData { get; }
		void SetValue(object value);
	}

	public interface IParameterDataServer
	{
		IParameter[] GetParameters(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
	public interface IPCMDRDispatcher { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
	public interface IPCMSignalMonitoringDispatcher { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
	public interface IParameterMenu
	{
		string Caption { get; set; }
	}
}

namespace DRAVEVIO.PCM.Data.DataTypes
{
	public enum ParameterTypeDataInterfaceVersion { V3 }
}
