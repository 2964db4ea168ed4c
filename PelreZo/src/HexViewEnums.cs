/*
 * Declares two two-value choices: letter case (upper or lower) and number base (decimal or
 * hexadecimal).
 */
using System;

namespace PelreZo
{
	public enum CaseOption
	{
		Uppercase,
		Lowercase
	}

	public enum NumberFormatOption
	{
		Decimal,
		Hexadecimal
	}
}
