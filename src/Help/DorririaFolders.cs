using System.Globalization;
using System.IO;

namespace ActiveReports_Viewer.Help
{
    /// <summary>
    /// Where the help pages are installed (Help beside the executable) and the installed language.
    /// </summary>
    static class DorririaFolders
    {
        public static string HelpFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(DorririaFolders).Assembly.Location), "Help"); }
        }

        public static int InstalledLanguage
        {
            get { return CultureInfo.InstalledUICulture.LCID; }
        }
    }
}
