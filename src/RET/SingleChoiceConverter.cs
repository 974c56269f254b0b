/*
 * Provides drop-down editing for choice-valued properties in a property grid. A shared base class
 * holds one ListBox, and a click on it closes the drop-down through the editor service captured in
 * EditValue. The fixed editor lists descriptions from EnumeratedValuesAttribute and maps the
 * clicked text back to its EnumeratedValue. The dynamic editor fetches strings from
 * DynamicEnumeratedValuesAttribute for the owning PropertyBag and returns the picked string
 * itself. The converter shows an EnumeratedValue as its Description.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.RET
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Drawing.Design;

    public class SingleChoiceConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Values that are not an EnumeratedValue, including null, fall through to the base
                // conversion.
                EnumeratedValue v = value as EnumeratedValue;

                if (v != null)
                {
                    return v.Description;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public abstract class ListboxEditor : UITypeEditor
    {
        protected ListBox listBox;
        /// <summary>
        /// Assigned at the start of each EditValue call before the drop-down opens; the click
        /// handler relies on it being set.
        /// </summary>
        protected IWindowsFormsEditorService editorService;

        public ListboxEditor()
        {
            listBox = new ListBox();
            // A click on any item ends the blocking DropDownControl call, so EditValue reads the
            // selection right after that call returns.
            listBox.Click += new EventHandler(listBox_ItemSelected);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        void listBox_ItemSelected(object sender, EventArgs e)
        {
            editorService.CloseDropDown();
        }
    }

    public class SingleChoiceEditor : ListboxEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The same list box is reused across edits, so entries from the previous edit are
            // cleared first.
            listBox.Items.Clear();

            editorService = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
            var attribute = (EnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(EnumeratedValuesAttribute)];

            if (attribute != null)
            {
                foreach (var enumVal in attribute.Values)
                {
                    listBox.Items.Add(enumVal.Description);
                }
            }
                
            editorService.DropDownControl(listBox);

            // If the drop-down is dismissed without a selection, the base editor's result is
            // returned instead.
            if (listBox.SelectedItem != null)
            {
                string s = listBox.SelectedItem.ToString();

                foreach (var enumVal in attribute.Values)
                {
                    // Matching is by description text, so when descriptions repeat, the first
                    // value in attribute order wins.
                    if (enumVal.Description == s)
                    {
                        return enumVal;
                    }
                }
            }
            return base.EditValue(context, provider, value);           
        }
    }

    public class SingleChoiceDynamicEditor : ListboxEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            listBox.Items.Clear();
            // A leading blank entry lets the user choose an empty value.
            listBox.Items.Add("");
            editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            var attribute = (DynamicEnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(DynamicEnumeratedValuesAttribute)];

            if (attribute != null)
            {
                // The owner of the PropertyBag being edited is what the attribute uses to look up
                // the choices.
                var _owner = ((DRAVEVIO.PCM.Data.PropertyBag)context.Instance).Owner;
                listBox.Items.AddRange(attribute.GetValues(_owner));
            }

            editorService.DropDownControl(listBox);

            if (listBox.SelectedItem != null)
            {
                // The chosen text is returned as a plain string, not mapped back to any enumerated
                // value.
                return listBox.SelectedItem.ToString();
            }

            return base.EditValue(context, provider, value);
        }
    }
}
