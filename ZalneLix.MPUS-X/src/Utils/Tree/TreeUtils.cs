/*
 * Builds DataSets of flat rows (ID, ParentId, Name, ShowCheckBox, Checked) describing portals,
 * shared areas with their member portals, and those portals' aliases. It also turns such a DataSet
 * into a ComponentArt TreeView. Every builder adds a root row with ID -2 and ParentId -1. Other
 * entity IDs are scaled by negative factors so that areas, portals and aliases can share a single
 * ID column. BuildCATreeView links rows through a DataRelation and walks it recursively.
 * FindTreeViewNode searches the resulting tree by value. GetSharedAreasPortalsAndAliases also
 * writes a sharing record for any alias that has none yet.
 */
using System; 
using System.Data;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Common;
using ZalneLix.MPUS.X.Engine;
using ZalneLix.MPUS.X.Utils;
using ZalneLix.MPUS.X.ComponentArt.Web.UI.N35;

namespace ZalneLix.MPUS.X.Utils.Tree
{
	/// <summary>
	/// Summary description for TreeUtils.
	/// </summary>
	public static class TreeUtils
	{
		#region DNN StuFFFFFFFF


		/// <summary>
		/// Produces two levels: the "Portals" root (-2) and one child row per portal, keyed by the
		/// portal's own ID.
		/// </summary>
		public static DataSet GetPortals()
		{
			DataSet ds = new DataSet();
			DataTable schemaTable = new DataTable("Portals");
			DotNetNuke.Entities.Portals.PortalController portalMgr = new DotNetNuke.Entities.Portals.PortalController();

			//define the schema
			schemaTable.Columns.Add("ID", typeof (int));
			schemaTable.Columns.Add("ParentId", typeof (int));
			schemaTable.Columns.Add("Name", typeof (string));
			schemaTable.Columns.Add("ShowCheckBox", typeof (bool));
			schemaTable.Columns.Add("Checked", typeof (bool));

			//define ROOT
			DataRow newRow;
			newRow = schemaTable.NewRow();
			newRow["ID"] = -2;
			newRow["ParentId"] = -1;
			newRow["Name"] = "Portals";
			newRow["ShowCheckBox"] = false;
			newRow["Checked"] = false;
			schemaTable.Rows.Add(newRow);
			int totalRowCount = 0;


			// Requests page 0 with a page size of 1000 and the pattern "%", so the result holds at
			// most the first 1000 portals. totalRowCount receives the overall count.
			var portals = PortalController.GetPortalsByName("%", 0, 1000, ref totalRowCount);
			foreach (PortalInfo p in portals)
			{
				newRow = schemaTable.NewRow();
				newRow["ID"] = p.PortalID;
				newRow["ParentId"] = -2;
				newRow["Name"] = p.PortalName;
				newRow["ShowCheckBox"] = false;
				newRow["Checked"] = false;
				schemaTable.Rows.Add(newRow);
			}

			// Marks all added rows as Unchanged before the table is placed in the DataSet.
			schemaTable.AcceptChanges();
			ds.Tables.Add(schemaTable);

			return ds;
		}


		#endregion


		#region DNN MPUS-X

		/// <summary>
		/// Node IDs are kept apart by sign and scale: root -2, area n becomes -10*n, sites keep
		/// their own non-negative ID. For example area 3 becomes -30.
		/// </summary>
		public static DataSet GetSharedAreas()
		{
			DataSet ds = new DataSet();
			DataTable schemaTable = new DataTable("SharedAreas");
			// Loads every shared area from the engine into a DataTable. Each row is expected to
			// carry SharedAreaId and Name.
			DataTable dataTable = Globals.ConvertDataReaderToDataTable(Engine.Engine.Instance().SharedAreasList());

			DotNetNuke.Entities.Portals.PortalController portalMgr = new DotNetNuke.Entities.Portals.PortalController();

			//define the schema
			schemaTable.Columns.Add("ID", typeof (int));
			schemaTable.Columns.Add("ParentId", typeof (int));
			schemaTable.Columns.Add("Name", typeof (string));
			schemaTable.Columns.Add("ShowCheckBox", typeof (bool));
			schemaTable.Columns.Add("Checked", typeof (bool));

			//define ROOT
			DataRow newRow;
			newRow = schemaTable.NewRow();
			newRow["ID"] = -2;
			newRow["ParentId"] = -1;
			newRow["Name"] = "Shared Areas";
			newRow["ShowCheckBox"] = false;
			newRow["Checked"] = false;
			schemaTable.Rows.Add(newRow);

			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				newRow = schemaTable.NewRow();
				// Portal IDs are non-negative, so scaling the area ID by -10 moves area rows into
				// the negative range, clear of portal rows.
				newRow["ID"] = Convert.ToInt32(dataTable.Rows[i]["SharedAreaId"])*-10;
				newRow["ParentId"] = -2;
				newRow["Name"] = dataTable.Rows[i]["Name"];
				newRow["ShowCheckBox"] = false;
				newRow["Checked"] = false;
				schemaTable.Rows.Add(newRow);

				// Fetches the portals that belong to this area. Every row returned carries its own
				// SharedAreaId and PortalId.
				DataTable portalsInArea = Globals.ConvertDataReaderToDataTable(DataProvider.Instance().GetPortalsInSharedArea_WithPortal(Convert.ToInt32(dataTable.Rows[i]["SharedAreaId"])));

				foreach (DataRow dataRow in portalsInArea.Rows)
				{
					// The parent ID is rebuilt from the row's SharedAreaId with the same -10
					// scale, so it matches the area row added above. For example, area 3 gives
					// -30.
					int ParentSAId = Convert.ToInt32(dataRow["SharedAreaId"])*-10;
					newRow = schemaTable.NewRow();

					// The portal keeps its raw ID. A portal listed in two areas yields two rows
					// with the same ID, which the unconstrained relation in BuildCATreeView
					// accepts.
					newRow["ID"] = dataRow["PortalId"];
					newRow["ParentId"] = ParentSAId;
					PortalInfo pInfo = portalMgr.GetPortal(Convert.ToInt32(dataRow["PortalId"]));

					// If the portal no longer exists, Name stays DBNull. The tree node text then
					// becomes an empty string.
					if (pInfo != null)
					{
						newRow["Name"] = pInfo.PortalName;
					}
					newRow["ShowCheckBox"] = false;
					newRow["Checked"] = false;

					schemaTable.Rows.Add(newRow);
				}
			}

			schemaTable.AcceptChanges();
			ds.Tables.Add(schemaTable);

			return ds;
		}

		#endregion


		/// <summary>
		/// Cria uma arvore CA a partir de um dataset.
		/// </summary>
		/// <param name="tv"></param>
		/// <param name="ds"></param>
		/// <param name="keyName"></param>
		/// <param name="parentKeyName"></param>
		/// <param name="nameText"></param>
		public static void BuildCATreeView(TreeView tv, DataSet ds, string keyName, string parentKeyName, string nameText)
		{
			// A null DataSet, or an empty first table, returns without clearing the tree's
			// existing nodes. ds.Tables[0] still has to exist.
			if (ds == null) return;
			if (ds.Tables[0].Rows.Count == 0)
				return;

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// Compares as text, so a root marker of -1 is found whatever type the parent
				// column has.
				if (dr[parentKeyName].ToString() == "-1")
				{
					dr[parentKeyName] = System.DBNull.Value;
				}
			}

			ds.Tables[0].AcceptChanges();

			// createConstraints is false, so duplicate keys are allowed, and a row whose parent
			// matches no key is simply never reached. Adding a relation named NodeRelation to the
			// same DataSet twice throws, so each DataSet can be built into a tree only once.
			ds.Relations.Add("NodeRelation", ds.Tables[0].Columns[keyName], ds.Tables[0].Columns[parentKeyName], false);
			
			tv.AutoScroll = false;
			tv.Nodes.Clear();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// Only rows whose parent was -1 start top-level nodes. Every other node is reached
				// through populateSubTree.
				if (dr.IsNull(parentKeyName))
				{
					// Whatever column names are passed, the rows must also have ShowCheckBox and
					// Checked columns. A DBNull value in either makes Convert.ToBoolean throw.
					TreeViewNode tn = createNode(dr[nameText].ToString(), dr[keyName].ToString(), "", false, Convert.ToBoolean(dr["ShowCheckBox"]), Convert.ToBoolean(dr["Checked"]));
					tv.Nodes.Add(tn);
					populateSubTree(dr, tn, keyName, nameText);
				}
			}
		}
		
    /// <summary>
    /// Populates the template tree.
    /// </summary>
    /// <param name="dbRow">The db row.</param>
    /// <param name="node">The node.</param>
    /// <param name="keyName">Name of the key.</param>
    /// <param name="nameText">The name text.</param>
		private static void populateSubTree(DataRow dbRow, TreeViewNode node, string keyName, string nameText)
		{
			// GetChildRows returns the rows whose parent column equals this row's key. Recursion
			// goes as deep as the data, so a cycle in the parent IDs would never end.
			foreach (DataRow dr in dbRow.GetChildRows("NodeRelation"))
			{
				TreeViewNode tn = createNode(dr[nameText].ToString(), dr[keyName].ToString(), "", false, Convert.ToBoolean(dr["ShowCheckBox"]), Convert.ToBoolean(dr["Checked"]));
				node.Nodes.Add(tn);
				populateSubTree(dr, tn, keyName, nameText);
			}
		}


	    /// <summary>
	    /// Create Tree Node
	    /// </summary>
	    /// <param name="text"></param>
	    /// <param name="value"></param>
	    /// <param name="imageurl"></param>
	    /// <param name="expanded"></param>
	    /// <param name="pShowCheckBox"></param>
	    /// <param name="pChecked"></param>
	    /// <returns></returns>
		private static TreeViewNode createNode(string text, string value, string imageurl, bool expanded, bool pShowCheckBox, bool pChecked)
	    {
	        // Checked is true only when the box is also shown. For example, ShowCheckBox false
	        // with Checked true gives false.
	        return new TreeViewNode {Text = text, ImageUrl = imageurl, Expanded = expanded, Value = value, ShowCheckBox = pShowCheckBox, Checked = pShowCheckBox & pChecked};
	    }
		


		/* RECURSIVE METHOD */
		public static TreeViewNode FindTreeViewNode(TreeViewNodeCollection nodes, string value)
		{
			// Depth-first search: it tests each node, then that node's subtree, before moving to
			// the next sibling. It returns null when nothing in the collection or below matches.
			// The string comparison is ordinal and case-sensitive.
			TreeViewNode n = null;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodes[i].Value == value)
				{
					n = nodes[i];
				}
				if (n != null)
				{
					break;
				}
				if (nodes[i].Nodes != null)
				{
					n = FindTreeViewNode(nodes[i].Nodes, value);
				}
			}
			return n;
		}

		/// <summary>
		/// Same area and portal rows as GetSharedAreas, with one more level of alias rows under
		/// each portal. Only the alias rows show check boxes.
		/// </summary>
		public static DataSet GetSharedAreasPortalsAndAliases()
		{
			PortalAliasController aliasMgr = new PortalAliasController();
			ZalneLix_MPUS_X_PortalAliasController SAAliases = new ZalneLix_MPUS_X_PortalAliasController();
			DataSet ds = new DataSet();
			DataTable schemaTable = new DataTable("SharedAreas");
			DataTable dataTable = Globals.ConvertDataReaderToDataTable(Engine.Engine.Instance().SharedAreasList());

			DotNetNuke.Entities.Portals.PortalController portalMgr = new DotNetNuke.Entities.Portals.PortalController();

			//define the schema
			schemaTable.Columns.Add("ID", typeof (int));
			schemaTable.Columns.Add("ParentId", typeof (int));
			schemaTable.Columns.Add("Name", typeof (string));
			schemaTable.Columns.Add("ShowCheckBox", typeof (bool));
			schemaTable.Columns.Add("Checked", typeof (bool));

			//define ROOT
			DataRow newRow;
			newRow = schemaTable.NewRow();
			newRow["ID"] = -2;
			newRow["ParentId"] = -1;
			newRow["Name"] = "Shared Areas";
			newRow["ShowCheckBox"] = false;
			newRow["Checked"] = false;
			schemaTable.Rows.Add(newRow);

			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				newRow = schemaTable.NewRow();
				newRow["ID"] = Convert.ToInt32(dataTable.Rows[i]["SharedAreaId"])*-10;
				newRow["ParentId"] = -2;
				newRow["Name"] = dataTable.Rows[i]["Name"];
				newRow["ShowCheckBox"] = false;
				newRow["Checked"] = false;
				schemaTable.Rows.Add(newRow);

				DataTable portalsInArea = Globals.ConvertDataReaderToDataTable(DataProvider.Instance().GetPortalsInSharedArea_WithPortal(Convert.ToInt32(dataTable.Rows[i]["SharedAreaId"])));
				foreach (DataRow dataRow in portalsInArea.Rows)
				{
					int ParentSAId = Convert.ToInt32(dataRow["SharedAreaId"])*-10;
					newRow = schemaTable.NewRow();

					newRow["ID"] = dataRow["PortalId"];
					newRow["ParentId"] = ParentSAId;
					PortalInfo pInfo = portalMgr.GetPortal(Convert.ToInt32(dataRow["PortalId"]));

					if (pInfo != null)
					{
						newRow["Name"] = pInfo.PortalName;
					}
					newRow["ShowCheckBox"] = false;
					newRow["Checked"] = false;

					schemaTable.Rows.Add(newRow);

					// Lists every alias registered for the portal.
					foreach (PortalAliasInfo Alias in PortalAliasController.Instance.GetPortalAliasesByPortalId(Convert.ToInt32(dataRow["PortalId"])))
					{
						int PortalID = Convert.ToInt32(dataRow["PortalId"]);
						newRow = schemaTable.NewRow();

						// The alias ID is scaled by -700, so alias rows stay negative and apart
						// from the portal IDs they hang under. For example, alias 5 becomes -3500.
						newRow["ID"] = Alias.PortalAliasID*-700;
						// The parent is the raw portal ID, so the alias row nests under the portal
						// row added just above.
						newRow["ParentId"] = PortalID;
						newRow["Name"] = Alias.HTTPAlias;
						newRow["ShowCheckBox"] = true;

						// An existing sharing record supplies the check state through
						// IsAliasShared.
						ZalneLix_MPUS_X_PortalAliasInfo itemPortalAlias = SAAliases.GetItem_ByPortalAliasID(Alias.PortalAliasID);
						if (itemPortalAlias != null)
						{
							newRow["Checked"] = itemPortalAlias.IsAliasShared;
						}
						else
						{
							// An alias with no record gets one saved as shared. Building this tree
							// therefore writes to the store, and the alias starts out checked;
							// later calls find the saved record.
							itemPortalAlias = new ZalneLix_MPUS_X_PortalAliasInfo();
							itemPortalAlias.IsAliasShared = true;
							itemPortalAlias.PortalAliasID = Alias.PortalAliasID;
							itemPortalAlias.PortalId = Alias.PortalID;
							SAAliases.Add(itemPortalAlias);
							newRow["Checked"] = true;
						}
						schemaTable.Rows.Add(newRow);
					}
				}
			}

			// Marks all added rows as Unchanged before the table is placed in the DataSet.
			schemaTable.AcceptChanges();
			ds.Tables.Add(schemaTable);

			return ds;
		}
	}
}
