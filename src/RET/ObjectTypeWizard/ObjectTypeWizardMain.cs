using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.RET.ObjectTypeWizard
{
	/// <summary>
	/// The configuration wizard that the object type hands to the host (GetConfigurationWizard).
	/// </summary>
	public class ObjectTypeWizardMain : IPCMConfigurationWizard
	{
	}
}
