using System;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// Column types by CLR type: integers, booleans and enums as INTEGER, text as VARCHAR(n) or TEXT,
    /// Guid as GUID (stored as text), dates as DATETIME, bytes as BLOB
    /// </summary>
    public class SqlTypeConverter : ITypeConverter
    {
        /// <summary>
        /// The converter used when none is given
        /// </summary>
        public static readonly SqlTypeConverter Default = new SqlTypeConverter();

        /// <summary>
        /// The column type for a property type, with its length limit
        /// </summary>
        public string ToSqlType(Type clrType, int? intMaxLength)
        {
            Type type = Nullable.GetUnderlyingType(clrType) ?? clrType;
            if (type.IsEnum || type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte) ||
                type == typeof(ulong) || type == typeof(uint) || type == typeof(ushort) || type == typeof(sbyte) || type == typeof(bool))
            {
                return "INTEGER";
            }
            if (type == typeof(double) || type == typeof(float))
            {
                return "REAL";
            }
            if (type == typeof(decimal))
            {
                return "NUMERIC";
            }
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
            {
                return "DATETIME";
            }
            if (type == typeof(Guid))
            {
                return "GUID";
            }
            if (type == typeof(byte[]))
            {
                return "BLOB";
            }
            if ((type == typeof(string) || type == typeof(char)) && intMaxLength.HasValue && intMaxLength.Value > 0)
            {
                return "VARCHAR(" + intMaxLength.Value + ")";
            }
            return "TEXT";
        }
    }
}
