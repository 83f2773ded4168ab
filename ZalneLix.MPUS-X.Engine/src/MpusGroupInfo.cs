using System.Data;

namespace ZalneLix.MPUS.X.Engine
{
    /// <summary>
    /// Used for MPUS group
    /// </summary>
    public class MpusGroupInfo
    {
        private int _MPUS_GroupId;
        private string _GroupName;
        private int _PortalId;
        private int _GroupId;
        private int _SharedGroup;

        /// <summary>
        /// Initializes a new instance of the info.
        /// </summary>
        /// <param name="dr">The IDataReader.</param>
		public MpusGroupInfo(IDataReader dr)
		{
            // Each column goes through ToString and int.Parse. A DBNull column becomes an empty
            // string and throws FormatException, so these columns must hold integers.
            _MPUS_GroupId = int.Parse((dr["MPUS_GroupId"]).ToString());
            _PortalId = int.Parse((dr["PortalID"]).ToString());
            _GroupId = int.Parse((dr["GroupId"]).ToString());
            _SharedGroup = int.Parse((dr["SharedGroup"]).ToString());
            // Set through the property. A DBNull GroupName becomes an empty string rather than
            // null.
            GroupName = (dr["GroupName"]).ToString();
		}

        /// <summary>
        /// Initializes a new instance of the info.
        /// </summary>
        /// <param name="MPUS_GroupId">Primary key.</param>
        /// <param name="GroupName">MPUS group name.</param>
        /// <param name="portalId">Portal Id.</param>
        /// <param name="GroupId">Group Id.</param>
        /// <param name="SharedGroup">shared group.</param>
        public MpusGroupInfo(int MPUS_GroupId, string GroupName, int portalId, int GroupId, int SharedGroup)
		{
			_MPUS_GroupId = MPUS_GroupId;
			_GroupName = GroupName;
            _PortalId = portalId;
            _GroupId = GroupId;
            _SharedGroup = SharedGroup;
        }

        /// <summary>
        /// Primary key.
        /// </summary>
        public int MPUS_GroupId
        {
            get { return _MPUS_GroupId; }
            set { _MPUS_GroupId = value; }
        }

        /// <summary>
        /// Gets or sets the group name.
        /// </summary>
        /// <value>
        /// The group name.
        /// </value>
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }

        /// <summary>
        /// Gets and sets the PortalId.
        /// </summary>
        /// <value>The portal id.</value>
        public int PortalId
        {
            get { return _PortalId; }
            set { _PortalId = value; }
        }

        /// <summary>
        /// Gets and sets the GroupId.
        /// </summary>
        /// <value>
        /// The group id.
        /// </value>
        public int GroupId
        {
            get { return _GroupId; }
            set { _GroupId = value; }
        }

        /// <summary>
        /// Gets and sets the SharedGroup.
        /// </summary>
        /// <value>shared group.</value>
        public int SharedGroup
        {
            get { return _SharedGroup; }
            set { _SharedGroup = value; }
        }

    }
}
