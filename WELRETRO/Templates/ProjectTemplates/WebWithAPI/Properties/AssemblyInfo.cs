// WELRETRO's "Web Host with Web API" project template, in its plainest working form.
using System.Reflection;

[assembly: AssemblyTitle("$safeprojectname$")]
[assembly: AssemblyVersion("1.0.0.0")]
