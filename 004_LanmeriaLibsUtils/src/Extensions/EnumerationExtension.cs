/*
 * XAML markup extension that turns an enum type into an array of value/description pairs. The
 * constructor validates the type through the EnumType setter, which accepts an enum or a nullable
 * enum. ProvideValue then lists every value of the underlying enum, taking each label from its
 * DescriptionAttribute or, failing that, from the value's name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace Lanmeria.Libs.Utils.Extensions
{
	public class EnumerationExtension : MarkupExtension
	{
		private Type _enumType;

		public EnumerationExtension(Type enumType)
		{
			if (enumType == null)
				throw new ArgumentNullException("enumType");
			EnumType = enumType;
		}

		public Type EnumType
		{
			get { return _enumType; }
			private set
			{
				// Setting the same type again returns early, so validation runs only on a change.
				if (_enumType == value) return;

				var enumType = Nullable.GetUnderlyingType(value) ?? value;

				if (enumType.IsEnum == false)
					throw new ArgumentException("Type must be an Enum.");

				_enumType = value;
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Enum.GetValues needs the non-nullable type, so a nullable EnumType lists its
			// underlying enum.
			var enumValues = Enum.GetValues(Nullable.GetUnderlyingType(EnumType) ?? EnumType).Cast<object>();

			return (from enumValue in enumValues
					select new EnumerationMember
					{
						Value = enumValue,
						Description = GetDescription(enumValue),
					}).ToArray();
		}

		private string GetDescription(object enumValue)
		{
			// Reads the attribute from the enum field named after the value.
			var descriptionAttribute = enumValue.GetType()
				.GetField(enumValue.ToString())
				.GetCustomAttributes(typeof(DescriptionAttribute), false)
				.FirstOrDefault() as DescriptionAttribute;


			return descriptionAttribute != null
				? descriptionAttribute.Description
				: enumValue.ToString();
		}

		/// <summary>
		/// Element type of the array ProvideValue returns: Description is the display text, Value
		/// the boxed enum value.
		/// </summary>
		public class EnumerationMember
		{
			public string Description { get; set; }
			public object Value { get; set; }
		}
	}
}
