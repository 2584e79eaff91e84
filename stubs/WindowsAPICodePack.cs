// Stand-in for the Windows API Code Pack shell property system, which needs the Windows shell.
// It holds only the members that the program calls. A shell item is a file whose properties are
// Name=Value lines, the way the shortcut stand-in (IWshRuntimeLibrary.cs) saves them.
using System;
using System.IO;
using System.Linq;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// A shell item
    /// </summary>
    public class ShellObject : IDisposable
    {
        private readonly string path;

        private ShellObject(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Open the shell item at a path; an item that does not exist fails
        /// </summary>
        /// <param name="parsingName">The path of the item</param>
        /// <returns>The shell item</returns>
        public static ShellObject FromParsingName(string parsingName)
        {
            if (!File.Exists(parsingName))
            {
                throw new FileNotFoundException("The shell item does not exist", parsingName);
            }
            return new ShellObject(parsingName);
        }

        /// <summary>
        /// The properties of the item
        /// </summary>
        public ShellProperties Properties { get { return new ShellProperties(path); } }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>
    /// The property store of a shell item
    /// </summary>
    public class ShellProperties
    {
        private readonly string path;

        internal ShellProperties(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Open a writer on the item's properties
        /// </summary>
        /// <returns>The writer</returns>
        public ShellPropertyWriter GetPropertyWriter()
        {
            return new ShellPropertyWriter(path);
        }
    }

    /// <summary>
    /// Writes the properties of a shell item
    /// </summary>
    public class ShellPropertyWriter : IDisposable
    {
        private readonly string path;

        internal ShellPropertyWriter(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Set the canonicalName=value line of the item, replacing an earlier line of that name
        /// and keeping the others
        /// </summary>
        /// <param name="canonicalName">The property's name</param>
        /// <param name="value">The property's value</param>
        public void WriteProperty(string canonicalName, object value)
        {
            string prefix = canonicalName + "=";
            File.WriteAllLines(path, File.ReadAllLines(path).Where(line => !line.StartsWith(prefix)).Append(prefix + value));
        }

        public void Dispose()
        {
        }
    }
}
