using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace PelreZo
{
	/// <summary>
	/// Class wich holds all properties of the AddressView in the HexEdit 
	/// and manages the raiseing of events if one of these properties is changed.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AddressView: ViewBase
	{
		/// <summary>
		/// Number of digits shown for each offset; zero is accepted, negatives throw.
		/// </summary>
		int addressBytes_ = 8;
		CaseOption case_;
		NumberFormatOption numberFormat_ = NumberFormatOption.Hexadecimal;

		/// <summary>
		/// Initialiazes a new instance of the AddressView
		/// </summary>
		public AddressView()
		{
			FontColor = Color.Black;
			BackgroundColor = Color.Gainsboro;
		}

		/// <summary>
		/// Sets the number of digits used to display AddressView.
		/// Raises on change the AddressBytesChanged event.
		/// Gets/Sets the number of digits used to display AddressView.
		/// </summary>
		[DefaultValue(8), Description("Number of digits used to display offsets in the AddressView."),
	    Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int AddressBytes
		{
			get { return addressBytes_; }
			set 
			{
				// Invalid values throw before the field changes, so no event is raised.
				if (value < 0)
					throw new ArgumentException("Value of AddressBytes must be >= 0");
				addressBytes_ = value;
				// The event is raised on every assignment, even when the value is the same.
				if (addressBytesChanged_ != null)
					addressBytesChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the text case of the AddressView.
		/// Raises on change the CaseChanged event.
		/// Gets/Sets the text case of the AddressView.
		/// </summary>
		[Category("NetHex")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CaseOption Case
		{
			get { return case_; }
			set
			{
				case_ = value;
				if (caseChanged_ != null)
					caseChanged_(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the number base for addresses and raises NumberFormatChanged on every assignment.
		/// </summary>
		[Category("NetHex"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public NumberFormatOption NumberFormat
		{
			get { return numberFormat_; }
			set
			{
				numberFormat_ = value;
				if (numberFormatChanged_ != null)
					numberFormatChanged_(this, new EventArgs());
			}
		}
		
		event EventHandler<EventArgs> addressBytesChanged_;
		public event EventHandler<EventArgs> AddressBytesChanged
		{
			add { addressBytesChanged_ += value; }
			remove { addressBytesChanged_ -= value; }
		}
		
		event EventHandler<EventArgs> caseChanged_;
		public event EventHandler<EventArgs> CaseChanged
		{
			add { caseChanged_ += value; }
			remove { caseChanged_ -= value; }
		}
		
		event EventHandler<EventArgs> numberFormatChanged_;
		public event EventHandler<EventArgs> NumberFormatChanged
		{
			add { numberFormatChanged_ += value; }
			remove { numberFormatChanged_ -= value; }
		}

	}
}
