/*
 * Runs an HTML or Lua export on request and raises `Exported` once that export has finished.
 */
using System;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    public class ExporterService : IExportService
    {
        /// <summary>
        /// A type other than these two runs nothing and raises no event.
        /// </summary>
        public void Export(ExportType exportType)
        {
            if (exportType == ExportType.Html)
                ExportHtml();
            if (exportType == ExportType.Lua)
                ExportLua();
        }

        void ExportLua()
        {
            var export = new LuaExport();
            export.Export();
            OnExported();
        }

        void ExportHtml()
        {
            var export = new HtmlExport();
            export.Export();
            OnExported();
        }

        public event Action Exported;
        
        /// <summary>
        /// The handler is raised only after `Export()` returns, so an export that throws never
        /// signals completion.
        /// </summary>
        void OnExported()
        {
            if (Exported != null)
            {
                Exported();
            }
        }

    }
}
