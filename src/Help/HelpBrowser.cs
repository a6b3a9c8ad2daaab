/*
 * Opens help pages in the program that Windows associates with .htm files. The static constructor
 * reads the help folder from DorririaFolders and asks the shell, through AssocQueryString, for the
 * executable registered to open .htm. Show forwards to ShowHtml5Help. That method builds a file
 * URI to a page under the help folder and starts the browser with that URI as its argument.
 * ShowHtml5Help returns false when no browser was found or default.htm is missing; Show discards
 * that result.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace ActiveReports_Viewer.Help
{
    static class HelpBrowser
    {
        private const string DorririaChmHelpFileName = "DorririaHelp.chm";
        private const string DorririaHtml5HelpFileName = "default.htm";

        private static readonly string DefaultBrowserPath;
        private static readonly string HelpFilePath;

        /// <summary>
        /// Runs once, before the first call to Show, so both the help folder and the browser path
        /// are fixed for the life of the process.
        /// </summary>
        static HelpBrowser()
        {
            HelpFilePath = DorririaFolders.HelpFolder;
            int installedLanguage = DorririaFolders.InstalledLanguage;

            // Constructing the culture throws CultureNotFoundException for an unsupported language
            // identifier, and the catch swallows that exception.
            try
            {
                new CultureInfo(installedLanguage);
            }
            catch (CultureNotFoundException)
            {
                CultureInfo.GetCultureInfo("en-US");
            }

            // The first call passes a null buffer so that AssocQueryString writes the required
            // length, in characters, into pcchOut. The second call fills a buffer of that
            // capacity.
            uint pcchOut = 0;
            NativeMethods.AssocQueryString(NativeMethods.AssocFlags.Verify, NativeMethods.AssocString.Executable, ".htm", null, null, ref pcchOut);
            StringBuilder pszOut = new StringBuilder((int)pcchOut);
            NativeMethods.AssocQueryString(NativeMethods.AssocFlags.Verify, NativeMethods.AssocString.Executable, ".htm", "open", pszOut, ref pcchOut);
            DefaultBrowserPath = pszOut.ToString();

            // When the .htm association points at LaunchWinApp.exe, the path is replaced with a
            // shell:AppsFolder app identifier, so Process.Start launches the app through the
            // shell.
            if (DefaultBrowserPath.Contains("LaunchWinApp.exe"))
            {
                DefaultBrowserPath = "shell:AppsFolder\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge";
            }
        }

        public static void Show(string content)
        {
            ShowHtml5Help(content);
        }


        private static bool ShowHtml5Help(string content)
        {
            var path = System.IO.Path.Combine(HelpFilePath, DorririaHtml5HelpFileName);
            try
            {
                // Nothing is launched, and false is returned, when the association lookup gave no
                // path or default.htm is absent from the help folder.
                if (string.IsNullOrEmpty(HelpBrowser.DefaultBrowserPath) || System.IO.File.Exists(path) == false)
                {
                    return false;
                }

                // An empty content opens default.htm at the folder root; otherwise the page is
                // looked up under Content. For example, "Machine/Page.htm" becomes HelpFilePath +
                // "\Content\Machine/Page.htm".
                string contentPath = string.IsNullOrEmpty(content) ? @"\" + DorririaHtml5HelpFileName : @"\Content\" + content;
                var contentUri = new Uri(@"file://" + HelpBrowser.HelpFilePath + contentPath);

                // The browser receives the encoded AbsoluteUri of the page as its single
                // command-line argument.
                Process.Start(new ProcessStartInfo(HelpBrowser.DefaultBrowserPath, contentUri.AbsoluteUri));

            }
            catch (ArgumentException )
            {
                return false;
            }
            catch (InvalidOperationException ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                throw new SystemException(ex.Message, ex);
            }
            return true;
        }


        private static class NativeMethods
        {
            internal const uint S_OK = 0x00000000;
            internal const uint S_FALSE = 0x00000001;

            [Flags]
            internal enum AssocFlags
            {
                /// <summary>
                /// Verify asks the shell to check that the association and its executable are
                /// actually present.
                /// </summary>
                Verify = 0x00000040,
            }

            internal enum AssocString
            {
                Command = 1,
                Executable = 2,
            }

            /// <summary>
            /// CharSet.Unicode makes the wide-character entry point write UTF-16 into the
            /// StringBuilder; pcchOut is the buffer size on input and the length written on output.
            /// </summary>
            [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern uint AssocQueryString(
                AssocFlags flags,
                AssocString str,
                string pszAssoc,
                string pszExtra,
                [Out] StringBuilder pszOut,
                [In, Out] ref uint pcchOut);

        }
    }
}
