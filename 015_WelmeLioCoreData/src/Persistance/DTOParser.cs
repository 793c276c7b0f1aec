/*
 * Builds a Table schema from an entity class by reflection. GetColumnProperties picks and orders
 * the mapped properties. GetTableDefinition turns each of them into a Column whose SQL type comes
 * from the injected type converter, then collects the key columns and groups index attributes by
 * name. ToLiteral and ZeroLiteral render column defaults as SQL literal text: the first from a
 * [DefaultValue] value, the second as a zero value chosen by SQL type name. The static members
 * need no converter; only GetTableDefinition uses the instance's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Reflection;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Schema.Model;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// Reads the table definition of an entity class from its attributes: [Table], [Key], [Required],
    /// [MaxLength], [DataType], [DefaultValue], [NotMapped] and [Index]
    /// </summary>
    public class DTOParser
    {
        #region Fields

        private readonly ITypeConverter _typeConverter;

        #endregion

        #region Constructors

        public DTOParser()
            : this(SqlTypeConverter.Default)
        {
        }

        /// <summary>
        /// Uses the given type mapping
        /// </summary>
        public DTOParser(ITypeConverter typeConverter)
        {
            _typeConverter = typeConverter;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The properties that are columns: public, readable and writable, not [NotMapped]
        /// </summary>
        public static IEnumerable<PropertyInfo> GetColumnProperties(Type type)
        {
            // The index-parameter check skips indexers. Sorting by metadata token gives a
            // repeatable order, since GetProperties itself promises none.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(o => o.CanRead && o.CanWrite && o.GetIndexParameters().Length == 0 &&
                            o.GetCustomAttribute<NotMappedAttribute>() == null)
                .OrderBy(o => o.MetadataToken);
        }

        /// <summary>
        /// The table name: [Table] or the class name
        /// </summary>
        public static string GetTableName(Type type)
        {
            return type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
        }

        /// <summary>
        /// The table definition of entity T; index names are prefixed with the table name so they are
        /// unique in the file
        /// </summary>
        public Table GetTableDefinition<T>()
        {
            Type type = typeof(T);
            Table table = new Table() { Name = GetTableName(type) };
            var dictIndexes = new Dictionary<string, Index>();
            foreach (PropertyInfo property in GetColumnProperties(type))
            {
                bool bKey = property.GetCustomAttribute<KeyAttribute>() != null;
                Type typeValue = Nullable.GetUnderlyingType(property.PropertyType);
                // A key column is never nullable. Any other column is nullable unless it has
                // [Required], and then only for Nullable<T> or reference types: int? and string
                // give nullable, while int gives NOT NULL.
                bool bNullable = !bKey && property.GetCustomAttribute<RequiredAttribute>() == null &&
                    (typeValue != null || !property.PropertyType.IsValueType);
                DataTypeAttribute dataType = property.GetCustomAttribute<DataTypeAttribute>();
                int? intMaxLength = property.GetCustomAttribute<MaxLengthAttribute>()?.Length;
                // Text, Html and MultilineText drop any [MaxLength], so the converter is called
                // with no length for them.
                if (dataType != null && (dataType.DataType == DataType.Text || dataType.DataType == DataType.Html || dataType.DataType == DataType.MultilineText))
                {
                    intMaxLength = null;
                }
                Column column = new Column()
                {
                    Name = property.Name,
                    SqlType = _typeConverter.ToSqlType(property.PropertyType, intMaxLength),
                    IsNullable = bNullable
                };
                DefaultValueAttribute defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                if (defaultValue != null)
                {
                    column.DefaultValue = ToLiteral(defaultValue.Value);
                }
                else if (!bNullable && !bKey)
                {
                    // Non-nullable, non-key columns without [DefaultValue] get a zero value for
                    // their SQL type, so an insert that omits the column still meets NOT NULL.
                    column.DefaultValue = ZeroLiteral(column.SqlType);
                }
                table.Columns.Add(column);
                if (bKey)
                {
                    // Keys are added in property order, so several [Key] properties form one
                    // composite key in that order.
                    table.PrimaryKey.Add(property.Name);
                }
                foreach (IndexAttribute indexAttribute in property.GetCustomAttributes<IndexAttribute>())
                {
                    // Index attributes are grouped by name across properties. For example,
                    // [Index("Name")] on FirstName and on LastName of table Person yields one
                    // index IX_Person_Name over (FirstName, LastName).
                    if (!dictIndexes.TryGetValue(indexAttribute.Name, out Index index))
                    {
                        index = new Index() { Name = "IX_" + table.Name + "_" + indexAttribute.Name, TableName = table.Name };
                        dictIndexes.Add(indexAttribute.Name, index);
                        table.Indexes.Add(index);
                    }
                    index.Columns.Add(property.Name);
                }
            }
            return table;
        }

        private static string ToLiteral(object value)
        {
            if (value == null)
            {
                return "NULL";
            }
            // Enums and bools become integers: true gives "1", and an enum member with value 2
            // gives "2".
            if (value is Enum || value is bool)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            if (value is string || value is char)
            {
                // Single quotes are doubled inside the quoted literal, so it's becomes 'it''s'.
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            // Numbers and other values use the invariant culture, so 1.5 is written as 1.5 and
            // never as 1,5.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string ZeroLiteral(string strSqlType)
        {
            switch (strSqlType)
            {
                case "INTEGER":
                case "REAL":
                case "NUMERIC":
                    return "0";
                case "DATETIME":
                    return "'0001-01-01 00:00:00'";
                case "BLOB":
                    return "X''";
                case "GUID":
                    return "X'00000000000000000000000000000000'";
                default:
                    // Any other SQL type name gets the empty string literal.
                    return "''";
            }
        }

        #endregion
    }
}
