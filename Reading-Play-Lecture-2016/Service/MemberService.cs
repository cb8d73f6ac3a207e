/*
 * Looks up one member's profile in the Membership database with a parameterised SQL query. The
 * selected columns are mapped by name onto MemberProfile properties.
 */
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using  Activity.Models;
namespace Activity.Service
{
    public class MemberService
    {
        /// <summary>
        /// 取得會員基本資料
        /// </summary>
        /// <param name="memberid"></param>
        /// <returns></returns>
        public MemberProfile GetMember(int memberid)
        {
            // FirstOrDefault runs the query inside the using block, before the context is
            // disposed.
            using (var db = new DbContext("Membership"))
            {
                var sql = @"select MemberID,UserName,NickName,SecondaryEmail,HomePhone,MobilePhone,Address
                                from HS_MemberProfile where memberid = @memberid";

                // Returns null when no row has the given member ID.
                return db.Database.SqlQuery<MemberProfile>(sql,
                    new[] { new SQLiteParameter("memberid", memberid) })
                    .FirstOrDefault();
            }
        }
    }
}
