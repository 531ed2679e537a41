/*
 * Formatting contract for forum markup: each method wraps text in a style, colour, heading level
 * or item link, and UseBasicMode is a flag implementations expose.
 */
namespace ZentaRen.HeadCounter.Services.Forums
{
    public interface IForumFormatter
    {
        string Bold(string text);
        string Italic(string text);
        string Colour(string text, string colour);
        string Title(string text);
        string EpicTitle(string text);
        string SubTitle(string text);
        string Heading(string text);
        string SubHeading(string text);
        string ItemLink(string item, string url);
        bool UseBasicMode { get; }
    }
}
