// Stand-in for Visual Studio's "ASP.NET Web Application" project template, in its plainest form.
using System.Reflection;

[assembly: AssemblyTitle("$safeprojectname$")]
[assembly: AssemblyVersion("1.0.0.0")]
