namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// The names under which the meta processors store their figures on an element
    /// </summary>
    public static class MetaContentKeys
    {
        /// <summary>
        /// Tags inside the element
        /// </summary>
        public const string Tags = "tags";

        /// <summary>
        /// Paragraph tags directly inside the element
        /// </summary>
        public const string Paragraphs = "paragraphs";

        /// <summary>
        /// Characters of readable text inside the element
        /// </summary>
        public const string Text = "text";

        /// <summary>
        /// Characters of text inside links inside the element
        /// </summary>
        public const string LinkText = "linktext";

        /// <summary>
        /// Characters of text, outside links, of the paragraphs directly inside the element
        /// </summary>
        public const string ParagraphText = "ptext";
    }
}
