using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using WELRETRO.Example;
using WELRETRO.Stubs.VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELRETRO.Tests
{
    /// <summary>
    /// A solution in a temporary folder, opened in the Visual Studio stand-in through the example's host.
    /// </summary>
    public sealed class TestSolution : IDisposable
    {
        public TestSolution(string name = "Shop")
        {
            Folder = Path.Combine(Path.GetTempPath(), "welretro-" + Guid.NewGuid().ToString("N"), name);
            Host = new Host(Folder);
        }

        public string Folder { get; private set; }

        public Host Host { get; private set; }

        public DteStub Dte { get { return Host.Dte; } }

        /// <summary>
        /// Adds a class library from the stand-in's template into a solution folder, made when missing.
        /// </summary>
        public ProjectStub AddProject(string folderName, string projectName)
        {
            var folder = (ProjectStub)Dte.SolutionStub.Roots.FirstOrDefault(r => r.Name == folderName)
                ?? (ProjectStub)Dte.SolutionStub.AddSolutionFolder(folderName);
            string template = Dte.SolutionStub.GetProjectTemplate("Class Library", "CSharp");
            return (ProjectStub)((SolutionFolder)folder.Object).AddFromTemplate(template + "|$targetframeworkversion$=4.6",
                Path.Combine(folder.FolderPath, projectName), projectName);
        }

        /// <summary>
        /// Writes a file into a project.
        /// </summary>
        public string WriteFile(Project project, string name, string text)
        {
            string path = Path.Combine(((ProjectStub)project).FolderPath, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Gives the names of a project's references.
        /// </summary>
        public List<string> ReferencesOf(string projectName)
        {
            return new VSProjectStub(Find(projectName)).ReferenceNames();
        }

        /// <summary>
        /// Finds a project or solution folder by name, or null.
        /// </summary>
        public ProjectStub Find(string name)
        {
            return Dte.SolutionStub.AllNodes().FirstOrDefault(n => n.Name == name);
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Folder), true);
        }
    }

    /// <summary>
    /// Answers the dialogs and message boxes an action shows, as a user would, from timers running in
    /// their modal loop. Message boxes are answered with the first of their buttons named in
    /// <see cref="MessageAnswers"/>, else OK; every other form goes to the next handler. Message
    /// boxes have a timer of their own, so one shown while a handler clicks is answered too.
    /// </summary>
    public sealed class User : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private readonly Timer _messageTimer = new Timer { Interval = 100 };
        private readonly Queue<Action<Form>> _handlers;
        private readonly HashSet<Form> _seen = new HashSet<Form>();

        public User(params Action<Form>[] handlers)
        {
            _handlers = new Queue<Action<Form>>(handlers);
            MessageCaptions = new List<string>();
            MessageAnswers = new List<string> { "OK" };
            _timer.Tick += (s, e) => Answer(false);
            _messageTimer.Tick += (s, e) => Answer(true);
            _timer.Start();
            _messageTimer.Start();
        }

        /// <summary>
        /// Gets the captions of the message boxes shown, in order.
        /// </summary>
        public List<string> MessageCaptions { get; private set; }

        /// <summary>
        /// Gets the button texts to answer message boxes with, first match wins.
        /// </summary>
        public List<string> MessageAnswers { get; private set; }

        private void Answer(bool messages)
        {
            List<Form> forms = Application.OpenForms.Cast<Form>().ToList();
            // A form waits while a message box over it is open.
            if (!messages && forms.Any(f => f.Visible && f.GetType().Name == "MessageBoxForm"))
                return;
            foreach (Form form in forms)
            {
                bool isMessage = form.GetType().Name == "MessageBoxForm";
                if (!form.Visible || _seen.Contains(form) || isMessage != messages)
                    continue;
                _seen.Add(form);
                if (isMessage)
                {
                    MessageCaptions.Add(form.Text);
                    List<Button> buttons = AllControls(form).OfType<Button>().ToList();
                    Button button = MessageAnswers.Select(a => buttons.FirstOrDefault(b => b.Text.Replace("&", "") == a)).FirstOrDefault(b => b != null) ?? buttons.First();
                    button.PerformClick();
                }
                else if (_handlers.Count > 0)
                {
                    _handlers.Dequeue()(form);
                }
                else
                {
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Gets a control of the form by name, as the form's designer names it.
        /// </summary>
        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)AllControls(form).First(c => c.Name == name);
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            _messageTimer.Dispose();
        }
    }
}
