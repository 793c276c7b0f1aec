using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
  /// <summary>
  /// Follows objects joining and leaving a zone's registry into a view model's properties.
  /// </summary>
  public static class ViewModelExtensions
  {
    #region Public Functions
    /// <summary>
    /// When the object is a TValue, the property becomes it.
    /// </summary>
    public static void SetIfType<TThis, TValue>(this TThis model, object objValue, Expression<Func<TThis, TValue>> expProperty)
    {
      if (objValue is TValue tValue)
        Property(expProperty).SetValue(model, tValue);
    }

    /// <summary>
    /// When the object is a TValue and the property holds it, the property is cleared.
    /// </summary>
    public static void ResetIfType<TThis, TValue>(this TThis model, object objValue, Expression<Func<TThis, TValue>> expProperty)
    {
      if (!(objValue is TValue tValue))
        return;

      PropertyInfo property = Property(expProperty);
      if (EqualityComparer<TValue>.Default.Equals((TValue)property.GetValue(model), tValue))
        property.SetValue(model, default(TValue));
    }
    #endregion

    #region Private Functions
    private static PropertyInfo Property<TThis, TValue>(Expression<Func<TThis, TValue>> expProperty)
    {
      if (expProperty.Body is MemberExpression expMember && expMember.Member is PropertyInfo property)
        return property;
      throw new ArgumentException("The expression does not name a property.", nameof(expProperty));
    }
    #endregion
  }
}
