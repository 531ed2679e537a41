/*
 * Implements the logging contract by passing each call unchanged to a log4net logger named after
 * type T.
 */
using System;

namespace ZentaRen.Base
{
    public class Log4NetLog<T> : ILog<T>
    {
        private readonly log4net.ILog _log;
    
        public Log4NetLog()
        {
            _log = log4net.LogManager.GetLogger(typeof (T));
            // Reads log4net's XML configuration from the application config file, repeated every
            // time an instance is constructed.
            log4net.Config.XmlConfigurator.Configure();
        }
    
        public void Info(Object message)
        {
            _log.Info(message);
        }
    
        public void Error(Object message)
        {
            _log.Error(message);
        }
    
        public void Debug(Object message)
        {
            _log.Debug(message);
        }
    
        public void Fatal(Object message,Exception e)
        {
            _log.Fatal(message,e);
        }
    }
}
