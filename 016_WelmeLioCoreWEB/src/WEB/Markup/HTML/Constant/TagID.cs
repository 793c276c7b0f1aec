namespace WelmeLio.Core.WEB.Markup.HTML.Constant
{
    /// <summary>
    /// The tags the processors tell apart; every other tag is Undefined and known by its name
    /// </summary>
    public enum TagID
    {
        Undefined = 0,
        TagA,
        TagDL,
        TagDT,
        TagDD,
        TagH3,
        HTML,
        HEAD,
        BODY,
        META,
        LINK,
        TITLE,
        BASE
    }
}
