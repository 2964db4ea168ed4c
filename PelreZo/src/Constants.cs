using System;

namespace PelreZo
{
	/// <summary>
	/// Messages for the exceptions the control and its model throw, and the strings OnPaint
	/// measures to get the width of one character.
	/// </summary>
	internal static class Constants
	{
		internal const string MustBeNonNegative = "{0} must not be negative.";
		internal const string TooLarge = "{0} is too large.";
		internal const string ParameterCantBeNull = "{0} can't be null.";
		internal const string InvalidRange = "The range runs past the end of the data.";
		internal const string WrongParameter = "Parameter {0} must be of type {1}.";
		internal const string InvalidOffset = "The offset lies outside the data.";
		internal const string Zero = "0";
		internal const string ZeroZero = "00";
	}
}
