/*
 * Holds the display settings for the offset column: how many digits each offset gets, the letter
 * case and the number base, along with the colours, padding and visibility inherited from
 * ViewBase. Each setter stores its value and then refreshes the owning control when there is one,
 * so the column repaints at once. AddressViewConverter lets the Windows Forms designer show these
 * settings as an expandable property. It writes an instance as a call to the parameterless
 * constructor and builds a fresh view from the edited property values.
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
	/// <summary>
	/// Options for the display of the offsets.
	/// </summary>
	[TypeConverter (typeof (EnumConverter))]
	public enum NumberFormatOptions
	{
		/// <summary>
		/// Values start at 1, so an uninitialised NumberFormatOptions (0) matches neither member.
		/// </summary>
		DECIMAL = 1,
		HEXADECIMAL = 2,
	}

	[TypeConverter (typeof (AddressViewConverter))]
	public class AddressView:ViewBase
	{
		/// <summary>
		/// The cast selects the Control overload; with a null parent every setter skips the
		/// refresh.
		/// </summary>
		public AddressView():this((Control)null)
		{
		}

		private int addressBytes_ = 8;
		private CaseOptions case_ = CaseOptions.UPPER_CASE;
		private NumberFormatOptions numberFormat_ = NumberFormatOptions.HEXADECIMAL;

		public AddressView(Control parent):base(parent)
		{
			FontColor = Color.Black;
			BackgroundColor = Color.Gainsboro;
		}

		/// <summary>
		/// Number of digits shown for each offset; 8 by default.
		/// </summary>
		[DefaultValue (8)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Category ("RALBETIAHexEdit")]
		[Description ("Number of digits used to display offsets in the AddressView.")]
		public int AddressBytes
		{
			get { return addressBytes_; }
			set
			{		
				// Negative counts are clamped, e.g. -3 is stored as 0; positive values are kept as
				// given.
				addressBytes_ = (value<0?0:value);
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		/// <summary>
		/// The default is given as type plus text so the designer parses "UPPER_CASE" through the
		/// enum converter; a value equal to it is not written out.
		/// </summary>
		[DefaultValue (typeof(CaseOptions), "UPPER_CASE")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Category ("RALBETIAHexEdit")]
		public CaseOptions Case
		{
			get { return case_; }
			set
			{
				case_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DefaultValue (typeof(NumberFormatOptions), "HEXADECIMAL")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]

		public NumberFormatOptions NumberFormat
		{
			get { return numberFormat_; }
			set
			{
				numberFormat_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}
	}

	public class AddressViewConverter : ExpandableObjectConverter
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
				// An empty type array selects the parameterless constructor; passing false marks
				// the descriptor incomplete, so the serializer also writes the visible properties
				// after construction.
				ConstructorInfo ci = typeof (AddressView).GetConstructor (new Type[] {});
				return new InstanceDescriptor (ci, null, false); 
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		/// <summary>
		/// Returning true makes the property grid rebuild the whole view through CreateInstance
		/// whenever one sub-property changes.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Each entry is unboxed with a direct cast, so every listed property must be present with
		/// exactly that type; the new view has no parent, so its setters refresh nothing.
		/// </summary>
		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			AddressView av = new AddressView();
			av.AddressBytes = (int)propertyValues["AddressBytes"];
			av.BackgroundColor = (Color)propertyValues["BackgroundColor"];
			av.Case = (CaseOptions)propertyValues["Case"];
			av.FontColor = (Color)propertyValues["FontColor"];
			av.NumberFormat = (NumberFormatOptions)propertyValues["NumberFormat"];
			av.PaddingLeft = (int)propertyValues["PaddingLeft"];
			av.PaddingRight = (int)propertyValues["PaddingRight"];
			av.Visible = (bool)propertyValues["Visible"];
			return av;
		}
	}
}
