namespace DRAVEVIO.PCM.ObjectTypes.FI 
{
	using System;
	using DRAVEVIO.PCM.Data;
	using DRAVEVIO.PCM.Data.EnumTypes;
	using DRAVEVIO.PCM.PCMInterfaces;
	using DRAVEVIO.PCM.PCMInterfaces.Communication;
	using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
	using DRAVEVIO.PCM.PCMInterfaces.Tools;
	using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
	using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
	using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
	using DRAVEVIO.PCM.PCMConfigurationWizard;
	using DRAVEVIO.FI;
	using DRAVEVIO.PCM.ObjectTypes;
	using System.Windows.Forms;
	using System.Drawing;
	using DRAVEVIO.PCM.Hooking;
	using DRAVEVIO.PCM.Utility.Logging;
	using System.Collections;
	using Crownwood.DotNetMagic.Controls;
	using System.Xml;
	using DRAVEVIO.PCM.Utility;
	using System.Resources;
	using System.Globalization;
	using System.Reflection;
	using System.IO;
	using DRAVEVIO.PCM.Data.DataTypes;
	using System.ComponentModel;
	using DRAVEVIO.PCM.ObjectTypes.FI.RET;
	using DRAVEVIO.PCM.Utility.Exceptions;

	public class RET541_3_5 : GlobalizedObject, IPCMObjectType,IPCMStructureHooks, IPCMParameterTypeDataBroker,IPCMParameterTypeDataInterfaceVersionBroker, IPCMParameterDispatcherBroker, IPCMConfigurationWizardBroker, IPCMDRDispatcherBroker,IPCMCommunicationMode,IPCMDocumentViewer, IPCMObjectAccess, IDisposable, IPCMSignalMonitoringDispatcherBroker, IPCMParameterForCommunicationBroker, IPCMLanguageMappingBroker, IPCMMenuForCommunicationBroker, IPCMGetLanguageMappedParameterDataBroker
	{
		/// <summary>
		/// Shared by all instances and by LocalizableCategoryAttribute. The base name must match
		/// the Dyn_RET541_3_5 resources embedded in this assembly.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("RET541_3_5.Dyn_RET541_3_5", System.Reflection.Assembly.GetExecutingAssembly());

		private RET.ObjectTypeWizard.ObjectTypeWizardMain otw;
		private PCMConfigurationWizard configWizard;
		/// <summary>
		/// The initial type RET543 goes with hardware _240 and the default orderNumber further
		/// down.
		/// </summary>
		private RETType retType=RETType.RET543;
		private RET541Revision revisionRET541=RET541Revision.A;
		private RET541RRevision revisionRET541R=RET541RRevision.A;
		private RET543Revision revisionRET543=RET543Revision.A;
		private RET543RRevision revisionRET543R=RET543RRevision.A;
		private RET545Revision revisionRET545=RET545Revision.A;
		private DRAVEVIO.PCM.ObjectTypes.FI.RET.Import import=new DRAVEVIO.PCM.ObjectTypes.FI.RET.Import();

		private IPCMKernel kernel = null;
		/// <summary>
		/// Stays true until Initialize sees PCM600 or PCMFRAME, or until
		/// InitializePropertyAttributes runs.
		/// </summary>
		private bool deprecated = true;
		private PropertyDescriptorCollection properties = null;

		#region IPCMObjectType
		#region Initialisation
        
		/// <summary>
		/// The contructor of the interface
		/// </summary>
		/// 
		public RET541_3_5()
			: base(resourceManager)
		{
		}

		public void Initialize(IPCMKernel ker)
		{
			// Only PCM600 and PCMFRAME clear the deprecated flag. Every other product keeps it
			// true, and PropertyChange checks it before adjusting revision visibility.
			kernel = ker;
			if (ker.ProductID == "PCM600" || ker.ProductID == "PCMFRAME")
				deprecated = false;
		}
		#endregion

		#region Appearence
		/// <summary>
		/// The ACT DataServers used by the IED.
		/// </summary>
		[Browsable(false)]
		public string[] DataServers
		{
			get
			{
				// No ACT data servers are used by this type.
				return null;
			}
		}

		/// <summary>
		/// The description of the IED
		/// </summary>
		[LocalizableCategoryAttribute("Appearance")]
		public string Description
		{
			get
			{
				return resourceManager.GetString("description");
			}
		}

		/// <summary>
		/// Should the class always be visible in the navigator.
		/// </summary>
		[Browsable(false)]
		public bool Visible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Text visible in the UI.
		/// </summary>
		[LocalizableCategoryAttribute("Appearance")]
		public string Caption
		{
			get
			{
				return "RET 541,543,545";
			}
		}

		/// <summary>
		/// Gets the properties for the object selected in the navigator.
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject that is selected.</param>
		/// <returns>The propertiecollection as it should be shown in the properties view.</returns>
		public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso)
		{
			// The collection comes from the globalized base class and is kept in properties; nso
			// is not used.
			properties=base.GetProperties();
			return properties;
		}

		/// <summary>
		/// Used to add verbs to the verbmenu in the Navigator.
		/// This includes verbs for import, export and the configuration wizard.
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject that is selected.</param>
		/// <returns>A collection of the verbs for the current object.</returns>
		public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
		{
			
			// Other products get the import and export verbs. PCM600 and PCMFRAME keep the import verb in
			// the collection but hidden, add the wizard verb, and drop import entirely in the
			// model structure.
			PCMVerbCollection pcmVerbCollection=new PCMVerbCollection();
            
            PCMVerb importVerb=new PCMVerb(resourceManager.GetString("import"));
            importVerb.Click+=new PCMVerbEventHandler(import_Click);
            if (nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
                importVerb.Visible = false;
            pcmVerbCollection.Add(importVerb);

            PCMVerb exportVerb=new PCMVerb(resourceManager.GetString("export"));
            exportVerb.Click+=new PCMVerbEventHandler(export_Click);
            pcmVerbCollection.Add(exportVerb);

            if (nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
			{
                PCMVerb wizardVerb=new PCMVerb(resourceManager.GetString("wizardname"));
                wizardVerb.Click+=new PCMVerbEventHandler(wizard_Click);
                pcmVerbCollection.Add(wizardVerb);
                if (nso.StructureType==DataStructureType.ModelType)
                {
                    pcmVerbCollection.Remove(importVerb);
                }
			}

			return pcmVerbCollection;
		}

        #endregion

        #region Organising


        /// <summary>
        /// The technical explanation of the structure level.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get
            {
                return "RET541_3_5";
            }
        }

        /// <summary>
        /// The tools available for this object type in the active structure.
        /// </summary>
        [Browsable(false)]
        [PCMPropertyAppendContent(true)]
        public string[] ObjectTools
        {
            get
            {
                string[] objtools;
                // kernel is null until Initialize or the Pre phase of ObjectCreate has run, and
                // then no tools are offered. Only model and design structures get tools; other
                // structure types return null.
                if (kernel != null)
                {
                    if (kernel.Navigator.ActiveStructure.StructureType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.ModelType)
                    {
                        objtools = new string[1];
                        objtools[0] = "LNWizard";
                        return objtools;
                    }
                    else if (kernel.Navigator.ActiveStructure.StructureType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.DesignType)
                    {
                        objtools = new string[3];
                        objtools[0] = "PST";
                        objtools[1] = "DRHToolPCM600";
                        objtools[2] = "Signal Monitoring";
                        return objtools;
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// The type of the object.
		/// </summary>
		[Browsable(false)]
		public DataStructureObjectType Type
		{
			get
			{
				return DataStructureObjectType.IED;
			}
		}

		/// <summary>
		/// Gets the type of the children this nso is allowed to insert into the 
		/// navigator structure.
		/// </summary>
		/// <param name="nso">The object for which to check the allowed types.</param>
		/// <returns>The type of child allowed</returns>
		public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
		{
			return "IED";
		}

		/// <summary>
		/// Does this level allow parents to place it by type.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByTypeEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Does this level allow parents to place it by name.
		/// </summary>
		[Browsable(false)]
		public bool ParentControlByNameEnabled
		{
			get
			{
				return true;
			}
		}
		
		#endregion
		#region Visualising

		/// <summary>
		/// The group this object type belongs to. Groups are used in the UI.
		/// This is the name of the object used in the navigator structure. 
		/// </summary>
		[Browsable(false)]
		public string Group
		{
			get
			{
				return resourceManager.GetString("group");
			}
		}

		/// <summary>
		/// The icon to be shown in the navigator.
		/// </summary>
		[Browsable(false)]
		public System.Drawing.Image Icon
		{

			get
			{
				// Loads RET54x.ico from the assembly's folder on every read, so each call returns
				// a new Image. A missing file makes Image.FromFile throw.
				return System.Drawing.Image.FromFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location),"RET54x.ico"));
			}
		}


		#endregion

		#region Hooking

		/// <summary>
		/// Defines what the parent of this level should be. This is the name of the 
		/// object type as specified in the PCM.ini file. The excepted 
		/// parent object types are returned for the given DataStructure.
		/// </summary>
		/// <param name="dst">The structure to get the excepted parent type for.</param>
		/// <returns>The excepted parent nso.</returns> 
		public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
		{
			// The model structure accepts LON or SPA folders, or another IED, as parent. The
			// design structure accepts only a bay. Any other structure returns null.
			if(dst.Equals(DataStructureType.ModelType))
			{
				return new DataStructureObjectType[] {DataStructureObjectType.FolderLON,DataStructureObjectType.FolderSPA,DataStructureObjectType.IED};
			}
			else if(dst.Equals(DataStructureType.DesignType))
			{
				return new DataStructureObjectType[] {DataStructureObjectType.BAY};
			}
			else 
				return null;
		}
		/// <summary>
		/// Defines what the parent of this level should be. This is the name as
		/// it appears in the navigator structure. The excepted 
		/// parent types are returned for the given DataStructure. 
		/// </summary>
		/// <param name="dst">The structure to get the excepted parent type for.</param>
		/// <returns>The excepted parent type.</returns>
		public string[] GetAcceptedParentsByName(DataStructureType dst)
		{
			// The same name list is returned for every structure type.
			return new string[] {"LON Subnetwork","SPA Subnetwork","IEC61850 Dongle","IEC61850 IED GW","Bay"};
		}

        /// <summary>
        /// Called before the change of an objects caption in the navigator structure
        /// </summary>
        /// <param name="selectedNso">The object to be changed</param>
        /// <param name="currentCaption">The current caption</param>
        /// <param name="newCaption">The new caption</param>
		public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
		{
		}

        /// <summary>
        /// Called when a property change is performed on an object in the navigator structure.
        /// </summary>
        /// <param name="tableName">The name of the propertytable that the property is located in.</param>
        /// <param name="propertyName">The name of the property to be changed.</param>
        /// <param name="oldPropertyValue">The old value of the property.</param>
        /// <param name="newPropertyValue">The new value of the property.</param>
        /// <param name="selectedNso">The object being changed</param>
        public void PropertyChange(string tableName, string propertyName,object oldPropertyValue,object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            // Keeps IEDType, the revision properties, the hardware number and the order number
            // consistent. Each branch updates the matching field in this instance and writes the
            // derived OrderNumber back through the data object. The name IEDType must match
            // exactly; the other property names are compared case-insensitively.
            if (propertyName.Equals("IEDType"))
            {
                // The value can arrive as text instead of a RETType. It is matched against the
                // enum names ignoring case and written back as the enum.
                if (newPropertyValue.GetType() != typeof(RETType))
                {
                    object myEnum = null;
                    bool isEnum = false;

                    foreach (string name in Enum.GetNames(typeof(RETType)))
                    {
                        if (name.ToUpper().Equals(newPropertyValue.ToString().ToUpper()))
                        {
                            myEnum = Enum.Parse(typeof(RETType), name, true);
                            isEnum = true;
                            break;
                        }
                    }

                    if (isEnum)
                    {
                        selectedNso.Dso.SetPropertyValue(propertyName, myEnum);
                    }
                    else
                    {
                        // The exception is constructed but not thrown, so execution continues. The
                        // property is then reset to its declared default, and a failure there is
                        // ignored.
                        new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"), Category.Normal);

                        try
                        {
                            selectedNso.Dso.SetPropertyValue(propertyName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                        }
                        catch { }
                    }
                    // The change made just above has already updated the order number and the
                    // hardware number from the enum value.
                    return;
                }
                else
                {
                    // This runs only in deprecated mode under COM_610 or CET_SPAZC40X. It shows
                    // the Revision<type> property whose suffix equals the new type and hides the
                    // others. "RevisionRET543" minus its first 8 characters is "RET543".
                    if (deprecated)
                    {
                        if (kernel.ProductID == "COM_610" || kernel.ProductID == "CET_SPAZC40X")
                        {
                            foreach (PropertySpec ps in selectedNso.Dso.GetPropertyTable().Properties)
                            {
                                if (ps.Name.Length > 7 && ps.Name.ToUpper().Substring(0, 8) == "REVISION")
                                {
                                    if (newPropertyValue.ToString().ToUpper() == ps.Name.ToUpper().Substring(8))
                                        SetBrowsableAttribute(ps, true);
                                    else
                                        SetBrowsableAttribute(ps, false);
                                }
                            }
                        }
                    }
                    // SCLIedType mirrors the type name as text, on objects that have that
                    // property.
                    if (selectedNso.Dso.HasProperty("SCLIedType"))
                        selectedNso.Dso.SetPropertyValue("SCLIedType", newPropertyValue.ToString());
                }
                // Rewrites the type code at positions 0–5. A 7th character 'R' is cut off first,
                // e.g. "RET543R" becomes "RET543", because the order number holds only six type
                // characters.
                string ordernumber = OrderNumber;

                string iedtype = newPropertyValue.ToString();
                if (iedtype.Length > 6 && iedtype.Substring(6, 1).Equals("R"))
                    iedtype = iedtype.Substring(0, 6);
                ordernumber = replaceOrderNumber(ordernumber, iedtype, 0);
                // An empty result means the current order number had fewer than six characters.
                // The first six characters of the type name then become the whole order number.
                if (ordernumber.Equals(""))
                {
                    ordernumber = newPropertyValue.ToString();
                    if (ordernumber.Length > 6)
                        ordernumber = ordernumber.Substring(0, 6);
                }

                try
                {
                    IEDType = (RETType)Enum.Parse(typeof(RETType), newPropertyValue.ToString(), true);
                }
                catch { }
                // The hardware number is adjusted below before the order number is written, as
                // the old hardware digits could name the remote variant of the new type (233 with
                // RET543 reads as RET543R). A hardware change writes this order number with its
                // own digits.
                OrderNumber = ordernumber;
                try
                {
                    // Each type owns three hardware numbers: RET541 230–232, RET541R 233–235,
                    // RET543 240–242, RET543R 243–245, RET545 250–252. When the stored number is
                    // outside the new type's range, the first number of that range is set. Read or
                    // cast failures are ignored.
                    if (IEDType == RETType.RET541 && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._230
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._231
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._232)
                        selectedNso.Dso.SetPropertyValue("HardwareNumber", HardwareNumberEnum._230);
                    else if (IEDType == RETType.RET541R && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._233
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._234
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._235)
                        selectedNso.Dso.SetPropertyValue("HardwareNumber", HardwareNumberEnum._233);
                    else if (IEDType == RETType.RET543 && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._240
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._241
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._242)
                        selectedNso.Dso.SetPropertyValue("HardwareNumber", HardwareNumberEnum._240);
                    else if (IEDType == RETType.RET543R && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._243
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._244
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._245)
                        selectedNso.Dso.SetPropertyValue("HardwareNumber", HardwareNumberEnum._243);
                    else if (IEDType == RETType.RET545 && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._250
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._251
                        && (HardwareNumberEnum)selectedNso.Dso.GetPropertyValue("HardwareNumber") != HardwareNumberEnum._252)
                        selectedNso.Dso.SetPropertyValue("HardwareNumber", HardwareNumberEnum._250);
                }
                catch { }
                selectedNso.Dso.SetPropertyValue("OrderNumber", OrderNumber);

            }
            else if (propertyName.ToUpper().Equals("ORDERNUMBER"))
            {
                OrderNumber = (string)newPropertyValue;
                // More than 15 characters does not fit the layout. The error is reported without
                // throwing, and the data object gets the old value back.
                if (OrderNumber.Length > 15)
                {
                    new PCMToolException(resourceManager.GetString("tooLongOrderNumber"), Category.Normal);
                    selectedNso.Dso.SetPropertyValue(propertyName, tableName, oldPropertyValue);
                }
                // Components are re-derived only when the text actually changed. Each of the 8
                // tokens is compared with its current property and written only if it differs. A
                // token of 'X' ("XXX" for hardware) leaves its property as it is. Any other
                // unknown token writes "X" into the property named X, on objects that have one,
                // and leaves the component unchanged.
                if (!newPropertyValue.ToString().Equals(oldPropertyValue.ToString()))
                {
                    string tokenValue = "";
                    // The changes made below rewrite OrderNumber, so the tokens are read from the
                    // order number as typed, or as restored when it was too long.
                    string typedOrderNumber = OrderNumber;
                    for (int index = 0; index < 8; index++)
                    {
                        int enumIndex = 1;
                        try
                        {
                            // If splitting throws, the token is empty and reads as unknown, as on
                            // the first pass.
                            tokenValue = splitOrderNumber(typedOrderNumber, index);
                        }
                        catch { tokenValue = ""; }


                        switch (index)
                        {
                            // RET543R starts with RET543, so a type token that is a prefix of the
                            // current type name leaves the type alone.
                            case 0:
                                //type
                                if (!IEDType.ToString().StartsWith(tokenValue))
                                {
                                    // The type name match is exact and case-sensitive; -1 means
                                    // the token names no RETType.
                                    enumIndex = getTypeEnumIndex(tokenValue);
                                    if (enumIndex < 0)
                                    {
                                        try
                                        {
                                            if (selectedNso.Dso.HasProperty("X"))
                                                selectedNso.Dso.SetPropertyValue("X", "X");
                                        }
                                        catch { }
                                    }
                                    else
                                        selectedNso.Dso.SetPropertyValue("IEDType", (RETType)enumIndex);
                                }
                                break;

                            case 1:
                                //revision
                                enumIndex = getAlphabetEnumIndex(tokenValue);
                                // Each revision enum has only member A, so any later letter is
                                // clamped to 1; 'X' gives 24 and is clamped the same way. setIt is
                                // decided before clamping, by comparing the token with the stored
                                // revision of the current type.
                                bool setIt = true;
                                if (enumIndex > 0)
                                {
                                    if (IEDType.ToString().Equals("RET541"))
                                    {
                                        if ((int)RevisionRET541 == enumIndex)
                                            setIt = false;
                                        if (enumIndex > 1)
                                            enumIndex = 1;
                                    }
                                    else if (IEDType.ToString().Equals("RET541R"))
                                    {
                                        if ((int)RevisionRET541R == enumIndex)
                                            setIt = false;
                                        if (enumIndex > 1)
                                            enumIndex = 1;
                                    }
                                    else if (IEDType.ToString().Equals("RET543"))
                                    {
                                        if ((int)RevisionRET543 == enumIndex)
                                            setIt = false;
                                        if (enumIndex > 1)
                                            enumIndex = 1;
                                        if (enumIndex < 1) enumIndex = 1;
                                    }
                                    else if (IEDType.ToString().Equals("RET543R"))
                                    {
                                        if ((int)RevisionRET543R == enumIndex)
                                            setIt = false;
                                        if (enumIndex > 1)
                                            enumIndex = 1;
                                    }
                                    else if (IEDType.ToString().Equals("RET545"))
                                    {
                                        if ((int)RevisionRET545 == enumIndex)
                                            setIt = false;
                                        if (enumIndex > 1)
                                            enumIndex = 1;
                                    }
                                    // The property written is "Revision" plus the type name, e.g.
                                    // RevisionRET543, with the value cast to that type's own
                                    // revision enum.
                                    if (setIt)
                                        if (IEDType.ToString().Equals("RET541"))
                                            selectedNso.Dso.SetPropertyValue("Revision" + IEDType, (RET541Revision)enumIndex);
                                        else if (IEDType.ToString().Equals("RET541R"))
                                            selectedNso.Dso.SetPropertyValue("Revision" + IEDType, (RET541RRevision)enumIndex);
                                        else if (IEDType.ToString().Equals("RET543"))
                                            selectedNso.Dso.SetPropertyValue("Revision" + IEDType, (RET543Revision)enumIndex);
                                        else if (IEDType.ToString().Equals("RET543R"))
                                            selectedNso.Dso.SetPropertyValue("Revision" + IEDType, (RET543RRevision)enumIndex);
                                        else if (IEDType.ToString().Equals("RET545"))
                                            selectedNso.Dso.SetPropertyValue("Revision" + IEDType, (RET545Revision)enumIndex);
                                }
                                else
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                break;

                            case 2:
                                //functionality level
                                enumIndex = getFunctionalityEnumIndex(tokenValue);
                                // The token is compared with the enum member name, so "C", "B" or
                                // "M" match directly.
                                if (enumIndex < 0 && !tokenValue.Equals("X"))
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                else
                                    if (!tokenValue.Equals(FunctionalityLevel.ToString()) && !tokenValue.Equals("X"))
                                    selectedNso.Dso.SetPropertyValue("FunctionalityLevel", (FunctionalityLevelEnum)enumIndex);
                                break;

                            case 3:
                                //hardware number
                                enumIndex = getHardwareEnumIndex(tokenValue);
                                // The hardware token is compared with the enum name minus its
                                // underscore, e.g. _240 gives "240".
                                if (enumIndex < 0 && !tokenValue.Equals("XXX"))
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                else if (!tokenValue.Equals("XXX") && !tokenValue.Equals(HardwareNumber.ToString().Substring(1, 3)))
                                    selectedNso.Dso.SetPropertyValue("HardwareNumber", (HardwareNumberEnum)enumIndex);

                                break;

                            case 4:
                                //auxiliary voltage
                                enumIndex = getAlphabetEnumIndex(tokenValue);
                                if (!Enum.IsDefined(typeof(AuxilaryVoltageEnum), enumIndex) && !tokenValue.Equals("X"))
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                else
                                    if (!tokenValue.Equals(AuxiliarVoltage.ToString()) && !tokenValue.Equals("X"))
                                    selectedNso.Dso.SetPropertyValue("AuxiliarVoltage", (AuxilaryVoltageEnum)enumIndex);
                                break;

                            // Token 5 (index 12) maps to no property; buildOrderNumber always
                            // writes 'A' there.
                            case 5:
                                break;

                            case 6:
                                //sensor
                                enumIndex = getAlphabetEnumIndex(tokenValue);
                                if (!Enum.IsDefined(typeof(SensorSupportEnum), enumIndex) && !tokenValue.Equals("X"))
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                else
                                    if (!tokenValue.Equals(SensorSupport.ToString()) && !tokenValue.Equals("X"))
                                    selectedNso.Dso.SetPropertyValue("SensorSupport", (SensorSupportEnum)enumIndex);
                                break;

                            case 7:
                                //display
                                enumIndex = getAlphabetEnumIndex(tokenValue);
                                if (!Enum.IsDefined(typeof(DisplaySupportEnum), enumIndex) && !tokenValue.Equals("X"))
                                {
                                    try
                                    {
                                        if (selectedNso.Dso.HasProperty("X"))
                                            selectedNso.Dso.SetPropertyValue("X", "X");
                                    }
                                    catch { }
                                }
                                else if (!tokenValue.Equals(DisplaySupport.ToString()) && !tokenValue.Equals("X"))
                                    selectedNso.Dso.SetPropertyValue("DisplaySupport", (DisplaySupportEnum)enumIndex);
                                break;


                        }
                    }
                }
            }

            else if (propertyName.Length > 7 && propertyName.ToUpper().Substring(0, 8).Equals("REVISION"))
            {
                // Any property whose name starts with REVISION, in any case, lands here. The
                // revision letter goes to index 6. Only the field of the current IEDType is
                // updated.
                string rev = newPropertyValue.ToString();

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, rev, 6);


                if (IEDType.ToString().Equals("RET541"))
                    RevisionRET541 = (RET541Revision)newPropertyValue;
                else if (IEDType.ToString().Equals("RET541R"))
                    RevisionRET541R = (RET541RRevision)newPropertyValue;
                else if (IEDType.ToString().Equals("RET543"))
                    RevisionRET543 = (RET543Revision)newPropertyValue;
                else if (IEDType.ToString().Equals("RET543R"))
                    RevisionRET543R = (RET543RRevision)newPropertyValue;
                else if (IEDType.ToString().Equals("RET545"))
                    RevisionRET545 = (RET545Revision)newPropertyValue;

                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);
            }
            else if (propertyName.ToUpper().Equals("FUNCTIONALITYLEVEL"))
            {
                // The functionality letter goes to index 7.
                string functionalityLevel = newPropertyValue.ToString();

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, functionalityLevel, 7);


                FunctionalityLevel = (FunctionalityLevelEnum)newPropertyValue;
                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);
            }
            else if (propertyName.ToUpper().Equals("HARDWARENUMBER"))
            {
                // The enum name drops its leading underscore, "_240" becomes "240", which fills
                // indices 8–10.
                string hwnum = newPropertyValue.ToString().Substring(1, newPropertyValue.ToString().Length - 1);

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, hwnum, 8);

                HardwareNumber = (HardwareNumberEnum)newPropertyValue;
                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);
                // The type is then moved to the family that owns the new hardware number,
                // mirroring the ranges in the IEDType branch. The type is written only when the
                // stored one differs, so both branches settle on the same pair.
                try
                {
                    if (newPropertyValue.ToString().Equals("_230")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541);
                    else if (newPropertyValue.ToString().Equals("_231")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541);
                    else if (newPropertyValue.ToString().Equals("_232")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541);

                    else if (newPropertyValue.ToString().Equals("_233")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541R);
                    else if (newPropertyValue.ToString().Equals("_234")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541R);
                    else if (newPropertyValue.ToString().Equals("_235")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET541R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET541R);

                    else if (newPropertyValue.ToString().Equals("_240")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543);
                    else if (newPropertyValue.ToString().Equals("_241")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543);
                    else if (newPropertyValue.ToString().Equals("_242")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543);

                    else if (newPropertyValue.ToString().Equals("_243")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543R);
                    else if (newPropertyValue.ToString().Equals("_244")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543R);
                    else if (newPropertyValue.ToString().Equals("_245")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET543R)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET543R);

                    else if (newPropertyValue.ToString().Equals("_250")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET545)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET545);
                    else if (newPropertyValue.ToString().Equals("_251")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET545)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET545);
                    else if (newPropertyValue.ToString().Equals("_252")
                        && (RETType)selectedNso.Dso.GetPropertyValue("IEDType") != RETType.RET545)
                        selectedNso.Dso.SetPropertyValue("IEDType", RETType.RET545);
                }
                catch { }
            }
            else if (propertyName.ToUpper().Equals("AUXILIARVOLTAGE"))
            {
                // Each of these enum names is a single letter, so it fills index 11 only; sensor
                // uses index 13 and display index 14.
                string auxVol = newPropertyValue.ToString();

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, auxVol, 11);


                AuxiliarVoltage = (AuxilaryVoltageEnum)newPropertyValue;
                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);
            }
            else if (propertyName.ToUpper().Equals("SENSORSUPPORT"))
            {
                string value = newPropertyValue.ToString();

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, value, 13);


                SensorSupport = (SensorSupportEnum)newPropertyValue;
                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);
            }
            else if (propertyName.ToUpper().Equals("DISPLAYSUPPORT"))
            {
                string value = newPropertyValue.ToString();

                string ordernumber = OrderNumber;
                ordernumber = buildOrderNumber(ordernumber, value, 14);


                DisplaySupport = (DisplaySupportEnum)newPropertyValue;
                selectedNso.Dso.SetPropertyValue("OrderNumber", ordernumber);

            }
        }

        /// <summary>
        /// Called before the deletion of an object in the navigator structure
        /// </summary>
        /// <param name="parentNso">The parent structure object of the tool</param>
        /// <param name="sentencedToDeathNso">The object that should be deleted.</param>
        /// <param name="phase">The phase in which the hook occur.</param>
        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
        {
        }

        /// <summary>
        /// Called before the creation of an object in the navigator structure
        /// </summary>
        /// <param name="parentNso">The parent</param>
        /// <param name="newNso">The new object</param>
        /// <param name="phase">PhaseType</param>
        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            // Only the Pre phase records the kernel, taken from the parent, so ObjectTools and
            // GetLanguage have one to use.
            if (phase == HookPhase.Pre)
                kernel = parentNso.Kernel;
        }

        /// <summary>
        /// Called before object copy.
        /// </summary>
        /// <param name="sourceNso">The object to be copied.</param>
        /// <param name="newParentNso">The future parent</param>
        /// <param name="newNso">The future new object</param>
        /// <param name="phase">The astroid probe phase</param>
        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
        }

        /// <summary>
        /// Called before object move
        /// </summary>
        /// <param name="toBeMovedNso">The object to be moved</param>
        /// <param name="sourceParentNso">The current parent of the object</param>
        /// <param name="targetParentNso">The future parent of the object</param>
        /// <param name="phase">The probing phase</param>
        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }

        /// <summary>
        /// Called before object insert
        /// </summary>
        /// <param name="toBeMovedNso">The object to be inserted</param>
        /// <param name="sourceParentNso">The object's current parent</param>
        /// <param name="targetParentNso">The objects future parent</param>
        /// <param name="phase">The phase</param>
        public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
        }
        #endregion
        #endregion

        #region RET specific code

        /*
         *  Constructs an ordernumber based on existing ordernumber, a replacement string and the position in the ordernumber.
         *  @param current The current ordernumber
         *  @param replace The string to be inserted
         *  @param pos The position in the ordernumber where to insert.
         *  @return The resulting ordernumber.
         */
        private string buildOrderNumber(string current, string replace, int pos)
        {
            // Overlays one field onto the current order number. The template from fillOrderNumber
            // holds the new field and 'X' everywhere else. Every 'X' position takes the character
            // from current, so only the field and the fixed 'A' at index 12 can differ from
            // current. Example: current "RET543AC240AAAA", replace "B", pos 7 gives
            // "RET543AB240AAAA".
            string empty = fillOrderNumber(replace, pos);
            char[] splitEmpty = empty.ToCharArray();
            int index = 0;
            // current is copied by index into the 15-character template, so it can hold at most 15
            // characters. A shorter current leaves the tail positions as 'X'.
            foreach (char character in current)
            {
                // A field character that is itself 'X' also takes current's character, so an 'X'
                // in the new field keeps the existing code at that position.
                if (splitEmpty[index] == 'X')
                    splitEmpty[index] = character;
                index++;
            }
            return new String(splitEmpty);
        }

        /*
         *  Fills an empty string with the data passed in tokenValue starting at the position specified in pos.
         *
         */
        private string fillOrderNumber(string tokenValue, int pos)
        {
            // Builds the 15-character blank template: 14 'X' with 'A' inserted at index 12 gives
            // "XXXXXXXXXXXXAXX". The field is then written over it, e.g. ("240", 8) gives
            // "XXXXXXXX240XAXX". Index 12 is token 5, which PropertyChange never reads, so
            // buildOrderNumber always leaves 'A' there.
            string empty = "";
            empty = empty.PadLeft(14, 'X');
            empty = empty.Insert(12, "A");
            empty = replaceOrderNumber(empty, tokenValue, pos);
            return empty;
        }

        /**
              * Returns the enum index which equals the type passed in searchItem
              * @param searchItem The enum to search for
              * @return The index
              *
              */
        private int getTypeEnumIndex(string searchItem)
        {
            // Returns the RETType value for an exact type name, or -1; PropertyChange casts it back.
            int index = -1;
            if (searchItem.Equals("RET541"))
                index = (int)RETType.RET541;
            else if (searchItem.Equals("RET541R"))
                index = (int)RETType.RET541R;
            else if (searchItem.Equals("RET543"))
                index = (int)RETType.RET543;
            else if (searchItem.Equals("RET543R"))
                index = (int)RETType.RET543R;
            else if (searchItem.Equals("RET545"))
                index = (int)RETType.RET545;

            return index;
        }

        /// <summary>
        /// Maps a three-digit hardware number to its HardwareNumberEnum value by subtracting 229,
        /// e.g. "240" gives 11 (_240) and "252" gives 23 (_252). A number that is not listed gives
        /// -1, and so does non-numeric input, including the "XXX" placeholder, because the parse
        /// exception is swallowed.
        /// </summary>
        private int getHardwareEnumIndex(string searchItem)
        {
            int index = -1;
            int number = -1;
            try
            {
                number = int.Parse(searchItem);
                if (Enum.IsDefined(typeof(HardwareNumberEnum), number - 229))
                    index = number - 229;
            }
            catch { }

            return index;
        }

        /// <summary>
        /// Maps a single character to its alphabet position ('A' → 1, 'B' → 2, 'X' → 24), matching
        /// the enums that start at A = 1. Any other length, including empty, gives -1. There is no
        /// case folding, so 'a' gives 33.
        /// </summary>
        private int getAlphabetEnumIndex(string searchItem)
        {
            int index = -1;
            if (searchItem.Length == 1)
            {
                char[] chars = searchItem.ToCharArray();
                index = chars[0] - 64;

            }
            return index;
        }

        /// <summary>
        /// Maps the functionality letters to FunctionalityLevelEnum values (C = 1, B = 2, M = 3).
        /// Anything else, 'X' included, gives -1.
        /// </summary>
        private int getFunctionalityEnumIndex(string searchItem)
        {
            int index = -1;
            if (searchItem.Equals("C"))
                index = (int)FunctionalityLevelEnum.C;
            else if (searchItem.Equals("B"))
                index = (int)FunctionalityLevelEnum.B;
            else if (searchItem.Equals("M"))
                index = (int)FunctionalityLevelEnum.M;
            return index;
        }

        /*
         * Replaces a part of an order number based on tokenpattern specified by the RET product.
         * @param ordernumber the complete ordernumber to edit
         * @param rep the string to replace
         * @param pos The start position of string to be replaced
         * @return The edited ordernumber
         */
        private string replaceOrderNumber(string ordernumber, string rep, int pos)
        {
            // Writes rep over ordernumber starting at pos and keeps the length of ordernumber. A
            // trailing 'R' (either case) is dropped first because the remote variants share the
            // six-character type code, e.g. rep "RET543R" writes "RET543". Example:
            // ("RET543AC240AAAA", "RET541", 0) gives "RET541AC240AAAA". If ordernumber is shorter
            // than pos plus the field length, the loop never runs and an empty string is returned.
            // The IEDType branch of PropertyChange tests for that case.
            int tokenlength = 0;
            int i = 0;
            char[] newArray = new char[256];
            newArray[0] = '\0';
            string removeTypeMarker = rep;
            if (removeTypeMarker.Length > 0 && removeTypeMarker.ToUpper().EndsWith("R"))
                removeTypeMarker = removeTypeMarker.Remove(removeTypeMarker.Length - 1, 1);

            tokenlength = removeTypeMarker.Length + pos;

            if (ordernumber.Length >= tokenlength)
            {
                char[] handlestring = ordernumber.ToCharArray();
                for (i = 0; i < ordernumber.Length; i++)
                {
                    if (i == pos)
                    {
                        handlestring = removeTypeMarker.ToCharArray();
                        for (int j = 0; j < removeTypeMarker.Length; j++)
                        {
                            newArray[i] = handlestring[j];
                            i++;
                        }
                        // Step back one because the for loop increments i again. The next
                        // character copied is the one right after the field.
                        i--;
                        handlestring = ordernumber.ToCharArray();
                    }
                    else
                    {
                        newArray[i] = handlestring[i];
                    }

                }


            }
            // i counts the positions filled, so the result has exactly the length of ordernumber,
            // or is empty when nothing was copied.
            return new String(newArray, 0, i);
        }

        /*
         * Splits the ordernumber after the token's position specified in tokenIndex
         * 
         * @param ordernumber The complete ordernumber to split
         * @param tokenIndex The position of the ordernumber to split
         * @return The token located at the tokenIndex position
         *  */
        private string splitOrderNumber(string ordernumber, int tokenIndex)
        {
            // Returns token tokenIndex of the fixed layout: 0 type (0–5), 1 revision (6), 2
            // functionality (7), 3 hardware number (8–10), 4 auxiliary voltage (11), 5 index 12, 6
            // sensor (13), 7 display (14). For "RET543AC240AAAA" the tokens are RET543, A, C, 240,
            // A, A, A, A.
            string res = "";
            string testtype = "";
            // Only order numbers under 7 characters are padded to 15 with 'X', e.g. "RET54"
            // becomes "RET54XXXXXXXXXX", so every token after the type reads as a placeholder.
            // Lengths 7 to 14 are not padded, and Substring throws for tokens past the end.
            if (ordernumber.Length < 7)
            {
                ordernumber = ordernumber.PadRight(15, 'X');
            }
            switch (tokenIndex)
            {
                case 0:
                    // The remote variants are not spelled in the first six characters. The type
                    // gets an 'R' suffix only when the hardware digits at 8–10 are one of the
                    // listed values.
                    testtype = ordernumber.Substring(8, 3);
                    if (testtype == "243" || testtype == "244" || testtype == "245" || testtype == "233" || testtype == "234" || testtype == "235")
                        res = ordernumber.Substring(0, 6) + "R";
                    else
                        res = ordernumber.Substring(0, 6);
                    break;
                case 1:
                    res = ordernumber.Substring(6, 1);
                    break;
                case 2:
                    res = ordernumber.Substring(7, 1);
                    break;
                case 3:
                    res = ordernumber.Substring(8, 3);
                    break;
                case 4:
                    res = ordernumber.Substring(11, 1);
                    break;
                case 5:
                    res = ordernumber.Substring(12, 1);
                    break;
                case 6:
                    res = ordernumber.Substring(13, 1);
                    break;
                case 7:
                    res = ordernumber.Substring(14, 1);
                    break;
            }
            return res;
        }

        /// <summary>
        /// Defines the IED type RET541,RET543 or RET545.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        public RETType IEDType
        {
            get
            {
                return retType;
            }
            set
            {
                retType = value;
            }
        }

        /// <summary>
        /// Defines the RET541 internal revision number.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(false)]
        public RET541Revision RevisionRET541
        {
            get
            {
                return revisionRET541;
            }
            set
            {
                revisionRET541 = value;
            }
        }

        /// <summary>
        /// Defines the RET541 Remote internal revision number.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(false)]
        public RET541RRevision RevisionRET541R
        {
            get
            {
                return revisionRET541R;
            }
            set
            {
                revisionRET541R = value;
            }
        }

        /// <summary>
        /// Defines the RET543 internal revision number.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(true)]
        public RET543Revision RevisionRET543
        {
            get
            {
                return revisionRET543;
            }
            set
            {
                revisionRET543 = value;
            }
        }

        /// <summary>
        /// Defines the RET543 Remote internal revision number.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(false)]
        public RET543RRevision RevisionRET543R
        {
            get
            {
                return revisionRET543R;
            }
            set
            {
                revisionRET543R = value;
            }
        }

        /// <summary>
        /// Defines the RET545 internal revision number.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(false)]
        public RET545Revision RevisionRET545
        {
            get
            {
                return revisionRET545;
            }
            set
            {
                revisionRET545 = value;
            }
        }

        private FunctionalityLevelEnum functionalityLevel = FunctionalityLevelEnum.C;

        /// <summary>
        /// Defines the functionality level of the IED.
        /// </summary>
        [LocalizableCategoryAttribute("Software")]
        [Browsable(true)]
        [GlobalizedProperty("functionalityLevel", Table = "Dyn_RET541_3_5.resx")]
        public FunctionalityLevelEnum FunctionalityLevel
        {
            get
            {
                return functionalityLevel;
            }
            set
            {
                functionalityLevel = value;
            }
        }

        private AuxilaryVoltageEnum auxilaryVoltage = AuxilaryVoltageEnum.A;

        /// <summary>
        /// Defines the IED's auxiliary voltage.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(true)]
        [GlobalizedProperty("auxiliarVoltage", Table = "Dyn_RET541_3_5.resx")]
        public AuxilaryVoltageEnum AuxiliarVoltage
        {
            get
            {
                return auxilaryVoltage;
            }
            set
            {
                auxilaryVoltage = value;
            }
        }

        private DisplaySupportEnum displaySupport = DisplaySupportEnum.A;

        /// <summary>
        /// Defines whether the IED comes with additional display support.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(true)]
        [GlobalizedProperty("displaySupport", Table = "Dyn_RET541_3_5.resx")]
        public DisplaySupportEnum DisplaySupport
        {
            get
            {
                return displaySupport;
            }
            set
            {
                displaySupport = value;
            }
        }

        private HardwareNumberEnum hardwareNumber = HardwareNumberEnum._240;

        /// <summary>
        /// Defines the IED's hardwarenumber.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(true)]
        [GlobalizedProperty("hwNumber", Table = "Dyn_RET541_3_5.resx")]
        public HardwareNumberEnum HardwareNumber
        {
            get
            {
                return hardwareNumber;
            }
            set
            {
                hardwareNumber = value;
            }
        }

        private SensorSupportEnum sensorSupport = SensorSupportEnum.A;

        /// <summary>
        /// Defined whether the IED comes with sensor support.
        /// </summary>
        [LocalizableCategoryAttribute("Hardware")]
        [Browsable(true)]
        [GlobalizedProperty("sensorSupport", Table = "Dyn_RET541_3_5.resx")]
        public SensorSupportEnum SensorSupport
        {
            get
            {
                return sensorSupport;
            }
            set
            {
                sensorSupport = value;
            }
        }

        /// <summary>
        /// This default agrees with the other field defaults: RET543, revision A, functionality C,
        /// hardware 240, auxiliary voltage A, index 12 A, sensor A, display A.
        /// </summary>
        private string orderNumber = "RET543AC240AAAA";

        /// <summary>
        /// The IED's ordernumber.
        /// </summary>
        [LocalizableCategoryAttribute("orderNumber")]
        [Browsable(true)]
        [GlobalizedProperty("ordNumber", Table = "Dyn_RET541_3_5.resx")]
        public string OrderNumber
        {
            get
            {
                return orderNumber;
            }
            set
            {
                orderNumber = value;
            }
        }

        /// <summary>
        /// Sets the browsable attribute of a property specification.
        /// </summary>
        /// <param name="ps">The property specification.</param>
        /// <param name="yes">Whether the property shall be browsable.</param>
        private static void SetBrowsableAttribute(PropertySpec ps, bool yes)
        {
            // Replaces only the first BrowsableAttribute in the array. A spec without one is left
            // unchanged.
            for (int index = 0; index < ps.Attributes.Length; index++)
            {
                if (ps.Attributes[index].GetType() == typeof(BrowsableAttribute))
                {
                    ps.Attributes[index] = yes ? BrowsableAttribute.Yes : BrowsableAttribute.No;
                    break;
                }
            }
        }

        /// <summary>
        /// Enumeration class for defining RET types.
        /// </summary>
        [Editor(typeof(PCM.ObjectTypes.FI.RET.SingleChoiceEditor), typeof(PCM.ObjectTypes.FI.RET.ListboxEditor))]
        [Flags()]
        public enum RETType
        {
            RET541 = 1,
            RET541R = 2,
            RET543 = 3,
            RET543R = 4,
            RET545 = 5
        }

        /// <summary>
        /// Enumeration class for defining RET 541 revisions
        /// </summary>
        public enum RET541Revision
        {
            /// <summary>
            /// The revision, auxiliary voltage, sensor and display enums all start at A = 1 because
            /// getAlphabetEnumIndex maps 'A' to 1.
            /// </summary>
            A = 1,
        }

        /// <summary>
        /// Enumeration class for defining RET 541 Remote revisions
        /// </summary>
        public enum RET541RRevision
        {
            A = 1
        }

        /// <summary>
        /// Enumeration class for defining RET 543 revisions
        /// </summary>
        public enum RET543Revision
        {
            A = 1
        }

        /// <summary>
        /// Enumeration class for defining RET 543 Remote revisions
        /// </summary>
        public enum RET543RRevision
        {
            A = 1
        }

        /// <summary>
        /// Enumeration class for defining RET 545 revisions
        /// </summary>
        public enum RET545Revision
        {
            A = 1
        }

        /// <summary>
        /// Enumeration class for defining RET 541 functionality levels
        /// </summary>
        public enum FunctionalityLevelEnum
        {
            C = 1,
            B = 2,
            M = 3
        }

        /// <summary>
        /// Enumeration class for defining RET 541 hardware numbers
        /// </summary>
        public enum HardwareNumberEnum
        {
            /// <summary>
            /// Each member value is the hardware number minus 229 (230 → 1, 240 → 11, 250 → 21),
            /// and getHardwareEnumIndex depends on that offset. Each block of three belongs to one
            /// RETType, as enforced in PropertyChange.
            /// </summary>
            _230 = 1,
            _231 = 2,
            _232 = 3,
            _233 = 4,
            _234 = 5,
            _235 = 6,
            _240 = 11,
            _241 = 12,
            _242 = 13,
            _243 = 14,
            _244 = 15,
            _245 = 16,
            _250 = 21,
            _251 = 22,
            _252 = 23
        }

        /// <summary>
        /// Enumeration class for defining RET 541 auxiliary voltages
        /// </summary>
        public enum AuxilaryVoltageEnum
        {
            A = 1,
            B = 2,
            C = 3
        }

        /// <summary>
        /// Enumeration class for defining RET 541 sensor support
        /// </summary>
        public enum SensorSupportEnum
        {
            A = 1
        }

        /// <summary>
        /// enumeration class for defining RET 541 display support
        /// </summary>
        public enum DisplaySupportEnum
        {
            A = 1,
            B = 2
        }

        /// <summary>
        /// Helper enumeration class, alphabet.
        /// </summary>
        private enum alphabetEnum
        {
            A = 1,
            B = 2,
            C = 3

        }

        #endregion
        #region support for localization

        /// <summary>
        /// An attribute used for retrieving localized category descriptions
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name">Name of the category</param>
            public LocalizableCategoryAttribute(string name) : base(name) { }

            /// <summary>
            /// Returns the localized name of the given category
            /// </summary>
            /// <param name="val">The current name of the category</param>
            /// <returns>Localized name of the category</returns>
            protected override string GetLocalizedString(string val)
            {
                // Category names are resource keys. When GetString returns null, CategoryAttribute
                // keeps the key itself as the category text.
                return resourceManager.GetString(val);
            }
        }

        #endregion

        private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            // Resolves the Parameters folder next to the assembly that implements the parent IED's
            // object type. Any failure, such as no IED ancestor, gives an empty string.
            string toolRootDirectory = "";
            string returnDir = "";
            try
            {
                toolRootDirectory = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location;
                // Cuts at the last separator, a backslash or a slash.
                toolRootDirectory = toolRootDirectory.Substring(0, toolRootDirectory.LastIndexOfAny(new char[] {'\\', '/'}));
                returnDir = Path.Combine(toolRootDirectory, "Parameters");
            }
            catch { }
            return returnDir;
        }

        /// <summary>
        /// Returns the parent IED of a LN
        /// </summary>
        /// <param name="selectedNso"> Selected Object for parameter request</param>
        /// <returns>The IED object</returns>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            // Walks up from the node itself until an IED or IED_CET object. Reaching the root or a
            // SERVER_FOLDER, or any exception while walking, returns null.
            IPCMNavigatorStructureObject ret = selectedNso;
            try
            {
                while (ret.Dso.DataStructureObjectType != DataStructureObjectType.IED && ret.Dso.DataStructureObjectType != DataStructureObjectType.IED_CET)
                {
                    ret = ret.GetParent();
                    if (ret == null || ret.Dso.DataStructureObjectType == DataStructureObjectType.SERVER_FOLDER)
                    {
                        ret = null;
                        break;
                    }
                }
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        private string GetLanguage()
        {
            // Returns the two-letter code of the culture from the UMS tool, e.g. "fi-FI" gives
            // "fi". Any failure, such as no kernel, no tool, or a culture name shorter than two
            // characters, falls back to "EN".
            string ret = "";
            try
            {
                IPCMUserManagement userManagement = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");
                ret = userManagement.GetCurrentCulture().Name.Substring(0, 2);
            }
            catch { }
            if (ret == "")
                return "EN";
            else
                return ret;
        }

        private string GetStandard()
        {
            // The standard folder level is fixed to IEC.
            return "IEC";
        }

        private string GetConPackRootDirectory()
        {
            // Returns the assembly folder, or two levels up when its parent folder is named
            // PCMFrame in any case. Example: "...\Pkg\PCMFrame\RET" gives "...\Pkg".
            string path = "";
            path = Path.GetDirectoryName(GetType().Assembly.Location);
            if (string.Compare(Directory.GetParent(path).Name, "PCMFrame", true) == 0)
                path = Directory.GetParent(path).Parent.FullName;
            return path;
        }
		
		/// <summary>
		/// The navigator import passes no FB/DR files and no mimic path;
		/// ImportConfigurationFromWizard passes both.
		/// </summary>
		private void import_Click(object sender, PCMVerbEventArgs e)
		{
			import.ImportConfiguration(e.Nso,null, null);
		}
		/// <summary>
		/// Called when a exportverb is clicked.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The eventargs.</param>
		private void export_Click(object sender, PCMVerbEventArgs e)
		{
			import.ExportFile(e.Nso);
		}

		/// <summary>
		/// Returns the dispatcher used when parameters are to be downloaded to the IED.
		/// </summary>
		/// <returns>The <c>IPCMParameterDispatcher</c> to use.</returns>
		public IPCMParameterDispatcher GetParameterDispatcher()
		{
			// Each call returns a new dispatcher instance, as do GetDRDispatcher and
			// GetSignalMonitoringDispatcher.
			return new ParameterDispatcher.ParameterDispatcher();	
		}

		/// <summary>
		/// Returns a set of parameters for the IED to be stored in the database.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <returns>Array of ParameterTypeData representing the parameters.</returns>
		public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
		{
            XmlTextReader xmlReader = null;
            ResourceManager rm = null;
            string functionID = "";
            string functionRevision = "";

            // Only logical nodes have parameters; any other object type gives null. The
            // description file is <Parameters>\<FunctionID>_<FunctionRevision>.xml.
            if (nso.PCMObjectType.Type == DataStructureObjectType.LN)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                }
                catch
                {
                    // The exception is not thrown. The IDs stay empty, so the file checks below
                    // fail and null is returned.
                    new PCMToolException(resourceManager.GetString("invalidProperties"));
                }
                string xmlPath = "";
                string resPath = "";

                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                // Resources are looked up in Language Support\<language>, then in EN when no
                // matching .resources file is there, then in the standard sub-folder.
                resPath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.DevelopmentNotification, "", nso.Caption);
                    resPath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                }
                resPath = Path.Combine(resPath, GetStandard());
                if (!File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.DevelopmentNotification, "", nso.Caption);
                    resPath = Path.Combine(resPath, "IEC");
                }

                if (File.Exists(xmlPath) && File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlReader = new XmlTextReader(xmlPath);
                        // With no XmlResolver, external DTDs and entities referenced by the file
                        // are not loaded.
                        xmlReader.XmlResolver = null;
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRevision, resPath, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                    }
                    ArrayList btds = new ArrayList();
                    try
                    {
                        while (xmlReader.Read())
                        {
                            // Matches the literal prefix commonSA, not the namespace URI; end tags are
                            // skipped. ReadInnerXml moves the reader past the element.
                            if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Parameter") && xmlReader.NodeType != System.Xml.XmlNodeType.EndElement)
                                btds.Add(new ParameterData(xmlReader.GetAttribute("cases"), xmlReader.ReadInnerXml(), rm));
                        }
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                    rm = null;
                    // Each entry pairs the cases attribute with the element's inner XML and the
                    // file-based resource manager.
                    return (IParameterTypeData[])btds.ToArray(typeof(IParameterTypeData));
                }
                else
                {
                    // A missing XML or resource file is reported without throwing and yields null.
                    new PCMToolException(resourceManager.GetString("invalidPath"));
                    return null;
                }
            }
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Returns a set of parameter menus for the the IED to be stored in the database. The menus are used by the PST.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <returns>Array of ParameterTypeData representing the parameters.</returns>
		public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
		{
            XmlDocument xmlDoc = new XmlDocument();
            ResourceManager rm = null;
            string functionID = "";
            string functionRevision = "";

            if (nso.PCMObjectType.Type == DataStructureObjectType.LN)
            {
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                }
                catch
                {
                    new PCMToolException(resourceManager.GetString("invalidProperties"));
                }
                string xmlPath = "";
                string resPath = "";

                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                resPath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.DevelopmentNotification, "", nso.Caption);
                    resPath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                }
                resPath = Path.Combine(resPath, GetStandard());
                if (!File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + GetLanguage() + ". " + resourceManager.GetString("defaulting"), Category.DevelopmentNotification, "", nso.Caption);
                    resPath = Path.Combine(resPath, "IEC");
                }
                if (File.Exists(xmlPath) && File.Exists(Path.Combine(resPath, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(xmlPath);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRevision, resPath, null);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                {
                    // A missing XML or resource file is reported and yields null.
                    new PCMToolException(resourceManager.GetString("invalidPath"));
                    return null;
                }
                MenuBuilder builder = new MenuBuilder();
                IParameterMenu menu = builder.GetMenu(xmlDoc, rm);
                // An empty caption is replaced by the node's caption; a null caption stays null.
                if (menu.Caption != null && menu.Caption == "")
                    menu.Caption = nso.Caption;
                rm = null;
                xmlDoc = null;
                return menu;
            }
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Returns an instance of IPCMConfigurationWizard
		/// </summary>
		/// <returns>The <see cref="IPCMConfigurationWizard"/> object.</returns>
		public IPCMConfigurationWizard GetConfigurationWizard()
		{
			// A new wizard is created on each call, and the last one is kept in otw until Dispose.
			otw=new DRAVEVIO.PCM.ObjectTypes.FI.RET.ObjectTypeWizard.ObjectTypeWizardMain();
			return otw;
		}

		/// <summary>
		/// Import data from a IWizard object.
		/// </summary>
		/// <param name="nso">The nso to import data into.</param>
		/// <param name="fbs">The fb/dr files used for the IED configuration.</param>
		/// <param name="mimicFilePath">The path to the mimic file.</param>
		public void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string[] fbs, string mimicFilePath)
		{
			import.ImportConfiguration(nso,fbs, mimicFilePath);
		}

		/// <summary>
		/// Starts the IED import wizard.
		/// </summary>
		/// <param name="nso">The nso of the structure to get connected to.</param>
		private void StartWizard(IPCMNavigatorStructureObject nso)
		{
			// Opens modally, centred on the parent, with the Next button disabled and no minimise
			// or maximise box.
			configWizard= new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(nso);
			configWizard.EnableNextButton=Status.No;
			configWizard.MinimizeBox=false;
			configWizard.MaximizeBox=false;
			configWizard.StartPosition=System.Windows.Forms.FormStartPosition.CenterParent;
			configWizard.ShowDialog();
		}

		/// <summary>
		/// Called when a wizard verb is clicked.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The eventargs.</param>
		public void wizard_Click(object sender,PCMVerbEventArgs e)
		{
			StartWizard(e.Nso);
		}

		/// <summary>
		/// Returns an instance of the IPCMDRDispatcher to use for upload and download of DRH
		/// configurations.
		/// </summary>
		/// <returns></returns>
		public IPCMDRDispatcher GetDRDispatcher()
		{
			return new DRAVEVIO.PCM.DRCON.DRCommDispatcherMedrec16();
		}

		/// <summary>
		/// Gets the communication modes allowed to be used with this object type.
		/// </summary>
		[Browsable(false)]
		public PCMProtocolDefinition[] SupportedProtocols
		{
			get
			{
				// Both transports use SPA parameter access; only the file transfer type differs.
				PCMProtocolDefinition spa=new PCMProtocolDefinition("SPA",100,"V203",FileTransferType.FtpSpa,ParameterAccessType.SPA);
				PCMProtocolDefinition lon=new PCMProtocolDefinition("LON",100,"V203",FileTransferType.FtpLon,ParameterAccessType.SPA);

				PCMProtocolDefinition[] ret=new PCMProtocolDefinition[2]{spa,lon};
				return ret;
			}
		}


		/// <summary>
		/// Gets the verbs for handling document files for an object.
		/// </summary>
		/// <param name="nso">The node on which the document file shall be handled.</param>
		/// <returns>A collection of <c>PCMDocumentVerb</c>objects containing the GUI text and the path to the file to be displayed.</returns>
		public PCMDocumentVerbCollection  GetDocumentVerbs(IPCMNavigatorStructureObject nso)
		{
			PCMDocumentVerbCollection coll=new PCMDocumentVerbCollection();

			string appRoot="";
			string docRoot="Documents";

            string backupDocRoot = "Documents";

            string userGuidePath = "";

            // Get the current path
            appRoot= System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);

            // Documents\EN\IEC is the fallback. It replaces the language folder when that folder
            // is missing, and it is checked again per file below.
            backupDocRoot = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, docRoot), "EN"), "IEC");

            docRoot = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, docRoot), GetLanguage()), GetStandard());

            if (!Directory.Exists(docRoot))
				docRoot = backupDocRoot;
			
			try
			{
                //  Get the file name
                foreach (string f in Directory.GetFiles(docRoot))
                {
                    // When several files match, the last one returned by Directory.GetFiles wins,
                    // and that order is not guaranteed. The extension test ignores case; the name
                    // prefix test does not.
                    if (Path.GetFileName(f).StartsWith("FI_ConnPack_") && string.Compare(Path.GetExtension(f), ".pdf", true) == 0)
                        userGuidePath = f;
                }
                if (userGuidePath == "")
                {
                    foreach (string f in Directory.GetFiles(backupDocRoot))
                    {
                        if (Path.GetFileName(f).StartsWith("FI_ConnPack_") && string.Compare(Path.GetExtension(f), ".pdf", true) == 0)
                            userGuidePath = f;
                    }

                }
			}
			catch 
			{
                // A folder that cannot be listed gives an empty collection, without the manuals
                // below.
                new PCMToolException(resourceManager.GetString("registryReadFailure"));		
				return coll;
			}


            if (File.Exists(userGuidePath))
			{
                PCMDocumentVerb verb = new PCMDocumentVerb(resourceManager.GetString("userGuide"), userGuidePath);

				coll.Add(verb);
			}

           
            //Manuals related references are added from here on

			try
			{
                // Each manual is taken from the language folder first, then from the English one.
                // A manual found in neither is left out.
                if (File.Exists(Path.Combine(docRoot, "RE_54_confENf.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("confGuide"), Path.Combine(docRoot, "RE_54_confENf.pdf")));
                else if (File.Exists(Path.Combine(backupDocRoot,"RE_54_confENf.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("confGuide"), Path.Combine(backupDocRoot, "RE_54_confENf.pdf")));

                if (File.Exists(Path.Combine(docRoot,"re_5__insteng.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"), Path.Combine(docRoot, "re_5__insteng.pdf")));
                else if (File.Exists(Path.Combine(backupDocRoot,"re_5__insteng.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("instGuide"), Path.Combine(backupDocRoot, "re_5__insteng.pdf")));

                if (File.Exists(Path.Combine(docRoot, "re_54_operenk.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"), Path.Combine(docRoot, "re_54_operenk.pdf")));
                else if (File.Exists(Path.Combine(backupDocRoot,"re_54_operenk.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("operGuide"), Path.Combine(backupDocRoot, "re_54_operenk.pdf")));

                if (File.Exists(Path.Combine(docRoot, "RET54_techENa.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"), Path.Combine(docRoot, "RET54_techENa.pdf")));
                else if (File.Exists(Path.Combine(backupDocRoot,"RET54_techENa.pdf")))
                    coll.Add(new PCMDocumentVerb(resourceManager.GetString("techGuide"), Path.Combine(backupDocRoot, "RET54_techENa.pdf")));
			}
			catch
			{
				//No file to be added
			}
			return coll;
		}
		
       

		public void Dispose()
		{
			// Only clears references; after this the instance has no kernel, importer or wizard.
			otw=null;
			configWizard=null;
			import=null;
            kernel = null;
		}

		/// <summary>
		/// Shall return the InterfaceType for an IED that is selected to execute the Verbs ConfigFileRead and ConfigFileWrite
		/// Version V2 or V3 are only valid
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject for the IED for which the information is requested</param>
		/// <returns>The InterfaceType for the IED that shall execute the verbs ConfigFileRead and ConfigFileWrite</returns>
		/// <remarks>This function shall only be implemented in version 2.4 and beyond</remarks>
		public ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso)
		{
			// Always V3, whatever node is passed.
			return ParameterTypeDataInterfaceVersion.V3;
		}

		/// <summary>
		/// Can be used to manipulate the pcmobject data object after it has been created from the default metadata.
		/// </summary>
		/// <param name="dso">The data object.</param>
		/// <param name="objectType">The nso isntance.</param>
		public void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType)
		{
			// Clears deprecated for this instance, so PropertyChange no longer adjusts revision
			// visibility afterwards. Visibility is set here once, from the stored type.
			deprecated=false;
			if (dso.HasProperty("IEDType"))
			{
				string type=dso.GetPropertyValue("IEDType").ToString().ToUpper();
				foreach (PropertySpec ps in dso.GetPropertyTable().Properties)
				{
					// A property named Revision<type> is shown only when its suffix matches the
					// IEDType value, compared in upper case.
					if (ps.Name.Length>7 && ps.Name.ToUpper().Substring(0,8)=="REVISION")
						if (type==ps.Name.ToUpper().Substring(8))
							SetBrowsableAttribute(ps,true);
						else
							SetBrowsableAttribute(ps,false);
				}
			}
		}

		/// <summary>
		/// Shall return true if the ChildDelete in the Id is to exectued for any 
		/// of the children of the NavigatorStructureObject specified
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject for which the information is requested</param>
		/// <returns>true - ChildDelete shall be excuted, false - ChildDelete shall not be excuted</returns>
		public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
		{
			// This and the three methods below request no child delete, caption change, move or
			// copy notifications.
			return false;
		}

		/// <summary>
		/// Shall return true if the ChildCaptionChange in the AStroid Probe is to exectued for any 
		/// of the children of the NavigatorStructureObject specified
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject for which the information is requested</param>
		/// <returns>true - ChildCaptionChange shall be excuted, false - ChildCaptionChange shall not be excuted</returns>
		public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
		{
			return false;
		}

		/// <summary>
		/// Shall return true if the ChildMove in the AStroid Probe is to exectued for any 
		/// of the children of the NavigatorStructureObject specified
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject for which the information is requested</param>
		/// <returns>true - ChildMove shall be excuted, false - ChildMove shall not be excuted</returns>
		public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
		{
			return false;
		}

		/// <summary>
		/// Shall return true if the ChildCopy in the AStroid Probe is to exectued for any 
		/// of the children of the NavigatorStructureObject specified
		/// </summary>
		/// <param name="nso">The NavigatorStructureObject for which the information is requested</param>
		/// <returns>true - ChildCopy shall be excuted, false - ChildCopy shall not be excuted</returns>
		public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
		{
			return false;
		}

		#region IPCMSignalMonitoringDispatcherBroker Members

		/// <summary>
		/// Returns the <see cref="IPCMSignalMonitoringDispatcher">signal monitoring dispatcher</see>.
		/// </summary>
		/// <returns>A <c>IPCMSignalMonitoringDispatcher</c> object.</returns>
		public IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
		{
			return new DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcher();
		}

		#endregion

		#region IPCMParameterForCommunicationBroker Members

		/// <summary>
		/// Returns a set of parameters for a LN to be able to be stored in the database.
		/// This method must be implemented in version 3.3 and beyond if the communicaiton mode is used.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <param name="resourceFileDirectory">The resource file path</param>
		/// <returns>Array of ParameterTypeData representing the parameters.</returns>		
		public IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
		{
            XmlTextReader xmlReader = null;
            ResourceManager rm = null;

            ArrayList btds = new ArrayList();

            string functionID = "";
            string functionRevision = "";
            resourceFileDirectory = "";
            // Unlike GetParameters, any other object type throws, and a failed property read
            // returns null. The language and standard fallbacks test for the folder, not the
            // resource file. resourceFileDirectory is set even when null is returned.
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
            {
                bool functionPropertyAccessible = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                }
                catch
                {
                    functionPropertyAccessible = false;
                }
                string xmlPath = "";
                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!Directory.Exists(resourceFileDirectory))
                    resourceFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                resourceFileDirectory = Path.Combine(resourceFileDirectory, GetStandard());
                if (!Directory.Exists(resourceFileDirectory))
                    resourceFileDirectory = Path.Combine(resourceFileDirectory, "IEC");

                if (functionPropertyAccessible && File.Exists(xmlPath) && File.Exists(Path.Combine(resourceFileDirectory, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlReader = new XmlTextReader(xmlPath);
                        xmlReader.XmlResolver = null;
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRevision, resourceFileDirectory, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                    }

                    try
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Parameter") && xmlReader.NodeType != System.Xml.XmlNodeType.EndElement)
                                btds.Add(new ParameterData(xmlReader.GetAttribute("cases"), xmlReader.ReadInnerXml(), rm));
                        }
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                    rm = null;
                    return (IParameterTypeData[])btds.ToArray(typeof(IParameterTypeData));
                }
                else
                    return null;
            }
            else
                throw new Exception("Given nso was not of type LN.");
		}
		#endregion

		#region IPCMLanguageMappingBroker Members

		/// <summary>
		/// Returns a table containing the mapping of all act text descriptions IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetACTDescriptions(CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returns a table containing the mapping of all communication event (system) description IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard)
		{
			string appRoot="";
			Hashtable resourceTable=new Hashtable();
            string tempStandard = standard;
			appRoot = GetConPackRootDirectory();
			if (appRoot!="")
			{
				string resourceFilePath="";
				// The file is <root>\Communication\Language
				// Support\<ll>\<standard>\<ll>_<standard>.txt; e.g. de-DE with IEC gives
				// de\IEC\de_IEC.txt.
				resourceFilePath=System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, "Communication"), "Language Support"), culture.Name.Substring(0,2)),tempStandard);
				resourceFilePath=System.IO.Path.Combine(resourceFilePath, culture.Name.Substring(0,2)+"_"+tempStandard+".txt");
				// If that file is absent, the English IEC file is used and the fallback is
				// reported without throwing.
				if (!System.IO.File.Exists(resourceFilePath))
				{
                    tempStandard = "IEC";
					resourceFilePath=System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, "Communication"), "Language Support"), "en"),tempStandard);
					resourceFilePath=System.IO.Path.Combine(resourceFilePath, "en_"+tempStandard+".txt");
					new PCMToolException("The language (" + culture.Name + ") or standard (" + standard + ") is not supported. Returning defaults.");
				}

		
				string[] pieces=null;
				string temp="";

				try
				{
					using (StreamReader objReader = new StreamReader(resourceFilePath))
					{
						string sLine = "";
					
						while (sLine != null)
						{
							sLine = objReader.ReadLine();
							if (sLine != null) 
							{
								// Lines have the form ID=Text. Lines without '=' are skipped.
								// Further '=' belong to the text, so "A=B=C" gives key "A" and
								// value "B=C". The first occurrence of an ID wins.
								pieces=sLine.Split('=');

								if(pieces.Length==2)
								{
									if(!(resourceTable.Contains(pieces[0])))
										resourceTable.Add(pieces[0],pieces[1]);
								}
								else if(pieces.Length>2)
								{
									temp=pieces[1];

									for(int i=2;i<pieces.Length;i++)
									{
										temp=temp+"="+pieces[i];
									}
									if(!(resourceTable.Contains(pieces[0])))
										resourceTable.Add(pieces[0],temp);
								}
							}
						}
						objReader.Close();
					}
				}
				catch (Exception e)
				{
					// Read errors are rethrown as a plain Exception carrying only the message.
					throw new Exception("Error while getting language mappings.\n"+e.Message);
				}

				return resourceTable;
		
			}
			return resourceTable;
															
		}

		/// <summary>
		/// Returns a table containing the mapping of all event list description IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetEventListDescriptions(CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returns a table containing the mapping of all GDE description IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetGDEDescriptions(CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returns a table containing the mapping of all parameter names in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetParameterDescriptions(CultureInfo culture, string standard)
		{
			string appRoot="";
			Hashtable resourceTable=new Hashtable();
            string tempStandard = standard;
			appRoot = GetConPackRootDirectory();
			if (appRoot!="")
			{
				string resourceFilePath="";
				// Reads every file in <root>\Parameters\Language Support\<ll>\<standard> as a
				// .resources file and merges them; the first file holding a key wins. The English
				// IEC folder, EN\IEC as the parameter readers above name it, is used when the
				// folder is missing. A file that is not a resource
				// file aborts the whole call with an exception.
				resourceFilePath=System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, "Parameters"), "Language Support"), culture.Name.Substring(0,2)),tempStandard);
				if (!System.IO.Directory.Exists(resourceFilePath))
				{
                    tempStandard = "IEC";
					resourceFilePath=System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(appRoot, "Parameters"), "Language Support"), "EN"),tempStandard);
					new PCMToolException("The language (en) or standard (" + standard + ") is not supported. Returning defaults.");		
				}
				try
				{
                    foreach (string file in System.IO.Directory.GetFiles(resourceFilePath))
                    {
                        IResourceReader resourceReader = new System.Resources.ResourceReader(file);
                        IDictionaryEnumerator en = resourceReader.GetEnumerator();

                        while (en.MoveNext())
                        {
                            if (!(resourceTable.Contains(en.Key)))
                                resourceTable.Add(en.Key, en.Value);
                        }
                        resourceReader.Close();
                    }
				}
				catch(Exception e)
				{
					throw new Exception("Error while getting language mappings.\n"+e.Message);
				}
			}
			return resourceTable;
		}


		/// <summary>
		/// Returns a table containing the mapping of all signal monitoring description IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetSMTDescriptions(CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returns a table containing the mapping of all signal monitoring description IDs in the format {ID,Text} for a given language.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <param name="culture">The language to be returned. Should be implemented in a way that if the culture is not supported the mappings are returned in English language.</param>
		/// <param name="standard">The standard encoding to be used (e.g. IEC, REV, IVT)</param>
		/// <returns>A hashtable containing the test as retrieved in the specified language.</returns>
		public Hashtable GetSignalMonitoringDescriptions(CultureInfo culture, string standard)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returns a list of supported languages.
		/// This method must be implemented in version 3.3 and beyond if language mappings are to be used.
		/// </summary>
		/// <returns>An <see cref="ArrayList"/> containing the cultures that are supported. An ArrayList is used as the interface functions were defined prior to .NET 2.0</returns>
		public ArrayList GetSupportedCultures()
		{
			string appRoot="";
			ArrayList resourceTable=new ArrayList();
			appRoot = GetConPackRootDirectory();
			if (appRoot!="")
			{
				string resourceFilePath="";
				// Each sub-folder of Parameters\Language Support names one culture.
				// CreateSpecificCulture turns a neutral name into a specific one, e.g. "en" gives
				// en-US, and duplicates are skipped. A folder name that is not a culture aborts
				// with an exception, and a missing Language Support folder throws.
				resourceFilePath=System.IO.Path.Combine(System.IO.Path.Combine(appRoot, "Parameters"), "Language Support");
				if (System.IO.Directory.Exists(resourceFilePath))
				{
					char[] splitter={System.IO.Path.DirectorySeparatorChar};
					string[] splitelement=null;

					try
					{
						foreach(string dirName in System.IO.Directory.GetDirectories(resourceFilePath))
						{
							// The path is split on the platform separator; the last piece is the
							// folder name.
							splitelement=dirName.Split(splitter);
							if(splitelement.Length>1)
							if(!(resourceTable.Contains(CultureInfo.CreateSpecificCulture(splitelement[splitelement.Length-1]))))
								resourceTable.Add(CultureInfo.CreateSpecificCulture(splitelement[splitelement.Length-1]));
	
						}
					}
					catch(Exception e)
					{
						throw new Exception("Error while getting count of language mappings.\n"+e.Message);
					}
				}
				else
				{
					throw new Exception("Connectivity package doesn't have valid language structures!");
				}
			}
			return resourceTable;
		}

		#endregion

		#region IPCMMenuForCommunicationBroker Members

		/// <summary>
		/// Returns a set of parameter menus for a LN to be able to be stored in the database. The menus are used by the PST.
		/// This method must be implemented in version 3.3 and beyond if the communicaiton mode is used.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <param name="paramResDir">The resource file path</param>
		/// <returns>Array of ParameterTypeData representing the parameters.</returns>
		public IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out String paramResDir)
		{
            XmlDocument xmlDoc = new XmlDocument();
            string functionID = "";
            string functionRevision = "";
            paramResDir = "";
            // The IDs come from the DRAVEVIOParameterDataPropertyTable table. The menu is built
            // without a resource manager, so its texts are not mapped to a language;
            // GetLanguageMappedMenusForLNs passes one.
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
            {
                bool functionPropertyAccessible = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionPropertyAccessible = false;
                }

                string xmlPath = "";
                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(paramResDir, "IEC");

                // Missing files or an unreadable ID give null here, with no report.
                if (functionPropertyAccessible && File.Exists(xmlPath) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(xmlPath);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                    return null;

                MenuBuilder builder = new MenuBuilder();
                IParameterMenu ret = builder.GetMenu(xmlDoc, null);
                if (ret.Caption != null && ret.Caption == "")
                    ret.Caption = nso.Caption;
                xmlDoc = null;
                return ret;
            }
            else
                return null;
		}
		#endregion

		#region IPCMGetLanguageMappedParameterDataBroker Members

        /// <summary>
		/// Returns a set of parameter menus with language mapped strings for a LN to be able to be stored in the database. The menus are used by the PST.
		/// This method must be implemented in version 3.3 and beyond if the communicaiton mode is used.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <param name="paramResDir">The resource file path</param>
        /// <returns>Array of ParameterTypeData representing the parameters with language mapped strings.</returns>
		public IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out String paramResDir)
		{
            XmlDocument xmlDoc = new XmlDocument();
            ResourceManager rm = null;
            string functionID = "";
            string functionRevision = "";
            paramResDir = "";
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
            {
                bool functionPropertyAccessible = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionPropertyAccessible = false;
                }

                string xmlPath = "";
                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(paramResDir, "IEC");

                if (functionPropertyAccessible && File.Exists(xmlPath) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(xmlPath);
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRevision, paramResDir, null);
                    }
                    catch
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath"));
                        return null;
                    }
                }
                else
                    return null;

                MenuBuilder builder = new MenuBuilder();
                IParameterMenu ret = builder.GetMenu(xmlDoc, rm);
                if (ret.Caption != null && ret.Caption == "")
                    ret.Caption = nso.Caption;
                rm = null;
                xmlDoc = null;
                return ret;
            }
            else
                return null;
		}

		/// <summary>
		/// Returns a set of parameters for a LN to be able to be stored in the database with mapped language strings.
		/// This method must be implemented in version 3.3 and beyond if the communicaiton mode is used.
		/// </summary>
		/// <param name="nso">The nso for which the parameters are to be retrieved.</param>
		/// <param name="paramResDir">The resource file path</param>
		/// <returns>Array of ParameterTypeData representing the parameters.</returns>		
		public IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string paramResDir)
		{
            ArrayList btds = new ArrayList();
            XmlTextReader xmlReader = null;
            ResourceManager rm = null;
            string functionID = "";
            string functionRevision = "";

            paramResDir = "";
            // This matches GetParametersForLNs except that the IDs come from
            // DRAVEVIOParameterDataPropertyTable, the fallbacks test for the resource file, and
            // the node is passed to each ParameterData.
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.LN)
            {
                bool functionPropertyAccessible = true;
                try
                {
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                }
                catch
                {
                    functionPropertyAccessible = false;
                }
                string xmlPath = "";
                xmlPath = Path.Combine(GetDescriptionFileDirectory(nso), functionID + "_" + functionRevision + ".xml");
                paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), GetLanguage());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), "EN");
                paramResDir = Path.Combine(paramResDir, GetStandard());
                if (!File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                    paramResDir = Path.Combine(paramResDir, "IEC");

                if (functionPropertyAccessible && File.Exists(xmlPath) && File.Exists(Path.Combine(paramResDir, functionID + "_" + functionRevision + ".resources")))
                {
                    try
                    {
                        xmlReader = new XmlTextReader(xmlPath);
                        xmlReader.XmlResolver = null;
                        rm = ResourceManager.CreateFileBasedResourceManager(functionID + "_" + functionRevision, paramResDir, null);
                    }
                    catch (Exception e)
                    {
                        new PCMToolException(resourceManager.GetString("invalidPath") + e.Message);
                    }
                    try
                    {
                        while (xmlReader.Read())
                            if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Parameter") && xmlReader.NodeType != System.Xml.XmlNodeType.EndElement)
                                btds.Add(new ParameterData(xmlReader.GetAttribute("cases"), xmlReader.ReadInnerXml(), rm, nso));
                    }
                    finally
                    {
                        xmlReader.Close();
                    }
                    rm = null;
                    return (IParameterTypeData[])btds.ToArray(typeof(IParameterTypeData));
                }
                else
                    return null;
            }
            else
                throw new Exception("Given nso was not of type LN.");
		}

        #endregion
	}
}
