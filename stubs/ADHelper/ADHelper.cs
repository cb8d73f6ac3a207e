// Stand-in for the company's Active Directory login (JalveRen.Employee.ADHelper, not to be had outside the company):
// checks the accounts listed in the back office's appSettings "ADAccounts" as "name|password|real name;…".
// The n-th listed account has UserID n; a refused login returns a user with UserID 0.
using System;
using System.Configuration;
using JalveRen.Models;

namespace JalveRen.Models
{
    public class UserModel
    {
        public int UserID { get; set; }
        public string UserRealName { get; set; }
    }
}

namespace JalveRen.Employee
{
    public class ADHelper
    {
        public static UserModel AdLoginReturnUser(string name, string password)
        {
            var accounts = (ConfigurationManager.AppSettings["ADAccounts"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < accounts.Length; i++)
            {
                var fields = accounts[i].Split('|');
                if (fields.Length == 3 && string.Equals(fields[0], name, StringComparison.OrdinalIgnoreCase) && fields[1] == password)
                    return new UserModel { UserID = i + 1, UserRealName = fields[2] };
            }
            return new UserModel { UserID = 0 };
        }
    }
}
