// Stand-in for the PCM host's data model (DRAVEVIO.PCM.Data): data objects with property tables,
// property specifications and the property bag that the host shows in its property grid.
// As the host does, a changed property value is reported to the object type's PropertyChange hook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Data.EnumTypes
{
	public enum DataStructureType { Configuration, Conditioning, ModelType, DesignType }

	public enum DataStructureObjectType { Folder, FolderSPA, FolderLON, SERVER_FOLDER, BAY, IED, IED_CET, LN }
}

namespace DRAVEVIO.PCM.Data
{
	public class PropertySpec
	{
		public PropertySpec(string name, Type type)
		{
			Name = name;
			Type = type;
		}
		public string Name { get; }
		public Type Type { get; }
		public Attribute[] Attributes { get; set; } = new Attribute[0];
		public object DefaultValue { get; set; }
	}

	public class PropertyTable
	{
		public PropertyTable(string name) { Name = name; }
		public string Name { get; }
		public List<PropertySpec> Properties { get; } = new List<PropertySpec>();
		internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
	}

	public interface IDataStructureObject
	{
		DataStructureObjectType DataStructureObjectType { get; }
		bool HasProperty(string name);
		bool HasProperty(string name, string table);
		object GetPropertyValue(string name);
		object GetPropertyValue(string name, string table);
		void SetPropertyValue(string name, object value);
		void SetPropertyValue(string name, string table, object value);
		PropertySpec GetPropertySpec(string name);
		PropertyTable GetPropertyTable();
		string[] GetPropertyTableNames();
		void CreatePropertyTable(string table);
		void CreatePropertySpec(PropertySpec spec, string table, object value);
	}

	public class DataStructureObject : IDataStructureObject
	{
		public const string DefaultTable = "Default";
		private readonly List<PropertyTable> tables = new List<PropertyTable> { new PropertyTable(DefaultTable) };

		public DataStructureObject(DataStructureObjectType type) { DataStructureObjectType = type; }

		public DataStructureObjectType DataStructureObjectType { get; }
		/// <summary>The structures this object stands in.</summary>
		public ArrayList DataStructureTypeCollection { get; } = new ArrayList();
		/// <summary>The navigator object whose object type hears of property changes.</summary>
		public IPCMNavigatorStructureObject Nso { get; set; }

		private PropertyTable Table(string table)
		{
			return tables.FirstOrDefault(t => t.Name == (table ?? DefaultTable));
		}

		public bool HasProperty(string name) { return HasProperty(name, null); }
		public bool HasProperty(string name, string table) { return Table(table)?.Values.ContainsKey(name) == true; }

		public object GetPropertyValue(string name) { return GetPropertyValue(name, null); }
		public object GetPropertyValue(string name, string table)
		{
			if (!HasProperty(name, table))
				throw new ArgumentException("No property " + name + " in table " + (table ?? DefaultTable));
			return Table(table).Values[name];
		}

		public void SetPropertyValue(string name, object value) { SetPropertyValue(name, null, value); }
		public void SetPropertyValue(string name, string table, object value)
		{
			object old = GetPropertyValue(name, table);
			Table(table).Values[name] = value;
			if (!Equals(old, value) && Nso?.PCMObjectType is IPCMStructureHooks hooks)
				hooks.PropertyChange(table ?? DefaultTable, name, old, value, Nso);
		}

		public PropertySpec GetPropertySpec(string name) { return Table(null).Properties.FirstOrDefault(p => p.Name == name); }
		public PropertyTable GetPropertyTable() { return Table(null); }
		public string[] GetPropertyTableNames() { return tables.Select(t => t.Name).ToArray(); }

		public void CreatePropertyTable(string table)
		{
			if (Table(table) != null)
				throw new ArgumentException("Table " + table + " exists");
			tables.Add(new PropertyTable(table));
		}

		public void CreatePropertySpec(PropertySpec spec, string table, object value)
		{
			PropertyTable t = Table(table) ?? throw new ArgumentException("No table " + table);
			t.Properties.Add(spec);
			t.Values[spec.Name] = value;
		}
	}

	/// <summary>
	/// Shows the specs of a data object's default table in a PropertyGrid; an edit goes through
	/// SetPropertyValue, as in the host.
	/// </summary>
	public class PropertyBag : CustomTypeDescriptor
	{
		public PropertyBag(IDataStructureObject owner) { Owner = owner; }

		public IDataStructureObject Owner { get; }

		public override PropertyDescriptorCollection GetProperties() { return GetProperties(null); }

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptor[] found = Owner.GetPropertyTable().Properties
				.Select(spec => (PropertyDescriptor)new SpecDescriptor(spec))
				.Where(pd => attributes == null || pd.Attributes.Contains(attributes))
				.ToArray();
			return new PropertyDescriptorCollection(found);
		}

		public override object GetPropertyOwner(PropertyDescriptor pd) { return this; }

		private class SpecDescriptor : PropertyDescriptor
		{
			private readonly PropertySpec spec;

			public SpecDescriptor(PropertySpec spec) : base(spec.Name, spec.Attributes) { this.spec = spec; }

			public override Type ComponentType { get { return typeof(PropertyBag); } }
			public override bool IsReadOnly { get { return false; } }
			public override Type PropertyType { get { return spec.Type; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }
			public override object GetValue(object component) { return ((PropertyBag)component).Owner.GetPropertyValue(spec.Name); }
			public override void SetValue(object component, object value) { ((PropertyBag)component).Owner.SetPropertyValue(spec.Name, value); }
		}
	}
}
