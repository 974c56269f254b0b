// Stand-ins for the PCM host's tools that the object type asks the kernel for by name:
// "SCLImport", "SCLHandler", "UMS" and the service "ParameterDataServer". They record what they
// are given; the data server returns the parameters a caller gave it for an object.
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.Kernel
{
	public class SCLImportTool : ISCLImport
	{
		/// <summary>Each import: the SCL file, the IED name and the object.</summary>
		public List<object[]> Imports { get; } = new List<object[]>();

		public void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso)
		{
			Imports.Add(new object[] { sclFileName, iedName, nso });
		}
	}

	public class SCLHandlerTool : IPCMSCLHandler
	{
		/// <summary>Each import: the object and the SCL file.</summary>
		public List<object[]> Imports { get; } = new List<object[]>();
		public List<IPCMNavigatorStructureObject> Exports { get; } = new List<IPCMNavigatorStructureObject>();

		public void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName) { Imports.Add(new object[] { nso, sclFileName }); }
		public void ExportSCL(IPCMNavigatorStructureObject nso) { Exports.Add(nso); }
	}

	public class UserManagementTool : IPCMUserManagement
	{
		public CultureInfo Culture { get; set; } = CultureInfo.GetCultureInfo("en-US");
		public CultureInfo GetCurrentCulture() { return Culture; }
	}

	public class ParameterDataServerTool : IPCMTool, IParameterDataServer
	{
		private readonly Dictionary<IPCMNavigatorStructureObject, IParameter[]> parameters = new Dictionary<IPCMNavigatorStructureObject, IParameter[]>();

		public void SetParameters(IPCMNavigatorStructureObject nso, params IParameter[] list) { parameters[nso] = list; }

		public IParameter[] GetParameters(IPCMNavigatorStructureObject nso)
		{
			return parameters.TryGetValue(nso, out IParameter[] list) ? list : new IParameter[0];
		}
	}

	public class Parameter : IParameter
	{
		public Parameter(IParameterTypeData typeData) { TypeData = typeData; }
		public IParameterTypeData TypeData { get; }
		public object Value { get; private set; }
		public void SetValue(object value) { Value = value; }
	}
}
