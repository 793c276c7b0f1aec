/*
 * Lists the characters that NameHelper.IsAllowed removes from every cleaned name and folder path.
 */
namespace Linker.Storage.Contract.Constant
{
    public class CharacterClass
    {
        public static readonly char[] PathCharacters = new char[]
        {
            '|',
            '#',
            '{',
            '}',
            '[',
            ']'
        };
    }
}
