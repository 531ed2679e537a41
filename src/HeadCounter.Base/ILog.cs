/*
 * Declares a logging contract with info, error, debug and fatal levels, parameterized by T.
 */
using System;

namespace ZentaRen.Base
{
    public interface ILog<T>
    {
        void Info(Object message);
        void Error(Object message);
        void Debug(Object message);
        void Fatal(Object message, Exception e);
    }
}
