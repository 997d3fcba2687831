// Stand-in for the Flobbster.Windows.Forms PropertyBag (with the PropertySpecTags/PropertySpecOptions rows), written from its callers in 003 ResourceForm.cs and ViewProps.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Flobbster.Windows.Forms
{
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

	public class PropertySpecEventArgs : EventArgs
	{
		public PropertySpec Property { get; private set; }
		public object Value { get; set; }

		public PropertySpecEventArgs(PropertySpec property, object value)
		{
			Property = property;
			Value = value;
		}
	}

	// One row of the grid. TypeName, EditorTypeName and ConverterTypeName are type names
	// (full or assembly-qualified); subclasses set the editor or converter they need.
	public class PropertySpec
	{
		public string Name { get; set; }
		public string TypeName { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
		public string DefaultValue { get; set; }
		public string EditorTypeName { get; set; }
		public string ConverterTypeName { get; set; }

		public PropertySpec() : this(null, typeof(string)) { }

		public PropertySpec(string name, Type type) : this(name, type.AssemblyQualifiedName, null, null, null) { }

		public PropertySpec(string name, string type, string category, string description, string defaultValue)
		{
			Name = name;
			TypeName = type;
			Category = category;
			Description = description;
			DefaultValue = defaultValue;
		}

		public PropertySpec(string name, string type, string category, string description, string defaultValue,
			Type editor, string typeConverter) : this(name, type, category, description, defaultValue)
		{
			EditorTypeName = editor == null ? null : editor.AssemblyQualifiedName;
			ConverterTypeName = string.IsNullOrEmpty(typeConverter) ? null : typeConverter;
		}
	}

	// A row whose value is picked from ValuesList by the editor given (ViewProps' StringBoolPairEditor).
	public class PropertySpecTags : PropertySpec
	{
		public List<string> ValuesList { get; set; } = new List<string>();

		public PropertySpecTags(string name, string type, string category, string description, string defaultValue, Type editor, string typeConverter)
			: base(name, type, category, description, defaultValue, editor, typeConverter) { }
	}

	// A text row shown as a drop-down list of ValuesList.
	public class PropertySpecOptions : PropertySpec
	{
		public List<string> ValuesList { get; set; } = new List<string>();

		public PropertySpecOptions(string name) : base(name, typeof(string))
		{
			ConverterTypeName = typeof(OptionsConverter).AssemblyQualifiedName;
		}
	}

	public class OptionsConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			PropertyBag bag = context == null ? null : context.Instance as PropertyBag;
			int i = bag == null ? -1 : bag.Properties.IndexOf(context.PropertyDescriptor.Name);
			return new StandardValuesCollection(i < 0 ? new string[0] : ((PropertySpecOptions)bag.Properties[i]).ValuesList.ToArray());
		}
	}

	public class PropertySpecCollection : List<PropertySpec>
	{
		public int IndexOf(string name)
		{
			return FindIndex(p => p.Name == name);
		}
	}

	// A PropertyGrid shows the bag's PropertySpecs as its properties; reading and writing a
	// value raise GetValue and SetValue. The bag is the component (context.Instance) of each row.
	public class PropertyBag : ICustomTypeDescriptor
	{
		private PropertySpecCollection m_properties = new PropertySpecCollection();
		public PropertySpecCollection Properties { get { return m_properties; } }

		public event PropertySpecEventHandler GetValue;
		public event PropertySpecEventHandler SetValue;

		private class SpecDescriptor : PropertyDescriptor
		{
			private PropertyBag m_bag;
			private PropertySpec m_spec;

			public SpecDescriptor(PropertyBag bag, PropertySpec spec, Attribute[] attrs) : base(spec.Name, attrs)
			{
				m_bag = bag;
				m_spec = spec;
			}

			public override Type ComponentType { get { return typeof(PropertyBag); } }
			/// <summary>
			/// The stub ignores any ReadOnlyAttribute and leaves every row editable, whereas the
			/// library's descriptor reports a row read-only when its attributes include
			/// ReadOnlyAttribute.Yes.
			/// </summary>
			public override bool IsReadOnly { get { return false; } }
			public override Type PropertyType { get { return Type.GetType(m_spec.TypeName ?? "", false) ?? typeof(string); } }
			public override bool CanResetValue(object component) { return m_spec.DefaultValue != null && !m_spec.DefaultValue.Equals(GetValue(component)); }
			public override void ResetValue(object component) { SetValue(component, m_spec.DefaultValue); }
			public override bool ShouldSerializeValue(object component) { return CanResetValue(component); }

			public override object GetValue(object component)
			{
				// The value starts as the spec's DefaultValue, so a row with no GetValue handler
				// shows its default. The library's PropertyBag starts it as null instead.
				PropertySpecEventArgs e = new PropertySpecEventArgs(m_spec, m_spec.DefaultValue);
				if (m_bag.GetValue != null)
					m_bag.GetValue(m_bag, e);
				return e.Value;
			}

			public override void SetValue(object component, object value)
			{
				if (m_bag.SetValue != null)
					m_bag.SetValue(m_bag, new PropertySpecEventArgs(m_spec, value));
				OnValueChanged(component, EventArgs.Empty);
			}
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (PropertySpec spec in m_properties)
			{
				List<Attribute> attrs = new List<Attribute>();
				if (spec.Category != null)
					attrs.Add(new CategoryAttribute(spec.Category));
				if (spec.Description != null)
					attrs.Add(new DescriptionAttribute(spec.Description));
				if (spec.EditorTypeName != null)
					attrs.Add(new EditorAttribute(spec.EditorTypeName, typeof(UITypeEditor).AssemblyQualifiedName));
				if (spec.ConverterTypeName != null)
					attrs.Add(new TypeConverterAttribute(spec.ConverterTypeName));
				list.Add(new SpecDescriptor(this, spec, attrs.ToArray()));
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}

		public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
		/// <summary>
		/// These members return fixed values, and the class name here is the short type name. The
		/// library's PropertyBag passes these calls (attributes, class name, converter, editor and
		/// events) to TypeDescriptor for the bag itself.
		/// </summary>
		public AttributeCollection GetAttributes() { return AttributeCollection.Empty; }
		public string GetClassName() { return GetType().Name; }
		public string GetComponentName() { return null; }
		public TypeConverter GetConverter() { return new TypeConverter(); }
		public EventDescriptor GetDefaultEvent() { return null; }
		public PropertyDescriptor GetDefaultProperty() { return null; }
		public object GetEditor(Type editorBaseType) { return null; }
		public EventDescriptorCollection GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
		public EventDescriptorCollection GetEvents() { return EventDescriptorCollection.Empty; }
		public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
	}
}
