/*
 * Turns a bound double into a Thickness that has just one side set, chosen by the text before the
 * first '|' in the converter parameter, with every other side zero.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Diagnostics;

namespace sldPartReviewerDisplay
{
	public class BorderThicknessConverter : System.Windows.Data.IValueConverter
	{
		public Object Convert(
			Object value,
			Type targetType,
			Object parameter,
			CultureInfo culture)
		{
			Thickness aThickness = new Thickness(0.0, 0.0, 0.0, 0.0);

			try
			{
				// A value that is not a boxed double makes this cast throw, and the empty catch
				// then returns an all-zero Thickness. A null parameter or an unknown side name
				// also gives all zeros. For example, 3.0 with "Top|x" gives Thickness(0, 3, 0, 0).
				double nValue = (double)value;
				string sParam = parameter as string;
				if (!string.IsNullOrEmpty(sParam))
				{
					string[] params_array = sParam.Split(new[] { '|' });
					string sParam_0 = params_array[0];
					switch (sParam_0)
					{
						case "Left":
							aThickness.Left = nValue;
							break;
						case "Right":
							aThickness.Right = nValue;
							break;
						case "Top":
							aThickness.Top = nValue;
							break;
						case "Bottom":
							aThickness.Bottom = nValue;
							break;
					}
				}
			}
			catch { }

			return aThickness;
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
