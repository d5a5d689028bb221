/*
 * Holds one logged error: when it happened, its message and its source.
 */
using System;

namespace LiftingGear_Windows.Models
{
    public class ErrorLog
    {
        public DateTime LogDate { get; set; }
        public string LogMessage { get; set; }
        public string LogSource { get; set; }
    }
}
