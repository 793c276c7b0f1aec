using System;
using System.Data;
using Dapper;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// Stores Guids as 36-character text, as the provider binds them (also inside expanded IN
    /// lists), and reads text or blobs back
    /// </summary>
    public class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.Value = value;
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
