// Stand-in for Visual Studio's "Windows Forms Application" project template, in its plainest form.
namespace $safeprojectname$
{
    public class Form1 : System.Windows.Forms.Form
    {
    }
}
