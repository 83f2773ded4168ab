/*
 * Maps portal-alias sharing records between ZalneLix_MPUS_X_PortalAliasInfo objects and the data
 * provider. Writes pass the object's fields straight to the provider. Reads fetch a reader from
 * DataProvider.Instance(), let DotNetNuke's CBO helper build one object or an ArrayList from it,
 * and close and dispose the reader in a finally block whether or not mapping succeeds.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using DotNetNuke;
using DotNetNuke.Common.Utilities;

namespace ZalneLix.MPUS.X.Engine
{

	/// <summary>
	/// Thin wrapper that maps ZalneLix_MPUS_X_PortalAliasInfo objects to the provider calls and
	/// takes care of reader cleanup.
	/// </summary>
	public class ZalneLix_MPUS_X_PortalAliasController
	{
		public int Add(ZalneLix_MPUS_X_PortalAliasInfo zalneLix_MPUS_X_PortalAlias)
			{
				// Update and Delete address a record by SharedAliasId, but Add does not send it.
				// The int returned is whatever the provider's add call returns.
				return DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasAdd(zalneLix_MPUS_X_PortalAlias.PortalId,zalneLix_MPUS_X_PortalAlias.PortalAliasID,zalneLix_MPUS_X_PortalAlias.IsAliasShared); 
			}

		public void Update(ZalneLix_MPUS_X_PortalAliasInfo zalneLix_MPUS_X_PortalAlias)
			{
				DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasUpdate(zalneLix_MPUS_X_PortalAlias.SharedAliasId,zalneLix_MPUS_X_PortalAlias.PortalId,zalneLix_MPUS_X_PortalAlias.PortalAliasID,zalneLix_MPUS_X_PortalAlias.IsAliasShared); 
			}

		public void Delete(int SharedAliasId)
			{
				DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasDelete(SharedAliasId); 
			}

		public ZalneLix_MPUS_X_PortalAliasInfo GetItem(int SharedAliasId)
		{
			ZalneLix_MPUS_X_PortalAliasInfo	zalneLix_MPUS_X_PortalAlias = null;
			IDataReader dr =null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasGet(SharedAliasId); 
				// CBO.FillObject copies the reader's columns onto properties with matching names.
				// With no matching row it yields null, so callers should check the result.
				zalneLix_MPUS_X_PortalAlias=(ZalneLix_MPUS_X_PortalAliasInfo)CBO.FillObject(dr,typeof(ZalneLix_MPUS_X_PortalAliasInfo));  
			}
			finally
				{

					// dr is still null if the provider call itself threw. The check prevents a
					// NullReferenceException here that would replace the original exception.
					if (dr != null) 
					{
						dr.Close();
						dr.Dispose();
						dr = null;
					}
				}

			return zalneLix_MPUS_X_PortalAlias;
		}
		public ZalneLix_MPUS_X_PortalAliasInfo GetItem_ByPortalAliasID(int PortalAliasID)
		{
			ZalneLix_MPUS_X_PortalAliasInfo	zalneLix_MPUS_X_PortalAlias = null;
			IDataReader dr =null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasGet_ByPortalAliasID(PortalAliasID); 
				zalneLix_MPUS_X_PortalAlias=(ZalneLix_MPUS_X_PortalAliasInfo)CBO.FillObject(dr,typeof(ZalneLix_MPUS_X_PortalAliasInfo));  
			}
			finally
			{

				if (dr != null) 
				{
					dr.Close();
					dr.Dispose();
					dr = null;
				}
			}

			return zalneLix_MPUS_X_PortalAlias;
		}
		public int CountAll() 
		{
			return DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasCountAll();
		}

		public ArrayList GetAll()
		{
			ArrayList arr = null;
			IDataReader dr =null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasGetAll(); 
				// FillCollection builds one object per row, so a query with no rows gives an empty
				// list rather than null.
				arr = CBO.FillCollection(dr,typeof(ZalneLix_MPUS_X_PortalAliasInfo));  
			}
			finally
			{

				if (dr != null) 
				{
					dr.Close();
					dr.Dispose();
					dr = null;
				}
			}

			return arr;
		}
		public ArrayList GetAll_ByPortalId(int portalId)
		{
			ArrayList arr = null;
			IDataReader dr =null;
			try
			{
				dr = DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasGetAll_ByPortalId(portalId); 
				arr = CBO.FillCollection(dr,typeof(ZalneLix_MPUS_X_PortalAliasInfo));  
			}
			finally
			{

				if (dr != null) 
				{
					dr.Close();
					dr.Dispose();
					dr = null;
				}
			}

			return arr;
		}
		public  void DeleteAll() 
			{
				DataProvider.Instance().ZalneLix_MPUS_X_PortalAliasDeleteAll();
			}
	}
}
