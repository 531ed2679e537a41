/*
 * Maps a bound reference to a Visibility with a null check: Convert returns IsNull for null and
 * HasValue for anything else, both set from markup. ConvertBack always returns null, so the
 * converter only works one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZentaRen.HeadCounter.Converters
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class ReferenceToVisibility : IValueConverter
    {
        /// <summary>
        /// Both properties are Visible unless set, since Visible is the default value of the
        /// Visibility enum.
        /// </summary>
        private Visibility _isNull;
        public Visibility IsNull
        {
            get { return _isNull; }
            set { _isNull = value; }
        }

        private Visibility _hasValue;
        public Visibility HasValue
        {
            get { return _hasValue; }
            set { _hasValue = value; }
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? IsNull : HasValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
