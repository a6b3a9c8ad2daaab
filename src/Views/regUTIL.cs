using System;
using Microsoft.Win32;

namespace ActiveReports_Viewer.Views
{
	/// <summary>
	/// Reads the report folders and the last used path from the shared registry key.
	/// </summary>
	public class regUTIL : System.Windows.Forms.Form
	{
		protected const string AR_REGISTRY_KEY = "Software\\CNC Software, Inc.\\Reports";

		string m_dorriria_reports_folder;
		string m_reports_folder;
		string m_shared_folder;

		string m_last_path;

		/// <summary>
		/// CreateSubKey creates the key if it is absent. A missing value makes GetValue return
		/// null, ToString then throws, and the catch turns that into a null result.
		/// </summary>
		string GetRegStr( string vkey )
		{
			string retval = null;
			RegistryKey shared_reg_key = Registry.CurrentUser.CreateSubKey( AR_REGISTRY_KEY );
			try {
				retval = shared_reg_key.GetValue( vkey, null).ToString();
			}
			catch (Exception) {
			}
			finally {
				if (shared_reg_key != null) shared_reg_key.Close();
			}
			
			return retval;
		}

		/// <summary>
		/// A null result is not cached, so the registry is read again on the next call.
		/// </summary>
		string GetDorririaReportsFolder()
		{
			string retval = m_dorriria_reports_folder;
			if (retval == null) retval = GetRegStr( "Folder" );
			m_dorriria_reports_folder = retval;
			return retval;
		}

		string GetSharedDirectory()
		{
			string retval = m_shared_folder;
			if (retval == null) retval = GetRegStr( "SharedDir" );
			m_shared_folder = retval;
			return retval;
		}

		/// <summary>
		/// Lookup order is "Folder" as stored, then "SharedDir" plus \COMMON\REPORTS, then the
		/// executable's folder plus \COMMON\REPORTS. For example, SharedDir "D:\Shared\" gives
		/// "D:\Shared\COMMON\REPORTS".
		/// </summary>
		public string GetReportsDirectory()
		{
			string retval = m_reports_folder;
			if (retval == null)
			{
				retval = GetDorririaReportsFolder();
				if (retval != null)
				{
					// Strip off trailing backslash if necessary
					int len = retval.Length - 1;
					// The len >= 1 test keeps a lone "\" intact.
					if (len >= 1 && retval[len] == '\\') retval = retval.Remove( len );
				}
				else
				{
					retval = GetSharedDirectory();
					if (retval != null)
					{
						// Strip off trailing backslash if necessary
						int len = retval.Length - 1;
						if (len >= 1 && retval[len] == '\\') retval = retval.Remove( len );
					}
					if (retval != null) retval += @"\COMMON\REPORTS";
				}
			}
			if (retval == null)
			{
				// Last ditch result is to assume tree is under executable
				retval = System.IO.Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath );
				if (retval != null) retval += @"\COMMON\REPORTS";
			}
			
			m_reports_folder = retval;
			return retval;
		}

		/// <summary>
		/// Falls back to the reports directory when no "LastPath" value is stored.
		/// </summary>
		public string GetLastPath()
		{
			string retval = m_last_path;
			if (retval == null)
				retval = GetRegStr( "LastPath" );
			if (retval == null)
				retval = GetReportsDirectory();
			m_last_path = retval;
			return retval;
		}

		/// <summary>
		/// Returns false if the write throws; else m_last_path is updated, so GetLastPath on this
		/// instance returns the value just stored.
		/// </summary>
		public bool SetLastPath( string value )
		{
			RegistryKey shared_reg_key = Registry.CurrentUser.CreateSubKey(AR_REGISTRY_KEY);
			bool okay = true;
			try {
				shared_reg_key.SetValue("LastPath", value);
				m_last_path = value;
			}
			catch (Exception) {
				okay = false;
			}
			finally {
				if (shared_reg_key != null) shared_reg_key.Close();
			}

			return okay;
		}
	}
}
