/*
 * Sends each message or error to every registered IApplicationLogger, in the order they were
 * added. The static constructor creates the list and registers one ApplicationLogger before any
 * member runs, so callers can log at once without setup.
 */
using Fenvaza.Interface.v1.ApplicationLogger;
using System;
using System.Collections.Generic;

namespace Fenvaza.Velox.FenvazaModel.LoggerModel
{
    public static class Logger
    {
        private static readonly List<IApplicationLogger> loggers;

        public static void AddLogger(IApplicationLogger applicationLogger)
        {
            // Contains compares with Equals, so adding the same instance twice keeps only one
            // entry.
            if (!loggers.Contains(applicationLogger)) loggers.Add(applicationLogger);
        }

        public static void Log(string message)
        {
            foreach (IApplicationLogger logger in loggers)
                logger.Log(message);
        }

        public static void LogError(string message, Exception exception = null)
        {
            foreach (IApplicationLogger logger in loggers)
                logger.LogError(message, exception);
        }

        static Logger()
        {
            loggers = new List<IApplicationLogger>();

            AddLogger(new ApplicationLogger());
        }
    }
}
