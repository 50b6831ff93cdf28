/*
 * Implements IApplicationLogger with empty Log and LogError bodies, so every call returns without
 * output.
 */
using Fenvaza.Interface.v1.ApplicationLogger;
using System;

namespace Fenvaza.Velox.FenvazaModel.LoggerModel
{
    public class ApplicationLogger : IApplicationLogger
    {
        public void Log(string message)
        {
        }
        public void LogError(string message, Exception exception = null)
        {
        }
    }
}
