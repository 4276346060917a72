// WELRETRO's "Web Host with Web API" project template, in its plainest working form.
using System.Web.Http;

namespace $safeprojectname$
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
