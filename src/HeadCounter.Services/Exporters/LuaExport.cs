/*
 * Writes a Lua table named hcr into hcrData.lua in the add-on folder set in the user options. Each
 * active raider gets one entry, keyed by main name. An entry holds the raider's class,
 * short-period loot count, rate and relative priority, and both attendance figures.
 */
using System.IO;
using System.Linq;
using ZentaRen.HeadCounter.Data.Common;
using ZentaRen.HeadCounter.Data.Interfaces;
using StructureMap;

namespace ZentaRen.HeadCounter.Services.Exporters
{
    class LuaExport
    {
        private static readonly IUserOptions UserOptions = ObjectFactory.GetInstance<IUserOptions>();
        private static readonly IGuild Guild            = ObjectFactory.GetInstance<IGuild>();

        public void Export()
        {
            var addOnFolder = UserOptions.HeadCounterPath;
            // Throws before anything is written if the add-on folder is missing, so no partial
            // file is created.
            if (!Directory.Exists(addOnFolder))
                throw new FileNotFoundException("Cannot find HeadCounter Add On path at "+addOnFolder);

            var raiders = Guild.ActiveRaidersByMain.Select(r => r);
            using (StreamWriter writer = new StreamWriter(Path.Combine(addOnFolder, "hcrData.lua")))
            {
                writer.WriteLine("hcr = {");

                raiders.ForEach((r) =>
                {
                    // Attendance fractions are multiplied by 100 to give percentages, and all
                    // numbers are written as quoted strings with two decimals. For example, 0.875
                    // becomes "87.50". Lua table constructors accept the trailing comma after the
                    // last entry.
                    writer.WriteLine("    [\"" + r.MainName + "\"] = { Class=\"" + r.Class + "\", Count=\"" + r.ShortPeriodLootCount + "\", Rate=\"" + r.ShortPeriodLootRate.ToString("F2") + "\", Priority=\"" + r.ShortPeriodRelativeLootPriority.Value.ToString("F2") + "\", Attendance=\"" + (r.ShortPeriodAttendance * 100).ToString("F2") + "\", AllAttendance=\"" + (r.ShortPeriodAllAttendance * 100).ToString("F2") + "\" },");
                });
            
                writer.WriteLine("};");
                writer.Close();
            }
        }
    }
}
