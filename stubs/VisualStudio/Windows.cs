// Stand-in for Visual Studio: its windows (Solution Explorer with the solution's hierarchy, and the
// document windows of opened items) and the selection. The members this package calls do real work;
// the others throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// The tool windows: Solution Explorer is there, no other.
    /// </summary>
    public class WindowsStub : Windows
    {
        private readonly DteStub _dte;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsStub"/> class.
        /// </summary>
        public WindowsStub(DteStub dte)
        {
            _dte = dte;
        }

        /// <summary>
        /// Gets Solution Explorer by its kind; null for a window that is not there.
        /// </summary>
        public Window Item(object index)
        {
            if ((string)index == EnvDTE.Constants.vsWindowKindSolutionExplorer)
            {
                return new WindowStub("Solution Explorer", new UIHierarchyStub(_dte));
            }
            return null;
        }

        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }

        public EnvDTE.Window CreateToolWindow(EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }

        public EnvDTE.Window CreateLinkedWindowFrame(EnvDTE.Window Window1, EnvDTE.Window Window2, EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }

        public int Count { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A tool window or the document window of an opened item.
    /// </summary>
    public class WindowStub : Window
    {
        private readonly Action _close;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowStub"/> class.
        /// </summary>
        /// <param name="caption">The window's caption.</param>
        /// <param name="content">What the window shows, handed out as its Object.</param>
        /// <param name="close">Called when the window closes.</param>
        public WindowStub(string caption, object content, Action close = null)
        {
            Caption = caption;
            Object = content;
            _close = close;
            Visible = true;
        }

        public string Caption { get; set; }

        public object Object { get; private set; }

        public bool Visible { get; set; }

        public bool IsFloating { get; set; }

        public void Activate()
        {
            Visible = true;
        }

        public void Close(vsSaveChanges SaveChanges = vsSaveChanges.vsSaveChangesNo)
        {
            Visible = false;
            if (_close != null)
            {
                _close();
            }
        }

        public void SetFocus() { throw new NotImplementedException(); }

        public void SetKind(EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }

        public void Detach() { throw new NotImplementedException(); }

        public void Attach(System.IntPtr lWindowHandle) { throw new NotImplementedException(); }

        public object get_DocumentData(string bstrWhichData = "") { throw new NotImplementedException(); }

        public void SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }

        public void SetTabPicture(object Picture) { throw new NotImplementedException(); }

        public EnvDTE.Windows Collection { get { throw new NotImplementedException(); } }

        public int Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.vsWindowState WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.vsWindowType Type { get { throw new NotImplementedException(); } }

        public EnvDTE.LinkedWindows LinkedWindows { get { throw new NotImplementedException(); } }

        public EnvDTE.Window LinkedWindowFrame { get { throw new NotImplementedException(); } }

        public System.IntPtr HWnd { get { throw new NotImplementedException(); } }

        public string Kind { get { throw new NotImplementedException(); } }

        public string ObjectKind { get { throw new NotImplementedException(); } }

        public EnvDTE.ProjectItem ProjectItem { get { throw new NotImplementedException(); } }

        public EnvDTE.Project Project { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.Document Document { get { throw new NotImplementedException(); } }

        public object Selection { get { throw new NotImplementedException(); } }

        public bool Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// Solution Explorer's hierarchy: the solution, its folders and projects, and a project's
    /// Properties and References ahead of its items.
    /// </summary>
    public class UIHierarchyStub : UIHierarchy
    {
        private readonly DteStub _dte;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIHierarchyStub"/> class.
        /// </summary>
        public UIHierarchyStub(DteStub dte)
        {
            _dte = dte;
        }

        public UIHierarchyItems UIHierarchyItems
        {
            get
            {
                SolutionStub solution = _dte.SolutionStub;
                var node = new UIHierarchyItemStub(_dte, solution.Properties.Item("Name").Value.ToString(),
                    () => solution.Roots.Select(r => Node(r)).ToList());
                return new UIHierarchyItemsStub(_dte, "", () => new List<UIHierarchyItemStub> { node });
            }
        }

        private UIHierarchyItemStub Node(ProjectStub project)
        {
            if (project.IsFolder)
            {
                return new UIHierarchyItemStub(_dte, project.Name, () => project.Children.Select(c => Node(c)).ToList());
            }
            return new UIHierarchyItemStub(_dte, project.Name, () =>
            {
                var children = new List<UIHierarchyItemStub>
                {
                    new UIHierarchyItemStub(_dte, "Properties", () => new List<UIHierarchyItemStub>()),
                    new UIHierarchyItemStub(_dte, "References", () => new VSProjectStub(project).ReferenceNames()
                        .Select(r => new UIHierarchyItemStub(_dte, r, () => new List<UIHierarchyItemStub>())).ToList())
                };
                children.AddRange(project.ProjectItems.Cast<ProjectItemStub>().Where(i => i.Name != "Properties")
                    .Select(i => new UIHierarchyItemStub(_dte, i.Name, () => new List<UIHierarchyItemStub>())));
                return children;
            });
        }

        public EnvDTE.UIHierarchyItem GetItem(string Names) { throw new NotImplementedException(); }

        public void SelectUp(EnvDTE.vsUISelectionType How, int Count) { throw new NotImplementedException(); }

        public void SelectDown(EnvDTE.vsUISelectionType How, int Count) { throw new NotImplementedException(); }

        public void DoDefaultAction() { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.Window Parent { get { throw new NotImplementedException(); } }

        public object SelectedItems { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The children of a hierarchy node, with whether the node is expanded.
    /// </summary>
    public class UIHierarchyItemsStub : UIHierarchyItems
    {
        private readonly DteStub _dte;
        private readonly string _key;
        private readonly Func<List<UIHierarchyItemStub>> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIHierarchyItemsStub"/> class.
        /// </summary>
        public UIHierarchyItemsStub(DteStub dte, string key, Func<List<UIHierarchyItemStub>> items)
        {
            _dte = dte;
            _key = key;
            _items = items;
        }

        private List<UIHierarchyItemStub> Items()
        {
            List<UIHierarchyItemStub> items = _items();
            foreach (UIHierarchyItemStub item in items)
            {
                item.Key = _key + "\\" + item.Name;
            }
            return items;
        }

        public int Count { get { return _items().Count; } }

        public UIHierarchyItem Item(object index)
        {
            List<UIHierarchyItemStub> items = Items();
            UIHierarchyItemStub found = index is int ? items.ElementAtOrDefault((int)index - 1) : items.FirstOrDefault(i => i.Name == (string)index);
            if (found == null)
            {
                throw new ArgumentException("There is no node " + index + ".");
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return Items().GetEnumerator();
        }

        /// <summary>
        /// Gets or sets whether the node is expanded; nodes start expanded.
        /// </summary>
        public bool Expanded
        {
            get { return !_dte.CollapsedNodes.Contains(_key); }
            set
            {
                if (value)
                    _dte.CollapsedNodes.Remove(_key);
                else
                    _dte.CollapsedNodes.Add(_key);
            }
        }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public object Parent { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A node of Solution Explorer.
    /// </summary>
    public class UIHierarchyItemStub : UIHierarchyItem
    {
        private readonly DteStub _dte;
        private readonly Func<List<UIHierarchyItemStub>> _children;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIHierarchyItemStub"/> class.
        /// </summary>
        public UIHierarchyItemStub(DteStub dte, string name, Func<List<UIHierarchyItemStub>> children)
        {
            _dte = dte;
            Name = name;
            _children = children;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the node's path from the top, which tells its expanded state apart.
        /// </summary>
        public string Key { get; set; }

        public UIHierarchyItems UIHierarchyItems
        {
            get { return new UIHierarchyItemsStub(_dte, Key, _children); }
        }

        public void Select(EnvDTE.vsUISelectionType How) { throw new NotImplementedException(); }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public EnvDTE.UIHierarchyItems Collection { get { throw new NotImplementedException(); } }

        public object Object { get { throw new NotImplementedException(); } }

        public bool IsSelected { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The items selected in Solution Explorer.
    /// </summary>
    public class SelectedItemsStub : SelectedItems
    {
        private readonly List<SelectedItemStub> _items = new List<SelectedItemStub>();

        /// <summary>
        /// Selects one project or one project item in place of the selection.
        /// </summary>
        public void Select(Project project, ProjectItem item)
        {
            _items.Clear();
            _items.Add(new SelectedItemStub(project, item));
        }

        public int Count { get { return _items.Count; } }

        public SelectedItem Item(object index)
        {
            return _items[(int)index - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public bool MultiSelect { get { throw new NotImplementedException(); } }

        public EnvDTE.SelectionContainer SelectionContainer { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// A selected project or project item.
    /// </summary>
    public class SelectedItemStub : SelectedItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedItemStub"/> class.
        /// </summary>
        public SelectedItemStub(Project project, ProjectItem item)
        {
            Project = project;
            ProjectItem = item;
        }

        public Project Project { get; private set; }

        public ProjectItem ProjectItem { get; private set; }

        public object get_Info(short index) { throw new NotImplementedException(); }

        public EnvDTE.SelectedItems Collection { get { throw new NotImplementedException(); } }

        public EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }

        public string Name { get { throw new NotImplementedException(); } }

        public short InfoCount { get { throw new NotImplementedException(); } }
    }
}
