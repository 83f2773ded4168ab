using System.Data;

namespace ZalneLix.MPUS.X.MPUSObject
{
    /// <summary>
    /// Sharing settings of one portal, read from the first row of the settings reader. A portal
    /// with no row gets the defaults (everything shared) and UpdateSetting, so callers write them.
    /// </summary>
    public class XPortalSettings
    {
        private int _PortalID;
        private int _ShareRole = 1;
        private int _ShareGroup = 1;
        private int _ShareUserInRole = 1;
        private bool _UpdateSetting = true;

        /// <summary>
        /// Reads the row itself and closes the reader, which some callers never close; closing it
        /// again afterwards is harmless.
        /// </summary>
        public XPortalSettings(IDataReader dr, int portalId)
        {
            _PortalID = portalId;
            if (dr.Read())
            {
                _ShareRole = int.Parse(dr["ShareRole"].ToString());
                _ShareGroup = int.Parse(dr["ShareGroup"].ToString());
                _ShareUserInRole = int.Parse(dr["ShareUserInRole"].ToString());
                _UpdateSetting = false;
            }
            dr.Close();
        }

        public int PortalID
        {
            get { return _PortalID; }
        }

        public int ShareRole
        {
            get { return _ShareRole; }
        }

        public int ShareGroup
        {
            get { return _ShareGroup; }
        }

        public int ShareUserInRole
        {
            get { return _ShareUserInRole; }
        }

        /// <summary>
        /// True when the portal had no settings row and the defaults are to be saved.
        /// </summary>
        public bool UpdateSetting
        {
            get { return _UpdateSetting; }
        }
    }
}
