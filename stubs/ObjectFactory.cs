// Stand-in: StructureMap 2.x had a static ObjectFactory, which StructureMap 4 (the version the
// registry serves) dropped. This keeps the two members the program calls and hands them on to
// a StructureMap 4 Container. It is not StructureMap's own code.
using System;

namespace StructureMap
{
    public static class ObjectFactory
    {
        private static Container _container = new Container();

        public static void Initialize(Action<ConfigurationExpression> action)
        {
            _container = new Container(action);
        }

        public static T GetInstance<T>()
        {
            return _container.GetInstance<T>();
        }
    }
}
