// Stand-in for the Windows Runtime XML and toast notification types, which only Windows has.
// It holds only the members that the program calls. XML is handed on to System.Xml, and a toast
// is shown on standard output as one line: the application id, ": ", then the toast's text.
using System;
using Windows.Data.Xml.Dom;

namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// An XML document
    /// </summary>
    public class XmlDocument
    {
        internal readonly System.Xml.XmlDocument Document = new System.Xml.XmlDocument();

        /// <summary>
        /// Load the document from a string; what is not XML throws
        /// </summary>
        /// <param name="xml">The XML text</param>
        public void LoadXml(string xml)
        {
            Document.LoadXml(xml);
        }
    }
}

namespace Windows.UI.Notifications
{
    /// <summary>
    /// A toast notification made of its XML
    /// </summary>
    public class ToastNotification
    {
        internal readonly XmlDocument Content;

        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Creates the notifiers of applications
    /// </summary>
    public static class ToastNotificationManager
    {
        /// <summary>
        /// Create the notifier of an application
        /// </summary>
        /// <param name="applicationId">The application's id</param>
        /// <returns>The notifier</returns>
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    /// <summary>
    /// Shows the toasts of one application
    /// </summary>
    public class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        /// <summary>
        /// Show a toast: one line on standard output
        /// </summary>
        /// <param name="notification">The toast</param>
        public void Show(ToastNotification notification)
        {
            Console.WriteLine(applicationId + ": " + notification.Content.Document.InnerText);
        }
    }
}
