/*
 * Reports whether given modules or handlers are registered in the application's web.config, and
 * saves or loads objects as XML files through XmlSerializer. Each check rereads web.config from
 * disk and shares no state with the others. It opens the file read-only while allowing other
 * readers and writers, loads it into an XmlDocument, tests one XPath, and closes the stream in a
 * finally block.
 */
using System;

using System.Configuration;
using ZalneLix.MPUS.X.Engine;

using System.Xml;
using System.Xml.Serialization;
using System.IO;
using DotNetNuke.Entities;
using DotNetNuke.Entities.Modules;
using ZalneLix.MPUS.X.UI.Utils;


namespace ZalneLix.MPUS.X.UI.Utils
{
	/// <summary>
	/// Abstract with only static members, so it is used without ever being instantiated.
	/// </summary>
	public abstract class UtilsConfig
	{

		#region Shared/Static Configuration Methods

        public static Boolean CheckMPUSEnabled ()
		{
			// Path to the web.config in the DNN application root.
			string fname = DotNetNuke.Common.Globals.ApplicationMapPath + "\\web.config";

			System.Xml.XmlDocument doc= new System.Xml.XmlDocument();

			// FileShare.ReadWrite lets the open succeed while another process holds the file for
			// writing. A missing file throws here, before the try block, and the exception reaches
			// the caller.
			FileStream xmlFile = new FileStream(fname,System.IO.FileMode.Open,System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			try
			{
				bool ret = false;
				doc.Load(xmlFile); 

				// Only the presence of an add element with this name matters; its type is not
				// examined.
				if (doc.SelectSingleNode("//configuration/system.webServer/modules/add[@name='DNNMembershipX']") != null)
					ret = true;
				return ret;
			}
			finally
			{
				xmlFile.Close();
				xmlFile.Dispose();
			} 

		}

        public static Boolean CheckMPUSSSOEnabled()
        {
            string fname = DotNetNuke.Common.Globals.ApplicationMapPath + "\\web.config";

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            FileStream xmlFile = new FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            try
            {
                bool ret = false;
                doc.Load(xmlFile);

                var node = doc.SelectSingleNode("//configuration/system.webServer/modules/add[@name='MPUSX']");
                // When the element exists, the result depends on whether its type attribute
                // contains "SSO", compared case-sensitively. An element with no type attribute
                // makes Attributes["type"] null, and .Value then throws.
                if (node != null) ret = node.Attributes["type"].Value.Contains("SSO");
                return ret;
            }
            finally
            {
                xmlFile.Close();
                xmlFile.Dispose();
            }

        }

        public static bool CheckLinkClickEnabled()
        {
            string fname = DotNetNuke.Common.Globals.ApplicationMapPath + "\\web.config";

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            FileStream xmlFile = new FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            try
            {
                bool ret = false;
                doc.Load(xmlFile);

                // With the current constant this selects add[@name='LinkClickHandler'] under
                // system.webServer/handlers.
                var node = doc.SelectSingleNode("//configuration/system.webServer/handlers/" + string.Format("add[@name='{0}']", Consts._c_ZalneLix_LC_Handler_Name));
                // True only for the MPUSX handler type. An entry that still names the DotNetNuke
                // FileServerHandler type yields false.
                if (node != null) ret = node.Attributes["type"].Value.Contains(Consts._c_ZalneLix_LC_Handler_Type_MPUSX);
                return ret;
            }
            finally
            {
                xmlFile.Close();
                xmlFile.Dispose();
            }

        }


        /// <summary>
        /// The object passed in is used only to pick the type; a new instance is returned. The
        /// reader is closed even if Deserialize throws.
        /// </summary>
        public static object Deserialize(string file, object o)
	    {
	        XmlSerializer serializador = new XmlSerializer(o.GetType());
	        var archivo = File.OpenText(file);
	        try
	        {
	            o = serializador.Deserialize(archivo);
	        }
	        finally
	        {
	            archivo.Close();
	        }
	        return o;
	    }

		/// <summary>
		/// File.CreateText creates the file or truncates an existing one, so earlier contents are
		/// replaced. The serializer writes UTF-8 text.
		/// </summary>
		public static void Serialize(string file, object o)
		{
			XmlSerializer serializador = new XmlSerializer(o.GetType());
			StreamWriter archivo = File.CreateText(file);
			try
			{
				serializador.Serialize(archivo, o);
				archivo.Flush();
			}
			finally
			{
				archivo.Close();
			}
		}

		#endregion


	}
}
