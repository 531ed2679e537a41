/*
 * Defines a parameterless callback that produces an XML element.
 */
using System.Xml.Linq;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public delegate XElement ContentGenerator();
}
