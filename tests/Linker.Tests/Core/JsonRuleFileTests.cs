using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON;
using Xunit;

namespace Linker.Tests.Core
{
    public class JsonRuleFileTests
    {
        public abstract class RuleBase
        {
            public string Name { get; set; }
            [XmlIgnore] public string TypeName => GetType().Name;
        }
        public class RuleTag : RuleBase
        {
            public List<string> TagsFile { get; } = new List<string>();
        }
        public class RuleDelete : RuleBase { }
        public class RuleSet
        {
            public List<RuleBase> Rules { get; } = new List<RuleBase>();
        }

        [Fact]
        public void RuleSetsKeepRuleKindsAndFillGetOnlyCollections()
        {
            RuleSet set = new RuleSet();
            RuleTag tag = new RuleTag { Name = "tag news" };
            tag.TagsFile.Add("news");
            set.Rules.Add(tag);
            set.Rules.Add(new RuleDelete { Name = "drop" });

            StringWriter writer = new StringWriter();
            JSON.EncodeTo(set, writer);
            Assert.DoesNotContain("TypeName", writer.ToString());

            RuleSet back = new StringReader(writer.ToString()).DecodeFrom<RuleSet>();

            Assert.Equal("news", Assert.Single(Assert.IsType<RuleTag>(back.Rules[0]).TagsFile));
            Assert.Equal("drop", Assert.IsType<RuleDelete>(back.Rules[1]).Name);
        }
    }
}
