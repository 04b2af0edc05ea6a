using System.Diagnostics.CodeAnalysis;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    /// <summary>
    /// Defines Log levels
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Application Information
        /// </summary>
        Information = 0,

        /// <summary>
        /// Application Warning
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Application Error
        /// </summary>
        Error = 2
    }
}
