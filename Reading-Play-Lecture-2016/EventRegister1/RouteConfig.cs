/*
 * Registers the application's MVC URL routes at startup. Routes are tried in the order they are
 * added, and both the bare Apply path and the default pattern lead to Home's Apply action.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace EventRegister1
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handler resources skip MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Lets the bare path /Apply reach Home.Apply without naming the controller or action.
            routes.MapRoute(
                "Apply", // Route name
                "Apply", // URL with parameters
                new
                {
                    controller = "Home",
                    action = "Apply",
                    id = UrlParameter.Optional
                });

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Apply", id = UrlParameter.Optional }
            );
            
         
            routes.MapRoute(
              name: "QRCode",
              url: "{controller}/{action}/{id}",
              defaults: new { controller = "QRCode", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
