using System;
using System.Collections;
using System.Data;
using System.Security.Cryptography;

using DotNetNuke.Common.Utilities;
using DotNetNuke.Common.Lists;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;

namespace ZalneLix.MPUS.X.Engine
{
	/// <summary>
	/// A thin wrapper over the DataProvider. Domain, LastCheck and DomainStatus are passed exactly
	/// as the info object holds them, which is ciphertext when EncryptInput was on at assignment.
	/// </summary>
	public class ZalneLix_MPUSX_LicenseDomainsController
	{
		#region Public Methods
		
		/// <summary>
		/// Adds a new ZalneLix_MPUS_X_LicenseDomains record to the database 
		/// </summary>
		/// <param name="zalneLix_MPUS_X_LicenseDomains">A ZalneLix_MPUSX_LicenseDomainsInfo object</param>
		/// <returns>Returns the ID of the newly added record</returns>
		public int Add(ZalneLix_MPUSX_LicenseDomainsInfo zalneLix_MPUS_X_LicenseDomains)
		{
			// The scalar returned by the provider is converted to int as the new record's id.
			return Convert.ToInt32(DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsAdd(
				zalneLix_MPUS_X_LicenseDomains.Domain,
				zalneLix_MPUS_X_LicenseDomains.LastCheck,
				zalneLix_MPUS_X_LicenseDomains.DomainStatus
				));
		
		}		
		
		/// <summary>
		/// Updates a ZalneLix_MPUS_X_LicenseDomains record in the database 
		/// </summary>
		/// <param name="zalneLix_MPUS_X_LicenseDomains">A ZalneLix_MPUSX_LicenseDomainsInfo object</param>
	    public void Update(ZalneLix_MPUSX_LicenseDomainsInfo zalneLix_MPUS_X_LicenseDomains)
		{
            DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsUpdate(
			    zalneLix_MPUS_X_LicenseDomains.DomainLicId,
				zalneLix_MPUS_X_LicenseDomains.Domain,
				zalneLix_MPUS_X_LicenseDomains.LastCheck,
				zalneLix_MPUS_X_LicenseDomains.DomainStatus
				);
		} 
		
		/// <summary>
		/// Deletes a ZalneLix_MPUS_X_LicenseDomains from the database 
		/// </summary>
		/// <param name="DomainLicId">The primary key of the record to delete</param>
		public void Delete(int DomainLicId)
		{
            DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsDelete(DomainLicId);
		}

		/// <summary>
		/// Gets a single ZalneLix_MPUSX_LicenseDomainsInfo object from the database
		/// </summary>
		/// <param name="DomainLicId">Primary key of the ZalneLix_MPUSX_LicenseDomainsInfo object to retrieve</param>
		public ZalneLix_MPUSX_LicenseDomainsInfo GetItem(int DomainLicId)
		{
			// The reader is closed and disposed in the finally block whether filling the object
			// succeeds or throws.
			IDataReader dr = null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsGet(DomainLicId);
				return (ZalneLix_MPUSX_LicenseDomainsInfo)CBO.FillObject(dr, typeof(ZalneLix_MPUSX_LicenseDomainsInfo) );
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
					dr.Dispose();
				}
			}
		}		

		/// <summary>
		/// Gets the count of all ZalneLix_MPUS_X_LicenseDomainss
		/// </summary>
		public int CountAll() 
		{
			return Convert.ToInt32(DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsCountAll());
		}
			
		/// <summary>
		/// Gets an collection of all ZalneLix_MPUS_X_LicenseDomainss
		/// </summary>
		public ArrayList GetAll()
		{
			// Closed in the finally block, as in GetItem, even when filling the collection throws.
			IDataReader dr = null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsGetAll();
				return CBO.FillCollection(dr, typeof(ZalneLix_MPUSX_LicenseDomainsInfo) );
			}
			finally
			{
				if (dr != null)
				{
					dr.Close();
					dr.Dispose();
				}
			}
		}

        /// <summary>
        /// Deletes all ZalneLix_MPUS_X_LicenseDomainss
        /// </summary>
        public void DeleteAll()
        {
            DataProvider.Instance().ZalneLix_MPUS_X_LicenseDomainsDeleteAll();
        }

		#endregion
		

	}



}
