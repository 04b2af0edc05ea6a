namespace SelraNia.Web.Enhancements.ProcessExplorer.Templates
{
    /// <summary>
    /// Defines collection of Templates enum constants.
    /// </summary>
    public enum TemplateEnum
    {
        /// <summary>
        /// Draft Template.
        /// </summary>
        Draft = 0,

        /// <summary>
        /// Active Template.
        /// </summary>
        Active = 1,

        /// <summary>
        /// Completed Template.
        /// </summary>
        Completed = 2,

        /// <summary>
        /// Suppressed Template.
        /// </summary>
        Suppressed = 3,

        /// <summary>
        /// OverDue Template.
        /// </summary>
        OverDue = 4,

        /// <summary>
        /// Sent Template.
        /// </summary>
        Sent = 5
    }

}
