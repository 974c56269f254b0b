// Plain stand-ins for the device side and the host's dialogs: the parameter, disturbance-recorder
// and signal-monitoring dispatchers, the host's configuration wizard form, and the Status enum of
// the third-party control library the wizard uses.
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace Crownwood.DotNetMagic.Controls
{
	public enum Status { No }
}

namespace ParameterDispatcher
{
	public class ParameterDispatcher : IPCMParameterDispatcher { }
}

namespace DRAVEVIO.PCM.DRCON
{
	public class DRCommDispatcherMedrec16 : IPCMDRDispatcher { }
}

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
	public class SignalMonitoringDispatcher : IPCMSignalMonitoringDispatcher { }
}

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
	using Crownwood.DotNetMagic.Controls;

	/// <summary>The host's configuration wizard dialog for an object.</summary>
	public class PCMConfigurationWizard : Form
	{
		public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
		{
			Text = nso.Caption;
		}

		public Status EnableNextButton { get; set; }
	}
}
