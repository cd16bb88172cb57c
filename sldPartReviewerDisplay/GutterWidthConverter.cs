/*
 * Converts a bound value into a gutter width of ten plus twice the number parsed from its text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;

namespace sldPartReviewerDisplay
{
	public class GutterWidthConverter : System.Windows.Data.IValueConverter
	{
		public Object Convert(
			Object value,
			Type targetType,
			Object parameter,
			CultureInfo culture)
		{
			double nWidth = 50;

			try
			{
				// A null or non-numeric value throws here and the width stays at 50. For example,
				// 5 gives 10 + 2 * 5 = 20.
				nWidth = 10 + 2 * double.Parse(value.ToString());
			}
			catch { }
		
			return nWidth;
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
