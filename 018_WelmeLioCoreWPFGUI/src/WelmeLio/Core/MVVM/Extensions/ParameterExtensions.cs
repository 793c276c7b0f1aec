using System;
using System.ComponentModel;
using System.Globalization;

namespace WelmeLio.Core.MVVM.Extensions
{
  /// <summary>
  /// Reads command parameters.
  /// </summary>
  public static class ParameterExtensions
  {
    #region Public Functions
    /// <summary>
    /// The parameter as a T: itself when it is one, converted from its text (XAML parameters are
    /// text) when it converts, else tDefault.
    /// </summary>
    public static T GetParameter<T>(this object objParam, T tDefault)
    {
      if (objParam is T tParam)
        return tParam;
      if (objParam == null)
        return tDefault;

      try
      {
        Type typeValue = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        string strParam = Convert.ToString(objParam, CultureInfo.InvariantCulture);
        if (typeValue == typeof(string))
          return (T)(object)strParam;
        if (typeValue.IsEnum)
          return (T)Enum.Parse(typeValue, strParam, true);

        TypeConverter converter = TypeDescriptor.GetConverter(typeValue);
        if (converter.CanConvertFrom(typeof(string)))
          return (T)converter.ConvertFromInvariantString(strParam);
      }
      catch (Exception)
      {
        // A parameter that does not convert gives the default.
      }
      return tDefault;
    }
    #endregion
  }
}
