// Stand-in for Visual Studio's "Unit Test Project" project template, in its plainest form.
namespace $safeprojectname$
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class UnitTest1
    {
    }
}
