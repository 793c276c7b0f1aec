using HTMLCleaner.Command.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation.JSON;
using System;
using System.IO;
using System.Text;

namespace Linker.MessageHost
{
    /// <summary>
    /// Starting class
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Storing the log file
        /// </summary>
        private static LogFile _lfAppLog;

        /// <summary>
        /// Primary launch method
        /// </summary>
        public static void Main(string[] args)
        {
            try
            {
                RegisterServices();

                // Setup to decode and send JSON streams from browser extensions
                string sData;
                // The loop ends only when Read returns null, which happens when the length prefix
                // is negative; every other message gets exactly one reply.
                while ((sData = Read()) != null)
                {
                    Write(ProcessMessage(sData));
                }
            }
            finally
            {
                // Running in finally means the log file is closed and the services are removed
                // even if reading or writing throws.
                UnRegisterServices();
            }
        }

        /// <summary>
        /// Process a multi-record message
        /// </summary>
        private static string ProcessMessage(string data)
        {
            try
            {
                using StreamWriter swOutput = new(MakeOutputPath(), false, Encoding.UTF8);

                swOutput.WriteLine(data);
                swOutput.WriteLine();

                // This exact string is the success reply; the reader compares against it as
                // written.
                return "SUCESS";
            }
            catch
            {
                // Any failure to create or write the file is reported as this single reply, with
                // no detail.
                return "ERROR";
            }
        }

        /// <summary>
        /// Decode the JSON stream from the browser extension
        /// </summary>
        private static string Read()
        {
            Stream stInput = Console.OpenStandardInput();
            byte[] bytes = new byte[4];

            stInput.Read(bytes, 0, 4);
            // BitConverter reads in host byte order, while Write emits the prefix explicitly
            // little-endian; the two agree on little-endian machines.
            int iLength = BitConverter.ToInt32(bytes, 0);
            if (iLength < 0)
            {
                return null;
            }

            // Grow the message as data actually arrives rather than trusting the prefix up front
            using MemoryStream msMessage = new();
            // The buffer is capped at 81920 bytes, so a prefix of 200000 allocates only 81920 and
            // takes at least three reads.
            byte[] buffer = new byte[Math.Min(iLength, 81920)];

            int iRead = 0;
            while (iRead < iLength)
            {
                int iCount = stInput.Read(buffer, 0, Math.Min(buffer.Length, iLength - iRead));
                // If the stream ends before the prefixed length arrives, only the bytes received
                // so far are decoded.
                if (iCount <= 0)
                {
                    break;
                }
                msMessage.Write(buffer, 0, iCount);
                iRead += iCount;
            }

            // GetBuffer can be longer than the data written, so only the first Length bytes are
            // decoded.
            return JSON.Decode<string>(Encoding.UTF8.GetString(msMessage.GetBuffer(), 0, (int)msMessage.Length));
        }

        /// <summary>
        /// Output the information back out in that same JSON format
        /// </summary>
        private static void Write(string data)
        {
            var json = Encoding.UTF8.GetBytes(JSON.Encode<string>(data));

            var stdout = Console.OpenStandardOutput();

            // The prefix is four bytes, least significant first; a length of 300 is sent as 2C 01
            // 00 00.
            stdout.WriteByte((byte)((json.Length >> 0) & 0xFF));
            stdout.WriteByte((byte)((json.Length >> 8) & 0xFF));
            stdout.WriteByte((byte)((json.Length >> 16) & 0xFF));
            stdout.WriteByte((byte)((json.Length >> 24) & 0xFF));
            stdout.Write(json, 0, json.Length);
            // Without the flush the reply could stay buffered and the reader would wait for it.
            stdout.Flush();
        }

        /// <summary>
        /// Manage the services needed to interact with the rest of the system
        /// </summary>
        private static void RegisterServices()
        {
            // Make this application known
            ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductDataCleanerService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);

            // Configure how logging will be recorded
            _lfAppLog = new(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath);
            AppLog.Output.Sinks.Add(new LogFileSink(MessageType.Optional, AdditionalInfo.Method, _lfAppLog));
        }

        /// <summary>
        /// Remove those services before we leave
        /// </summary>
        private static void UnRegisterServices()
        {
            // The sinks are cleared before the file closes, so no sink is left writing to a closed
            // log.
            AppLog.Output.Sinks.Clear(true);
            if (_lfAppLog != null)
            {
                _lfAppLog.Close();
                _lfAppLog = null;
            }

            // Unregister the shared services offerings
            ZoneApplication.Current.Services.Remove<IAppProductService>();
            ZoneApplication.Current.Services.Remove<IAppFacilitiesService>();
            ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
        }

        /// <summary>
        /// Create the full path to the output file
        /// </summary>
        private static string MakeOutputPath()
        {
            string sPath = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().MakeUserSubDirectory(@"Browser Links");

            // The tick count gives each file a time-ordered name; a second message within the same
            // tick reuses that name.
            return Path.Combine(sPath, $"{DateTime.Now.Ticks.ToString()}.json");
        }
    }
}
