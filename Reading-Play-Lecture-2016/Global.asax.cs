using System.Web;
using System.Web.Routing;

namespace Reading_Play_Lecture_2016
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // Routes come from EventRegister1.RouteConfig and are registered once at application
            // start.
            EventRegister1.RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
