namespace DRAVEVIO.PCM.ObjectTypes.FI.RET
{
    using System;
    using DRAVEVIO.PCM.Data;

    /// <summary>
    /// One choice of a single-choice property, shown in the grid by its Description.
    /// </summary>
    public class EnumeratedValue
    {
        public EnumeratedValue(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The fixed choices of a property, listed by SingleChoiceEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumeratedValuesAttribute : Attribute
    {
        public EnumeratedValuesAttribute(params EnumeratedValue[] values)
        {
            Values = values;
        }

        public EnumeratedValue[] Values { get; private set; }
    }

    /// <summary>
    /// Choices computed for the data object being edited, listed by SingleChoiceDynamicEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DynamicEnumeratedValuesAttribute : Attribute
    {
        private GetDynamicEnumListContentsDelegate getContents;

        public DynamicEnumeratedValuesAttribute(GetDynamicEnumListContentsDelegate getContents)
        {
            this.getContents = getContents;
        }

        public string[] GetValues(IDataStructureObject owner)
        {
            return getContents(owner);
        }
    }
}
