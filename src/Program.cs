using System;
using IWshRuntimeLibrary;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Dalrotia.ToastNotifier
{
    /// <summary>
    /// The start of the toast notifier: parses the command line and runs each command found in it
    /// </summary>
    class Program
    {
        #region Entry point
        /// <summary>
        /// Parse the arguments and run each command that is set, in the order
        /// CreateShortCut, SetAppID, SendMessage
        /// </summary>
        /// <param name="args">The command line arguments</param>
        /// <returns>The ParseError as exit code, OK for success</returns>
        static int Main(string[] args)
        {
            // parse the input parameters
            ParametersParser parser = new ParametersParser();
            ParseError error = parser.Parse(args);

            // report a parsing error by its name and as the exit code
            if (error != ParseError.OK)
            {
                Console.Error.WriteLine(error);
                return (int)error;
            }

            // create the shortcut
            if (parser.IsSet(ParameterKey.CREATE_SHORTCUT))
            {
                CreateShortcut(parser);
            }

            // set the application id
            if (parser.IsSet(ParameterKey.SET_APP_ID))
            {
                SetAppId(parser);
            }

            // show the toast
            if (parser.IsSet(ParameterKey.SEND_MESSAGE))
            {
                SendMessage(parser);
            }

            return (int)ParseError.OK;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Create a shell shortcut at /PATH that points to /TARGET and carries /DESCRIPTION
        /// </summary>
        /// <param name="parser">The parser holding the CreateShortCut values</param>
        private static void CreateShortcut(ParametersParser parser)
        {
            // fetch the command's values
            string target, path, description;
            parser.TryGetValue(ParameterKey.CREATE_SHORTCUT_TARGET, out target);
            parser.TryGetValue(ParameterKey.CREATE_SHORTCUT_PATH, out path);
            parser.TryGetValue(ParameterKey.CREATE_SHORTCUT_DESCRIPTION, out description);

            // create and save the shortcut through the Windows Script Host
            IWshShortcut shortcut = (IWshShortcut)new WshShell().CreateShortcut(path);
            shortcut.TargetPath = target;
            shortcut.Description = description;
            shortcut.Save();
        }

        /// <summary>
        /// Set the System.AppUserModel.ID property of the shell item at /PATH to /APPID
        /// </summary>
        /// <param name="parser">The parser holding the SetAppID values</param>
        private static void SetAppId(ParametersParser parser)
        {
            // fetch the command's values
            string path, appId;
            parser.TryGetValue(ParameterKey.SET_APP_ID_PATH, out path);
            parser.TryGetValue(ParameterKey.SET_APP_ID_APPID, out appId);

            // write the property on the shell item
            using (ShellObject item = ShellObject.FromParsingName(path))
            using (ShellPropertyWriter writer = item.Properties.GetPropertyWriter())
            {
                writer.WriteProperty("System.AppUserModel.ID", appId);
            }
        }

        /// <summary>
        /// Show /MESSAGE, the toast's XML, as a toast notification of the application /APPID
        /// </summary>
        /// <param name="parser">The parser holding the SendMessage values</param>
        private static void SendMessage(ParametersParser parser)
        {
            // fetch the command's values
            string appId, message;
            parser.TryGetValue(ParameterKey.SEND_MESSAGE_APPID, out appId);
            parser.TryGetValue(ParameterKey.SEND_MESSAGE_MESSAGE, out message);

            // load the toast's XML
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(message);

            // show the toast
            ToastNotificationManager.CreateToastNotifier(appId).Show(new ToastNotification(xml));
        }
        #endregion
    }
}
