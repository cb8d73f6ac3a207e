/*
 * Renders the QR code view and passes the route's id value to it as ViewBag.SN, with no other
 * processing.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Security.Cryptography;
using ActivityModel.Activity;
using Activity.Service;
using ActivityService;
using ActivityModel.Base;


namespace Reading_Play_Lecture_2016.Controllers
{
    public class QRCodeController : Controller
    {
        public ActionResult Index(string id)
        {
            ViewBag.SN = id;
            return View();
        }
    }
}
