/*
 * Contract for running calculations, over all data or given raiders, then signalling Processed.
 */
using System;
using System.Collections.Generic;
using ZentaRen.HeadCounter.Data.Models;

namespace ZentaRen.HeadCounter.Services
{
    public interface ICalculationService
    {
        void Process();
        void Process(IEnumerable<Raider> raiders);

        event Action Processed;
    }
}
