// Stand-in for Visual Studio's "Portable Class Library" project template, in its plainest form.
namespace $safeprojectname$
{
    public class Class1
    {
    }
}
