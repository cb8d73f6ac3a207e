/*
 * View models for a registration, its two kinds of mapping rows and the registering member's
 * details. They mirror the entity columns as flat lists with no navigation back to Register, so
 * the member part does not depend on ActivityContext.
 */
namespace ActivityModel.Activity
{
    using ActivityModel.Member;
    using System;
    using System.Collections.Generic;

    public class RegisterViewModel
    {
        /// <summary>
        /// Creates empty lists and an empty MemberViewModel, so Member is not null right after
        /// construction. Its MemberID stays 0 until filled, even when MemberID here is null.
        /// </summary>
        public RegisterViewModel()
        { 
          RegisterIdentityMappings=new List<RegisterIdentityMappingViewModel>();
          RegisterSourceOfInformationMappings=new List<RegisterSourceOfInformationMappingViewModel>();
          Member=new MemberViewModel();
        }
        public int RegID { get; set; }
        public string RegNO { get; set; }
        public int SessionID { get; set; }
        public int? MemberID { get; set; }
        public string IP { get; set; }
        public bool IsDelete { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsCheckIn { get; set; }
        public int? AdultCount { get; set; }
        public int? ChildCount { get; set; }

        public List<RegisterIdentityMappingViewModel> RegisterIdentityMappings { get; set; }
        public List<RegisterSourceOfInformationMappingViewModel> RegisterSourceOfInformationMappings { get; set; }
        public MemberViewModel Member { get; set; }
    }

    public class RegisterIdentityMappingViewModel
    {
        public long RegisterIdentityMappingSN { get; set; }
        public int Identity { get; set; }
        public int RegID { get; set; }
    }

    public class RegisterSourceOfInformationMappingViewModel
    { 
        public long RegisterSourceOfInformationMappingSN { get; set; }
        public int Information { get; set; }
        public int RegID { get; set; }
        public string OthrtInformation { get; set; }
    }
}
