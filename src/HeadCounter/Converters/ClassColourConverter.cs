/*
 * Three one-way WPF value converters for data binding: a character class to its colour string, a
 * socket type to a colour name, and a bool to one of two configurable Visibility values. Each
 * ConvertBack returns null, so none of them can push a value back to the source.
 */
using System;
using System.Windows.Data;
using ZentaRen.HeadCounter.Data.Common;
using System.Globalization;

namespace ZentaRen.HeadCounter.Converters
{
    [ValueConversion(typeof(CharacterClass), typeof(string))]
    public class ClassColourConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a CharacterClass; the colour text comes
            // entirely from Warcraft.ClassColourString.
            return Warcraft.ClassColourString((CharacterClass)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    [ValueConversion(typeof(CharacterClass), typeof(string))]
    public class SocketColourConverter : IValueConverter
    {
        #region IValueConverter Members


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var socketType = (Data.Models.SocketType)value;

            // Blue, Red and Yellow map to colour names of the same spelling.
            if (socketType == Data.Models.SocketType.Blue) return "Blue";
            if (socketType == Data.Models.SocketType.Red) return "Red";
            if (socketType == Data.Models.SocketType.Yellow) return "Yellow";
            if (socketType == Data.Models.SocketType.Meta) return "Silver";

            // Any other socket type, including one added to the enum later, falls back to Gray.
            return "Gray";

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }

    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    public class BoolToVisibility : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The backing fields start at the enum default, Visible, so a property left unset maps its
        /// bool to Visible.
        /// </summary>
        private System.Windows.Visibility _false;
        public System.Windows.Visibility False
        {
            get { return _false; }
            set { _false = value; }
        }

        private System.Windows.Visibility _true;
        public System.Windows.Visibility True
        {
            get { return _true; }
            set { _true = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on null or on any value that is not a bool.
            return ((bool)value) ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
