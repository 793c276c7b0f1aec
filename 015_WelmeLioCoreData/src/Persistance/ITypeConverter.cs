using System;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// Maps CLR property types to column types of one database
    /// </summary>
    public interface ITypeConverter
    {
        /// <summary>
        /// The column type for a property type (nullable wrappers removed), with its length limit
        /// </summary>
        string ToSqlType(Type clrType, int? intMaxLength);
    }
}
