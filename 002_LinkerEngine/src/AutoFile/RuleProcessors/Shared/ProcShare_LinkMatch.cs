/*
 * Holds one processor's link-matching settings and answers three tests: whether an online state is
 * accepted, whether a link element kind overlaps the configured flags, and whether a text matches
 * the configured comparison. The constructor copies every setting out of the rule's
 * RuleShare_LinkMatch, so the matcher keeps the values it had when the processor was built. For
 * Contain, the compare value is rewritten once into a wildcard pattern, so Contain and
 * MatchWildCard share the same test.
 */
using System;
using System.Collections.Generic;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.AutoFile.Rules.Shared;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Extensions;
using Linker.Engine.Navigation;
using Linker.Engine.AutoFile.Constants;
using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Storage.Contract.Constant;
// ReSharper disable UnusedMember.Global

namespace Linker.Engine.AutoFile.RuleProcessors.Shared
{
    public class ProcShare_LinkMatch
    {
        private readonly Processor_Base _processorBase;
        /// <summary>
        /// Null means no state filter at all, while a non-null but empty set accepts no state.
        /// </summary>
        private readonly HashSet<OnlineState> _setStates;
        private readonly LinkElement _elementAppliesTo;
        private readonly String _strValueCompare;
        private readonly ElementComparision _comparisonValue;
        private readonly Boolean _bInvertComparison;

        public ProcShare_LinkMatch(Processor_Base processorBase, RuleShare_LinkMatch linkMatch)
        {
            _processorBase = processorBase;
            _setStates = linkMatch.StatesMatch == null ? null : new HashSet<OnlineState>(linkMatch.StatesMatch);
            _elementAppliesTo = linkMatch.AppliesTo;
            _strValueCompare = linkMatch.ValueCompare;
            _comparisonValue = linkMatch.ValueComparison;
            _bInvertComparison = linkMatch.InvertComparison;

            switch (_comparisonValue)
            {
                case ElementComparision.Contain:
                    // ValueCompare must not be null here, since Length is read. Example: "foo
                    // bar" becomes "foo*bar", the trim leaves it, and wrapping gives "*foo*bar*";
                    // " x " becomes "*x*", is trimmed to "x" and ends as "*x*".
                    if (_strValueCompare.Length > 0)
                    {
                        _strValueCompare = Regex.Replace(_strValueCompare, @"\s+", "*").Trim(new[] {'*'});
                        _strValueCompare = "*" + _strValueCompare + "*";
                    }
                    break;
            }
        }

        public LinkElement ElementAppliesTo => _elementAppliesTo;


        public Boolean IsStateMatch(OnlineState? onlineState)
        {
            if (_setStates == null)
                return true;
            // With a state filter in place, a link whose state is unknown is rejected.
            if (!onlineState.HasValue)
                return false;
            return _setStates.Contains(onlineState.Value);
        }

        public Boolean IsElementMatch(LinkElement elementLinkText)
        {
            // Flags test that is true when the two values share at least one set bit.
            return (elementLinkText & _elementAppliesTo) != 0;
        }

        public Boolean IsTextMatch(String strLinkText, LinkElement elementLinkText)
        {
            // Null text and a non-matching element kind both return false before inversion, so
            // InvertComparison never turns them into a match.
            if (strLinkText == null)
                return false;

            if((elementLinkText & _elementAppliesTo) == 0)
                return false;

            Boolean bCompareResult = false;

            // The text is empty here, so it matches only when the compare value is null or empty;
            // for Contain that holds only when the configured value was empty.
            if (String.IsNullOrEmpty(strLinkText))
            {
                switch (_comparisonValue)
                {
                    case ElementComparision.Equal:
                    case ElementComparision.StartWith:
                    case ElementComparision.EndWith:
                    case ElementComparision.Contain:
                    case ElementComparision.MatchWildCard:
                        bCompareResult = String.IsNullOrEmpty(_strValueCompare);
                        break;
                }
            }
            else
            {
                switch (_comparisonValue)
                {
                    // All comparisons ignore case, and a comparison kind that is not listed leaves
                    // the result false, which inversion then turns into true.
                    case ElementComparision.Equal:
                        bCompareResult = String.Equals(_strValueCompare, strLinkText, StringComparison.OrdinalIgnoreCase);
                        break;
                    case ElementComparision.StartWith:
                        bCompareResult = strLinkText.StartsWith(_strValueCompare, StringComparison.OrdinalIgnoreCase);
                        break;
                    case ElementComparision.EndWith:
                        bCompareResult = strLinkText.EndsWith(_strValueCompare, StringComparison.OrdinalIgnoreCase);
                        break;
                    case ElementComparision.Contain:
                    case ElementComparision.MatchWildCard:
                        bCompareResult = strLinkText.IsWildcardMatch(_strValueCompare, true);
                        break;
                }
            }
            if (!_bInvertComparison)
                return bCompareResult;
            return !bCompareResult;
        }
    }
}
