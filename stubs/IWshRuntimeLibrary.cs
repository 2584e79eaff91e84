// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), which only Windows has.
// It holds only the members that the program calls. Save() writes the shortcut as a text file at
// its path, one Name=Value line a property, in place of a shell link.
using System.IO;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shortcut that is saved at the path it was created for
    /// </summary>
    public interface IWshShortcut
    {
        /// <summary>
        /// The target the shortcut points to
        /// </summary>
        string TargetPath { get; set; }

        /// <summary>
        /// The description of the shortcut
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Write the shortcut to its path
        /// </summary>
        void Save();
    }

    /// <summary>
    /// The Windows Script Host shell
    /// </summary>
    public class WshShell
    {
        /// <summary>
        /// Create a shortcut for the given path; nothing is written before Save()
        /// </summary>
        /// <param name="pathLink">The path of the shortcut file</param>
        /// <returns>An IWshShortcut</returns>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    /// <summary>
    /// The shortcut that WshShell creates
    /// </summary>
    class WshShortcut : IWshShortcut
    {
        private readonly string pathLink;

        public WshShortcut(string pathLink)
        {
            this.pathLink = pathLink;
        }

        public string TargetPath { get; set; }

        public string Description { get; set; }

        public void Save()
        {
            // one Name=Value line a property
            File.WriteAllLines(pathLink, new[] { "TargetPath=" + TargetPath, "Description=" + Description });
        }
    }
}
