using System;
using System.Collections.Generic;
using System.IO;

namespace SuperMap.RealEstate.ToolKits.Configuration.IISCommandConfig
{
    /// <summary>
    /// 程序入口
    /// </summary>
    internal static class Program
    {
        #region 方法
        /// <summary>
        /// Writes both scripts into one folder. /silverlight and /junction may stand anywhere
        /// among the arguments; the first other argument is the folder (the current directory
        /// when there is none), and the next ten replace, in order, the values from AppServiceName
        /// to AppWebSiteVersion.
        /// </summary>
        internal static void Main(string[] args)
        {
            bool withSilverlight = false;
            bool isJunction = false;
            List<string> values = new List<string>();
            foreach (string arg in args)
            {
                if (string.Equals(arg, "/silverlight", StringComparison.OrdinalIgnoreCase))
                    withSilverlight = true;
                else if (string.Equals(arg, "/junction", StringComparison.OrdinalIgnoreCase))
                    isJunction = true;
                else
                    values.Add(arg);
            }

            // The helper joins the folder to the file name as is, so it must end with a separator.
            string pathName = values.Count > 0 ? values[0] : Directory.GetCurrentDirectory();
            if (!pathName.EndsWith(Path.DirectorySeparatorChar.ToString()) && !pathName.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                pathName += Path.DirectorySeparatorChar;

            string[] site =
            {
                CurrObjectHelper.AppServiceName, CurrObjectHelper.AppServicePort, CurrObjectHelper.AppServicePath, CurrObjectHelper.AppServicePool, CurrObjectHelper.AppServiceVersion,
                CurrObjectHelper.AppWebSiteName, CurrObjectHelper.AppWebSitePort, CurrObjectHelper.AppWebSitePath, CurrObjectHelper.AppWebSitePool, CurrObjectHelper.AppWebSiteVersion
            };
            for (int i = 0; i < site.Length && i + 1 < values.Count; i++)
                site[i] = values[i + 1];

            CurrObjectHelper.BuildSystemCommandFile(pathName, withSilverlight);
            CurrObjectHelper.BuildUserCommandFile(pathName,
                site[0], site[1], site[2], site[3], site[4],
                site[5], site[6], site[7], site[8], site[9],
                isJunction);
            Console.WriteLine(pathName + CurrObjectHelper.SystemCommandFileName);
            Console.WriteLine(pathName + CurrObjectHelper.UserCommandFileName);
        }
        #endregion
    }
}
