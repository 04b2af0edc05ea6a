/*
 * LogicalToVisual returns the text it is given; on an exception it logs the text at Error level
 * through LogHelper and still returns the input.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    public sealed class BidiHelper
    {
        public static string LogicalToVisual(string text)
        {
            try
            {
                return text;
            }
            catch (System.Exception e)
            {
                LogHelper.Write(string.Format("Failed to convert '{0}'.", text), LogLevel.Error, e);
                return text;
            }
        }
    }
}
