/*
 * Starts the application by reading the host page's init parameters for the process items, UI
 * language, right-to-left flag and date format, using a default for each one that is missing, and
 * passing them to a new Page that becomes the root visual. When no debugger is attached, unhandled
 * exceptions are marked handled. They are then re-raised later, through the dispatcher, as a
 * JavaScript Error in the host page, so they show up in the browser's script error handling.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Browser;
    using SelraNia.Web.Enhancements.ProcessExplorer.Helpers;
    using SelraNia.Web.Enhancements.ProcessExplorer.Host.Shared;
    using ProcessItem = SelraNia.Common.Types.ProcessItem;

    public partial class App
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            this.InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Defaults apply when a key is absent: US English, left-to-right, and month/day/year
            // dates.
            ProcessItem[] items;
            string language = "en-US";
            bool isRightToLeft = false;
            string dateFormat = "MM/dd/yyyy";
            // Without a data key the item array is empty, so Page only lays out its controls and
            // draws no diagram.
            if (e.InitParams.ContainsKey(Constants.ParameterNames.DataKey))
            {
                items = ParametersDeserializer.Deserialize(e.InitParams[Constants.ParameterNames.DataKey]);
            }
            else
            {
                items = new ProcessItem[0];
            }

            if (e.InitParams.ContainsKey(Constants.ParameterNames.LanguageKey))
            {
                language = e.InitParams[Constants.ParameterNames.LanguageKey];
                // Setting only the thread's UI culture makes resource strings load in that
                // language, and the same name is also passed to Page; an unknown culture name
                // makes the CultureInfo constructor throw.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }

            if (e.InitParams.ContainsKey(Constants.ParameterNames.RightToLeftKey))
            {
                // TryParse accepts "true" or "false" in any letter case and sets the flag to false
                // on failure, so a value like "yes" means left-to-right.
                bool.TryParse(e.InitParams[Constants.ParameterNames.RightToLeftKey], out isRightToLeft);
            }

            if (e.InitParams.ContainsKey(Constants.ParameterNames.DateFormatKey))
            {
                dateFormat = e.InitParams[Constants.ParameterNames.DateFormatKey];
            }

            this.RootVisual = new Page(items, new CultureInfo(language), isRightToLeft, dateFormat);
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(
            object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached the exception stays unhandled, so the debugger sees it as
            // usual.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;

                //// Dispatch error reporting to the Dispatcher event queue as workaround.
                Deployment.Current.Dispatcher.BeginInvoke(() => this.ReportErrorToDOM(e));
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                // The message and stack trace are joined without a separator and then escaped for
                // a double-quoted JavaScript literal. Backslashes are doubled first so the \n
                // escapes added afterwards are not doubled. CRLF is replaced before lone LF or CR
                // so it becomes one \n; for example, the text a"b\c followed by CRLF becomes
                // a'b\\c\n.
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                errorMsg = errorMsg.Replace(@"\", @"\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\n", @"\n").Replace("\r", @"\n");

                // The eval raises the error inside the browser's script engine, which is why the
                // text above must not break out of the string literal.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (System.Exception)
            {
            }
        }
    }
}
