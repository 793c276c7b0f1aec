using System;
using System.IO;

namespace WelmeLio.Core.IO.SyncStore.Helper
{
    public static class BinaryStorageHelper
    {
        /// <summary>
        /// Get - DateTime - This stores the point in time (not a timezone)
        /// </summary>
        public static DateTime ReadDateTime(this BinaryReader reader)
        {
            // Only ticks are stored, so the DateTimeKind is lost and every read value comes back
            // as Unspecified.
            return new DateTime(reader.ReadInt64());
        }

        /// <summary>
        /// Put - DateTime - This stores the point in time (not a timezone)
        /// </summary>
        public static void Write(this BinaryWriter writer, DateTime value)
        {
            writer.Write(value.Ticks);
        }

        /// <summary>
        /// Get - DateTime? Nullable - This stores the point in time, not timezone
        /// </summary>
        public static DateTime? ReadNullableDateTime(this BinaryReader reader)
        {
            // Nullable values are a boolean flag followed by the value only when the flag is true;
            // the reader must follow the same order.
            bool hasValue = reader.ReadBoolean();
            if (hasValue == false)
            {
                return null;
            }

            DateTime value = reader.ReadDateTime();
            return value;
        }

        /// <summary>
        /// Put - DateTime? Nullable - This stores the point in time (not a timezone)
        /// </summary>
        public static void Write(this BinaryWriter writer, DateTime? value)
        {
            bool hasValue = value != null;
            writer.Write(hasValue);

            if (hasValue == true)
            {
                writer.Write(value.Value);
            }
        }

        /// <summary>
        /// Get - DateTimeOffset - This has the date-time and offset from time zone
        /// TimeZone, although available to this data structure, is not stored due to as it is somewhat complex scructure and is not relevant to measure a point in time.
        /// </summary>
        public static DateTimeOffset ReadDateTimeOffset(this BinaryReader reader)
        {
            long ticks = reader.ReadInt64();
            // The offset is stored as whole minutes in 16 bits, which covers every valid offset of
            // at most fourteen hours.
            Int16 offsetMinutes = reader.ReadInt16();

            // Ticks here are the local clock time of the offset, so 10:00 at +02:00 reads back as
            // the same instant and the same offset.
            var value = new DateTimeOffset(ticks, TimeSpan.FromMinutes(offsetMinutes));
            return value;
        }

        /// <summary>
        /// Put - DateTimeOffset - This has the date-time and offset from time zone
        /// TimeZone, although available to this data structure, is not stored due to as it is somewhat complex scructure and is not relevant to measure a point in time.
        /// </summary>
        public static void Write(this BinaryWriter writer, DateTimeOffset value)
        {
            writer.Write(value.Ticks);
            // Seconds within the offset are truncated by the cast; valid DateTimeOffset offsets
            // are whole minutes, so nothing is lost.
            writer.Write((Int16)value.Offset.TotalMinutes);
        }

        /// <summary>
        /// Get - DateTimeOffset? Nullable - This has the date-time and offset from time zone
        /// TimeZone, although available to this data structure, is not stored due to as it is somewhat complex scructure and is not relevant to measure a point in time.
        /// </summary>
        public static DateTimeOffset? ReadNullableDateTimeOffset(this BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (hasValue == false)
            {
                return null;
            }

            DateTimeOffset value = reader.ReadDateTimeOffset();
            return value;
        }

        /// <summary>
        /// Put - DateTimeOffset? Nullable - This has the date-time and offset from time zone
        /// TimeZone, although available to this data structure, is not stored due to as it is somewhat complex scructure and is not relevant to measure a point in time.
        /// </summary>
        public static void Write(this BinaryWriter writer, DateTimeOffset? value)
        {
            bool hasValue = value != null;
            writer.Write(hasValue);

            if (hasValue == true)
            {
                // Same layout as the non-nullable DateTimeOffset write, ticks then Int16 minutes,
                // so both readers agree after the flag.
                writer.Write(value.Value.Ticks);
                writer.Write((Int16)value.Value.Offset.TotalMinutes);
            }
        }

        /// <summary>
        /// Put - Guid
        /// </summary>
        public static void Write(this BinaryWriter writer, Guid value)
        {
            // A Guid is always written as its 16 raw bytes with no length prefix.
            var bytes = value.ToByteArray();
            writer.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Get - Guid
        /// </summary>
        public static Guid ReadGuid(this BinaryReader reader)
        {
            Guid guidEmpty = Guid.Empty;
            // Used only to obtain a 16 byte array to fill.
            var bytes = guidEmpty.ToByteArray();
            // The count read is not checked, so a stream that ends early leaves the remaining
            // bytes zero.
            reader.Read(bytes, 0, bytes.Length);
            return new Guid(bytes);
        }

        /// <summary>
        /// Get - int? Nullable
        /// </summary>
        public static int? ReadNullableInt(this BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (hasValue == false)
            {
                return null;
            }

            int value = reader.ReadInt32();
            return value;
        }

        /// <summary>
        /// Put - int? Nullable
        /// </summary>
        public static void Write(this BinaryWriter writer, int? value)
        {
            bool hasValue = value != null;
            writer.Write(hasValue);

            if (hasValue == true)
            {
                writer.Write(value.Value);
            }
        }

        /// <summary>
        /// Get - long? Nullable
        /// </summary>
        public static long? ReadNullableLong(this BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (hasValue == false)
            {
                return null;
            }

            long value = reader.ReadInt64();
            return value;
        }

        /// <summary>
        /// Write - long
        /// </summary>
        public static void Write(this BinaryWriter writer, long? value)
        {
            bool hasValue = value != null;
            writer.Write(hasValue);

            if (hasValue == true)
            {
                writer.Write(value.Value);
            }
        }

        /// <summary>
        /// Write - string null is stored as an empty
        /// </summary>
        public static void WriteEmpty(this BinaryWriter writer, string value)
        {
            // Null and empty both write an empty string, so the two cannot be told apart when read
            // back.
            if (string.IsNullOrEmpty(value))
            {
                writer.Write(string.Empty);
            }
            else
            {
                writer.Write(value);
            }
        }

        /// <summary>
        /// ReadEmpty - string empty is returned as nulls
        /// </summary>
        public static string ReadStringEmpty(this BinaryReader reader)
        {
            // Every empty string read comes back as null, matching how WriteEmpty stores null.
            string result = reader.ReadString();
            if (string.IsNullOrEmpty(result) == false)
            {
                return result;
            }

            // Standard treatment is to deserialise null instead of empty string
            return null;
        }
    }
}
