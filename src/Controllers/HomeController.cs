/*
 * MVC controller whose actions mostly return their default views with no model. About and Contact
 * first set ViewBag.Message for the view to show, and RetailMicropay passes its query value to its
 * view inside an AuthCode model.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using asp.net.Models;

namespace asp.net.Controllers
{
    public class HomeController : Controller
    {
        public dynamic SessionCount { get; private set; }
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "This is a Asp.net demo for SyviRa.";
            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "If you have any question, please contact us";

            return View();
        }

        public ActionResult ExchangeRate()
        {
            return View();
        }

        public ActionResult QueryOrderStatus()
        {
            return View();
        }



        public ActionResult AlipayH5PaymentPage()
        {
            return View();
        }

        public ActionResult AlipayJSAPIPaymentPage()
        {
            return View();
        }

        public ActionResult CheckOrders()
        {
            return View();
        }

        public ActionResult CreateQRCodePayment(string qrcode)
        {
            return View();
        }

        public ActionResult QueryDailyTransactions()
        {
            return View();
        }
        
        public ActionResult WechatJSAPIPaymentPage()
        {
            
            return View();
        }

        public ActionResult RetailMicropay(string test)
        {
            // Code gets whatever model binding supplied for test, which is null when the request
            // has no such parameter; the Required attribute only matters where validation runs.
            AuthCode authCode = new AuthCode();
            authCode.Code = test;
            return View(authCode);
        }
    }
}
