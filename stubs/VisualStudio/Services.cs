// Stand-in for Visual Studio: the host services a recipe action is handed, the UI service (owner of
// the dialogs) and GAX's list of bound references, kept with the solution.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using EnvDTE;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.Services;

namespace WELRETRO.Stubs.VisualStudio
{
    /// <summary>
    /// The host's UI service. Visual Studio's main window is not here, so dialogs have no owner.
    /// </summary>
    public class UIServiceStub : IUIService
    {
        public IWin32Window GetDialogOwnerWindow()
        {
            return null;
        }

        public bool CanShowComponentEditor(object component) { throw new NotImplementedException(); }

        public void SetUIDirty() { throw new NotImplementedException(); }

        public bool ShowComponentEditor(object component, System.Windows.Forms.IWin32Window parent) { throw new NotImplementedException(); }

        public void ShowError(System.Exception ex) { throw new NotImplementedException(); }

        public void ShowError(string message) { throw new NotImplementedException(); }

        public void ShowError(System.Exception ex, string message) { throw new NotImplementedException(); }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form form) { throw new NotImplementedException(); }

        public void ShowMessage(string message) { throw new NotImplementedException(); }

        public void ShowMessage(string message, string caption) { throw new NotImplementedException(); }

        public System.Windows.Forms.DialogResult ShowMessage(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons) { throw new NotImplementedException(); }

        public bool ShowToolWindow(System.Guid toolWindow) { throw new NotImplementedException(); }

        public System.Collections.IDictionary Styles { get { throw new NotImplementedException(); } }
    }

    /// <summary>
    /// The bound recipe references of the solution, kept in its solution file.
    /// </summary>
    public class AssetReferenceListStub : IAssetReferenceService
    {
        private readonly SolutionStub _solution;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetReferenceListStub"/> class.
        /// </summary>
        public AssetReferenceListStub(SolutionStub solution)
        {
            _solution = solution;
        }

        /// <summary>
        /// Binds a recipe reference to its project.
        /// </summary>
        public void Add(IAssetReference reference)
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }
            _solution.BoundReferences.Add(Entry(reference));
            _solution.Save();
        }

        /// <summary>
        /// Takes a bound reference off its project.
        /// </summary>
        public void Remove(IAssetReference reference)
        {
            _solution.BoundReferences.Remove(Entry(reference));
            _solution.Save();
        }

        private static KeyValuePair<string, string> Entry(IAssetReference reference)
        {
            var project = (Project)((IBoundAssetReference)reference).Target;
            return new KeyValuePair<string, string>(reference.AssetName, project.UniqueName);
        }
    }
}
