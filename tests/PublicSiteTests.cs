/*
 * Tests the public site's controllers end to end against the per-test SQLite database and the
 * shared SMTP listener. The constructor seeds member 7 and an activity with one session of limit
 * 2, and starts a signed-in request, so every test begins signed in. A test that needs a
 * signed-out or freshly signed-in request calls TestRequest.Start again, which replaces the
 * controller's context. Register posts a fixed form, and ChangeSession rewrites the seeded session
 * through SessionService between calls, so each assertion sees the database state the earlier
 * steps left.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ActivityModel.Activity;
using Xunit;
using HomeController = EventRegister1.Controllers.HomeController;

namespace Tests
{
    public class PublicSiteTests : DatabaseTest, IClassFixture<SmtpListener>
    {
        /// <summary>
        /// Shared by every test in this class through IClassFixture, so mails from one test stay in
        /// it until the constructor clears them.
        /// </summary>
        private readonly SmtpListener smtp;
        private readonly HomeController controller = new HomeController();
        private readonly int sessionID;

        public PublicSiteTests(SmtpListener smtp)
        {
            this.smtp = smtp;
            // Clears the list under the same lock the listener's thread takes when it adds a mail,
            // so each test sees only its own mails.
            lock (smtp.Mails) smtp.Mails.Clear();
            AddMember(7, "王小明", "ming@example.com");
            // Type 1 with one session limited to 2 places; the full-session check below reaches
            // that limit by setting Applications to 2.
            sessionID = AddActivity("talk", 1, 2).Session.Single().SessionID;
            TestRequest.Start(controller, Folder, cookie: ProfileCookie(7, "王小明", "ming@example.com"));
        }

        /// <summary>
        /// Posts the registration form and reads one property of the JSON answer; session defaults
        /// to the seeded one.
        /// </summary>
        private object Register(string field, string session = null)
        {
            // Capacity and Source are comma lists; 99 in Source pairs with OtherSource, which the
            // registration test reads back from the stored source mapping.
            var form = new FormCollection { { "rbListSession", session ?? sessionID.ToString() }, { "Capacity", "1,99" }, { "Source", "3,99" }, { "OtherSource", "朋友" }, { "AdultCount", "2" }, { "ChildCount", "1" } };
            return Json.Get(controller.Register(form), field);
        }

        /// <summary>
        /// Reads the seeded session, lets the caller change it and writes it back with EditSession,
        /// so the next Register sees the new count, end date or mail switch.
        /// </summary>
        private void ChangeSession(Action<SessionViewModel> change)
        {
            var sessions = new ActivityService.SessionService();
            var session = sessions.GetSessions(new SessionFilter { SessionID = sessionID }).Single();
            change(session);
            sessions.EditSession(new[] { session }.ToList());
        }

        [Fact]
        public void ApplyShowsTheActivityItsSessionsAndTheSignedInMember()
        {
            var view = (ViewResult)controller.Apply("talk");
            Assert.Equal(sessionID, ((System.Collections.Generic.List<SessionViewModel>)view.Model).Single().SessionID);
            Assert.Equal("活動talk", view.ViewBag.ActivityName);
            Assert.Equal(true, view.ViewBag.IsLogin);
            Assert.Equal("王小明", view.ViewBag.Name);
            // The cookie has no address field, so this value comes from the profile row that
            // AddMember wrote.
            Assert.Equal("台北市", view.ViewBag.Address);
        }

        [Fact]
        public void RegisterStoresTheRegistrationAndMailsItsNumber()
        {
            // The number is the session ID padded to three digits, a hyphen and the five-digit
            // count in that session: session 1's first registration is 001-00001.
            Assert.Equal(sessionID.ToString("000") + "-00001", Register("Message"));
            var register = new ActivityService.RegisterService().GetRegisters(new RegisterFilter { SessionID = sessionID }).Single();
            Assert.Equal(new[] { 1, 99 }, register.RegisterIdentityMappings.Select(x => x.Identity));
            Assert.Equal("朋友", register.RegisterSourceOfInformationMappings.Single(x => x.Information == 99).OthrtInformation);
            Assert.Equal(2, register.AdultCount);
            // The listener records SMTP command lines too, so the RCPT TO line carrying the
            // member's address appears in the mail text.
            Assert.Contains("<ming@example.com>", smtp.Mails.Single());

            Assert.Equal("您已報名過本場次，謝謝您的支持。", Register("Message"));
        }

        [Fact]
        public void RegisterRefusesWithoutSessionOrSignInAndWhenFullOrClosedAndMailsOnlyWhenAsked()
        {
            // A session of "0" and the sign-in refusal below are answered in the extra field, not
            // in Message.
            Assert.Equal("請選擇場次", Register("extra", "0"));
            TestRequest.Start(controller, Folder);
            Assert.Equal("nologin", Register("extra"));

            TestRequest.Start(controller, Folder, cookie: ProfileCookie(7, "王小明", "ming@example.com"));
            ChangeSession(session => session.Applications = 2);
            Assert.Equal("已額滿", Register("Message"));
            // Applications goes back to 0 so fullness no longer refuses, leaving the end date two
            // days back as the only reason.
            ChangeSession(session => { session.Applications = 0; session.RegEndDate = DateTime.Now.AddDays(-2); });
            Assert.Equal("報名已截止", Register("Message"));
            // An end date of now still accepts; with IsSendMail off nothing is mailed, and the
            // empty list holds because the constructor cleared it.
            ChangeSession(session => { session.RegEndDate = DateTime.Now; session.IsSendMail = false; });
            Assert.Equal(true, Register("Status"));
            Assert.Empty(smtp.Mails);
        }

        [Fact]
        public void CreateGatherJoinsTheSignedInMemberOnceWithinTheWindow()
        {
            var api = new Reading_Play_Lecture_2016.Controllers.APIController();
            // Type 2 with no limits gets one session of limit 10 with IsSendMail off from
            // AddActivity.
            var gather = AddActivity("gather", 2).Session.Single().SessionID;
            TestRequest.Start(api, Folder, "SessionID=" + gather, ProfileCookie(7, "王小明", "ming@example.com"));
            // InvokeAction returns false when MVC finds no action it can run, here for a GET
            // request carrying the session in its query string.
            Assert.False(api.ActionInvoker.InvokeAction(api.ControllerContext, "CreateGather"));
            Assert.Equal(true, Json.Get(api.CreateGather(new RegisterViewModel { SessionID = gather, MemberID = 8, IP = "10.0.0.8" }), "IsSuccessful"));
            var register = new ActivityService.RegisterService().GetRegisters(new RegisterFilter { SessionID = gather }).Single();
            Assert.Equal(new object[] { 7, "127.0.0.1" }, new object[] { register.MemberID, register.IP });
            Assert.Equal("已參加過活動", Json.Get(api.CreateGather(new RegisterViewModel { SessionID = gather }), "ResultMessage"));
            Assert.Equal("該活動查詢不到", Json.Get(api.CreateGather(new RegisterViewModel { SessionID = 999 }), "ResultMessage"));
            TestRequest.Start(api, Folder);
            Assert.Equal("nologin", Json.Get(api.CreateGather(new RegisterViewModel { SessionID = gather }), "ResultMessage"));
        }

        [Fact]
        public void QRCodeShowsTheNumber()
        {
            Assert.Equal("001-00001", ((ViewResult)new Reading_Play_Lecture_2016.Controllers.QRCodeController().Index("001-00001")).ViewBag.SN);
        }
    }
}
