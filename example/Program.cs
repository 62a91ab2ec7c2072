namespace Torvoza.Kingshop.Api.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Api.Common;
    using Torvoza.Kingshop.Entity;

    /// <summary>
    /// Loads a shop's API info as the back office does, and signs the parameters given with the
    /// shop's AppSecret: Torvoza.Kingshop.Api.Example.exe SHOP_ID [key=value ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Torvoza.Kingshop.Api.Example.exe SHOP_ID [key=value ...]");
                return 2;
            }
            // The database lies beside the program, and is made from the shipped schema when it is
            // not there yet.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (!File.Exists(Path.Combine(folder, "kingshop.db")))
            {
                Commons.Execute(File.ReadAllText(Path.Combine(folder, "Schema.sql")));
            }
            try
            {
                ApiInfo apiInfo = new Common().GetApiInfo(args[0]);
                Console.WriteLine("PlatformID: " + apiInfo.PlatformID);
                Console.WriteLine("PlatformCode: " + apiInfo.PlatformCode);
                Console.WriteLine("IsCentral: " + apiInfo.IsCentral);
                var parameters = new Dictionary<string, string>();
                for (int i = 1; i < args.Length; i++)
                {
                    int equals = args[i].IndexOf('=');
                    parameters[args[i].Substring(0, equals)] = args[i].Substring(equals + 1);
                }
                Console.WriteLine("Sign: " + Common.GetSign(parameters, apiInfo.AppSecret));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
