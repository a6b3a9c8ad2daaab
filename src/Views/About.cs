/*
 * Builds a fixed-size, centred about dialog that shows the product name and version from the
 * application's metadata. It has a single OK button, which Enter also triggers, and the button
 * closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ActiveReports_Viewer.Views
{
	/// <summary>
	/// A plain about box with the program's title and version.
	/// </summary>
	public class About : Form
	{
		public About()
		{
			Text = "About " + Application.ProductName;
			ClientSize = new Size( 300, 120 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			// Closing in the Click handler shuts the box even when it is shown without ShowDialog,
			// where DialogResult alone does not.
			Button bttnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point( 112, 84 ) };
			bttnOK.Click += delegate { Close(); };
			Controls.Add( new Label { Text = Application.ProductName + "\nVersion " + Application.ProductVersion, Location = new Point( 12, 12 ), Size = new Size( 276, 60 ), TextAlign = ContentAlignment.MiddleCenter } );
			Controls.Add( bttnOK );
			AcceptButton = bttnOK;
		}
	}
}
