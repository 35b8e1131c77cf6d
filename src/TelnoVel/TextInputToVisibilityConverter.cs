using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace TelnoVel
{
  /// <summary>
  /// Shows a placeholder only when the box is empty and unfocused.
  /// </summary>
  public class TextInputToVisibilityConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Always test MultiValueConverter inputs for non-null
      // (to avoid crash bugs for views in the designer)
      if (values[0] is bool && values[1] is bool)
      {
        // values[0] is true when the box is empty, hence the negation.
        bool hasText = !(bool)values[0];
        bool hasFocus = (bool)values[1];

        if (hasFocus || hasText)
        {
          return Visibility.Collapsed;
        }
      }

      // Non-bool inputs, as in the designer, leave the placeholder visible.
      return Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
