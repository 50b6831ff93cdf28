/*
 * Sends each log message to every registered IApplicationLogger, tagged with a fixed originator
 * string. With no loggers registered, messages go nowhere.
 */
using System;
using System.Collections.Generic;
using Fenvaza.Interface.ApplicationLogger;

namespace Fenvaza.Velox.FenvazaModel.LoggerModel
{
    public static class Log
    {
        /// <summary>
        /// Shared by the whole process. AddLogger skips a logger that Contains already finds, so
        /// several Fenvaza instances built with the same logger do not duplicate output.
        /// </summary>
        private static readonly List<IApplicationLogger> loggers = new List<IApplicationLogger>();
        private static string originator = "Fenvaza.Velox";

        public static void AddLogger(IApplicationLogger applicationLogger)
        {
            if (!loggers.Contains(applicationLogger))
                loggers.Add(applicationLogger);
        }

        public static void Info(string message)
        {
            foreach (var logger in loggers)
            {
                logger.LogInfo(message, originator);
            }
        }

        public static void Warn(string message, Exception exception = null)
        {
            foreach (var logger in loggers)
            {
                logger.LogWarn(message, exception, originator);
            }
        }

        public static void Error(string message, Exception exception = null)
        {
            foreach (var logger in loggers)
            {
                logger.LogError(message, exception, originator);
            }
        }
    }
}
