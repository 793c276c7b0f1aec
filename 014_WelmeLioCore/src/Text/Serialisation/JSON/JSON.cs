using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.Text.Serialisation.JSON
{
    /// <summary>
    /// Reads and writes objects as JSON text. Keys are matched without regard to case, keys the
    /// model lacks are skipped, and members marked [XmlIgnore] are left out.
    /// </summary>
    public static class JSON
    {
        #region Fields

        private static readonly JsonSerializerSettings _jssPlain = CreateSettings(false);
        private static readonly JsonSerializerSettings _jssExtended = CreateSettings(true);

        #endregion

        #region Decode

        /// <summary>
        /// Decode an object from JSON text; empty text gives the default value
        /// </summary>
        public static T Decode<T>(string strJSON)
        {
            if (string.IsNullOrEmpty(strJSON))
            {
                return default;
            }

            return JsonConvert.DeserializeObject<T>(strJSON, _jssPlain);
        }

        /// <summary>
        /// Decode an object from a reader of JSON text written by EncodeTo
        /// </summary>
        public static T DecodeFrom<T>(this TextReader reader)
        {
            using JsonTextReader jtrInput = new(reader) { CloseInput = false };

            return JsonSerializer.Create(_jssExtended).Deserialize<T>(jtrInput);
        }

        #endregion

        #region Encode

        /// <summary>
        /// Encode an object as JSON text
        /// </summary>
        public static string Encode<T>(T value)
        {
            return JsonConvert.SerializeObject(value, typeof(T), _jssExtended);
        }

        /// <summary>
        /// Encode an object as JSON text with the given output options
        /// </summary>
        public static string Encode(object value, OutputOptions options)
        {
            return JsonConvert.SerializeObject(value, options.UseExtensions ? _jssExtended : _jssPlain);
        }

        /// <summary>
        /// Encode an object as JSON text into a writer
        /// </summary>
        public static void EncodeTo<T>(T value, TextWriter writer)
        {
            using JsonTextWriter jtwOutput = new(writer) { CloseOutput = false, Formatting = Formatting.Indented };

            JsonSerializer.Create(_jssExtended).Serialize(jtwOutput, value, typeof(T));
        }

        #endregion

        #region Settings

        private static JsonSerializerSettings CreateSettings(bool bUseExtensions)
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = bUseExtensions ? TypeNameHandling.Auto : TypeNameHandling.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                DateParseHandling = DateParseHandling.None,
                ContractResolver = new XmlIgnoreContractResolver()
            };
        }

        /// <summary>
        /// Leaves out the members marked [XmlIgnore]
        /// </summary>
        private class XmlIgnoreContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<XmlIgnoreAttribute>(true) != null)
                {
                    property.Ignored = true;
                }
                return property;
            }
        }

        #endregion
    }
}
