/*
 * Runs the built message host as a child dotnet process and talks to it over standard input and
 * output in length-prefixed frames. HOME and XDG_CONFIG_HOME point into a temporary folder, so the
 * host's files land there. The test writes two messages and closes input. It expects the host to
 * answer each one, store one JSON file per message, close its log and exit with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Linker.Tests.MessageHost
{
    public class MessageHostTests
    {
        private static string FindHost()
        {
            // tests/Linker.Tests/bin/<Configuration>/<tfm>/ -> 001_HTMLCleaner/bin/<Configuration>/<tfm>/
            DirectoryInfo tfm = new(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // Five levels up from the framework folder reaches the folder that holds the tests.
            // The host is looked up under the same configuration and framework folder names.
            string root = tfm.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "001_HTMLCleaner", "bin", tfm.Parent.Name, tfm.Name, "Linker.MessageHost.dll");
        }

        private static byte[] Frame(string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            // BitConverter gives the length as four bytes in the machine's byte order, followed by
            // the UTF-8 body.
            return BitConverter.GetBytes(body.Length).Concat(body).ToArray();
        }

        [Fact]
        public void TwoMessagesAreFiledAnsweredAndLoggedThenTheHostEnds()
        {
            string home = Directory.CreateTempSubdirectory("linker-host-").FullName;
            try
            {
                ProcessStartInfo psi = new("dotnet", $"\"{FindHost()}\"")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                };
                psi.Environment["HOME"] = home;
                psi.Environment["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");

                using Process host = Process.Start(psi);
                Stream input = host.StandardInput.BaseStream;
                // Each message is a JSON string literal whose content is itself escaped JSON. The
                // file stored is the unescaped content, as the StartsWith check below shows.
                input.Write(Frame("\"{\\\"source\\\":\\\"chrome\\\",\\\"location\\\":\\\"https://a.example/\\\",\\\"text\\\":\\\"<a href='x'>x</a>\\\"}\""));
                input.Write(Frame("\"second\""));
                // Closing input ends the stream; the test expects the host to exit once its last
                // message is handled.
                input.Close();

                using MemoryStream output = new();
                // Output is copied while the test waits, so the host cannot block on a full pipe
                // before exiting.
                Task copy = host.StandardOutput.BaseStream.CopyToAsync(output);
                bool ended = host.WaitForExit(30000);
                if (!ended)
                {
                    host.Kill();
                }
                Assert.True(ended);
                copy.Wait();
                Assert.Equal(0, host.ExitCode);

                // Both replies are the same frame, so the expected output is that frame twice.
                byte[] reply = Frame("\"SUCESS\"");
                Assert.Equal(reply.Concat(reply).ToArray(), output.ToArray());

                string userData = Path.Combine(home, ".config", "LINKR");
                // The check assumes file names sort in the order the messages arrived.
                string[] texts = Directory.GetFiles(Path.Combine(userData, "Browser Links"), "*.json")
                    .OrderBy(f => f).Select(File.ReadAllText).ToArray();
                Assert.Equal(2, texts.Length);
                // A UTF-8 byte order mark may start the file and is trimmed before comparing.
                Assert.StartsWith("{\"source\":\"chrome\",\"location\":\"https://a.example/\"", texts[0].TrimStart('\uFEFF'));
                Assert.StartsWith("second", texts[1].TrimStart('\uFEFF'));
                Assert.Contains("log closed", File.ReadAllText(Path.Combine(userData, "Linker.MessageHost.log")));
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }
    }
}
