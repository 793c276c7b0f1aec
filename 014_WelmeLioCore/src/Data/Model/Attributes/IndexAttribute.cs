using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
    /// <summary>
    /// Puts the property into the named index of its table; properties sharing a name form one index
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        /// <summary>
        /// Names the index
        /// </summary>
        public IndexAttribute(string strName)
        {
            Name = strName;
        }

        /// <summary>
        /// Name of the index within its table
        /// </summary>
        public string Name { get; }
    }
}
