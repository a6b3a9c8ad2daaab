using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.Win32;
using ActiveReports_Viewer.Classes;

namespace ActiveReports_Viewer.Views
{
	/// <summary>
	/// Keeps the Run dialog's choices, the four margin sets and the /rr batch lists (rr.x, rr.r,
	/// rr.t) in the shared registry key. Runs started with /atp use its ATP subkey.
	/// </summary>
	public class regFORM : regUTIL
	{
		public RegDATA m_data = new RegDATA();

		static RegistryKey OpenKey( bool atp )
		{
			return Registry.CurrentUser.CreateSubKey( atp ? AR_REGISTRY_KEY + "\\ATP" : AR_REGISTRY_KEY );
		}

		/// <summary>
		/// A value not stored yet reads as RegDATA's default.
		/// </summary>
		public void read_data( bool atp )
		{
			m_data = new RegDATA();
			RegistryKey key = OpenKey( atp );
			try {
				foreach (FieldInfo f in typeof(RunDlgDATA).GetFields())
				{
					object v = key.GetValue( f.Name );
					if (v != null) f.SetValue( m_data.rd, f.FieldType == typeof(bool) ? (object)(v.ToString() == "1") : v.ToString() );
				}
				foreach (FieldInfo set in typeof(RegDATA).GetFields())
				{
					if (set.FieldType != typeof(MarginDATA)) continue;
					foreach (FieldInfo f in typeof(MarginDATA).GetFields())
					{
						object v = key.GetValue( set.Name + "." + f.Name );
						if (v != null) f.SetValue( set.GetValue( m_data ), float.Parse( v.ToString(), CultureInfo.InvariantCulture ) );
					}
				}
				foreach (FieldInfo list in typeof(RegRunDATA).GetFields())
				{
					// Mono's registry gives an empty entry back as null.
					string[] v = key.GetValue( "rr." + list.Name ) as string[];
					if (v != null) foreach (string s in v) ((ArrayList)list.GetValue( m_data.rr )).Add( s ?? "" );
				}
			}
			finally {
				key.Close();
			}
		}

		public void write_data( bool atp )
		{
			RegistryKey key = OpenKey( atp );
			try {
				foreach (FieldInfo f in typeof(RunDlgDATA).GetFields())
				{
					object v = f.GetValue( m_data.rd );
					key.SetValue( f.Name, f.FieldType == typeof(bool) ? ((bool)v ? 1 : 0) : v );
				}
				foreach (FieldInfo set in typeof(RegDATA).GetFields())
				{
					if (set.FieldType != typeof(MarginDATA)) continue;
					foreach (FieldInfo f in typeof(MarginDATA).GetFields())
						key.SetValue( set.Name + "." + f.Name, ((float)f.GetValue( set.GetValue( m_data ) )).ToString( CultureInfo.InvariantCulture ) );
				}
				foreach (FieldInfo list in typeof(RegRunDATA).GetFields())
					key.SetValue( "rr." + list.Name, ((ArrayList)list.GetValue( m_data.rr )).ToArray( typeof(string) ) );
			}
			finally {
				key.Close();
			}
		}

		public void clear_rr()
		{
			m_data.rr.x.Clear();
			m_data.rr.r.Clear();
			m_data.rr.t.Clear();
		}

		/// <summary>
		/// Repeats the last XML file until there is one for each report.
		/// </summary>
		public void make_xml_modal()
		{
			while (m_data.rr.x.Count > 0 && m_data.rr.x.Count < m_data.rr.r.Count)
				m_data.rr.x.Add( m_data.rr.x[m_data.rr.x.Count - 1] );
		}

		/// <summary>
		/// Gives each XML file a label, empty where none is stored.
		/// </summary>
		public void fill_txt()
		{
			while (m_data.rr.t.Count < m_data.rr.x.Count)
				m_data.rr.t.Add( "" );
		}
	}
}
