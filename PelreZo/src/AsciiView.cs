/*
 * Holds the display settings for the ASCII column: red text, a yellow highlight and a
 * lemon-chiffon background, with the remaining settings inherited. AsciiViewConverter writes a
 * view as a call to the parameterless constructor. It rebuilds a view from the property grid's
 * values whenever one of them changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using PelreZo.Properties;

namespace PelreZo
{
	[TypeConverter (typeof (AsciiViewConverter))]
	public class AsciiView:EditViewBase
	{
		/// <summary>
		/// The colours are assigned through the setters, replacing the defaults from ViewBase and
		/// EditViewBase.
		/// </summary>
		public AsciiView()
		{
			FontColor = Color.Red;
			HighlightColor = Color.Yellow;
            BackgroundColor = Color.LemonChiffon;
		}
	}

	public class AsciiViewConverter:ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			if (destType == typeof (InstanceDescriptor))
				return true;			
			return base.CanConvertTo (context, destType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof (InstanceDescriptor))
			{
				ConstructorInfo ci = typeof (AsciiView).GetConstructor (new Type[] {});
				return new InstanceDescriptor (ci, null, false); 
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Only the inherited settings are read back, since this view adds none of its own; each
		/// value is unboxed directly and must be present with exactly that type.
		/// </summary>
		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			AsciiView av = new AsciiView();
			av.BackgroundColor = (Color)propertyValues["BackgroundColor"];
			av.FontColor = (Color)propertyValues["FontColor"];
			av.HighlightColor = (Color)propertyValues["HighlightColor"];
			av.PaddingLeft = (int)propertyValues["PaddingLeft"];
			av.PaddingRight = (int)propertyValues["PaddingRight"];
			av.Visible = (bool)propertyValues["Visible"];
			return av;
		}
	}
}
