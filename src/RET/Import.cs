using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Resources;
using DRAVEVIO.PCM.ObjectTypes.FI.RET;

namespace DRAVEVIO.PCM.ObjectTypes.FI.RET
{
	/// <summary>
	/// Class Import contains methods used to import files.
	/// </summary>

	public class Import
	{
		#region members
		/// <summary>
		/// Folder names below the package root directory: communication descriptions sit in a
		/// subfolder per protocol, and system function lists and parameter descriptions sit
		/// directly in theirs.
		/// </summary>
		private const string PATH_COMMUNICATION_DESCRIPTION = "Communication";
		private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
		/// <summary>
		/// Property names holding the communication and parameter description path lists inside
		/// FI_OBJECTTYPE_PROPERTY_TABLE; ImportConfiguration writes them and CreateChildObjects
		/// reads them back.
		/// </summary>
		public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
		public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";
		private const string SCL_VERSION = "2.0";
		private const string PATH_PARAMETER_DESCRIPTION = "Parameters";
		public const string PARAMETER_DESCRIPTIONS_PROPERTY = "ParameterDescriptionFiles";
		/// <summary>
		/// Loaded in the constructor from the executing assembly; every user message and dialog
		/// title in this class is looked up through it by key.
		/// </summary>
		private System.Resources.ResourceManager resourceManager;
		/// <summary>
		/// Set by ImportConfiguration to FIConPackTemp under PCMDataLocation. CreateChildObjects
		/// reuses it when it unpacks the archive again for the MIMIC decoder.
		/// </summary>
		private string tempFolder = "";
		/// <summary>
		/// Both description folders are set only by ImportConfiguration, and CreateChildObjects
		/// builds file paths from them; on a fresh instance they are empty strings.
		/// </summary>
		private string commDescriptionPath = "";
		private string paramDescriptionPath = "";
		/// <summary>
		/// Holds the protocol found by GetProtocol, or "Spa" once the user accepts the fallback.
		/// </summary>
		private string protocolName = "";
		/// <summary>
		/// A field rather than a local, so the selected file name is still available at the end of
		/// ImportConfiguration for the parameter value import.
		/// </summary>
		private OpenFileDialog openDlg = new OpenFileDialog();
		/// <summary>
		/// The selected archive and the AR.EXE path derived for it. Both stay empty unless an .ar
		/// file was chosen in the current ImportConfiguration call.
		/// </summary>
		private string arFilePath = "";
		private string arEXEPath = "";
		/// <summary>
		/// MIMIC file given by the caller; CreateChildObjects uses it only when no archive was
		/// selected.
		/// </summary>
		private string mimicPath = "";

		#endregion members

		#region constructors
		/// <summary>
		/// 
		/// </summary>
		public Import()
		{
			// The resource set is named explicitly and read from this assembly; a missing key
			// makes GetString return null, which string concatenation treats as empty.
			resourceManager = new ResourceManager("RET541_3_5.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
		}
		#endregion constructors

		#region methods

		/// <summary>
		/// Method for the import of AR or SCL CID file.
		/// </summary>
		/// <param name="nso"></param>
		public void ImportConfiguration(IPCMNavigatorStructureObject nso, string[] FBs,
			string mimicFilePath)
		{
			// Paths of communication and parameter description XML files collected during this
			// import; they are stored in the property table later, even when empty.
			System.Collections.ArrayList functions = new System.Collections.ArrayList();
			System.Collections.ArrayList parameters = new System.Collections.ArrayList();

			openDlg.InitialDirectory = "c:\\" ;
			openDlg.Title = resourceManager.GetString("import");
			openDlg.RestoreDirectory = true;
			openDlg.FilterIndex = 0;
			openDlg.DefaultExt = "ar";
			// The dialog and the archive paths are fields reused across calls, so the previous
			// selection is cleared. In FBs mode this empty name also skips the parameter value
			// import at the end.
			openDlg.FileName = "";
			arFilePath = "";
			arEXEPath = "";

			// Looked up before the filter is built, because IEC61850 protocols only offer CID
			// files in the dialog.
			protocolName = GetProtocol(nso);

			DialogResult result = DialogResult.Ignore;

			// Stored now because CreateChildObjects, called near the end, reads the field instead
			// of a parameter.
			mimicPath = mimicFilePath;

			if (protocolName.StartsWith("IEC61850"))
				openDlg.Filter=	"IED Configuration files (*.cid)|*.cid" ;
			else
				openDlg.Filter=	resourceManager.GetString("cap505IedConfiguration")
					+ " (*.ar)|*.ar|IED Capability files (*.icd)|*.icd|IED Configuration files (*.cid)|*.cid|XML files (*.xml)|*.xml|"
					+ resourceManager.GetString("allFiles") + " (*.*)|*.*";

			// With FBs given, no dialog is shown and result stays Ignore, so the file handling
			// below is skipped and the flow continues with the supplied block names.
			if (FBs == null)
				result = openDlg.ShowDialog();

			// The temp folder is emptied and recreated on every call, also when the dialog was
			// cancelled. If it cannot be deleted the whole import stops with an error message.
			tempFolder =
				System.IO.Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackTemp");

			// remove temp folder to delete all temp files
			if (System.IO.Directory.Exists(tempFolder))
			{
				try
				{
					System.IO.Directory.Delete(tempFolder, true);
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("cantDeleteDirectory") + "\n"
						+ tempFolder + "\n\n" + Helper.GetInnerErrors(ex),
						resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}
			}
			System.IO.Directory.CreateDirectory(tempFolder);

			// Only an OK from the dialog enters the file handling. With FBs null any other result
			// returns in the else branch.
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				//*****************************************************************
				// user has selected a file to import
				//*****************************************************************

				// if the selected file is wrong type, cancel
				if (!System.IO.Path.GetExtension(openDlg.FileName).ToUpper().Equals(".AR")
					&& !System.IO.Path.GetExtension(openDlg.FileName).ToUpper().Equals(".ICD")
					&& !System.IO.Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID")
					&& !System.IO.Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML")
					)
				{
					System.Windows.Forms.MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName,
						resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}


				//--------------------------------------------------
				// ICD or CID file selected, no extraction needed
				//--------------------------------------------------
				if (!System.IO.Path.GetExtension(openDlg.FileName).ToUpper().Equals(".AR"))
				{
					string iedName = "";

					// The IED name comes from the name attribute of the first IED element in the
					// SCL file; the object's caption is used when that gives an empty string. The
					// method returns here whether ImportFile succeeds or not.
					iedName = GetIEDNameFromSCL(openDlg.FileName);
					if (iedName == "")
						iedName = nso.Caption;

					ImportFile(nso, iedName, openDlg.FileName);

					return;
				}

				//--------------------------------------------------
				// AR file selected, must be extracted first
				//--------------------------------------------------

				// find the Connectivity Package's root directory for AR.EXE location
				string pattern = @"\/";
				// Both backslash and forward slash split the path, and string.Join rebuilds it
				// with backslashes only.
				char[] separators = pattern.ToCharArray();
				string[] dirTokens = null;

				// The path is split on either separator, and the last two segments are dropped
				// before "\FI IED Common\AR.EXE" is appended. For example, "C:\Pkg\RET\Bin" gives
				// "C:\Pkg\FI IED Common\AR.EXE".
				dirTokens = GetConPackRootDirectory().Split(separators);

				string programPath = "";
				if (dirTokens.Length > 0)
					programPath = string.Join(@"\", dirTokens, 0, dirTokens.Length-2);

				programPath = programPath + @"\FI IED Common\AR.EXE";

				arEXEPath = programPath;
				arFilePath = openDlg.FileName;

				try
				{
					// copy the selected file and AR.EXE
					System.IO.File.Copy(openDlg.FileName,
						System.IO.Path.Combine(tempFolder, System.IO.Path.GetFileName(openDlg.FileName)), true);

					System.IO.File.Copy(programPath,
						System.IO.Path.Combine(tempFolder, "AR.EXE"), true);

					// run 'ar.exe x' on selected file
					System.Diagnostics.Process p = new System.Diagnostics.Process();

					// The file name is quoted so names with spaces reach ar.exe as one argument;
					// ar.exe is started in the temp folder where both copies were placed.
					string arguments = " x \"" + System.IO.Path.GetFileName(openDlg.FileName) + "\"";

					p.StartInfo.FileName = "ar.exe";
					p.StartInfo.CreateNoWindow = true;
					p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
					p.StartInfo.Arguments = arguments;
					p.StartInfo.WorkingDirectory = tempFolder;

					// WaitForExit blocks until extraction ends, so the .prj check and the later
					// reads of the extracted .bin file see the finished output.
					p.Start();
					p.WaitForExit();

					// fail if selected file is a project file
					// ie. ret sample files
					string checkFile  =
						System.IO.Path.Combine(tempFolder,
						System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(openDlg.FileName))
						+ ".prj");

					// A .prj file with the archive's base name among the extracted files marks a
					// project archive; the temp folder is removed and the import stops.
					if (System.IO.File.Exists(checkFile))
					{
						System.Windows.Forms.MessageBox.Show(resourceManager.GetString("importedFileIsCAPProject") + "\n\n"
							+ resourceManager.GetString("verifyFile")
							, resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Warning);
						try
						{
							System.IO.Directory.Delete(tempFolder, true);
						}
						catch {}
						return;
					}
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(Helper.GetInnerErrors(ex), resourceManager.GetString("import"),
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}
			}
			else
			{
				// task has been canceled
				if (FBs == null)
					return;
			}	// end of file selection

			try
			{
				// ------------------------------------------------
				// get protocol and paths

				if (protocolName == "")
				{
					// Without a linked protocol the user must confirm; Yes continues with the Spa
					// communication descriptions, any other answer removes the temp folder and
					// returns.
					DialogResult answer = System.Windows.Forms.MessageBox.Show(resourceManager.GetString("noLinkedCommObj") + "\n\n"
						+ resourceManager.GetString("AreYouSure"), 
						nso.Caption + " - " + resourceManager.GetString("import"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

					if (answer != DialogResult.Yes)
					{
						//task has been canceled
						try
						{
							System.IO.Directory.Delete(tempFolder, true);
						}
						catch {}
						return;
					}

					protocolName = "Spa";
					commDescriptionPath =
						Path.Combine(Path.Combine(GetConPackRootDirectory(), PATH_COMMUNICATION_DESCRIPTION), protocolName);
				}
				else
				{
					// check for the comm descr files for this protocol
					if (Directory.Exists(Path.Combine(Path.Combine(GetConPackRootDirectory(), PATH_COMMUNICATION_DESCRIPTION), protocolName)))
					{
						// A protocol folder must exist under Communication; otherwise the user is
						// asked the same way and falls back to Spa.
						commDescriptionPath = Path.Combine(
							Path.Combine(GetConPackRootDirectory(), PATH_COMMUNICATION_DESCRIPTION), protocolName);
					}
					else
					{
						DialogResult answer = System.Windows.Forms.MessageBox.Show(resourceManager.GetString("noCommunicationDescs") + "\n\n"
							+ resourceManager.GetString("AreYouSure"),
							nso.Caption + " - " + resourceManager.GetString("import"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

						if (answer != DialogResult.Yes)
						{
							//task has been canceled
							try
							{
								System.IO.Directory.Delete(tempFolder, true);
							}
							catch {}
							return;
						}

						protocolName = "Spa";
						commDescriptionPath =
							Path.Combine(Path.Combine(GetConPackRootDirectory(), PATH_COMMUNICATION_DESCRIPTION), protocolName);
					}

				}

				// parameter descriptions used for all cases
				if (Directory.Exists(Path.Combine(GetConPackRootDirectory(), PATH_PARAMETER_DESCRIPTION)))
				{
					// The Parameters folder is required in every mode; without it the temp folder
					// is removed and nothing is stored.
					paramDescriptionPath = Path.Combine(
						GetConPackRootDirectory(), PATH_PARAMETER_DESCRIPTION);
				}
				else
				{
					new PCMToolException(resourceManager.GetString("noFunctions"));

					try
					{
						System.IO.Directory.Delete(tempFolder, true);
					}
					catch {}
					return;
				}

				// ------------------------------------------------

				// -------------------------------
				// getting the already parsed par for a deliberate import
				if (FBs == null)
				{
					// get communication descriptions
					GetDescriptionFiles(ref functions, System.IO.Path.Combine(tempFolder, System.IO.Path.GetFileNameWithoutExtension(openDlg.FileName) + ".bin"),
						commDescriptionPath, nso.PCMObjectType.Name, false);

					// The function list comes from the extracted .bin file named after the
					// selected archive. The first call checks the OBJTYPE line and may ask the
					// user; this second call passes true so that check and its prompt are not
					// repeated.
					GetDescriptionFiles(ref parameters, System.IO.Path.Combine(tempFolder, System.IO.Path.GetFileNameWithoutExtension(openDlg.FileName) + ".bin"),
						paramDescriptionPath, nso.PCMObjectType.Name, true);
				}
				else
				{
					// special case
					for (int i=0; i<FBs.Length; i++)
					{
						// Each supplied block name becomes "<name>.xml" in both description
						// folders, with no existence check here; CreateChildObjects sorts out
						// missing files later.
						functions.Add(Path.Combine(commDescriptionPath, FBs[i] + ".xml"));
						parameters.Add(Path.Combine(paramDescriptionPath, FBs[i] + ".xml"));
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(Helper.GetInnerErrors(ex), resourceManager.GetString("import"),
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			finally
			{
				// remove temp folder to delete all temp files
				try
				{
					// The finally block also runs on the early returns inside the try, so the
					// extracted files are gone before the property table is written.
					System.IO.Directory.Delete(tempFolder, true);
				}
				catch {}
			}

			// ------------------------------------
			// keep the data in DSO tables
			PropertySpec applicationFunctionsPropertySpec =
				new PropertySpec(APPLICATION_FUNCTIONS_PROPERTY, typeof(System.Object));

			// Both specs are typed System.Object because the whole ArrayList is stored as one
			// property value.
			PropertySpec parameterDescriptionsPropertySpec =
				new PropertySpec(PARAMETER_DESCRIPTIONS_PROPERTY, typeof(System.Object));

			try
			{
				// The table is looked up by name and created when absent. An existing property is
				// overwritten; otherwise a new spec is created with the list as its value.
				bool tableExists = false;
				foreach (string tableName in nso.Dso.GetPropertyTableNames())
				{
					if (tableName == FI_OBJECTTYPE_PROPERTY_TABLE)
					{
						tableExists = true;
						break;
					}
				}
				if (!tableExists)
					nso.Dso.CreatePropertyTable(FI_OBJECTTYPE_PROPERTY_TABLE);

				if (nso.Dso.HasProperty(APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE))
					nso.Dso.SetPropertyValue(APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE, functions);
				else
					nso.Dso.CreatePropertySpec(applicationFunctionsPropertySpec, FI_OBJECTTYPE_PROPERTY_TABLE, functions);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(Helper.GetInnerErrors(ex),
					resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}


			try
			{
				bool tableExists = false;
				foreach (string tableName in nso.Dso.GetPropertyTableNames())
				{
					if (tableName == FI_OBJECTTYPE_PROPERTY_TABLE)
					{
						tableExists = true;
						break;
					}
				}
				if (!tableExists)
					nso.Dso.CreatePropertyTable(FI_OBJECTTYPE_PROPERTY_TABLE);

				if (nso.Dso.HasProperty(PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE))
					nso.Dso.SetPropertyValue(PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE, parameters);
				else
					nso.Dso.CreatePropertySpec(parameterDescriptionsPropertySpec, FI_OBJECTTYPE_PROPERTY_TABLE, parameters);
			}
			catch (Exception ex)
			{
				// A failure storing either list only shows a message; CreateChildObjects still
				// runs and returns silently if it cannot read the lists back.
				System.Windows.Forms.MessageBox.Show(Helper.GetInnerErrors(ex),
					resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}

			// ------------------------------------
			// Create child objects
			// ------------------------------------
			CreateChildObjects(nso);

		// Values from AR file must be transferred to DataServer and eventually to protection device


			// ------------------------------------
			// Get parameter values for PDS from AR (or SCD) file
			if (openDlg.FileName != null && openDlg.FileName != "")

			try
			{
				// Runs only when a file was chosen in the dialog; an SCL file returned earlier, so
				// in practice this path is reached only after an .ar selection.
				GetARParameterValues(openDlg.FileName, nso);
			}
			catch (Exception ex)
			{
				// A failure here is caught, so the configuration already imported above stays in
				// place.
				new PCMToolException("Getting parameters from AR-file failed. Stack: " + ex.StackTrace,
					Category.Exception);
			}

		}

		/// <summary>
		/// Method to create child objects (IED Functions) to parentObj from descriptions in parent object.
		/// </summary>
		/// <param name="nso"></param>
		public void CreateChildObjects(IPCMNavigatorStructureObject nso)
		{
			// Relies on commDescriptionPath, paramDescriptionPath, tempFolder and the archive
			// fields left by ImportConfiguration on this same instance.
			System.Collections.ArrayList functions;
			System.Collections.ArrayList parameters;

			System.Collections.ArrayList uniqueFunctions = new System.Collections.ArrayList();

			#region property read

			try
			{
				// A missing property or a value that is not an ArrayList throws, and the method
				// then returns without any message.
				functions = (System.Collections.ArrayList)nso.Dso.GetPropertyValue(
						APPLICATION_FUNCTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE);
				parameters = (System.Collections.ArrayList)nso.Dso.GetPropertyValue(
						PARAMETER_DESCRIPTIONS_PROPERTY, FI_OBJECTTYPE_PROPERTY_TABLE);
			}
			catch
			{
				return;
			}

			// A null stored value is replaced by an empty list, so the loops below always have
			// something to enumerate.
			if (functions == null)
				functions = new ArrayList();

			if (parameters == null)
				parameters = new ArrayList();

			#endregion property read

			// get Rev
			string systemFunctionPath = Path.Combine(GetConPackRootDirectory(), PATH_SYSTEMFUNCTION_DESCRIPTION);
            
			string iedType = "";

			string Rev = "";

			try
			{
				// The revision is read from a property named after the type. For example, type "X"
				// with revision "2" leads to "RevisionX" and then to the file "X_2.txt" under
				// System Functions.
				iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
				Rev = nso.Dso.GetPropertyValue("Revision" + iedType).ToString();
			}
			catch (Exception ex)
			{	
                System.Windows.Forms.MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n"
						+ Helper.GetInnerErrors(ex), resourceManager.GetString("import"), MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}

			// When the file exists, its function list is appended to both lists; ignoreInvalidType
			// is true, so no OBJTYPE prompt appears for system functions.
			if (File.Exists(Path.Combine(systemFunctionPath, iedType + "_" + Rev + ".txt")))
			{
				GetDescriptionFiles(ref functions, Path.Combine(systemFunctionPath, iedType + "_" + Rev + ".txt"),
					commDescriptionPath, nso.PCMObjectType.Name, true);

				GetDescriptionFiles(ref parameters, Path.Combine(systemFunctionPath, iedType + "_" + Rev + ".txt"),
					paramDescriptionPath, nso.PCMObjectType.Name, true);
			}
			else
			{
                System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("noSystemFunctions")
					+ iedType + " " + Rev + ".",
					resourceManager.GetString("import"), MessageBoxButtons.OK,
					MessageBoxIcon.Warning);

              
			}
			string invalidCommFuncs = "";
			string invalidParamFuncs = "";
			string faultyFunctions = "";

			ArrayList cfuncs = new ArrayList();
			ArrayList pfuncs = new ArrayList();

			foreach (string fb in uniqueFunctions)
				if (File.Exists(fb))
					pfuncs.Add(fb);
				else
				{
					if (invalidParamFuncs.Length != 0)
						invalidParamFuncs += ", ";
					invalidParamFuncs += Path.GetFileNameWithoutExtension(Path.GetFileName(fb));
				};

			
			// A missing communication file counts as faulty when any file in its folder contains
			// its name minus the last character. For example, missing "MECU1A_3" with
			// "MECU1A_1.xml" present matches "*MECU1A_*", so it is faulty rather than unknown.
			foreach (string fb in functions)
				if (File.Exists(fb))
					cfuncs.Add(fb);
				else
				{
					string fbName = "";

					fbName = Path.GetFileNameWithoutExtension(fb);

					// fbName must have at least one character here, since Remove drops its last
					// one; the parent folder must also exist for GetFiles to succeed.
					if (Directory.GetFiles(
							Directory.GetParent(fb).FullName, "*" + fbName.Remove(fbName.Length-1, 1) + "*").Length > 0)
					{
						if (faultyFunctions.Length != 0)
							faultyFunctions += ", ";
						faultyFunctions += fbName;
					}
					else
					{
						if (invalidCommFuncs.Length != 0)
							invalidCommFuncs += ", ";
						invalidCommFuncs += fbName;
					}
				}

			// Without a single existing communication description nothing can be generated, so the
			// method stops before any parameter handling.
			if (cfuncs.Count == 0)
			{
				System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("noFunctions"),
					resourceManager.GetString("import"), MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			// Duplicates are removed before the parameter files are appended, so only
			// communication descriptions are affected.
			RemoveDuplicateSignals(ref cfuncs);

			// handle parameters which have no communitications side descriptions
			foreach (string fb in parameters)
				if (File.Exists(fb))
					cfuncs.Add(fb);
				else
				{
					// Parameter files go into the same list as communication files. When a
					// parameter file is missing, its name is reported as an invalid parameter
					// block.
					if (invalidParamFuncs.Length != 0)
						invalidParamFuncs += ", ";
					invalidParamFuncs += Path.GetFileNameWithoutExtension(Path.GetFileName(fb));

					// A missing parameter file also drops the communication file with the same
					// file name, so a block is generated only when both descriptions exist.
					cfuncs.Remove(Path.Combine(commDescriptionPath, Path.GetFileName(fb)));

					// IndexOf on the joined string keeps the name from being listed twice; it is a
					// substring test, so a name contained in a longer listed name is also skipped.
					if (invalidCommFuncs.IndexOf(Path.GetFileNameWithoutExtension(Path.GetFileName(fb))) < 0)
					{
						if (invalidCommFuncs.Length != 0)
							invalidCommFuncs += ", ";
						invalidCommFuncs += Path.GetFileNameWithoutExtension(Path.GetFileName(fb));
					}
				};

			// warn about invalid function blocks
			if (nso.StructureType == Data.EnumTypes.DataStructureType.Conditioning)
			{
				// Conditioning objects report missing parameter blocks; other structures report
				// faulty blocks, and report unknown blocks only when there are no faulty ones.
				if (invalidParamFuncs != "")
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("faultyParamFunctionBlocks") + "\n\n"
						+ invalidParamFuncs, resourceManager.GetString("import"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
			}
			else
			{
				if (faultyFunctions != "")
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("faultyFunctionBlocks") + "\n\n"
						+ faultyFunctions, resourceManager.GetString("import"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);

				else if (invalidCommFuncs != "")
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("unknownFunctionBlocks") + "\n\n"
						+ invalidCommFuncs, resourceManager.GetString("import"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
			}
            
			if (cfuncs.Count == 0)
			{
				// no valid function blocks
				System.Windows.Forms.MessageBox.Show(
                    resourceManager.GetString("noFunctions"),
                    resourceManager.GetString("import"), MessageBoxButtons.OK,
					MessageBoxIcon.Warning);

				return;
			}

			#region SCL generation

			// cfuncarray holds the communication files followed by the parameter files; pfuncarray
			// is built from pfuncs.
			string[] cfuncarray = (string[])cfuncs.ToArray(typeof(string));
			string[] pfuncarray = (string[])pfuncs.ToArray(typeof(string));

			XmlDocument sclFile = null;
			string cidFolder = "";

			// The three branches differ only in the MIMIC source passed to CreateSCLFile: the
			// unpacked archive, the caller's MIMIC file, or none.
			SCLFileGenerator.SCLFileGenerator gen = new SCLFileGenerator.SCLFileGenerator();
			try
			{
				// These fields are set only when an AR file was selected in this import. The
				// archive is copied again so the MIMIC decoder can read it, and a decoder failure
				// falls back to generating without it.
				if (arFilePath != "" && arEXEPath != "" && tempFolder != "")
				{
					// remove temp folder to delete all temp files
					if (System.IO.Directory.Exists(tempFolder))
					{
						try
						{
							System.IO.Directory.Delete(tempFolder, true);
						}
						catch (Exception ex)
						{
							System.Windows.Forms.MessageBox.Show(
								resourceManager.GetString("cantDeleteDirectory") + "\n"
								+ tempFolder + "\n\n" + Helper.GetInnerErrors(ex),
								resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK,
								System.Windows.Forms.MessageBoxIcon.Error);
							return;
						}
					}
					System.IO.Directory.CreateDirectory(tempFolder);

					// copy the selected file
					System.IO.File.Copy(arFilePath,
						Path.Combine(tempFolder, Path.GetFileName(arFilePath)), true);

					MIMIC.MIMICDecoder sldSource = new MIMIC.MIMICDecoder();
					try
					{
						// The decoder receives the copied archive, the AR.EXE path and the IED
						// type.
						sldSource.SetData(Path.Combine(tempFolder, Path.GetFileName(arFilePath)), arEXEPath, iedType);
						sclFile = gen.CreateSCLFile(cfuncarray, pfuncarray, @"HeaderID",
							nso.Caption, iedType, "", "", nso.PCMObjectType.Name, false, false, sldSource, SCL_VERSION, 
							GetSupportedSCLSchemaVersion());
					}
					catch
					{
						new PCMToolMessage("SLD decoder failed in SCL file generation. Trying without decoder.", Category.Exception);
						sclFile = gen.CreateSCLFile(cfuncarray, pfuncarray, @"HeaderID",
							nso.Caption, iedType, "", "", nso.PCMObjectType.Name, false, false, SCL_VERSION, 
							GetSupportedSCLSchemaVersion());
					}
					sldSource = null;
				}

				// special case: creating SCL files for earlier existing CID projects
				else if (mimicPath != null && mimicPath != "")
				{
					// The stream is opened outside the inner try, so a missing MIMIC file goes
					// straight to the outer catch and cancels generation.
					FileStream mimicStream = new FileStream(mimicPath, FileMode.Open, FileAccess.Read);
					MIMIC.MIMICDecoder sldSource = new MIMIC.MIMICDecoder();

					try
					{
						sldSource.SetData(mimicStream);
						sclFile = gen.CreateSCLFile(cfuncarray, pfuncarray, @"HeaderID",
							nso.Caption, iedType, "", "", nso.PCMObjectType.Name, false, false, sldSource, SCL_VERSION, 
							GetSupportedSCLSchemaVersion());
					}
					catch
					{
						new PCMToolMessage("SLD decoder failed in SCL file generation. Trying without decoder.", Category.Exception);
						sclFile = gen.CreateSCLFile(cfuncarray, pfuncarray, @"HeaderID",
							nso.Caption, iedType, "", "", nso.PCMObjectType.Name, false, false, SCL_VERSION, 
							GetSupportedSCLSchemaVersion());
					}
					finally
					{
						// Closed in finally, so the MIMIC file is released whether the decoder
						// worked or the fallback ran.
						mimicStream.Close();
					}
					sldSource = null;
					mimicStream = null;
				}
				else
					sclFile = gen.CreateSCLFile(cfuncarray, pfuncarray, @"HeaderID", nso.Caption, iedType, "", "",
						nso.PCMObjectType.Name, false, false, SCL_VERSION, GetSupportedSCLSchemaVersion());


			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("operationWasCanceled") + "\n\n"
					+ resourceManager.GetString("unableToCreateCID") + "\n\n"
					+ Helper.GetInnerErrors(ex),
					resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);

				gen = null;
				return;
			}
			gen = null;

			// imported CID successful

			try
			{
				// The generated CID goes into FIConPackImportedCID under PCMDataLocation and
				// overwrites an earlier file of the same name.
				cidFolder = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID");

				if (!Directory.Exists(cidFolder))
					Directory.CreateDirectory(cidFolder);

				// The name is "<object type>_<protocol>.cid" from a fresh GetProtocol call, not
				// from the protocolName field, so an accepted Spa fallback does not appear in it;
				// an empty protocol yields "<type>_.cid". The same expression is rebuilt below for
				// ImportFile and must stay identical.
				sclFile.Save(Path.Combine(cidFolder, nso.PCMObjectType.Name + "_" + GetProtocol(nso) + ".cid"));
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("operationWasCanceled") + "\n\n"
					+ resourceManager.GetString("unableToSaveCID") + "\n\n"
					+ Helper.GetInnerErrors(ex),
					resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);

				return;
			}

			
			#endregion SCL generation

			// import generated CID - common procedure for both AR and SCL files
			ImportFile(nso, nso.Caption, Path.Combine(cidFolder, nso.PCMObjectType.Name + "_" + GetProtocol(nso) + ".cid"));

		}

		/// <summary>
		/// Returns false when the name is empty, the import tool is missing or the import throws.
		/// When the structure is neither Configuration nor Conditioning, success stays true and
		/// only the IEDType update runs.
		/// </summary>
		private bool ImportFile(IPCMNavigatorStructureObject nso, string iedName, string sclFileName)
		{
			bool importedWithOptions = false;
			bool success = true;

			// Only the empty string is checked here.
			if (iedName == "")
			{
                System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("operationWasCanceled") + "\n\n"
					+ resourceManager.GetString("iedNameEmpty"),
					resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);

				return false;
			}

			if (nso.Dso.HasProperty("IEDType"))
				nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));

			// special handling of imported object
			Guid objectGuid = nso.GuidValue;
			// GUID, kernel and structure type are taken before the import, and the object is
			// fetched again by them afterwards instead of using nso.
			IPCMKernel kernel = nso.Kernel;
			Data.EnumTypes.DataStructureType structType = nso.StructureType;

			// standard import CID
			if (nso.StructureType == Data.EnumTypes.DataStructureType.Configuration)
			{
				// Configuration objects use the SCLImport tool descriptor through ISCLImport; a
				// missing tool ends the import with a message.
				ISCLImport sclImporter = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");

				if (sclImporter == null)
				{
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("operationWasCanceled") + "\n\n"
						+ resourceManager.GetString("sclImportToolNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					return false;
				}
				try
				{
					// A thrown import shows the inner errors and sets success to false, which
					// skips the IEDType update.
					sclImporter.Import(sclFileName, iedName, nso);
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("operationWasCanceled") + "\n\n"
						+ Helper.GetInnerErrors(ex),
						resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);

					success = false;
				}
			}

			// special import CID
			else if (nso.StructureType == Data.EnumTypes.DataStructureType.Conditioning)
			{
				// special CID for configuration wizard parameters

				// try special CID import
				try
				{
					// The options object is built by reflection from SCLHandlerCommon. The cancel
					// monitor stays null, and the constructor also receives false and true as its
					// last two arguments.
					object newImportOptions = null;
					object enumImportType = null;
					object enumImportHandling = null;
					object enumTechkey = null;
					object scilCancelMonitor = null;

					// A missing assembly or type makes the following calls throw, which the outer
					// catch turns into the plain ImportSCL fallback.
					System.Reflection.Assembly sclHandlerAssembly = System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");

					Type typeImportType = sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
					Type typeImportHandling =
						sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
					Type typeTechKey =
						sclHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

					// Enum values are read from static fields: Update, DontImportUnknown and
					// UseSCLNames.
					if (typeImportType.IsEnum)
						enumImportType = typeImportType.GetField("Update").GetValue("Update");

					if (typeImportHandling.IsEnum)
						enumImportHandling = typeImportHandling.GetField("DontImportUnknown").GetValue("DontImportUnknown");

					if (typeTechKey.IsEnum)
						enumTechkey = typeTechKey.GetField("UseSCLNames").GetValue("UseSCLNames");

					// The arguments must match the constructor order: import type, tech key,
					// object handling, cancel monitor, then the two flags.
					newImportOptions = sclHandlerAssembly.CreateInstance(
						"DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions",	// class name
						true, System.Reflection.BindingFlags.Default,
						null,
						new object[] {
										 enumImportType,
										 enumTechkey,
										 enumImportHandling,
										 scilCancelMonitor,
										 false,
										 true
									 },
						null, null);

					// A missing SCLHandler returns false straight away instead of falling back.
					object function = nso.Kernel.GetToolDescriptorInstance("SCLHandler");

					if (function == null)
					{
                        System.Windows.Forms.MessageBox.Show(
							resourceManager.GetString("operationWasCanceled") + "\n\n"
							+ resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK,
						    MessageBoxIcon.Error);
						return false;
					}

					try
					{
						// The process working directory is set to the application base directory
						// before the call and is not restored afterwards.
						System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);

						function.GetType().InvokeMember("ImportSCL",
							System.Reflection.BindingFlags.InvokeMethod,
							null, function, new object[] {nso, sclFileName, newImportOptions});

					}
					catch (Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(
							resourceManager.GetString("operationWasCanceled") + "\n\n"
							+ Helper.GetInnerErrors(ex),
							resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						success = false;
						// A failure inside ImportSCL returns false at once, so the fallback
						// without options does not run for it.
						return false;
					}
					importedWithOptions = true;
				}
				catch
				{
					// Any exception before the handler call, for example while building the
					// options, lands here and selects the fallback below.
					importedWithOptions = false;
				}

				if (!importedWithOptions)
				{
					// The fallback calls ImportSCL through the typed interface with only the
					// object and file name.
					IPCMSCLHandler sclHandler =
						(IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");

					if (sclHandler == null)
					{
						System.Windows.Forms.MessageBox.Show(
							resourceManager.GetString("operationWasCanceled") + "\n\n"
							+ resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK,
						    MessageBoxIcon.Error);
						return false;
					}
					try
					{
						System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
						sclHandler.ImportSCL(nso, sclFileName);
					}
					catch (Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(
							resourceManager.GetString("operationWasCanceled") + "\n\n"
							+ Helper.GetInnerErrors(ex),
							resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						success = false;
					}
				}
			}

			if (success)
			{
				// special handling for imported objects
				IPCMNavigatorStructureObject importedNso
					= kernel.Navigator.GetStructure(structType).GetObject(objectGuid);

				// Without the re-fetched object or its DSO the method returns false, although the
				// import itself succeeded.
				if (importedNso == null || importedNso.Dso == null)
				{
					new PCMToolException(resourceManager.GetString("incompleteNso"), Category.Debug);
					return false;
				}

				// read imported SCL revision
				object iedtypeFromScl = null;
				// The SCLIedType property takes precedence; otherwise the type attribute of the
				// first IED element in the SCL file is used.
				if (importedNso.Dso.HasProperty("SCLIedType"))
					iedtypeFromScl = importedNso.Dso.GetPropertyValue("SCLIedType");
				else
					iedtypeFromScl = GetIEDTypeFromSCL(sclFileName);

				// create proper enum
				object iedtype = null;
				bool found = false;

				// The SCL type is matched case-insensitively against the RETType names. An unknown
				// or missing type leaves IEDType unchanged and only logs a warning.
				foreach (string enumName in Enum.GetNames(typeof(RET541_3_5.RETType)))
				{
					if (enumName.ToUpper().Equals(Convert.ToString(iedtypeFromScl).ToUpper()))
					{
						iedtype = Enum.Parse(typeof(RET541_3_5.RETType), enumName, true);
						found = true;
						break;	
					}
				}

				// Without a match the IEDType property stays unchanged and the method still
				// returns true.
				if (importedNso.Dso != null && found != false)
					importedNso.Dso.SetPropertyValue("IEDType", iedtype);

				else
					new PCMToolException(resourceManager.GetString("sclIedTypeNotValid") + ": " +
						iedtypeFromScl, Category.Warning);
			}

			return success;
		}

		/// <summary>
		/// Exports through the SCLHandler; returns false when the handler is missing or ExportSCL
		/// throws, each after showing a message.
		/// </summary>
		public bool ExportFile(IPCMNavigatorStructureObject nso)
		{
			bool success = true;

			IPCMSCLHandler sclHandler =
				(IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");

			if (sclHandler == null)
			{
				System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("operationWasCanceled") + "\n\n"
					+ resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("export"), MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return false;
			}

			try
			{
				sclHandler.ExportSCL(nso);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(
					resourceManager.GetString("operationWasCanceled") + "\n\n"
					+ Helper.GetInnerErrors(ex),
					resourceManager.GetString("export"), MessageBoxButtons.OK, MessageBoxIcon.Error);

				success = false;
			}
			return success;
		}

		/// <summary>
		/// Returns the first ProtocolName found walking from the object upward through its parents,
		/// or an empty string.
		/// </summary>
		private string GetProtocol(IPCMNavigatorStructureObject nso)
		{
			bool found = false;
			IPCMNavigatorStructureObject obj = null;
			string protocolName = "";

			// Outside the Configuration structure the object is replaced by its counterpart in
			// that structure, found through the shared DSO.
			if (!nso.Kernel.Navigator.ActiveStructure.Equals(Data.EnumTypes.DataStructureType.Configuration))
			{
				IPCMNavigatorStructure[] tree = nso.Kernel.Navigator.GetStructures();
				IPCMNavigatorStructure structure = null;

				foreach (IPCMNavigatorStructure candidate in tree)
					if (candidate.StructureType.Equals(Data.EnumTypes.DataStructureType.Configuration))
					{
						structure = candidate;
						break;
					}

				// check if the object is in IED Configuration
				try
				{
					// An object whose DSO is not part of Configuration has no protocol. Any
					// exception during the lookup, such as a failed cast, also returns an empty
					// string.
					if (((ArrayList)((Data.DataStructureObject)nso.Dso).DataStructureTypeCollection).Contains
						(Data.EnumTypes.DataStructureType.Configuration))
						obj = structure.GetObject((Data.DataStructureObject)nso.Dso);
					else
						return "";
				}
				catch
				{
					return "";
				}
			}
			else
				obj = nso;

			// iterate upwards until a Commsxxx object is found
			while (!found)
			{
				// The walk stops at the top of the tree or at the first folder, so protocols
				// stored above a folder are never reached.
				if (obj == null)
					break;
				if (obj.Dso.DataStructureObjectType.Equals(Data.EnumTypes.DataStructureObjectType.Folder))
					break;
				// The loop checks the object itself first, so a ProtocolName on nso wins over
				// those of its ancestors.
				if (obj.Dso.HasProperty("ProtocolName"))
				{
					protocolName = (string)obj.Dso.GetPropertyValue("ProtocolName");
					found = true;
				}
				obj = obj.GetParent();
			}
			return protocolName;
		}

		/// <summary>
		/// Appends "&lt;path&gt;\&lt;NAME&gt;_&lt;instance&gt;.xml" for each line of the [FUNCLIST]
		/// section. For example, "ABC1-2" becomes "ABC1_2.xml". Reading stops at the first line not
		/// of that form.
		/// </summary>
		private void GetDescriptionFiles(ref System.Collections.ArrayList functionBlocks,
			string funcListFile, string path, string objectTypeName, bool ignoreInvalidType)
		{
			// find function list file information by ar file name

			string sourceFile = "";

			sourceFile = funcListFile;

			// handle special case with renamed AR files
			if (!System.IO.File.Exists(sourceFile) && Path.GetExtension(sourceFile) != ".txt")
			{
				// A missing file that is not a .txt list is replaced by the first .bin in the same
				// folder, so a renamed archive still yields its list. With no .bin at all, an
				// exception with the renamedAR text is thrown.
				string[] candidates = Directory.GetFiles(
					Directory.GetParent(sourceFile).FullName, "*.bin" );

				if (candidates.Length > 0)
					sourceFile = candidates[0];
				else
					throw new Exception(resourceManager.GetString("renamedAR"));
			}

			using (StreamReader sr = new StreamReader(sourceFile))
			{
				// read lines until function block list has been read
				string buffer;
				bool funcListFound = false;
				bool iedTypeOk = false;

				while ((buffer = sr.ReadLine()) != null)
				{

					// check ied type
					if (!ignoreInvalidType && !iedTypeOk && buffer.ToUpper().StartsWith("OBJTYPE = ") && buffer.Length > 9)
					{
						// Three characters after "OBJTYPE = " are compared with the first three of
						// the object type name, case-insensitively. For example, "OBJTYPE =
						// ABC123" gives "ABC". The check runs once per file at most.
						if (!buffer.ToUpper().Substring(10, 3).Equals(objectTypeName.ToUpper().Substring(0,3)))
						{
							DialogResult answer = System.Windows.Forms.MessageBox.Show(
								resourceManager.GetString("incompatibleIEDTypes") + ": " + buffer.ToUpper().Substring(10, 3)
								+ ", " + objectTypeName.ToUpper().Substring(0,3) + "\n"
								+ resourceManager.GetString("AreYouSure"), resourceManager.GetString("import"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

							// Declining throws, which ImportConfiguration catches and shows;
							// accepting marks the type as checked and reading goes on.
							if (answer != DialogResult.Yes)
							{
								sr.Close();
								throw new Exception(
									resourceManager.GetString("incompatibleIEDTypes") + ": "
									+ buffer.ToUpper().Substring(10, 3) + ", " + objectTypeName.ToUpper().Substring(0, 3));
							}
							else
								iedTypeOk = true;
						}
						else
							iedTypeOk = true;
					}

					// The section flag is set after this test, so the [FUNCLIST] header line
					// itself is never parsed as a block.
					if (funcListFound)
					{
						// [functionListKeyWord] -= [the instance]
						string[] pieces = buffer.Split('-');
						// A line needs exactly one '-' and a one-character instance; anything
						// else, including an empty line, ends the list.
						if (pieces.Length != 2 || pieces[1].Length != 1)
						{
							break;
						}
						functionBlocks.Add(
							Path.Combine(path, pieces[0] + "_" + pieces[1] + ".xml"));
					}
					if (buffer.ToUpper().IndexOf("[FUNCLIST]") >= 0)
						funcListFound = true;
				}

				sr.Close();
			}
		}

		/// <summary>
		/// Handles four families: MECU A, MECU B, MEVO A and MEVO B. Within each, the first "1"
		/// file is kept and later "1" files are removed, and a "3" file removes the kept "1" file.
		/// For example, [MECU1A_1, MECU3A_1] and [MECU3A_1, MECU1A_1] both end with only MECU3A_1.
		/// </summary>
		private void RemoveDuplicateSignals(ref System.Collections.ArrayList functions)
		{
			bool mecu1a = false;
			bool mecu1b = false;
			bool mevo1a = false;
			bool mevo1b = false;
			string mecu1aFile = "";
			string mecu1bFile = "";
			string mevo1aFile = "";
			string mevo1bFile = "";

			// Iterates over a copy, so removing entries from the passed list does not disturb the
			// enumeration.
			ArrayList funcs = new ArrayList(functions);
			foreach(string fb in funcs)
				if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MECU1A"))
					if (mecu1a)
						functions.Remove(fb);
					else
					{
						mecu1a = true;
						mecu1aFile = fb;
					}
				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MECU3A"))
					if (mecu1a)
					{
						// When the "3" file comes first, only the flag is set, and any later "1"
						// file of that family is then removed by the branch above.
						if (mecu1aFile != "")
							functions.Remove(mecu1aFile);
					}
					else
						mecu1a = true;

				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MECU1B"))
					if (mecu1b)
						functions.Remove(fb);
					else
					{
						mecu1b = true;
						mecu1bFile = fb;
					}
				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MECU3B"))
					if (mecu1b)
					{
						if (mecu1bFile != "")
							functions.Remove(mecu1bFile);
					}
					else
						mecu1b = true;

				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MEVO1A"))
					if (mevo1a)
						functions.Remove(fb);
					else
					{
						mevo1a = true;
						mevo1aFile = fb;
					}
				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MEVO3A"))
					if (mevo1a)
					{
						if (mevo1aFile != "")
							functions.Remove(mevo1aFile);
					}
					else
						mevo1a = true;

				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MEVO1B"))
					if (mevo1b)
						functions.Remove(fb);
					else
					{
						mevo1b = true;
						mevo1bFile = fb;
					}
				else if (Path.GetFileNameWithoutExtension(fb).ToUpper().StartsWith("MEVO3B"))
					if (mevo1b)
					{
						if (mevo1bFile != "")
							functions.Remove(mevo1bFile);
					}
					else
						mevo1b = true;
		}

		/// <summary>
		/// Returns the name attribute of the first IED element with attributes, or an empty string
		/// when none is found or parsing fails; a missing attribute gives null.
		/// </summary>
		private string GetIEDNameFromSCL(string filePath)
		{
			XmlTextReader reader = new XmlTextReader(filePath);
			// With XmlResolver set to null, external DTDs and entities referenced by the file are
			// not fetched.
			reader.XmlResolver = null;

			string iedName = "";

			try
			{
				while (reader.Read())
				{
					// Only the first matching element counts, so in a file with several IEDs the
					// later ones are ignored.
					if (reader.LocalName == "IED" && reader.HasAttributes)
					{
						iedName = reader.GetAttribute("name");
						break;
					}
				}
			}
			catch {}

			reader.Close();

			return iedName;
		}
		/// <summary>
		/// Same scan as GetIEDNameFromSCL, but it returns the type attribute of the first IED
		/// element.
		/// </summary>
		private string GetIEDTypeFromSCL(string filePath)
		{
			XmlTextReader reader = new XmlTextReader(filePath);
			reader.XmlResolver = null;

			string iedType = "";

			try
			{
				while (reader.Read())
				{
					if (reader.LocalName == "IED" && reader.HasAttributes)
					{
						iedType = reader.GetAttribute("type");
						break;
					}
				}
			}
			catch {}

			reader.Close();

			return iedType;
		}

		/// <summary>
		/// Gets a full file path for FI IED Common.
		/// </summary>
		private string GetConPackRootDirectory()
		{
			// The directory of this assembly normally is the package root. When its parent folder
			// is named PCMFrame, in any letter case, the grandparent is used instead; for example,
			// "C:\X\PCMFrame\Bin" gives "C:\X".
			string fullFilePath = "";

			fullFilePath = Path.GetDirectoryName(this.GetType().Assembly.Location);

			// special case whne running from PCM Frame directory
			if (String.Compare(Directory.GetParent(fullFilePath).Name, "PCMFrame", true) == 0)
				fullFilePath = Directory.GetParent(Directory.GetParent(fullFilePath).FullName).FullName;
 
			return fullFilePath;
		}
		private string GetSupportedSCLSchemaVersion()
		{
			string directory = "";
			directory = Path.GetDirectoryName(this.GetType().Assembly.Location);

			// special case whne running from PCM Frame directory
			if (String.Compare(Directory.GetParent(directory).Name, "PCMFrame", true) == 0)
				return "2003";
			else
				return "2003";

		}

		// returns an ArrayList of files (original path without drive, basename, position, length)
		private void ReadARfileReferences(ref System.Collections.ArrayList arFilesTable, string arFile, string objectTypeName)
		{
			// Fills arFilesTable with one string[4] per archive member: folder path without its
			// first segment, file name, byte offset and length.
			string[] candidates;

			// find function list file information by ar file name

			string sourceFile = "";

			sourceFile = arFile;

			// handle special case with renamed AR files
			if (!System.IO.File.Exists(sourceFile) && Path.GetExtension(sourceFile) != ".txt")
			{
				// The same renamed-archive fallback as in GetDescriptionFiles applies: the first
				// .bin file in the folder is used.
				candidates = Directory.GetFiles(
					Directory.GetParent(sourceFile).FullName, "*.bin" );

				if (candidates.Length > 0)
					sourceFile = candidates[0];
				else
					throw new Exception(resourceManager.GetString("renamedAR"));
			}

			using (StreamReader sr = new StreamReader(sourceFile))
			{
				string buffer;

				// check the IED type
				while ((buffer = sr.ReadLine()) != null)
				{
					// Unlike GetDescriptionFiles, "OBJTYPE" is matched anywhere in a line, every
					// line is checked, and a mismatch throws without asking the user.
					if (buffer.ToUpper().IndexOf("OBJTYPE") >= 0 && buffer.Length > 9)
					{

						if (!buffer.ToUpper().Substring(10, 3).Equals(objectTypeName.ToUpper().Substring(0,3)))
						{
							sr.Close();

							throw new Exception(
								resourceManager.GetString("incompatibleIEDTypes") +": "
								+ buffer.ToUpper().Substring(10, 3) + ", " + objectTypeName.ToUpper().Substring(0, 3));
	
						}
					}
				}
				sr.Close();
			}

			// The member list is read from the .log file named after the resolved source file,
			// which may be the fallback .bin.
			sourceFile= Path.Combine(Path.GetDirectoryName(sourceFile),
				Path.GetFileNameWithoutExtension(sourceFile) + ".log");

			using (StreamReader sr = new StreamReader(sourceFile))
			{
				string buffer;


				int posCounter = 0;

				while ((buffer = sr.ReadLine()) != null)
				{
					// Each entry is "path,length"; lines without exactly one comma or with an
					// empty length are skipped, and a length that is not an integer throws.
					string[] pieces = buffer.Split(',');
					if (pieces.Length != 2 || pieces[1].Length <= 0)
					{
						continue;
					}

					int length = int.Parse(pieces[1]);

					// create a array containing / + file + position + length
					pieces = pieces[0].Split('\\');
					// Offsets accumulate in file order. For example, "C:\CFG\VALUES.MMI,120" after
					// members totalling 300 bytes gives {"CFG\VALUES.MMI", "VALUES.MMI", "300",
					// "120"}, and the next offset becomes 420.
					string fileBaseName = pieces[pieces.Length-1];
					string fileTree = string.Join(@"\", pieces, 1, pieces.Length-1);

					string[] arFileInfo = {fileTree, fileBaseName,
											  posCounter.ToString(), length.ToString()};

					arFilesTable.Add(arFileInfo);

					posCounter = posCounter + length;
				}
				sr.Close();
			}

		}

		/// <summary>
		/// Unpacks the archive again, locates the VALUES.MMI member and adds each "_N_F" parameter
		/// and its value to the table with the prefix removed.
		/// </summary>
		private void ReadARParameterValues(ref System.Collections.Hashtable arParameterValues,
			string arFile, IPCMNavigatorStructureObject nso)
		{
			ArrayList arFilesTable = new ArrayList();
			int valueFileOffset = -1;
			int valueFileLength = 0;

			// unzip and hold temp folder

			string tempFolder;
			// The local tempFolder hides the field of the same name; both refer to FIConPackTemp
			// under PCMDataLocation. An empty result means unpacking failed or was refused, so no
			// values are read.
			if ((tempFolder = UnpackARFile(arFile, nso)) == "")
				return;

			ReadARfileReferences(ref arFilesTable, Path.Combine(tempFolder, Path.GetFileName(arFile)),
				nso.PCMObjectType.Name);

			if (arFilesTable == null || arFilesTable.Count == 0)
			{
				return;
			}

			foreach (string[] arFileInfo in arFilesTable)
			{
				// The member name is compared exactly, in upper case; without that member the
				// method returns, leaving the temp folder in place.
				if (arFileInfo[1] == "VALUES.MMI")
				{
					valueFileOffset = int.Parse(arFileInfo[2]);
					valueFileLength = int.Parse(arFileInfo[3]);
					break;
				}
			}

			// check if parameters found
			if (valueFileOffset < 0)
			{
				return;
			}

			string paramPath = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(arFile) + ".bin");

			using (StreamReader sr = new StreamReader(paramPath))
			{
				string buffer;

				int posCounter = 0;

				// The reader starts at the member's offset within the extracted .bin file.
				sr.BaseStream.Seek(valueFileOffset, SeekOrigin.Begin);

				// read only the fully qualified parameters
				string[] separators;
				string proc;
				string param;
				// posCounter adds each line's character count, without its line break, and reading
				// stops once it reaches the member length.
				while ((buffer = sr.ReadLine()) != null && posCounter < valueFileLength)
				{
					posCounter = posCounter + buffer.Length;
					separators = buffer.Split('=');
					if (separators.Length != 2 || separators[1].Length <= 0)
					{
						continue;
					}

					proc = separators[0].Trim();
					param = separators[1].Trim();

					// Only names with the "_N_F" prefix are kept, stored without it. For example,
					// "_N_FABC1 = 5" adds key "ABC1" with value "5".
					if (!proc.StartsWith("_N_F"))
						continue;

					proc = proc.Substring(4);
					try
					{
						// Hashtable.Add throws on a duplicate key, and the catch ignores it, so
						// the first value for a name wins.
						arParameterValues.Add(proc, param);
					}
					catch {}
				}
				sr.Close();
			}

			try
			{
				System.IO.Directory.Delete(tempFolder, true);
			}
			catch {}
		}

		/// <summary>
		/// Does nothing without the ParameterDataServer service tool or when the archive yields no
		/// values. Otherwise the user is asked before anything is written.
		/// </summary>
		private void GetARParameterValues(string arFile, IPCMNavigatorStructureObject nso)
		{
			IPCMTool pdsTool = nso.Kernel.GetServiceTool("ParameterDataServer");

			if (pdsTool == null)
				return;

			DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterDataServer pds =
				(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterDataServer)pdsTool;

			System.Collections.Hashtable arValues = new Hashtable();
			ReadARParameterValues(ref arValues, arFile, nso);

			if (arValues.Count > 0)
			{
				DialogResult question;

				question = MessageBox.Show(
					resourceManager.GetString("wantToImportParamsFromAR"), 
					resourceManager.GetString("import"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

				if (question != DialogResult.Yes)
				{
					// do not import values
					return;
				}

				// The failure list is reset before saving, because SaveARParameterValues adds to
				// this field, and it is set to null once reporting is done.
				FailedARParameters = new ArrayList();
				// show a param-value pair list always if debug mode
				SaveARParameterValues(ref arValues, ref pds, nso);
				if (FailedARParameters.Count > 0)
					new PCMToolMessage(resourceManager.GetString("errorSettingParametersFromAR"),
						Category.Information, "", nso.Caption);

				// The detailed error list is shown only in debug mode, as a non-modal dialog.
				if (nso.Kernel.DebugModeEnabled && FailedARParameters.Count > 0)
				{
					string[] details =
					{	"Parameter",
						"Value", "Error"
					};
					DlgList dlg = new DlgList("Parameter Import Errors", ref details, ref FailedARParameters);
					dlg.Show();
				}
				FailedARParameters = null;
			}
		}

		/// <summary>
		/// Shared between GetARParameterValues and SaveARParameterValues; it is non-null only while
		/// a save is running, so SaveARParameterValues must not be called on its own after that.
		/// </summary>
		ArrayList FailedARParameters = new ArrayList();

		/// <summary>
		/// Walks the object tree depth-first, so child nodes are written before the node itself.
		/// </summary>
		private void SaveARParameterValues(ref System.Collections.Hashtable arParameterValues,
			ref DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterDataServer pds,
			IPCMNavigatorStructureObject nso)
		{

			IPCMNavigatorStructureObject[] childObjs = nso.GetAllNodesOnObject();
			foreach (IPCMNavigatorStructureObject childObj in childObjs)
				SaveARParameterValues(ref arParameterValues, ref pds, childObj);

			// read parameters values from the PDS and compare
			string parameterName = "";
			string parameterValue = "";

			try
			{
				foreach (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameter p in pds.GetParameters(nso))
				{
					// get parameter name
					try
					{
                        // The PDS native name is the key into the archive values. A name with no
                        // archive value makes the indexer return null, so ToString throws and the
                        // parameter is recorded as failed.
                        parameterName = p.TypeData.NativeName;
						parameterValue = "";

                        // check if IED has this parameter
						parameterValue = arParameterValues[parameterName].ToString();
						p.SetValue(parameterValue);
					}
					catch (Exception ex)
					{
						// Each failure keeps name, value and error text in the column order of the
						// DlgList headers.
						string[] details =
						{
							parameterName,
							parameterValue,
							Helper.GetInnerErrors(ex)
						};
						FailedARParameters.Add(details);
					}
				}
			}
			catch (Exception ex)
			{
				new PCMToolException(resourceManager.GetString("errorGettingParameterFromServer") + "\n" + ex.Message, Category.Warning);
			}

		}

		/// <summary>
		/// Unpacks the AR file using the CAP505 AR.EXE from FI IED Common's parent directory
		/// to FIConPackTemp dir in PCM.Data (before 23.6.2010, the location was temp folder in Program files dir)
		/// </summary>
		private string UnpackARFile(string arFile, IPCMNavigatorStructureObject nso)
		{
			// Returns the folder with the extracted archive, or an empty string after showing a
			// message when the folder cannot be cleared, a copy or the extraction fails, or a
			// project archive is found.
			string senderTempFolder =
				System.IO.Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackTemp");

			// remove temp folder to delete all temp files
			if (System.IO.Directory.Exists(senderTempFolder))
			{
				try
				{
					System.IO.Directory.Delete(senderTempFolder, true);
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(
						resourceManager.GetString("cantDeleteDirectory") + "\n"
						+ senderTempFolder + "\n\n" + Helper.GetInnerErrors(ex),
						resourceManager.GetString("import"), System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Error);
					return "";
				}
			}
			System.IO.Directory.CreateDirectory(senderTempFolder);

			// find the Connectivity Package's root directory for AR.EXE location
			string pattern = @"\/";
			char[] separators = pattern.ToCharArray();
			string[] dirTokens = null;

			// AR.EXE is located as in ImportConfiguration: the last two segments of the root path
			// are dropped and "\FI IED Common\AR.EXE" is appended.
			dirTokens = GetConPackRootDirectory().Split(separators);

			string programPath = "";
			if (dirTokens.Length > 0)
				programPath = string.Join(@"\", dirTokens, 0, dirTokens.Length-2);

			programPath = programPath + @"\FI IED Common\AR.EXE";

			// unpack ar file to senderTempFolder
			try
			{
				// copy the selected file and AR.EXE
				System.IO.File.Copy(arFile,
					System.IO.Path.Combine(senderTempFolder, System.IO.Path.GetFileName(arFile)), true);

				System.IO.File.Copy(programPath,
					System.IO.Path.Combine(senderTempFolder, "AR.EXE"), true);

				// run 'ar.exe x' on selected file
				System.Diagnostics.Process p = new System.Diagnostics.Process();

				// Quoting keeps archive names with spaces as one argument for ar.exe.
				string arguments = " x \"" + Path.GetFileName(arFile) + "\"";

				p.StartInfo.FileName = "ar.exe";
				p.StartInfo.CreateNoWindow = true;
				p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
				p.StartInfo.Arguments = arguments;
				p.StartInfo.WorkingDirectory = senderTempFolder;

				p.Start();
				p.WaitForExit();

				// fail if selected file is a project file
				// ie. ret sample files
				string checkFile  =
					System.IO.Path.Combine(senderTempFolder,
					System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(arFile))
					+ ".prj");

				// A project archive is refused here as well, and its extracted files are removed.
				if (File.Exists(checkFile))
				{
					System.Windows.Forms.MessageBox.Show(resourceManager.GetString("importedFileIsCAPProject") + "\n\n"
						+ resourceManager.GetString("verifyFile"),
						resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					try
					{
						System.IO.Directory.Delete(senderTempFolder, true);
					}
					catch {}
					return "";
				}

			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(Helper.GetInnerErrors(ex),
					resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				try
				{
					System.IO.Directory.Delete(senderTempFolder, true);
				}
				catch {}
				return "";
			}
			// The caller owns the returned folder and deletes it after reading.
			return senderTempFolder;
		}

		/// <summary>
		/// Nested dialog class to display parameters that could not be set
		/// during the parameter import from an AR file.
		/// </summary>
		class DlgList : Form
		{
			/// <summary>
			/// A context menu with one item copies the whole table to the clipboard.
			/// </summary>
			private System.Windows.Forms.ContextMenu contextMenu1;
			private System.Windows.Forms.MenuItem menuItem1;
			private System.Windows.Forms.ListView listview;

			/// <summary>
			/// Each item in alItems must be a string[] with at least as many entries as there are
			/// headers, because widths are measured per column index.
			/// </summary>
			public DlgList(string sTitle, ref string[] vsHeaders, ref ArrayList alItems)
			{
				this.Text = sTitle;

				// initialize list view
				listview = new ListView();
				listview.Parent = this;
				listview.Dock = DockStyle.Fill;
				listview.View = View.Details;
				listview.GridLines = true;
				listview.FullRowSelect = true;

				contextMenu1 = new System.Windows.Forms.ContextMenu();
				menuItem1 = new System.Windows.Forms.MenuItem();

				this.listview.Activation = System.Windows.Forms.ItemActivation.OneClick;
				this.listview.ContextMenu = this.contextMenu1;
				this.contextMenu1.MenuItems.AddRange(
					new System.Windows.Forms.MenuItem[] {this.menuItem1});
				this.menuItem1.Index = 0;
				this.menuItem1.Text = "Copy table to clipboard";
				this.menuItem1.Click += new
					EventHandler(this.menuItem1_Click);


				// compute initial header widths
				int headerWidth = 0;
				// Every column is as wide as the wider of its header and its widest cell, plus 10
				// pixels. The last column also fills what is left of the form width; for example,
				// with a 300-pixel form and earlier columns of 80 and 60, it gets at least 160.
				int columns = vsHeaders.Length;
				int[] initialWidths = new int[columns];

				Graphics grfx = CreateGraphics();

				for (int i=0; i<columns; i++)
				{
					// compute width from content
					initialWidths[i] = (int)(grfx.MeasureString( vsHeaders[i], this.Font ).Width) + 10;
					// MaxWidth measures column i of every row with the form's font.
					initialWidths[i] = (int)Math.Max(initialWidths[i], MaxWidth(ref alItems,
						i, grfx, this.Font) + 10);

					// headerWidth holds the total of the earlier columns only, because it is
					// increased after this check.
					if (i == columns-1)
						initialWidths[i] = Math.Max(this.Bounds.Width - headerWidth, initialWidths[i]);

					// init list view columns
					listview.Columns.Add(vsHeaders[i],
						initialWidths[i], HorizontalAlignment.Left);

					headerWidth = headerWidth + initialWidths[i];
				}

				grfx.Dispose();

				// fill in listview items
				foreach(string[] sItems in alItems)
				{
					// The first string becomes the item text and the rest become subitems,
					// matching the column order.
					ListViewItem lvi = new ListViewItem(sItems[0]);
					for (int i = 1; i < sItems.Length; ++i)
						lvi.SubItems.Add(sItems[i]);
					listview.Items.Add(lvi);
				}

				// Every column sorts as plain strings.
				ListViewSorter.Comparer[] comparers = new ListViewSorter.Comparer[listview.Columns.Count];
				for (int i = 0; i < listview.Columns.Count; ++i) comparers[i] = new ListViewSorter.Comparer(ListViewSorter.CompareStrings);
				// The sorter is not stored, but the ListView keeps it alive through the
				// ColumnClick handler and ListViewItemSorter set by its constructor.
				ListViewSorter sorter = new ListViewSorter(listview, comparers);
			}

			/// <summary>
			/// Returns 0 for an empty list, so the header width alone decides.
			/// </summary>
			private float MaxWidth(ref ArrayList alist, int i, Graphics grfx, Font font)
			{
				float width = 0;

				foreach(string[] vs in alist)
					width = Math.Max(width, grfx.MeasureString( vs[i], font ).Width);

				return width;
			}

			/// <summary>
			/// Rows are joined with ";" and ended with CRLF; header texts are not included.
			/// </summary>
			private void menuItem1_Click(object sender, EventArgs e)
			{
				string str ="";

				foreach (ListViewItem item in listview.Items)
				{
					str += item.Text;
					for (int j=1; j<item.SubItems.Count; j++) 
						str = str + ";" + item.SubItems[j].Text;
					str += "\r\n";
				}
				Clipboard.SetDataObject(str);
			}
		}

		/// <summary>
		/// Sorts a ListView by the clicked column using one comparison delegate per column; a
		/// column whose delegate is null does not sort.
		/// </summary>
		public class ListViewSorter : System.Collections.IComparer
		{
			public delegate int Comparer(string x, string y);
			protected Comparer[] comparers;
			/// <summary>
			/// -1 means no sort column has been chosen yet, and Compare then reports all items as
			/// equal.
			/// </summary>
			protected int index = -1;
			protected ListView list;

			public ListViewSorter() : this(null)
			{
			}

			/// <summary>
			/// Reads list.Columns, so the list passed here must not be null.
			/// </summary>
			public ListViewSorter(ListView list) : this(list, new Comparer[list.Columns.Count])
			{
			}

			public ListViewSorter(ListView list, Comparer[] comparers)
			{
				// The order matters: setting List replaces the comparers with an empty array, so
				// the given comparers must be assigned afterwards.
				List = list;
				Comparers = comparers;
			}

			public ListView List
			{
				get
				{
					return list;
				}
				set
				{
					if(list != value)
					{
						if(list != null)
						{
							list.ColumnClick -= new ColumnClickEventHandler(Column_Click);
							list.ListViewItemSorter = null;
						}
						list = value;
						// Switching lists unhooks the old list, resets the comparers to one null
						// entry per column of the new list, and attaches this sorter to it.
						Comparers = (list != null) ? new Comparer[list.Columns.Count] : null;
						if(list != null)
						{
							list.Sorting = SortOrder.None;
							list.ColumnClick += new ColumnClickEventHandler(Column_Click);
							list.ListViewItemSorter = this;
						}
					}
				}
			}

			/// <summary>
			/// Indexes by the header's position in the column collection.
			/// </summary>
			public Comparer this[ColumnHeader column]
			{
				get
				{
					return this[column.Index];
				}
				set
				{
					this[column.Index] = value;
				}
			}

			public Comparer this[int index]
			{
				get
				{
					return comparers[index];
				}
				set
				{
					comparers[index] = value;
				}
			}

			public Comparer[] Comparers
			{
				get
				{
					return comparers;
				}
				set
				{
					// The array must have one entry per column of the attached list; setting it
					// also clears the current sort column.
					if(list.Columns.Count != value.Length) throw new Exception("Invalid value.");
					comparers = value;
					index = -1;
				}
			}

			public void SortBy(ColumnHeader column, bool asc)
			{
				SortBy(column.Index, asc);
			}

			public void SortBy(int index, bool asc)
			{
				// A column without a comparer leaves the current order and sort column unchanged.
				if(this[index] == null) return;
				this.index = index;
				list.Sorting = SortOrder.None;
				// Resetting to None first makes the ListView sort again when only the column
				// changes. None drops the item sorter in the details view, so it is set again.
				list.Sorting = asc ? SortOrder.Ascending : SortOrder.Descending;
				list.ListViewItemSorter = this;
			}

			/// <summary>
			/// Compares the subitem texts of the sort column and flips the sign for descending
			/// order.
			/// </summary>
			int IComparer.Compare(object x, object y)
			{
				if((list == null) || (list.Sorting == SortOrder.None) || (index < 0)) return 0;
				ListViewItem itemX = x as ListViewItem;
				ListViewItem itemY = y as ListViewItem;
				// Both items must belong to the attached list; items of another ListView make the
				// comparison throw.
				if((itemX.ListView != list) || (itemY.ListView != list)) throw new Exception("Invalid arguments.");
				// Every item needs a subitem at the sort index; the DlgList rows provide one per
				// header.
				return ((list.Sorting == SortOrder.Ascending) ? 1 : -1) * this[index](itemX.SubItems[index].Text, itemY.SubItems[index].Text);
			}

			/// <summary>
			/// Only events from the attached list are accepted.
			/// </summary>
			protected void Column_Click(object sender, ColumnClickEventArgs e)
			{
				ListView source = sender as ListView;
				if(source != list) throw new Exception("Invalid arguments.");
				// A click on a new column, or on a column not sorted ascending, sorts ascending; a
				// second click on the same column sorts descending. For example, three clicks on
				// one column give ascending, descending, ascending.
				SortBy(e.Column, index != e.Column || list.Sorting != SortOrder.Ascending);
			}

			public static int CompareStrings(string x, string y)
			{
				return x.CompareTo(y);
			}

			/// <summary>
			/// The numeric and date comparers parse both cells, so a cell that does not parse makes
			/// the comparison throw.
			/// </summary>
			public static int CompareNumbers(string x, string y)
			{
				return double.Parse(x).CompareTo(double.Parse(y));
			}

			public static int CompareDates(string x, string y)
			{
				return DateTime.Compare(DateTime.Parse(x), DateTime.Parse(y));
			}
		}


		#endregion methods
	}
}
