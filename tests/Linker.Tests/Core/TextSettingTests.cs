/*
 * Checks three text helpers from the core library in separate facts: a typed settings store keyed
 * by slash paths, a header parser that turns a shortcut file's lines into name/value entries, and
 * a word splitter. Each fact builds its own object, feeds it fixed input and compares the output
 * with literal values, so the facts share no state.
 */
using System;
using System.Linq;
using WelmeLio.Core.Settings;
using WelmeLio.Core.Text.Serialisation.Argument;
using WelmeLio.Core.Text.Splitter.Parsed;
using Xunit;

namespace Linker.Tests.Core
{
    public class TextSettingTests
    {
        private enum Period { Always, Daily }

        [Fact]
        public void SettingsKeepTypedValuesUnderTheirPaths()
        {
            Setting setting = new Setting();
            setting.SetValue("LinkCheck/NewPeriod", Period.Daily);
            setting.SetValue("LinkCheck/NewStart", TimeSpan.FromHours(2));
            setting.SetValue("LinkCheck/BackgroundLapse", 15);
            setting.SetValue("Sync/UserName", "ann");

            Assert.Equal(Period.Daily, setting.GetValue("LinkCheck/NewPeriod", Period.Always));
            // The path is read in a different letter case than it was written with, so the lookup
            // must ignore case for this value to come back.
            Assert.Equal(TimeSpan.FromHours(2), setting.GetValue("linkcheck/NewStart", TimeSpan.Zero));
            Assert.Equal(15, setting.GetValue("LinkCheck/BackgroundLapse", 0));
            Assert.Equal("ann", setting.GetValue("Sync/UserName", string.Empty));
            // A key that was never written returns the supplied default, here true.
            Assert.True(setting.GetValue("LinkCheck/NewEnabled", true));
            // The key holds a string but the default is an int, and the default 7 comes back
            // instead of a conversion or an exception.
            Assert.Equal(7, setting.GetValue("Sync/UserName", 7));
        }

        [Fact]
        public void ShortcutFileEntriesAreReadPastTheSection()
        {
            ParameterHeaderParser parser = new ParameterHeaderParser(ParameterHeaderParser.ExitMode.EndOfInput);
            // The section header line gives no entry, and the '=' inside the query string stays in
            // the URL value, so only the first '=' of a line splits name from value.
            var entries = parser.ProcessExpression("[InternetShortcut]\r\nURL=http://example.org/a?b=c\r\nIconIndex=0\r\n").ToList();

            Assert.Equal(new[] { "URL", "IconIndex" }, entries.Select(e => e.Name));
            Assert.Equal("http://example.org/a?b=c", entries[0].Value);
        }

        [Fact]
        public void WordSplitterMarksParagraphBreaksWithNull()
        {
            var chunks = new TextSplitterWord().Split("one two\nthree\r\n\r\nfour").ToList();
            // The single newline after 'two' comes out as a trailing space like an ordinary space,
            // while the two CRLF pairs after 'three' leave 'three' bare and add one null chunk
            // before 'four'.
            Assert.Equal(new[] { "one ", "two ", "three", null, "four" }, chunks);
        }
    }
}
