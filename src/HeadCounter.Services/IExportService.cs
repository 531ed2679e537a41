/*
 * Contract for exporting data as HTML or Lua, signalling Exported afterwards.
 */
using System;

namespace ZentaRen.HeadCounter.Services
{
    public interface IExportService
    {
        void Export(ExportType exportType);

        event Action Exported;
    }

    public enum ExportType
    {
        Html, Lua
    }
}
