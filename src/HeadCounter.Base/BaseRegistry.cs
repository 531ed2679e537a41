/*
 * A StructureMap registry that adds no registrations, since its constructor configures nothing.
 */
using StructureMap;
using StructureMap.Configuration.DSL;
using StructureMap.Pipeline;

namespace ZentaRen.Base
{
    public class BaseRegistry : Registry
    {
        private static readonly ILifecycle Singleton = Lifecycles.Singleton;
    
        public BaseRegistry()
        {
    
        }
    }
}
