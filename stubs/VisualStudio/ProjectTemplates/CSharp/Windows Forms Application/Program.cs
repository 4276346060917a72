// Stand-in for Visual Studio's "Windows Forms Application" project template, in its plainest form.
namespace $safeprojectname$
{
    static class Program
    {
        static void Main()
        {
            System.Windows.Forms.Application.Run(new Form1());
        }
    }
}
