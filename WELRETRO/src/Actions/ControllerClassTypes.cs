using Microsoft.Practices.RecipeFramework.Library;
using System.ComponentModel.Design;
using Microsoft.Practices.RecipeFramework;
using Microsoft.Practices.RecipeFramework.VisualStudio;
using Newton.Providers;

namespace WELRETRO.Actions
{
    /// <summary>
    /// Kinds of controller class to generate; CLR, being first, is the zero default.
    /// </summary>
    public enum ControllerClassTypes
    {
        /// <summary>
        /// Create a Controller Class that will be managed by CLR
        /// </summary>
        CLR,
        WindowsPhone
    }
}
