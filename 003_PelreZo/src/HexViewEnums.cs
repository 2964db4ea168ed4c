using System;

namespace PelreZo
{
	/// <summary>
	/// Letter case used when the viewer renders hexadecimal digits.
	/// </summary>
	public enum CaseOption
	{
		Upper,
		Lower
	}

	public enum NumberFormatOption
	{
		Decimal,
		Hexadecimal
	}
}
