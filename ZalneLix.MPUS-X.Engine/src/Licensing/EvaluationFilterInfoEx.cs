/*
 * Accumulates UTF-8 writes as text and emits nothing until that text holds a closing html tag; the
 * full page then goes to the constructor's stream, with a highlighted evaluation notice placed at
 * the body tag.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;

namespace ZalneLix.MPUS.X.Engine.Licensing
	{
		public class EvaluationFilterInfoEx : MemoryStream
		{
		    private Stream outputStream;
		    private StringBuilder responseContent = new StringBuilder();

		    private Regex endOfHtml = new Regex(@"</html>", RegexOptions.Multiline | RegexOptions.Compiled);
		    private Regex endOfBody = new Regex(@"</body>", RegexOptions.Multiline | RegexOptions.Compiled);
		    /// <summary>
		    /// Matches "&lt;body" plus at least one more character up to, but not including, the
		    /// next '&gt;'; "&lt;body&gt;" matches whole because '.' takes the '&gt;'.
		    /// </summary>
		    private Regex startOfBody = new Regex(@"<body.[^>]*", RegexOptions.Multiline | RegexOptions.Compiled);

		    public EvaluationFilterInfoEx(Stream output)
		    {
		        this.outputStream = output;
		    }

		    public override void Write(byte[] buffer, int offset, int count)
		    {
		        string strBuffer = System.Text.Encoding.UTF8.GetString(buffer, offset, count);
		        responseContent.Append(strBuffer);

		        // The whole buffer is rescanned after every write, so the tag is found even when
		        // it is split across chunks.
		        if (endOfHtml.IsMatch(responseContent.ToString()))
		        {
		            string buyNowUrl = "http://www.zalnelix.example/buy-now";
		            string replacement = @"<div><table border=""1"" bordercolor=""#FFCC00"" style=""background-color:#FFFFCC"" width=""100%"" cellpadding=""3"" cellspacing=""3"">" +
		                                "\t<tr>" +
		                                "\t\t<td align=\"center\"><h1>ZalneLix MPUS-Xtreme is running in evaluation mode. Please purchase license on <a href=\"{0}\" target=\"_blank\">www.zalnelix.example</a></h1></td>" +
		                                "\t</tr></table></div>";
		            replacement = string.Format(replacement, buyNowUrl);

		            // Every match is replaced, and the original body tag's attributes are dropped
		            // in favour of id='Body'.
		            string html = startOfBody.Replace(responseContent.ToString(), string.Format("<body id='Body'>{0}", replacement));

		            byte[] data = System.Text.Encoding.UTF8.GetBytes(html);
		            outputStream.Write(data, 0, data.Length);
		        }
		    }


		}
	}
