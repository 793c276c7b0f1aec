using System;
using System.Data;
using Dapper;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// Stores Guids as their text form ("D" format) and reads text or 16-byte blobs back
    /// </summary>
    public class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.DbType = DbType.String;
            parameter.Value = value.ToString("D");
        }

        public override Guid Parse(object value)
        {
            if (value is string strValue)
            {
                return Guid.Parse(strValue);
            }
            if (value is byte[] abValue)
            {
                return new Guid(abValue);
            }
            return (Guid)value;
        }
    }
}
