// Stand-in for the PCM host's utility assemblies: hook phases, the globalized object base class,
// and the tool messages and exceptions, which write their text to standard error as the host logs them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;

namespace DRAVEVIO.PCM.Hooking
{
	public enum HookPhase { Pre, Post }
}

namespace DRAVEVIO.PCM.Utility
{
	[AttributeUsage(AttributeTargets.Property)]
	public class GlobalizedPropertyAttribute : Attribute
	{
		public GlobalizedPropertyAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Table { get; set; }
	}

	/// <summary>
	/// Base of objects whose properties are shown with display names from their resources.
	/// </summary>
	public class GlobalizedObject
	{
		private readonly ResourceManager resources;

		public GlobalizedObject(ResourceManager resources) { this.resources = resources; }

		public PropertyDescriptorCollection GetProperties()
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(GetType()))
			{
				GlobalizedPropertyAttribute g = (GlobalizedPropertyAttribute)pd.Attributes[typeof(GlobalizedPropertyAttribute)];
				string text = g == null ? null : resources.GetString(g.Name);
				list.Add(text == null ? pd : TypeDescriptor.CreateProperty(GetType(), pd, new DisplayNameAttribute(text)));
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}
	}
}

namespace DRAVEVIO.PCM.Utility.Logging
{
	public enum Category { Normal, Information, Warning, Exception, Debug, DevelopmentNotification }

	public class PCMToolMessage
	{
		public PCMToolMessage(string message, Category category) : this(message, category, "", "") { }

		public PCMToolMessage(string message, Category category, string tool, string source)
		{
			Console.Error.WriteLine("[" + category + "] " + (source == "" ? "" : source + ": ") + message);
		}
	}
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
	using DRAVEVIO.PCM.Utility.Logging;

	public class PCMToolException : Exception
	{
		public PCMToolException(string message) : this(message, Category.Exception) { }

		public PCMToolException(string message, Category category) : base(message)
		{
			Console.Error.WriteLine("[" + category + "] " + message);
		}
	}
}
