/*
 * StructureMap registry that binds each data interface, and the service, to one concrete class.
 * Singleton() makes every resolution share one instance, so the stores HeadCounterService receives
 * through its constructor are the same objects handed out elsewhere.
 */
using ZentaRen.HeadCounter.Data.Interfaces;
using ZentaRen.HeadCounter.Data.Models;
using StructureMap;
using StructureMap.Configuration.DSL;

namespace ZentaRen.HeadCounter.Data
{
    public class DataRegistry : Registry
    {
        public DataRegistry()
        {
            For<IOptions>().Singleton().Use<OptionsModel>();
            For<IUserOptions>().Singleton().Use<UserOptionsModel>();
            For<ILootTable>().Singleton().Use<LootTableModel>();
            For<IGuild>().Singleton().Use<GuildModel>();
            For<IRaidHistory>().Singleton().Use<RaidHistoryModel>();

            For<IHeadCounterService>().Singleton().Use<HeadCounterService>();
        }
    }
}
