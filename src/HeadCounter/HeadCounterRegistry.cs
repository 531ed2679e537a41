/*
 * Configures the StructureMap container with the application's implementation of each service
 * interface. Entries marked Singleton hand every request the same instance. All other entries
 * build a new object on each request. The open generic ILog<> maps to Log4NetLog<> for any type
 * argument.
 */
using ZentaRen.HeadCounter.Services;
using StructureMap;
using StructureMap.Configuration.DSL;
using ZentaRen.HeadCounter.Services.Forums;
using ZentaRen.HeadCounter.Services.Exporters;
using ZentaRen.HeadCounter.Services.Backup;
using ZentaRen.HeadCounter.Services.Publishers;
using ZentaRen.HeadCounter.Services.Calculators;
using ZentaRen.HeadCounter.Common;
using ZentaRen.Base;
using HeadCounter.Armourer;

namespace ZentaRen.HeadCounter
{
    public class HeadCounterRegistry : Registry
    {
        public HeadCounterRegistry()
        {
            // Open generic registration: a request for ILog<T> is served by Log4NetLog<T>.
            For(typeof(ILog<>)).Singleton().Use(typeof(Log4NetLog<>));
            For<IUserControlContent>().Use<UserControlContent>();
            
            For<IActivatableContentContainer>().Singleton().Use<ActivatableContentContainer>();
            
            For<IArmouryService>().Singleton().Use<ArmouryService>();

            For<ICalculationService>().Singleton().Use<CalculationService>();
            For<IBackupService>().Use<BackupService>();

            For<IExportService>().Use<ExporterService>();

            For<IForumPostingService>().Singleton().Use<ForumPostingService>();

            For<IForumFormatter>().Use<phpBBFormatter>();

            For<IPublishingService>().Use<Publisher>();
        }
    }
}
