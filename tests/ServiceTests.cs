/*
 * Tests ActivityService, SessionService, RegisterService and both MemberService classes directly,
 * each class deriving from DatabaseTest so every test starts from an empty schema. Activities and
 * sessions are seeded with AddActivity and members with AddMember. Results are checked through
 * IsSuccessful and ResultMessage and then by reading the rows back through the same services. The
 * registration tests follow the session's Applications counter, since creating, moving, cancelling
 * and refusing a registration each change it differently or leave it as it is.
 */
using System;
using System.Linq;
using ActivityModel.Activity;
using ActivityEntity = ActivityModel.Activity.Activity;
using ActivityModel.Member;
using ActivityService;
using Xunit;

namespace Tests
{
    public class ActivityServiceTests : DatabaseTest
    {
        private readonly ActivityService.ActivityService service = new ActivityService.ActivityService();

        [Fact]
        public void CreateRefusesARepeatedHrefNameAndEditAndDeleteChangeIt()
        {
            var first = AddActivity("first");
            AddActivity("second");
            // ActivityHrefName must be unique: reusing "first" is refused even with a different
            // ActivityName.
            var repeated = service.CreateActivity(new ActivityEntity { ActivityName = "重複", ActivityHrefName = "first", ActivityTypes = 1 });
            Assert.False(repeated.IsSuccessful);
            Assert.Equal("活動網址名稱重複", repeated.ResultMessage);

            // Edit finds the activity by ActivityID; giving it the other activity's href is
            // refused, with a message that differs from Create's.
            var edit = new ActivityViewModel { ActivityID = first.ActivityID, ActivityName = "新名稱", ActivityHrefName = "second", ActivityTypes = 1 };
            Assert.Equal("活動網址重複", service.EditActivity(edit).ResultMessage);
            edit.ActivityHrefName = "renamed";
            Assert.True(service.EditActivity(edit).IsSuccessful);
            Assert.Equal("新名稱", service.GetActivities(new ActivityFilter { ActivityHrefName = "renamed" }).Single().ActivityName);
            // An ID with no activity is reported as not found rather than created.
            edit.ActivityID = 999;
            Assert.Equal("資料庫找不到要編輯的項目", service.EditActivity(edit).ResultMessage);

            Assert.True(service.DeleteActivity(new ActivityFilter { ActivityID = first.ActivityID }).IsSuccessful);
            // A second delete of the same ID finds nothing, and the listing with an empty filter
            // no longer includes it.
            Assert.Equal("找不到要刪除的活動", service.DeleteActivity(new ActivityFilter { ActivityID = first.ActivityID }).ResultMessage);
            Assert.Equal(new[] { "second" }, service.GetActivities(new ActivityFilter()).Select(x => x.ActivityHrefName));
        }

        [Fact]
        public void ReplacingAnImageHidesTheOldOneOfThatUseOnly()
        {
            var activity = AddActivity("images");
            // Builds a shown image row of the given use type with fresh Guids, so each call gives
            // a distinct image.
            Func<int, ActivityImageMapping> image = use => new ActivityImageMapping { ActivityImageMappingID = Guid.NewGuid(), ActivityID = activity.ActivityID, ImageName = "img", ImageFieldName = Guid.NewGuid(), Extension = ".png", ImageUseType = use, CreatedDateTime = DateTime.Now, IsShow = true };
            var web = image(1);
            Assert.True(service.CreateActivityImages(new[] { web, image(2) }.ToList()).IsSuccessful);

            var replacement = image(2);
            // Deleting with ImageUseType 2 is limited to that use: the use-1 image stays.
            Assert.True(service.DeleteActivityImages(new ActivityFilter { ActivityID = activity.ActivityID, ImageUseType = 2 }).IsSuccessful);
            Assert.True(service.CreateActivityImages(new[] { replacement }.ToList()).IsSuccessful);

            var shown = service.GetActivities(new ActivityFilter { ActivityID = activity.ActivityID }).Single().ActivityImageMappings;
            // Compared after sorting because the order of ActivityImageMappings is not asserted;
            // the first use-2 image is absent from what GetActivities returns.
            Assert.Equal(new[] { web.ImageFieldName, replacement.ImageFieldName }.OrderBy(x => x), shown.Select(x => x.ImageFieldName).OrderBy(x => x));
        }
    }

    public class SessionServiceTests : DatabaseTest
    {
        private readonly SessionService service = new SessionService();

        [Fact]
        public void SessionsAreListedEditedCreatedAndSoftDeleted()
        {
            // Two sessions with limits 5 and 6, plus another activity's session of limit 7 that
            // the ActivityID filter must leave out.
            var activity = AddActivity("sessions", 1, 5, 6);
            AddActivity("other", 1, 7);
            var sessions = service.GetSessions(new SessionFilter { ActivityID = activity.ActivityID });
            Assert.Equal(new[] { 5, 6 }, sessions.Select(x => x.Limit).OrderBy(x => x));

            var session = sessions.First();
            session.Place = "台中";
            // EditSession takes the whole list, of which only the first item was changed.
            Assert.True(service.EditSession(sessions).IsSuccessful);
            Assert.Equal("台中", service.GetSessions(new SessionFilter { SessionID = session.SessionID }).Single().Place);
            // A SessionID with no row is reported with the not-found message.
            Assert.Equal("資料庫找不到要更新的場次", service.EditSession(new[] { new SessionViewModel { SessionID = 999 } }.ToList()).ResultMessage);

            Assert.True(service.CreateSession(new Session { ActivityID = activity.ActivityID, SessionName = "加開", RegStartDate = DateTime.Now, RegEndDate = DateTime.Now, IsShow = true, Limit = 3 }).IsSuccessful);
            // The added session joins the two seeded ones, giving 3.
            Assert.Equal(3, service.GetSessions(new SessionFilter { ActivityID = activity.ActivityID }).Count);

            // After the delete the same ID can be neither deleted again nor listed.
            Assert.True(service.DeleteSession(new SessionFilter { SessionID = session.SessionID }).IsSuccessful);
            Assert.Equal("查詢不到要刪除的場次", service.DeleteSession(new SessionFilter { SessionID = session.SessionID }).ResultMessage);
            Assert.Empty(service.GetSessions(new SessionFilter { SessionID = session.SessionID }));
        }
    }

    public class RegisterServiceTests : DatabaseTest
    {
        private readonly RegisterService service = new RegisterService();

        /// <summary>
        /// CreateRegister writes the assigned number back into RegNO of this object, as the
        /// assertions on first.RegNO show.
        /// </summary>
        private static Register NewRegister(int sessionID, int memberID)
        {
            return new Register { RegNO = sessionID.ToString(), SessionID = sessionID, MemberID = memberID, IP = "127.0.0.1", CreateDate = DateTime.Now };
        }

        /// <summary>
        /// Reads the session's Applications counter back from the database.
        /// </summary>
        private int Applications(int sessionID)
        {
            return new SessionService().GetSessions(new SessionFilter { SessionID = sessionID }).Single().Applications;
        }

        [Fact]
        public void CreateRegisterNumbersPerSessionAndRefusesTwice()
        {
            var sessionID = AddActivity("numbers").Session.Single().SessionID;
            var first = NewRegister(sessionID, 1);
            // Identity 2 is read back at the end through GetRegisters, so mappings added to the
            // entity are stored with it.
            first.RegisterIdentityMapping.Add(new RegisterIdentityMapping { Identity = 2 });
            Assert.True(service.CreateRegister(first).IsSuccessful);
            var second = NewRegister(sessionID, 2);
            Assert.True(service.CreateRegister(second).IsSuccessful);
            // Numbers count per session: the first gets 00001, the second 00002, each after the
            // session ID padded to three digits.
            Assert.Equal(sessionID.ToString("000") + "-00001", first.RegNO);
            Assert.Equal(sessionID.ToString("000") + "-00002", second.RegNO);
            Assert.Equal("您已報名過本場次，謝謝您的支持。", service.CreateRegister(NewRegister(sessionID, 1)).ResultMessage);
            // The refused third attempt is not counted: 2, not 3.
            Assert.Equal(2, Applications(sessionID));
            Assert.Equal(2, service.GetRegisters(new RegisterFilter { RegID = first.RegID }).Single().RegisterIdentityMappings.Single().Identity);
        }

        [Fact]
        public void RegistrationsAtTheSameTimeGetTheirOwnNumbersAndAllCount()
        {
            // Limit 50 leaves room for all 10, so the capacity check cannot be what fails here.
            var sessionID = AddActivity("busy", 1, 50).Session.Single().SessionID;
            var registers = Enumerable.Range(1, 10).Select(member => NewRegister(sessionID, member)).ToList();
            // Ten registrations for ten members run at once, one thread each, and every one must
            // succeed.
            Assert.All(registers.AsParallel().WithDegreeOfParallelism(10).Select(service.CreateRegister).ToList(), result => Assert.True(result.IsSuccessful));
            // Ten distinct numbers and a counter of exactly 10 show that no two concurrent
            // registrations got the same count.
            Assert.Equal(10, registers.Select(x => x.RegNO).Distinct().Count());
            Assert.Equal(10, Applications(sessionID));
        }

        [Fact]
        public void CreateGatherChecksDuplicateAndRegistrationWindow()
        {
            // Type 2 session with limit 5, open from yesterday to tomorrow.
            var activity = AddActivity("gather", 2, 5);
            var sessionID = activity.Session.Single().SessionID;
            Assert.True(service.CreateGather(NewRegister(sessionID, 1)).IsSuccessful);
            Assert.Equal("已參加過活動", service.CreateGather(NewRegister(sessionID, 1)).ResultMessage);

            var sessions = new SessionService();
            var session = sessions.GetSessions(new SessionFilter { SessionID = sessionID }).Single();
            // A start date of tomorrow makes the window not yet open.
            session.RegStartDate = DateTime.Now.AddDays(1);
            sessions.EditSession(new[] { session }.ToList());
            Assert.Equal("活動尚未開始報名", service.CreateGather(NewRegister(sessionID, 2)).ResultMessage);
            // The start moves back two days as well, so the whole window lies in the past and the
            // ended message is returned.
            session.RegStartDate = DateTime.Now.AddDays(-2);
            session.RegEndDate = DateTime.Now.AddDays(-1);
            sessions.EditSession(new[] { session }.ToList());
            Assert.Equal("活動已結束報名", service.CreateGather(NewRegister(sessionID, 2)).ResultMessage);
            // Only the first gather counts; the duplicate and both refusals leave the counter at
            // 1.
            Assert.Equal(1, Applications(sessionID));
        }

        [Fact]
        public void EditRegisterSessionMovesTheCountAndDeleteRegisterCancels()
        {
            var activity = AddActivity("move", 1, 5, 6);
            var from = activity.Session.First().SessionID;
            var to = activity.Session.Last().SessionID;
            // from holds members 1 and 2 and to holds member 2, giving counts 2 and 1.
            service.CreateRegister(NewRegister(from, 1));
            service.CreateRegister(NewRegister(from, 2));
            service.CreateRegister(NewRegister(to, 2));

            // Member 2 is already in to, so the move is refused.
            Assert.Equal("使用者已經報名過要更換的場次", service.EditRegisterSession(new RegisterFilter { SessionID = from }, new RegisterViewModel { MemberID = 2, SessionID = to }).ResultMessage);
            // Moving member 1 takes one from from and adds one to to: counts 2 and 1 become 1 and
            // 2.
            Assert.True(service.EditRegisterSession(new RegisterFilter { SessionID = from }, new RegisterViewModel { MemberID = 1, SessionID = to }).IsSuccessful);
            Assert.Equal(1, Applications(from));
            Assert.Equal(2, Applications(to));
            // Member 1 no longer has a registration in from, so repeating the move finds nothing.
            Assert.Equal("查詢不到原本場次報名資訊", service.EditRegisterSession(new RegisterFilter { SessionID = from }, new RegisterViewModel { MemberID = 1, SessionID = to }).ResultMessage);

            // DeleteRegister finds the row by SessionID and MemberID; cancelling lowers to from 2
            // to 1 and a second cancel finds nothing.
            Assert.True(service.DeleteRegister(new RegisterViewModel { SessionID = to, MemberID = 1 }).IsSuccessful);
            Assert.Equal("找不到報名人的資訊", service.DeleteRegister(new RegisterViewModel { SessionID = to, MemberID = 1 }).ResultMessage);
            Assert.Equal(1, Applications(to));
            Assert.Single(service.GetRegisters(new RegisterFilter { SessionID = to }));
        }
    }

    public class MemberServiceTests : DatabaseTest
    {
        [Fact]
        public void GetMembersReadsTheGivenIds()
        {
            AddMember(7, "王小明", "ming@example.com");
            AddMember(8, "李小華", "hua@example.com");
            AddMember(9, "陳大文", "wen@example.com");
            // Member 9 with a null CreatedDate is still returned, and member 8, not asked for, is
            // left out.
            Execute("update HS_MemberProfile set CreatedDate = null where MemberID = 9");
            // MemberIDs is filled by a nested collection initializer, which calls Add on the list
            // the filter already holds.
            var members = new ActivityService.MemberService().GetMembers(new MemberFilter { MemberIDs = { 7, 9 } });
            Assert.Equal(new[] { "王小明", "陳大文" }, members.OrderBy(x => x.MemberID).Select(x => x.UserName));
        }

        [Fact]
        public void PublicSiteGetMemberReadsTheProfileBySql()
        {
            AddMember(7, "王小明", "ming@example.com", "0911000111");
            // The public site's MemberService reads mobile phone and address from the profile row;
            // an ID with no row gives null.
            var member = new Activity.Service.MemberService().GetMember(7);
            Assert.Equal("0911000111", member.MobilePhone);
            Assert.Equal("台北市", member.Address);
            Assert.Null(new Activity.Service.MemberService().GetMember(8));
        }

        [Fact]
        public void MemberHelperReadsTheProfileCookie()
        {
            // Start puts the cookie into HttpContext.Current; the controller only gives the
            // request a context.
            TestRequest.Start(new ActivityManage.Controllers.HomeController(), Folder, "", ProfileCookie(7, "王小明", "ming@example.com"));
            var member = JalveRen.Member.MemberHelper.GetMember("test-password");
            // uid comes back as Account, unick as NickName and em as Email, as ProfileCookie built
            // them.
            Assert.Equal(new object[] { 7, "account7", "王小明", "王小明暱稱", "ming@example.com" }, new object[] { member.MemberID, member.Account, member.UserName, member.NickName, member.Email });
            // The key must match the one ProfileCookie encrypted with; a wrong key gives null, as
            // does no cookie at all.
            Assert.Null(JalveRen.Member.MemberHelper.GetMember("wrong-password"));

            TestRequest.Start(new ActivityManage.Controllers.HomeController(), Folder);
            Assert.Null(JalveRen.Member.MemberHelper.GetMember("test-password"));
        }
    }
}
