namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Parse results kept per owner and expression text (see <see cref="ParserCache"/>).
    /// </summary>
    internal interface IParserCache
    {
        bool TryGetValue(object owner, string expression, out ParseResult parseResult);

        void Add(object owner, string expression, ParseResult parseResult);

        void Clear(object owner);
    }
}
