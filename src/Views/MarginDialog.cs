/*
 * Holds five page margins (top, left, right, bottom, gutter) in public float fields and lets the
 * user edit them in text boxes. Load writes each field into its box through make_string. When a
 * box loses focus, its text is parsed, and only a non-negative number replaces the field; the box
 * is then rewritten from the field. OK parses all five boxes again before closing, and Cancel just
 * closes. Values accepted by Leave handlers stay in the fields even after Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

using ActiveReports_Viewer;

namespace ActiveReports_Viewer.Views
{
	/// <summary>
	/// Dialog for editing the report page margins.
	/// </summary>
	public class MarginDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button bttnHelp;
		private System.Windows.Forms.Button bttnCANCEL;
		private System.Windows.Forms.Button bttnOK;
		private System.Windows.Forms.TextBox mTop;
		private System.Windows.Forms.TextBox mBottom;
		private System.Windows.Forms.TextBox mRight;
		private System.Windows.Forms.TextBox mLeft;
		private System.Windows.Forms.Label Label_Top;
		private System.Windows.Forms.Label Label_Left;
		private System.Windows.Forms.Label Label_Right;
		private System.Windows.Forms.Label Label_Bottom;
		private System.Windows.Forms.Label Label_Gutter;
		private System.Windows.Forms.TextBox mGutter;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// Margin values shown on Load and overwritten only by a non-negative parse in the Leave or
		/// OK handlers.
		/// </summary>
		public float m_T;
		public float m_L;
		public float m_R;
		public float m_B;
		public float m_G;

		/// <summary>
		/// Returns the fallback text when the key is missing (GetString gives null) or maps to an
		/// empty string.
		/// </summary>
		string ReadResource(ResourceManager rm, string ids, string text)
		{
			string s = rm.GetString(ids);
			if (s != null && s.Length > 0) text = s;
			return text;
		}
		
		/// <summary>
		/// Built-in English text, kept whenever LoadResources finds no localized value.
		/// </summary>
		string m_file_not_found = "(file not found)";
		string m_warning = "Warning";
		string m_ok = "OK";
		string m_cancel = "Cancel";
		string m_help = "Help";
		
		void LoadResources()
		{
			ResourceManager rm = new ResourceManager("ActiveReports_Viewer.Properties.Resources", Assembly.GetExecutingAssembly());
			m_file_not_found = ReadResource(rm, "file_not_found", "(file not found)");
			m_warning = ReadResource(rm, "warning", "Warning");
			m_ok = ReadResource(rm, "ok", "OK");
			m_cancel = ReadResource(rm, "cancel", "Cancel");
			m_help = ReadResource(rm, "help", "Help");
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarginDialog));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.bttnHelp = new System.Windows.Forms.Button();
			this.bttnCANCEL = new System.Windows.Forms.Button();
			this.bttnOK = new System.Windows.Forms.Button();
			this.mTop = new System.Windows.Forms.TextBox();
			this.mBottom = new System.Windows.Forms.TextBox();
			this.mRight = new System.Windows.Forms.TextBox();
			this.mLeft = new System.Windows.Forms.TextBox();
			this.Label_Top = new System.Windows.Forms.Label();
			this.Label_Left = new System.Windows.Forms.Label();
			this.Label_Right = new System.Windows.Forms.Label();
			this.Label_Bottom = new System.Windows.Forms.Label();
			this.Label_Gutter = new System.Windows.Forms.Label();
			this.mGutter = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Silver;
			this.imageList1.Images.SetKeyName(0, "ok_check.bmp");
			this.imageList1.Images.SetKeyName(1, "cancel.bmp");
			this.imageList1.Images.SetKeyName(2, "help.bmp");
			// 
			// bttnHelp
			// 
			this.bttnHelp.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.bttnHelp, "bttnHelp");
			this.bttnHelp.ImageList = this.imageList1;
			this.bttnHelp.Name = "bttnHelp";
			this.bttnHelp.UseVisualStyleBackColor = false;
			this.bttnHelp.Click += new System.EventHandler(this.bttnHelp_Click);
			// 
			// bttnCANCEL
			// 
			this.bttnCANCEL.BackColor = System.Drawing.SystemColors.Control;
			this.bttnCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.bttnCANCEL, "bttnCANCEL");
			this.bttnCANCEL.ImageList = this.imageList1;
			this.bttnCANCEL.Name = "bttnCANCEL";
			this.bttnCANCEL.UseVisualStyleBackColor = false;
			this.bttnCANCEL.Click += new System.EventHandler(this.bttnCANCEL_Click);
			// 
			// bttnOK
			// 
			this.bttnOK.BackColor = System.Drawing.SystemColors.Control;
			this.bttnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.bttnOK, "bttnOK");
			this.bttnOK.ImageList = this.imageList1;
			this.bttnOK.Name = "bttnOK";
			this.bttnOK.UseVisualStyleBackColor = false;
			this.bttnOK.Click += new System.EventHandler(this.bttnOK_Click);
			// 
			// mTop
			// 
			resources.ApplyResources(this.mTop, "mTop");
			this.mTop.Name = "mTop";
			this.mTop.Leave += new System.EventHandler(this.mTop_Leave);
			// 
			// mBottom
			// 
			resources.ApplyResources(this.mBottom, "mBottom");
			this.mBottom.Name = "mBottom";
			this.mBottom.Leave += new System.EventHandler(this.mBottom_Leave);
			// 
			// mRight
			// 
			resources.ApplyResources(this.mRight, "mRight");
			this.mRight.Name = "mRight";
			this.mRight.Leave += new System.EventHandler(this.mRight_Leave);
			// 
			// mLeft
			// 
			resources.ApplyResources(this.mLeft, "mLeft");
			this.mLeft.Name = "mLeft";
			this.mLeft.Leave += new System.EventHandler(this.mLeft_Leave);
			// 
			// Label_Top
			// 
			resources.ApplyResources(this.Label_Top, "Label_Top");
			this.Label_Top.Name = "Label_Top";
			// 
			// Label_Left
			// 
			resources.ApplyResources(this.Label_Left, "Label_Left");
			this.Label_Left.Name = "Label_Left";
			// 
			// Label_Right
			// 
			resources.ApplyResources(this.Label_Right, "Label_Right");
			this.Label_Right.Name = "Label_Right";
			// 
			// Label_Bottom
			// 
			resources.ApplyResources(this.Label_Bottom, "Label_Bottom");
			this.Label_Bottom.Name = "Label_Bottom";
			// 
			// Label_Gutter
			// 
			resources.ApplyResources(this.Label_Gutter, "Label_Gutter");
			this.Label_Gutter.Name = "Label_Gutter";
			// 
			// mGutter
			// 
			resources.ApplyResources(this.mGutter, "mGutter");
			this.mGutter.Name = "mGutter";
			this.mGutter.Leave += new System.EventHandler(this.mGutter_Leave);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Label_Gutter);
			this.groupBox1.Controls.Add(this.mGutter);
			this.groupBox1.Controls.Add(this.Label_Bottom);
			this.groupBox1.Controls.Add(this.Label_Top);
			this.groupBox1.Controls.Add(this.Label_Left);
			this.groupBox1.Controls.Add(this.Label_Right);
			this.groupBox1.Controls.Add(this.mBottom);
			this.groupBox1.Controls.Add(this.mRight);
			this.groupBox1.Controls.Add(this.mLeft);
			this.groupBox1.Controls.Add(this.mTop);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// MarginDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.bttnHelp);
			this.Controls.Add(this.bttnCANCEL);
			this.Controls.Add(this.bttnOK);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarginDialog";
			this.Load += new System.EventHandler(this.MarginDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public MarginDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			CultureInfo ci = new CultureInfo( System.Threading.Thread.CurrentThread.CurrentCulture.LCID );
			// Must run before InitializeComponent, because ComponentResourceManager picks its
			// localized resources from CurrentUICulture at that point.
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
			System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			
			InitializeComponent();
			LoadResources();
		}

		private string make_string( float value )
		{
			// The zero section covers 0, so 0 gives "0.000" and then "0.0". Trailing zeros are
			// trimmed, so 1.5 becomes "1.500" and then "1.5", while 2 becomes "2." and then gets a
			// "0" back. Negative values come out in parentheses, ending in ')', so nothing is
			// trimmed from them.
			string s = value.ToString("##0.000;(##0.000);0.000").TrimEnd(new Char[] {'0'});
			int n = s.Length;
			if (s[n-1] == '.') s += '0';
			return s;
		}

		private void MarginDialog_Load(object sender, System.EventArgs e)
		{
			toolTip1.SetToolTip(bttnOK, m_ok);
			toolTip1.SetToolTip(bttnCANCEL, m_cancel);
			toolTip1.SetToolTip(bttnHelp, m_help);

			// Uses whatever the fields held before the dialog was shown; a new instance starts
			// them at 0.
			mTop.Text = make_string( m_T );
			mLeft.Text = make_string( m_L );
			mRight.Text = make_string( m_R );
			mBottom.Text = make_string( m_B );
			mGutter.Text = make_string( m_G );
		}

		private void bttnOK_Click(object sender, System.EventArgs e)
		{
			float v;
			
			// Empty, unparsable or negative text leaves the field unchanged, so a bad entry never
			// overwrites a stored margin. The parse uses the thread culture the constructor set.
			if (mTop.Text.Length > 0)
			{
				if (float.TryParse(mTop.Text, out v) && v >= 0.0f) m_T = v;
			}

			if (mLeft.Text.Length > 0)
			{
				if (float.TryParse(mLeft.Text, out v) && v >= 0.0f) m_L = v;
			}

			if (mRight.Text.Length > 0)
			{
				if (float.TryParse(mRight.Text, out v) && v >= 0.0f) m_R = v;
			}

			if (mBottom.Text.Length > 0)
			{
				if (float.TryParse(mBottom.Text, out v) && v >= 0.0f) m_B = v;
			}
			
			if (mGutter.Text.Length > 0)
			{
				if (float.TryParse(mGutter.Text, out v) && v >= 0.0f) m_G = v;
			}
			
			// The button's DialogResult is OK, so a ShowDialog caller gets OK back after this
			// Close.
			this.Close();
		}

		private void bttnHelp_Click(object sender, System.EventArgs e)
		{
			Help.HelpBrowser.Show("Machine/ActiveReports_Report_Margins.htm");
		}

		private void bttnCANCEL_Click(object sender, System.EventArgs e)
		{
			// Fields already changed by Leave handlers are not restored here.
			this.Close();
		}

		private void mTop_Leave(object sender, System.EventArgs e)
		{
			if (mTop.Text.Length > 0)
			{
				float v;
				if (float.TryParse(mTop.Text, out v) && v >= 0.0f) m_T = v;	// Do not allow negative values
			}
			// Rewriting the box from the field turns rejected input back into the last accepted
			// value, e.g. "-3" is shown as the previous value.
			mTop.Text = make_string( m_T );
		}

		private void mLeft_Leave(object sender, System.EventArgs e)
		{
			if (mLeft.Text.Length > 0)
			{
				float v;
				if (float.TryParse(mLeft.Text, out v) && v >= 0.0f) m_L = v;
			}
			mLeft.Text = make_string( m_L );
		}

		private void mRight_Leave(object sender, System.EventArgs e)
		{
			if (mRight.Text.Length > 0)
			{
				float v;
				if (float.TryParse(mRight.Text, out v) && v >= 0.0f) m_R = v;
			}
			mRight.Text = make_string( m_R );
		}

		private void mBottom_Leave(object sender, System.EventArgs e)
		{
			if (mBottom.Text.Length > 0)
			{
				float v;
				if (float.TryParse(mBottom.Text, out v) && v >= 0.0f) m_B = v;
			}
			mBottom.Text = make_string( m_B );
		}

		private void mGutter_Leave(object sender, System.EventArgs e)
		{
			if (mGutter.Text.Length > 0)
			{
				float v;
				if (float.TryParse(mGutter.Text, out v) && v >= 0.0f) m_G = v;
			}
			mGutter.Text = make_string( m_G );
		}
	}
}
