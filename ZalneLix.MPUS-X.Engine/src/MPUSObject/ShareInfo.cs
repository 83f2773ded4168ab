using System.Data;

namespace ZalneLix.MPUS.X.MPUSObject
{
    /// <summary>
    /// The two sharing flags of one portal in one shared area, read from the first row of the
    /// assignment reader; both stay 0 when the portal is not in the area.
    /// </summary>
    public class ShareInfo : IShareInfo
    {
        private int _SharePortalUser;
        private int _ShareSAUser;

        /// <summary>
        /// Reads the row itself; the caller keeps the reader and closes it.
        /// </summary>
        public ShareInfo(IDataReader dr)
        {
            if (dr.Read())
            {
                _SharePortalUser = int.Parse(dr["SharePortalUser"].ToString());
                _ShareSAUser = int.Parse(dr["ShareSAUser"].ToString());
            }
        }

        public int SharePortalUser
        {
            get { return _SharePortalUser; }
        }

        public int ShareSAUser
        {
            get { return _ShareSAUser; }
        }
    }
}
