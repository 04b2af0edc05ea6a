using System.Linq;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Host.Shared
{
    /// <summary>
    /// Defines new type of Container for all constants declared in properties.
    /// </summary>
    public sealed class Constants
    {
        #region Declarations

        /// <summary>
        /// Defines collection of parameters names.
        /// </summary>
        public sealed class ParameterNames
        {
            /// <summary>
            /// Key for retrieving Data from the current <see cref="System.Windows.Browser.HtmlPage">Page</see>.
            /// </summary>
            public const string DataKey = "Data";

            /// <summary>
            /// Key for retrieving  Language from the current <see cref="System.Windows.Browser.HtmlPage">Page</see>.
            /// </summary>
            public const string LanguageKey = "Language";

            /// <summary>
            /// Key for retrieving Right to left Data from the current <see cref="System.Windows.Browser.HtmlPage">Page</see>.
            /// </summary>
            public const string RightToLeftKey = "RightToLeft";

            /// <summary>
            /// Key for retrieving date format from the current <see cref="System.Windows.Browser.HtmlPage">Page</see>.
            /// </summary>
            public const string DateFormatKey = "DateFormat";

        }

        #endregion
    }
}
