/*
 * Builds phpBB BBCode markup for forum posts. Basic mode, read from the shared options on every
 * call, drops colour and size tags and falls back to plain bold or unstyled text.
 */
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Forums
{
    public class phpBBFormatter : IForumFormatter
    {
        private static readonly IOptions Options = ObjectFactory.GetInstance<IOptions>();

        public string Bold(string text)
        {
            return "[b]" + text + "[/b]";
        }

        public string Italic(string text)
        {
            return "[i]" + text + "[/i]";
        }

        public string Colour(string text, string colour)
        {
            // In basic mode the text is returned with no colour markup.
            return (UseBasicMode) ? 
                   text : 
                   string.Format("[color={0}]{1}[/color]", colour, text);
        }

        public string ItemLink(string item, string url)
        {
            return string.Format("[url={0}]{1}[/url]", url, item);
        }

        public bool UseBasicMode
        {
            get { return Options.UseBasicMode; }
        }

        public string Title(string text)
        {
            // A full title is bold text set to size 150. Basic mode keeps only the bold.
            return (UseBasicMode) ? Bold(text) : string.Format("[size=150][b]{0}[/b][/size]", text);
        }

        public string EpicTitle(string text)
        {
            // Wraps the full title in a purple colour tag. In basic mode it is identical to Title.
            return (UseBasicMode) ? Title(text) : string.Format("[color=#8040BF]{0}[/color]", Title(text));
        }

        public string SubTitle(string text)
        {
            return Italic(text);
        }

        public string Heading(string text)
        {
            // The format string adds nothing, so a heading is simply bold text, just like
            // SubHeading.
            return string.Format("{0}", Bold(text));
        }

        public string SubHeading(string text)
        {
            return Bold(text);
        }
    }
}
