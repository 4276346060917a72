using System.Collections.Generic;

namespace CodeGenerator.Framework
{
    /// <summary>
    /// A code generator dialog as the code generator launcher drives it: the output path and target
    /// framework are set before it shows, the generated files are taken then and filled on OK, and
    /// the choices are read after it closes.
    /// </summary>
    public interface ICodeGenerator
    {
        /// <summary>
        /// Gets whether the generated files are opened once written.
        /// </summary>
        bool KeepFilesOpen { get; }

        /// <summary>
        /// Gets whether the project is rebuilt once the files are written.
        /// </summary>
        bool RebuildProject { get; }

        /// <summary>
        /// Gets or sets the folder the layers build into.
        /// </summary>
        string OutputPath { get; set; }

        /// <summary>
        /// Gets or sets the target framework moniker of the project written to.
        /// </summary>
        string TargetFramework { get; set; }

        /// <summary>
        /// Gets the generated files, file name to content.
        /// </summary>
        Dictionary<string, string> GeneratedFiles { get; }
    }

    /// <summary>
    /// What to do with a generated file that exists already.
    /// </summary>
    public enum FileExistAction
    {
        /// <summary>
        /// Replace the file.
        /// </summary>
        Overwrite,

        /// <summary>
        /// Add the generated members to the file's class.
        /// </summary>
        Append,

        /// <summary>
        /// Keep a copy of the file, then replace it.
        /// </summary>
        Backup,

        /// <summary>
        /// Write neither this file nor the ones after it.
        /// </summary>
        Cancel
    }
}
