// Stand-in for Visual Studio: the DTE automation object over a solution folder on disk. Its own
// project templates are the .vstemplate files under ProjectTemplates beside this file. The members
// this package calls do real work; the others throw.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// Visual Studio with one solution open.
    /// </summary>
    public class DteStub : DTE
    {
        private readonly HashSet<string> _openDocuments = new HashSet<string>();

        /// <summary>
        /// Opens the solution of the folder.
        /// </summary>
        /// <param name="solutionFolder">The solution's folder; made when it is not there.</param>
        /// <param name="edition">The Visual Studio edition.</param>
        public DteStub(string solutionFolder, string edition = "Enterprise")
        {
            Edition = edition;
            CollapsedNodes = new HashSet<string>();
            CommandsRun = new List<string>();
            SelectedItemsStub = new SelectedItemsStub();
            SolutionStub = new SolutionStub(this, solutionFolder);
        }

        /// <summary>
        /// Gets the folder the stand-in is installed in, which holds its project templates.
        /// </summary>
        public static string InstallFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(DteStub).Assembly.Location), "VisualStudio"); }
        }

        /// <summary>
        /// Gets the open solution.
        /// </summary>
        public SolutionStub SolutionStub { get; private set; }

        /// <summary>
        /// Gets the selection of Solution Explorer.
        /// </summary>
        public SelectedItemsStub SelectedItemsStub { get; private set; }

        /// <summary>
        /// Gets the paths of Solution Explorer's collapsed nodes.
        /// </summary>
        public HashSet<string> CollapsedNodes { get; private set; }

        /// <summary>
        /// Gets the commands run, with their arguments.
        /// </summary>
        public List<string> CommandsRun { get; private set; }

        public Solution Solution { get { return SolutionStub; } }

        public EnvDTE.Commands Commands { get { throw new NotImplementedException(); } }

        public SelectedItems SelectedItems { get { return SelectedItemsStub; } }

        public Windows Windows { get { return new WindowsStub(this); } }

        public string Edition { get; private set; }

        public string FullName { get { return Paths.Win(Path.Combine(InstallFolder, "devenv.exe")); } }

        public int LocaleID { get { return 1033; } }

        /// <summary>
        /// Records and prints the command; nothing is built here.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs = "")
        {
            string command = (CommandName + " " + CommandArgs).Trim();
            CommandsRun.Add(command);
            Console.WriteLine("Command: " + command);
        }

        /// <summary>
        /// Opens a document window for the file.
        /// </summary>
        public Window OpenDocument(string path)
        {
            _openDocuments.Add(path);
            return new WindowStub(Path.GetFileName(path), null, () => _openDocuments.Remove(path));
        }

        /// <summary>
        /// Gets whether a document window is open for the file.
        /// </summary>
        public bool IsDocumentOpen(string path)
        {
            return _openDocuments.Contains(path);
        }

        /// <summary>
        /// Closes the file's document window, if one is open.
        /// </summary>
        public void CloseDocument(string path)
        {
            _openDocuments.Remove(path);
        }

        /// <summary>
        /// Gets the files that have a document window open.
        /// </summary>
        public IEnumerable<string> OpenDocuments { get { return _openDocuments; } }

        public void Quit() { throw new NotImplementedException(); }

        public object GetObject(string Name) { throw new NotImplementedException(); }

        public EnvDTE.Properties get_Properties(string Category, string Page) { throw new NotImplementedException(); }

        public EnvDTE.Window OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }

        public bool get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }

        public EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }

        public string SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }

        public string Name { get { throw new NotImplementedException(); } }

        public string FileName { get { throw new NotImplementedException(); } }

        public string Version { get { throw new NotImplementedException(); } }

        public object CommandBars { get { throw new NotImplementedException(); } }

        public EnvDTE.Events Events { get { throw new NotImplementedException(); } }

        public EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }

        public EnvDTE.Window MainWindow { get { throw new NotImplementedException(); } }

        public EnvDTE.Window ActiveWindow { get { throw new NotImplementedException(); } }

        public EnvDTE.vsDisplay DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public string CommandLineArguments { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.WindowConfigurations WindowConfigurations { get { throw new NotImplementedException(); } }

        public EnvDTE.Documents Documents { get { throw new NotImplementedException(); } }

        public EnvDTE.Document ActiveDocument { get { throw new NotImplementedException(); } }

        public EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }

        public EnvDTE.StatusBar StatusBar { get { throw new NotImplementedException(); } }

        public bool UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.ObjectExtenders ObjectExtenders { get { throw new NotImplementedException(); } }

        public EnvDTE.Find Find { get { throw new NotImplementedException(); } }

        public EnvDTE.vsIDEMode Mode { get { throw new NotImplementedException(); } }

        public EnvDTE.ItemOperations ItemOperations { get { throw new NotImplementedException(); } }

        public EnvDTE.UndoContext UndoContext { get { throw new NotImplementedException(); } }

        public EnvDTE.Macros Macros { get { throw new NotImplementedException(); } }

        public object ActiveSolutionProjects { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE MacrosIDE { get { throw new NotImplementedException(); } }

        public string RegistryRoot { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE Application { get { throw new NotImplementedException(); } }

        public EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }

        public EnvDTE.SourceControl SourceControl { get { throw new NotImplementedException(); } }

        public bool SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.Debugger Debugger { get { throw new NotImplementedException(); } }
    }
}
