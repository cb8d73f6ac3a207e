/*
 * Loads member profiles from the database context and maps each to a view model, optionally
 * keeping only the member IDs listed in the filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityModel.Member;

namespace ActivityService
{
    public class MemberService
    {
        public List<MemberViewModel> GetMembers(MemberFilter filter)
        {
            var result = new List<MemberViewModel>();
            using (var db = new MemberContext())
            {
                var items=db.HS_MemberProfile.AsQueryable();

                // An empty ID list applies no restriction, so every profile is returned; filter
                // and its list must be non-null.
                if (filter.MemberIDs.Count>0)
                    items = items.Where(x => filter.MemberIDs.Contains(x.MemberID));

                // ToList runs the query here, before the context is disposed.
                result = items.Select(item => new MemberViewModel
                {
                    MemberID = item.MemberID,
                    UserName = item.UserName,
                    NickName = item.NickName,
                    SecondaryEmail = item.SecondaryEmail,
                    PrimaryEmail = item.PrimaryEmail,
                    MobilePhone = item.MobilePhone,
                    CreatedDate = item.CreatedDate
                }).ToList();

            }
            return result;
        }
    }
}
