/*
 * Converts a bound value into a button bar height that is two more than the number parsed from its
 * text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;

namespace sldPartReviewerDisplay
{
	public class ButtonBarHeightConverter : System.Windows.Data.IValueConverter
	{
		public Object Convert(
			Object value,
			Type targetType,
			Object parameter,
			CultureInfo culture)
		{
			double nHeight = 22;

			try
			{
				// A null or non-numeric value throws here and the height stays at 22. For example,
				// 20 gives 22.
				nHeight = 2 + double.Parse(value.ToString());
			}
			catch { }

			return nHeight;
		}

		public Object ConvertBack(
			Object value,
			Type targetType,
			Object parameter,
			CultureInfo culture)
		{
			Debugger.Break();
			/* Not implemented */
			return value;
		}
	}
}
