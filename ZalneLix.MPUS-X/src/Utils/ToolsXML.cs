using System.Data;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using System.Data;
using DataTable = System.Data.DataTable;

namespace ZalneLix.MPUS.X.Utils
{
	/// <summary>
	/// Helpers that build XML strings from data sources.
	/// </summary>
	public abstract class ToolsXML
	{
		#region Shared/Static Methods

		/// <summary>
		/// Creates an XML DocumentOBJECT based in an IDataReader
		/// </summary>
		/// <param name="rootName">Root Name for the XML</param>
		/// <param name="rowName">Row Name for the XML</param>
		/// <param name="dr">Source IDataReadere</param>
		/// <returns>string with the equevalent XML</returns>
		public static string BuildXmlFromDataReader(string rootName, string rowName, IDataReader dr)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<" + rootName + ">");
			
			//Build the view schema of attributes
			DataTable dtSchema = dr.GetSchemaTable();
			// One entry per result column, in ordinal order, matching the GetValue(i) indexes used
			// below.
			string[] aAttrList = new string[dtSchema.Rows.Count];
			
			for(int i = 0; i < dtSchema.Rows.Count; i++)
			{
				aAttrList[i] = dtSchema.Rows[i]["ColumnName"].ToString(); 
			}
			
			// Rows are written as self-closing elements, e.g. <row Id="3" Name="x"/>; with no rows
			// the result is just the empty root pair.
			while (dr.Read())
			{
				results.Append("<" + rowName);

				for (int i = 0; i < dr.FieldCount; i++)
				{
					// Values are escaped as in BuildXmlFromDataTable. Attribute names come from the
					// schema by ordinal, so aAttrList is assumed to cover FieldCount columns.
					results.Append(" " + aAttrList[i] + "=\"" + System.Security.SecurityElement.Escape(dr.GetValue(i).ToString()) + "\"");
				}

				results.Append(@"/>");

			}
			//Replace bool de SQL pelo XML
			results.Replace("\"true\"", "\"1\"");
			// Applied to the whole buffer, so any attribute value that is exactly "true" or
			// "false" in either case becomes "1" or "0", not only boolean columns.
			results.Replace("\"false\"", "\"0\"");
			results.Replace("\"True\"", "\"1\"");
			results.Replace("\"False\"", "\"0\"");

			results.Append("</" + rootName + ">");

			return results.ToString();
		}

		/// <summary>
		/// Cria uma String XMl a partir do ListItemCollectio inserindo as linhas com os itens selecionados
		/// </summary>
		/// <param name="rootName">Nome da RAIZ do XML</param>
		/// <param name="rowName">Nome das Linhas do XML</param>
		/// <param name="keyName">Nome dos Atributos</param>
		/// <param name="list">Lista de itens selecionados</param>
		/// <returns>String XML</returns>
		public static string BuildXmlValuesListSelected(string rootName, string rowName, string keyName, ListItemCollection list)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<" + rootName + ">");
			foreach (ListItem item in list)
			{
				if (item.Selected)
				{
					results.Append("<" + rowName + " " + keyName + "=\"" + item.Value + "\" />");
				}
			}
			results.Append("</" + rootName + ">");
			// When no item is selected, the empty string is returned instead of an empty root
			// element, so callers can test for "nothing chosen".
			if (results.ToString() == "<" + rootName + "></" + rootName + ">") return "";
			return results.ToString();
		}

		/// <summary>
		/// Cria uma string XMl a partir das linhas da primeira tabela do DataSet
		/// </summary>
		/// <param name="rootName">Nome da RAIZ do XML</param>
		/// <param name="rowName">Nome das Linhas do XML</param>
		/// <param name="keyName">Nome dos Atributos</param>
		/// <param name="ds">Data set de origem</param>
		/// <param name="withoutAdmins">Filtra pelas colunas AdminOfPortal e AdminOfAnyPortal</param>
		/// <returns>string XML</returns>
		public static string BuildXmlAttributeValuesFromDataSet(string rootName, string rowName, string keyName, DataSet ds, bool withoutAdmins)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<" + rootName + ">");
			foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
			{
				// With withoutAdmins false every row is written; with it true a row is dropped
				// only when both AdminOfPortal and AdminOfAnyPortal are "N".
				if (!withoutAdmins || dr["AdminOfPortal"].ToString() != "N" || dr["AdminOfAnyPortal"].ToString() != "N") //only administrator
				{
					results.Append("<" + rowName + " " + keyName + "=\"" + System.Security.SecurityElement.Escape(dr[keyName].ToString()) + "\" />");
				}
			}
			results.Append("</" + rootName + ">");
			if (results.ToString() == "<" + rootName + "></" + rootName + ">") return "";
			return results.ToString();
		}

		/// <summary>
		/// Writes every column of the table, in column order.
		/// </summary>
		public static string BuildXmlFromDataTable(string rootName, DataTable dt)
		{
			return BuildXmlFromDataTable(rootName, dt, null);
		}

		public static string BuildXmlFromDataTable(string rootName, DataTable dt, string[] columns)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<"+rootName+">");
			// Each row element is named after the table, so the table name must be a valid XML
			// name.
			string rowName = dt.TableName;
			
			if ( columns == null )
			{
				columns = new string[dt.Columns.Count];
				for(int i = 0; i < columns.Length; i++)
				{
					columns[i] = dt.Columns[i].ColumnName;					
				}
			}
			foreach (System.Data.DataRow dr in dt.Rows)
			{
				results.Append("<"+rowName);
				for( int i = 0; i < columns.Length; i++ )
				{
					string s = dr[columns[i]].ToString();
					// The ampersand is replaced first so that the entities added by the later
					// replacements are not escaped a second time.
					s = s.Replace("&", "&amp;");
					s = s.Replace("'", "&apos;");
					s = s.Replace("\"", "&quot;");
					s = s.Replace("<", "&lt;");
					s = s.Replace(">", "&gt;");

					results.Append(" "+columns[i]+"=\"" + s + "\"");
				}
				results.Append(@"/>");
			}

			//Replace bool for XML
			results.Replace("\"true\"", "\"1\"");
			// Runs after escaping over the whole output, so a text value of exactly "true" or
			// "false" is also turned into 1 or 0.
			results.Replace("\"false\"", "\"0\"");
			results.Replace("\"True\"", "\"1\"");
			results.Replace("\"False\"", "\"0\"");

			results.Append("</"+rootName+">");
			return results.ToString();
		}

		/// <summary>
		/// Cria uma String XMl a partir do DataGrid inserindo as linhas com os itens marcados
		/// </summary>
		/// <param name="rootName">Nome da RAIZ do XML</param>
		/// <param name="rowName">Nome das Linhas do XML</param>
		/// <param name="keyName">Nome dos Atributos</param>
		/// <param name="dataGrid">Grid com os itens marcados</param>
		/// <returns>String XML</returns>
		public static string BuildXmlValuesDataGridForCheckBox(string rootName, string rowName, string keyName, DataGrid dataGrid)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<" + rootName + ">");
			int i = 0;
			foreach (DataGridItem item in dataGrid.Items)
			{
				// Expects the checkbox to be the second control in the first cell of each row;
				// another template layout makes this cast fail.
				if (((CheckBox) item.Cells[0].Controls[1]).Checked)
				{
					// The counter i keeps DataKeys aligned with Items; both follow the grid's row
					// order.
					results.Append("<" + rowName + " " + keyName + "=\"" + dataGrid.DataKeys[i].ToString() + "\" />");
				}
				i = i + 1;
			}
			results.Append("</" + rootName + ">");
			if (results.ToString() == "<" + rootName + "></" + rootName + ">") return "";
			return results.ToString();
		}

		/// <summary>
		/// Cria uma String XMl a partir de uma colecao de usuarios
		/// </summary>
		/// <param name="rootName">Nome da RAIZ do XML</param>
		/// <param name="rowName">Nome das Linhas do XML</param>
		/// <param name="keyName">Nome dos Atributos</param>
		/// <param name="usrsCollection">Colecao de usuarios</param>
		/// <returns>String XML</returns>
		public static string BuildXmlValuesSigmaProUserCollection(string rootName, string rowName, string keyName, System.Collections.ICollection usrsCollection)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.Append("<" + rootName + ">");
			string binPath = DotNetNuke.Common.Globals.ApplicationMapPath + "\\bin\\Onyak.SigmaPro.dll";
			// If the assembly file is absent, the closing tag is never written and the empty
			// string is returned.
			if (System.IO.File.Exists(binPath))
			{
				System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(binPath);
				System.Type tUsers = null;
				foreach (System.Type tm in assembly.GetTypes())
				{
					if (tm.Name.Equals("ITUser")) tUsers = tm;
					if (tUsers != null) break;
				}
				int i = 0;
				foreach (object obj in usrsCollection)
				{
					// Each element must expose a public Id property; otherwise GetProperty returns
					// null and the call throws.
					object userId = obj.GetType().GetProperty("Id").GetValue(obj, null);

					results.Append("<" + rowName + " " + keyName + "=\"" + userId.ToString() + "\" />");
					i++;
				}
				results.Append("</" + rootName + ">");
			}
			// An empty collection with the assembly present also gives the empty string.
			if (results.ToString() == "<" + rootName + "></" + rootName + ">") return "";
			return results.ToString();
		}
		#endregion


	}
}
