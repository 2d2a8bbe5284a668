using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Galrotro.Platform
{
	/// <summary>
	/// Type converter for [Flags] enumerations: besides the text form of EnumConverter it shows
	/// one true/false entry per single flag in a property grid, so flags are switched on and off
	/// one by one.
	/// </summary>
	public class FlagsEnumConverter : EnumConverter
	{
		/// <summary>
		/// Called by the type descriptor with the enumeration type of the property.
		/// </summary>
		/// <param name="type">The enumeration type.</param>
		public FlagsEnumConverter(Type type)
			: base(type)
		{
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			Type enumType = this.EnumType;
			List<PropertyDescriptor> flags = new List<PropertyDescriptor>();
			foreach (string name in Enum.GetNames(enumType))
			{
				long flag = Convert.ToInt64(Enum.Parse(enumType, name));
				// Only single bits get an entry; 0 (None) and combined members (All) do not.
				if (flag != 0 && (flag & (flag - 1)) == 0)
				{
					flags.Add(new FlagDescriptor(enumType, name, flag, context));
				}
			}
			return new PropertyDescriptorCollection(flags.ToArray());
		}

		/// <summary>
		/// One flag of the enumeration, shown as a bool.
		/// </summary>
		private sealed class FlagDescriptor : SimplePropertyDescriptor
		{
			private readonly long flag;
			private readonly ITypeDescriptorContext context;

			public FlagDescriptor(Type enumType, string name, long flag, ITypeDescriptorContext context)
				: base(enumType, name, typeof(bool))
			{
				this.flag = flag;
				this.context = context;
			}

			public override object GetValue(object component)
			{
				return (Convert.ToInt64(component) & this.flag) == this.flag;
			}

			public override void SetValue(object component, object value)
			{
				long current = Convert.ToInt64(this.context.PropertyDescriptor.GetValue(this.context.Instance));
				long changed = (bool)value ? (current | this.flag) : (current & ~this.flag);
				this.context.PropertyDescriptor.SetValue(this.context.Instance, Enum.ToObject(this.ComponentType, changed));
			}

			public override bool ShouldSerializeValue(object component)
			{
				return (bool)this.GetValue(component);
			}

			public override void ResetValue(object component)
			{
				this.SetValue(component, false);
			}

			public override bool CanResetValue(object component)
			{
				return true;
			}
		}
	}
}
