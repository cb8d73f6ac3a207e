// Stand-in for the member site (its sign-in service, which can't be had here): prints the "profile" cookie that the
// member site writes for a signed-in member, each value encrypted with NorviNoEncryptor and the sites' EncryptPwd.
//   mono stubs/MemberSite/bin/MemberSite.exe <EncryptPwd> <MemberID> <account> <user name> <nickname> <e-mail>
using System;
using JalveRen.String;

namespace MemberSite
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: MemberSite.exe <EncryptPwd> <MemberID> <account> <user name> <nickname> <e-mail>");
                return 1;
            }
            Func<string, string> encrypt = text => NorviNoEncryptor.Encrypt(text, args[0]);
            Console.WriteLine("profile=uid={0}&mid={1}&uname={2}&unick={3}&em={4}&sem={4}",
                encrypt(args[2]), encrypt(args[1]), encrypt(args[3]), encrypt(args[4]), encrypt(args[5]));
            return 0;
        }
    }
}
