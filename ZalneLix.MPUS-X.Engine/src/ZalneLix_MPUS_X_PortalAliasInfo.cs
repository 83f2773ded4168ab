using System;
using System.Xml.Serialization;

namespace ZalneLix.MPUS.X.Engine
{
	/// <summary>
	/// One row of alias sharing: which portal alias belongs to which portal, and whether it is
	/// shared.
	/// </summary>
	public class ZalneLix_MPUS_X_PortalAliasInfo
	{
		#region Private Members
		private int			mSharedAliasId;
		private int			mPortalId;
		private int			mPortalAliasID;
		private bool			mIsAliasShared;
		#endregion

		#region Public Properties
		/// <summary>
		/// Set by CBO from the column of the same name; a property renamed here stops being filled.
		/// </summary>
		public int SharedAliasId
			{
				get
					{
						return mSharedAliasId; 
					}
				set
					{
						mSharedAliasId = value; 
					}
			}
		public int PortalId
			{
				get
					{
						return mPortalId; 
					}
				set
					{
						mPortalId = value; 
					}
			}
		public int PortalAliasID
			{
				get
					{
						return mPortalAliasID; 
					}
				set
					{
						mPortalAliasID = value; 
					}
			}
		public bool IsAliasShared
			{
				get
					{
						return mIsAliasShared; 
					}
				set
					{
						mIsAliasShared = value; 
					}
			}
		#endregion

		#region Equals & GetHashCode
		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">obj is the Object to compare with the current Object.</param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Exact type match, so a subclass instance never equals a base instance even when the
			// ids agree.
			if(obj == null || !(this.GetType().Equals(obj.GetType())))
				return false;

			ZalneLix_MPUS_X_PortalAliasInfo the_info = (ZalneLix_MPUS_X_PortalAliasInfo)obj;
			// Identity rests on SharedAliasId alone; unsaved objects that all hold 0 compare
			// equal.
			return this.mSharedAliasId.Equals(the_info.SharedAliasId);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. GetHashCode is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>Returns the hash code for the generated for instance of the Object.</returns>
		public override int GetHashCode()
		{
			// Derived from the same field as Equals, so equal objects share a hash; changing
			// SharedAliasId while the object is stored in a hashed collection makes it impossible
			// to find again.
			return mSharedAliasId.GetHashCode();
		}
		#endregion

		
	}

}
