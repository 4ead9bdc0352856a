/*
 * Maps an integer level to a brush for bindings: null or above 20 gives forest green, 11 to 20
 * gives yellow, and 10 or below gives red.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FennoLin.VMux.Infrastructure.Converter
{
	public class IntLevelToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			if (value == null) return Brushes.ForestGreen;

			// A non-null value that is not a boxed int throws an InvalidCastException here.
			var val = (int)value;

			if (val > 20) return Brushes.ForestGreen;
			if (val <= 20 & val > 10) return Brushes.Yellow;

			return Brushes.Red;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 1;
		}
	}
}
