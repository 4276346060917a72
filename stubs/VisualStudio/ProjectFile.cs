// Stand-in for Visual Studio: a project's MSBuild file, read and written by the project stand-in, and
// the path forms Visual Studio hands out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// Converts between the paths of this machine and the Windows-style paths Visual Studio hands out.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Gives the path with backslashes, as Visual Studio gives it.
        /// </summary>
        public static string Win(string path)
        {
            return path.Replace('/', '\\');
        }

        /// <summary>
        /// Gives the full path on this machine for a path with either kind of separator.
        /// </summary>
        public static string Local(string path)
        {
            return Path.GetFullPath(path.Replace('\\', '/'));
        }
    }

    /// <summary>
    /// The MSBuild XML of one project: its properties, configurations and references.
    /// </summary>
    public class ProjectFile
    {
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/developer/msbuild/2003";
        private readonly string _path;
        private readonly XDocument _xml;

        /// <summary>
        /// Reads the project file at the path.
        /// </summary>
        public ProjectFile(string path)
        {
            _path = path;
            _xml = XDocument.Load(path);
        }

        /// <summary>
        /// Gets a property of the project's unconditioned property groups, or null.
        /// </summary>
        public string GetProperty(string name)
        {
            XElement element = Groups(null).Elements(Ns + name).FirstOrDefault();
            return element == null ? null : element.Value;
        }

        /// <summary>
        /// Sets a property of the project's first unconditioned property group and saves.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            SetIn(Groups(null), name, value);
        }

        /// <summary>
        /// Gets a property of the configuration ("Debug" or "Release"), or null.
        /// </summary>
        public string GetProperty(string configuration, string name)
        {
            XElement element = Groups(configuration).Elements(Ns + name).FirstOrDefault();
            return element == null ? null : element.Value;
        }

        /// <summary>
        /// Sets a property of the configuration ("Debug" or "Release") and saves.
        /// </summary>
        public void SetProperty(string configuration, string name, string value)
        {
            SetIn(Groups(configuration), name, value);
        }

        /// <summary>
        /// Gets the items of one type ("Reference", "ProjectReference", "None") as their Include values.
        /// </summary>
        public List<string> GetItems(string type)
        {
            return _xml.Root.Elements(Ns + "ItemGroup").Elements(Ns + type).Select(e => (string)e.Attribute("Include")).ToList();
        }

        /// <summary>
        /// Gets the metadata of an item, or null.
        /// </summary>
        public string GetMetadata(string type, string include, string name)
        {
            XElement item = Find(type, include);
            XElement value = item == null ? null : item.Element(Ns + name);
            return value == null ? null : value.Value;
        }

        /// <summary>
        /// Adds an item with its metadata, unless one with the same Include is there, and saves.
        /// </summary>
        public void AddItem(string type, string include, params string[] metadata)
        {
            if (Find(type, include) != null)
            {
                return;
            }
            XElement group = _xml.Root.Elements(Ns + "ItemGroup").FirstOrDefault(g => g.Elements(Ns + type).Any());
            if (group == null)
            {
                group = new XElement(Ns + "ItemGroup");
                _xml.Root.Add(group);
            }
            var item = new XElement(Ns + type, new XAttribute("Include", include));
            for (int i = 0; i + 1 < metadata.Length; i += 2)
            {
                item.Add(new XElement(Ns + metadata[i], metadata[i + 1]));
            }
            group.Add(item);
            _xml.Save(_path);
        }

        /// <summary>
        /// Removes an item and saves; gives whether there was one.
        /// </summary>
        public bool RemoveItem(string type, string include)
        {
            XElement item = Find(type, include);
            if (item != null)
            {
                item.Remove();
                _xml.Save(_path);
            }
            return item != null;
        }

        private XElement Find(string type, string include)
        {
            return _xml.Root.Elements(Ns + "ItemGroup").Elements(Ns + type)
                .FirstOrDefault(e => string.Equals((string)e.Attribute("Include"), include, StringComparison.OrdinalIgnoreCase));
        }

        private IEnumerable<XElement> Groups(string configuration)
        {
            return _xml.Root.Elements(Ns + "PropertyGroup").Where(g => configuration == null
                ? g.Attribute("Condition") == null
                : ((string)g.Attribute("Condition") ?? string.Empty).Contains("'" + configuration + "|")
                  || ((string)g.Attribute("Condition") ?? string.Empty).Contains("'" + configuration + "'"));
        }

        private void SetIn(IEnumerable<XElement> groups, string name, string value)
        {
            XElement element = groups.Elements(Ns + name).FirstOrDefault();
            if (element == null)
            {
                groups.First().Add(new XElement(Ns + name, value));
            }
            else
            {
                element.Value = value;
            }
            _xml.Save(_path);
        }
    }
}
