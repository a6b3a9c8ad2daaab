/*
 * Plain data holders with public fields and no methods; RegDATA creates one of each class below
 * plus four margin objects at construction, so none of its fields start null.
 */
using System.Windows.Forms;
using System.Collections;

namespace ActiveReports_Viewer.Classes
{
    #region Report Data
    public class RegDATA
    {
        public RegRunDATA rr = new RegRunDATA();
        public RunDlgDATA rd = new RunDlgDATA();

        public MarginDATA SHT_Margins = new MarginDATA();
        public MarginDATA PRT_Margins = new MarginDATA();
        public MarginDATA SST_Margins = new MarginDATA();
        public MarginDATA USE_Margins = new MarginDATA();
    }
    public class RegRunDATA
    {
        /// <summary>
        /// Untyped lists, so readers must cast each element back.
        /// </summary>
        public ArrayList x = new ArrayList();
        public ArrayList r = new ArrayList();
        public ArrayList t = new ArrayList();
    }
    public class RunDlgDATA
    {
        /// <summary>
        /// Text fields start empty rather than null, and the flags start false.
        /// </summary>
        public string XML_Text = "", RPX_Text = "", SHT_Text = "", PRT_Text = "", SST_Text = "", USE_Text = "";
        public bool XML_Active, RPX_Active, SHT_Active, PRT_Active, SST_Active, USE_Active;
    }
    #endregion
}
