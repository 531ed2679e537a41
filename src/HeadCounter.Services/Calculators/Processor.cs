/*
 * Runs a calculation over one item or a collection. Initialise is called once, then Process for
 * each item, then PostProcess. Subclasses override Process and may use the two hooks to set up or
 * finish shared state.
 */
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Common;

namespace ZentaRen.HeadCounter.Services.Calculators
{
    public abstract class Processor<T>
    {
        protected abstract void Process(T item);

        public void Execute(IEnumerable<T> collection)
        {
            Initialise();
            collection.ForEach(Process);
            PostProcess();
        }

        public void Execute(T target)
        {
            Initialise();
            Process(target);
            PostProcess();
        }

        protected virtual void Initialise() {}

        protected virtual void PostProcess() {}
    }
}
