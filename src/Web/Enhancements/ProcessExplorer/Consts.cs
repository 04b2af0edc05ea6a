/*
 * Holds the shared colours and background images that mark each process item state: draft, new or
 * in process, completed, suppressed, overdue and sent. The static constructor builds one
 * ImageBrush per state from an image path relative to the application package. Every user of these
 * fields therefore shares the same brush instances.
 */
namespace SelraNia.Web.Enhancements.ProcessExplorer
{
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class Consts
    {
        /// <summary>
        /// Reads the process-wide current directory on each access, rather than caching it.
        /// </summary>
        public static string CurrentDirectory
        {
            get
            {
                return System.Environment.CurrentDirectory;
            }
        }

        /// <summary>
        /// Each state colour has a matching image brush below with the same state prefix.
        /// </summary>
        public static readonly Color DraftColor = Colors.Yellow;

        public static readonly Color NewInprocessColor = Colors.Blue;

        public static readonly Color CompletedColor = Colors.Green;

        public static readonly Color SuppressedColor = Colors.Gray;

        public static readonly Color OverDueColor = Colors.Red;

        public static readonly Color ItemSentColor = Colors.Orange;

        /// <summary>
        /// These null initializers run before the static constructor, which then replaces every one
        /// of them with a loaded brush.
        /// </summary>
        public static readonly ImageBrush DraftImage = null;
        public static readonly ImageBrush NewInprocessImage = null;
        public static readonly ImageBrush CompletedImage = null;
        public static readonly ImageBrush SuppressedImage = null;
        public static readonly ImageBrush OverDueImage = null;
        public static readonly ImageBrush ItemSentImage = null;

        static Consts()
        {
            DraftImage = new ImageBrush();
            // The paths are relative URIs, so they are resolved against the location the
            // application is loaded from; the suppressed state uses the Finalized image.
            DraftImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Draft.jpg", UriKind.Relative));

            NewInprocessImage = new ImageBrush();
            NewInprocessImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Active.jpg", UriKind.Relative));

            CompletedImage = new ImageBrush();
            CompletedImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Completed.jpg", UriKind.Relative));

            SuppressedImage = new ImageBrush();
            SuppressedImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Finalized.jpg", UriKind.Relative));

            OverDueImage = new ImageBrush();
            OverDueImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Overdue.jpg", UriKind.Relative));

            ItemSentImage = new ImageBrush();
            ItemSentImage.ImageSource = new BitmapImage(new Uri("../Resources/Images/Sent.jpg", UriKind.Relative));
        }
    }
}
