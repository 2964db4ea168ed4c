/*
 * Holds the display settings for the hex column: bytes per column, spacing between columns, the
 * letter case of the digits and a second text colour for odd columns. The highlight colour comes
 * from EditViewBase, and the base colours and padding from ViewBase. Every setter stores its value
 * and then refreshes the owning control when one is set. HexViewConverter works like the other
 * view converters. It writes a view as a call to the parameterless constructor and rebuilds one
 * from the designer's property values.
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
	/// Options for the display-format of the numbers.
	/// </summary>
	[TypeConverter (typeof (EnumConverter))]
	public enum CaseOptions
	{
		/// <summary>
		/// Values start at 1, so an uninitialised CaseOptions (0) matches neither member.
		/// </summary>
		UPPER_CASE = 1,
		LOWER_CASE = 2,
	}

	[TypeConverter (typeof (HexViewConverter))]
	public class HexView:EditViewBase
	{
		/// <summary>
		/// A null parent means the setters run without refreshing any control.
		/// </summary>
		public HexView():this((Control)null)
		{			
		}

		private int bytesPerColumn_ = 2;
		private int columnSpacing_ = 8;
		private CaseOptions case_ = CaseOptions.UPPER_CASE;
		private Color fontColor2_ = Color.Navy;

		/// <summary>
		/// The colours are assigned through the setters, so with a parent present each of the four
		/// assignments triggers a separate Refresh.
		/// </summary>
		public HexView(Control parent):base(parent)
		{
			FontColor = Color.Firebrick;
			FontColor2 = Color.Navy;
			HighlightColor = Color.Yellow;
			BackgroundColor = Color.White;
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[DefaultValue (2)]
		[Category ("RALBETIAHexEdit")]
		[Description ("Number of bytes per column in the HexView.")]
		public int BytesPerColumn
		{
			get { return bytesPerColumn_; }
			set
			{
				// Zero and negative values both end up as 0, e.g. -1 becomes 0 and 5 stays 5.
				bytesPerColumn_ = (value<=0?0:value);
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[DefaultValue (8)]
		[Category ("RALBETIAHexEdit")]
		[Description ("Space between two columns in the HexView.")]
		public int ColumnSpacing
		{
			get { return columnSpacing_; }
			set
			{
				// Negative spacing is stored as 0; zero is kept.
				columnSpacing_ = (value<0?0:value);
				if (parent_ != null)
					parent_.Refresh();
			}
		}

		[Category ("RALBETIAHexEdit")]
		[DefaultValue (typeof(CaseOptions), "UPPER_CASE")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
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

		/// <summary>
		/// Odd columns use this colour and the inherited FontColor is used for the others, which
		/// lets adjacent columns alternate.
		/// </summary>
		[DefaultValue (typeof(Color), "Navy")]
		[Category ("RALBETIAHexEdit")]
		[Description ("Color used in the HexView for text in odd columns.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		public Color FontColor2
		{
			get { return fontColor2_; }
			set
			{
				fontColor2_ = value;
				if (parent_ != null)
					parent_.Refresh();
			}
		}
	}

	public class HexViewConverter:ExpandableObjectConverter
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
				// An empty type array selects the parameterless constructor; false marks the
				// descriptor incomplete, so the properties are written after construction.
				ConstructorInfo ci = typeof (HexView).GetConstructor (new Type[] {});
				return new InstanceDescriptor (ci, null, false); 
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Each MessageBox.Show blocks until the box is closed, so every rebuild from the grid
		/// shows three modal boxes. Every value is unboxed with a direct cast and must be present
		/// with exactly that type.
		/// </summary>
		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			MessageBox.Show("0");
			HexView hv = new HexView();
			hv.BackgroundColor = (Color)propertyValues["BackgroundColor"];
			MessageBox.Show("A");
			hv.BytesPerColumn = (int)propertyValues["BytesPerColumn"];
			MessageBox.Show("B");
			hv.Case = (CaseOptions)propertyValues["Case"];
			hv.ColumnSpacing = (int)propertyValues["ColumnSpacing"];
			hv.FontColor = (Color)propertyValues["FontColor"];
			hv.FontColor2 = (Color)propertyValues["FontColor2"];
			hv.HighlightColor = (Color)propertyValues["HighlightColor"];
			hv.PaddingLeft = (int)propertyValues["PaddingLeft"];
			hv.PaddingRight = (int)propertyValues["PaddingRight"];
			hv.Visible = (bool)propertyValues["Visible"];
			return hv;
		}

	}
}
