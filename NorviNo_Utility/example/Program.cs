using System;
using JalveRen.SMS;
using JalveRen.String;

namespace Example
{
    /// <summary>
    /// NorviNo_Utility 範例: Example.exe 文字 密碼 亂數長度 簡訊API網址 行動電話 簡訊內容
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Exactly six arguments are required; otherwise usage goes to stderr and the exit code
            // is 1.
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: Example.exe <text> <password> <random length> <SMS API url> <phone> <message>");
                return 1;
            }
            string encrypted = NorviNoEncryptor.Encrypt(args[0], args[1]);
            Console.WriteLine("Encrypt: " + encrypted);
            var decrypted = NorviNoEncryptor.Decrypt(encrypted, args[1]);
            Console.WriteLine("Decrypt: " + decrypted.Item1 + " " + decrypted.Item2);
            // int.Parse throws on a non-numeric third argument.
            Console.WriteLine("GetRandomNumber: " + StringHelper.GetRandomNumber(int.Parse(args[2])));
            // The arguments map as url, phone, message, with frominfo "Example", category 1 and
            // direct sending.
            Console.WriteLine("SMSHelper.Send: " + SMSHelper.Send(args[3], args[4], args[5], "Example", 1, true));
            return 0;
        }
    }
}
