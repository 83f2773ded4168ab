using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Reflection;
using System.Web;
using System.Text.RegularExpressions;

using ZalneLix.Fusion.LS.Client;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;




namespace ZalneLix.MPUS.X.Engine.Licensing
{
    #region License Consts
    /// <summary>
    /// License Constants
    /// </summary>
    public abstract class LicenseConsts
    {
        /// <summary>
        /// constant for license timeout in memory
        /// </summary>
        public const int _c_ZalneLix_MPUS_License_CacheTimeout = 15;

        /// <summary>
        /// constant for MPUS Tabs and portals
        /// </summary>
        public const string _c_ZALNELIX_MPUS_TabsPortalAlias_Cache = "ZALNELIX_MPUS_TabsPortalAlias_Cache";

        /// <summary>
        /// constant for license expired
        /// </summary>
        public const string _c_ZalneLix_MPUS_License_IsExpired_Cache = "ZalneLix_MPUS_License_IsExpired_Cache";

        /// <summary>
        /// constant for license domains
        /// </summary>
        public const string _c_ZalneLix_MPUS_License_Domains_Cache = "ZalneLix_MPUS_License_Domains_Cache";

        /// <summary>
        /// constant for license trial
        /// </summary>
        public const string _c_ZalneLix_MPUS_License_Trial_Guid = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// constant for license monitor
        /// </summary>
        public const string _c_ZalneLix_MPUS_License_NoOfDaysLeft_Cache = "ZalneLix_MPUS_License_NoOfDaysLeft_Cache";
        
        /// <summary>
        /// Constant for license file
        /// </summary>
        public const string _c_LicenseKeyFileName = "mpusxlic.rgv";
    }

    #endregion

    #region Filter Methods
    /// <summary>
    /// Evaluation Filter Info
    /// </summary>
    public class EvaluationFilterInfo : Stream
    {
        #region Private Fields

        /// <summary>
        /// Becomes true on the first chunk containing "&lt;html", or on the first non-empty chunk.
        /// From then on, chunks are buffered until one holds a closing tag.
        /// </summary>
        private bool _htmlStartTagFound;
        /// <summary>
        /// Collects the chunks from the start of the page up to the chunk with "&lt;/body&gt;" or
        /// "&lt;/html&gt;". The body tag is rewritten only on this whole document, never on a
        /// single chunk.
        /// </summary>
        private StringBuilder _responseHtml;
        private readonly Stream _stream = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationFilterInfo" /> class.
        /// </summary>
        /// <param name="outStream">The out stream.</param>
        public EvaluationFilterInfo(Stream outStream)
        {
            // The wrapped output stream. Flush and Write tolerate null here; Read, Seek and
            // SetLength call it directly.
            _stream = outStream;
            _responseHtml = new StringBuilder();
        }

        #endregion

        /// <summary>
        /// Determines whether this instance [can read].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance [can read]; otherwise, <c>false</c>.
        /// </value>
        /// <returns></returns>
        public override bool CanRead
        {
            // The filter is write-only and not seekable, so Length and Position report 0 and
            // setting Position is ignored.
            get { return false; }
        }

        /// <summary>
        /// Determines whether this instance [can seek].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance [can seek]; otherwise, <c>false</c>.
        /// </value>
        /// <returns></returns>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Determines whether this instance [can write].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance [can write]; otherwise, <c>false</c>.
        /// </value>
        /// <returns></returns>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        /// <returns></returns>
        public override long Length
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        /// <returns></returns>
        public override long Position
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public override void Flush()
        {
            if (_stream != null)
            {
                _stream.Flush();
            }
        }

        /// <summary>
        /// Reads the specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Replaces the body evaluation text.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        public void ReplaceBodyEvaluationText(byte[] buffer, int offset, int count)
        {
            // Decodes only this chunk with the request's content encoding. The rewritten page is
            // encoded back with the same encoding below.
            string responseHtml = HttpContext.Current.Request.ContentEncoding.GetString(buffer, offset,count);
            
            Regex endHtmlRegex = new Regex("</html>", RegexOptions.IgnoreCase);
            Regex bodyEndRegex = new Regex("</body>", RegexOptions.IgnoreCase);

            if (!_htmlStartTagFound)
            {
                //Find first Html start tag if we haven't yet
                var startHtmlRegex = new Regex("<html", RegexOptions.IgnoreCase);
                _htmlStartTagFound = startHtmlRegex.IsMatch(responseHtml);
            }

            // A first non-empty chunk starts buffering even without an "<html" tag. Output that
            // never contains "<html" is still treated as the start of a page.
            if (!_htmlStartTagFound & _responseHtml.Length == 0 & responseHtml.Length>0)
            {
                //We found the beginning of this batch of html
                _htmlStartTagFound = true;
            }

            // A chunk with neither closing tag is held back. Nothing reaches the output stream
            // until a chunk with "</body>" or "</html>" arrives, and then the whole buffer is
            // written at once.
            if (!(endHtmlRegex.IsMatch(responseHtml)) & _htmlStartTagFound & !(bodyEndRegex.IsMatch(responseHtml)))
            {
                //We found some html but not the whole thing so just add to the builder
                _responseHtml.Append(responseHtml);
            }
            else if (_htmlStartTagFound & (endHtmlRegex.IsMatch(responseHtml) | bodyEndRegex.IsMatch(responseHtml)))
            {
                //We have an opening and closing tag. First
                //update the _responseHtml Property with full page
                _responseHtml.Append(responseHtml);
                //now responseHtml has the full document
                responseHtml = _responseHtml.ToString();
                // create a reference to the calling class
                HttpApplication app = HttpContext.Current.ApplicationInstance;
                HttpServerUtility srv = app.Server;

                //body, html tag
                //<body (.[^>]*)>
                var strBodyTag = new ArrayList();
                String strResult = responseHtml;

                // Match.Value includes the closing ">", so the banner is inserted directly after
                // each matched opening body tag, attributes and all.
                Regex regexObj = new Regex(@"(<body.[^>]*)>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                foreach (Match MatchItem in regexObj.Matches(strResult))
                    strBodyTag.Add(MatchItem.Value);

                string watermarkUrl;
                string watermaskHTML;

                // Substituted into the {0} placeholder of the banner markup below.
                watermarkUrl = "http://www.shop.example/buy-now";

                // The only brace pair in this markup is {0}. Any other literal brace added here
                // would have to be doubled for string.Format.
                watermaskHTML =
                        @"<table border=""1"" bordercolor=""#FFCC00"" style=""background-color:#FFFFCC"" width=""100%"" cellpadding=""3"" cellspacing=""3"">" +
                        "\t" + @"<tr>" +
                        "\t\t" + @"<td align=""center""><h1>ZalneLix MPUS-Xtreme is running in evaluation mode. Please purchase license on <a href=""{0}"" target=""_blank"">www.shop.example</a></h1></td>" +
                        "\t" + @"</tr>" +
                        @"</table>";

                watermaskHTML = string.Format(watermaskHTML, watermarkUrl);

                // With no body tag found, the buffered page is written unchanged.
                if (strBodyTag.Count > 0)
                {
                    foreach (string value in strBodyTag)
                    {
                        // Escape turns the tag text into a literal pattern. Doubling "$" keeps a
                        // "$" inside tag attributes from being read as a group reference in the
                        // replacement. Each pass replaces every occurrence of that tag text.
                        strResult = Regex.Replace(strResult, Regex.Escape(value), (value + watermaskHTML).Replace("$", "$$"), RegexOptions.IgnoreCase);
                    }
                }

                responseHtml = strResult;
                //Now write it
                Byte[] data = HttpContext.Current.Request.ContentEncoding.GetBytes(responseHtml.ToCharArray());
                // The rewritten page is written only when the wrapped stream accepts writes.
                if (_stream != null && _stream.CanWrite)
                {
                    _stream.Write(data, 0, data.Length);
                }

            }
        }

        /// <summary>
        /// Seeks the specified offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="origin">The origin.</param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        /// <summary>
        /// Sets the length.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        /// <summary>
        /// Writes the specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Only an exact "text/html" content type, compared in lower case, is rewritten. Every
            // other type passes straight through, chunk by chunk.
            string contentType = HttpContext.Current.Response.ContentType.ToLower();

            if (contentType.Equals("text/html"))
            {
                ReplaceBodyEvaluationText(buffer, offset, count);
            }
            else if (_stream != null && _stream.CanWrite)
            {
                _stream.Write(buffer, offset, count);
            }
        }
    }
    #endregion

    #region EvaluationLicenseMonitor



    /// <summary>
    /// Records first and last use dates in machine-level isolated storage, encrypted with Triple
    /// DES, and flags a clock that has moved behind the last recorded use.
    /// </summary>
    public class EvaluationLicenseMonitor : IDisposable
    {
        // placeholder key
        private static readonly byte[] _desKey = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05,
			0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B,
			0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11,
			0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };

        /// <summary>
        /// Triple DES takes a 24-byte key and an 8-byte IV. Changing either makes files written
        /// earlier undecryptable, and reads then fall back to today's date.
        /// </summary>
        private static readonly byte[] _desIV = new byte[] { 0xA3, 0xEF, 0xD6, 0x21,
			0x37, 0x80, 0xCC, 0xB1 };

        private TripleDESCryptoServiceProvider _tripleDes;
        private IsolatedStorageFile _isoStore;
        private DateTime _firstUseDate;
        private DateTime _lastUseDate;
        private bool _invalid = false;

        /// <summary>
        /// Both dates start at the current UTC time, so a missing or unreadable file counts as
        /// first use now.
        /// </summary>
        public EvaluationLicenseMonitor()
        {
            _firstUseDate = DateTime.UtcNow;
            _lastUseDate = _firstUseDate;

            try
            {
                // Any read failure is swallowed: a missing, corrupt or undecryptable file leaves
                // the defaults in place.
                ReadData("SEO.evl", ref _firstUseDate, ref _lastUseDate);
            }
            catch { }

            // Allow for some time zone differences since LastUseDate is set with UTC time
            double hrsDiff = DateTime.UtcNow.Subtract(_lastUseDate).TotalHours;
            DateTime currentUseDate = _lastUseDate;
            // Example: last use recorded at 08:00 UTC and the clock now reads 01:00 UTC the same
            // day gives hrsDiff = -7, so the monitor is invalid. A clock up to 6 hours behind is
            // tolerated. The last-use date moves forward only after more than 24 hours; within
            // that window the stored value is rewritten as it was.
            if (hrsDiff < -6)
            {
                // Use with an earlier date than the last recorded date
                _invalid = true;
            }
            else if (hrsDiff > 24)
            {
                // Update LastUseDate
                currentUseDate = DateTime.UtcNow;
            }

            // Remember the date when the tool is used
            try
            {
                // Written even when invalid. currentUseDate then still holds the stored last use,
                // so the record never moves backwards.
                WriteData("SEO.evl", _firstUseDate, currentUseDate);
            }
            catch { }
        }
        /// <summary>
        /// Invalids this instance.
        /// </summary>
        /// <returns></returns>
        public bool Invalid
        {
            get { return _invalid; }
        }
        /// <summary>
        /// Firsts the use date.
        /// </summary>
        /// <returns></returns>
        public DateTime FirstUseDate
        {
            get { return _firstUseDate; }
        }
        /// <summary>
        /// Lasts the use date.
        /// </summary>
        /// <returns></returns>
        public DateTime LastUseDate
        {
            get { return _lastUseDate; }
        }
        /// <summary>
        /// Days in use
        /// </summary>
        /// <returns></returns>
        public int DaysInUse
        {
            // Partial days count as a whole day. First use 30 hours ago gives Days = 1 and returns
            // 2; first use within the last day returns 1.
            get { return DateTime.UtcNow.Subtract(_firstUseDate).Days + 1; }
        }

        // reads plugins's evaluation data from isolated storage
        protected void ReadData(string productId, ref DateTime firstUseDate, ref DateTime lastUseDate)
        {
            // This creates the store and cipher that WriteData, DeleteData and Dispose rely on, so
            // ReadData must run first.
            _isoStore = IsolatedStorageFile.GetMachineStoreForDomain();
            _tripleDes = new TripleDESCryptoServiceProvider();
            _tripleDes.Key = _desKey;
            _tripleDes.IV = _desIV;

            // The product id is used as the search pattern. When no file matches, nothing is read
            // and the caller's dates stay as passed in.
            if (_isoStore.GetFileNames(productId).Length > 0)
            {
                using (var fs = new IsolatedStorageFileStream(productId, FileMode.Open, _isoStore))
                {
                    using (var cs = new CryptoStream((Stream)fs, _tripleDes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (var r = new XmlTextReader(cs, XmlNodeType.Element, null))
                        {
                            r.XmlResolver = null;
                            // The element order must match WriteData: EvaluationData, then
                            // FirstUseDate, then LastUseDate.
                            r.ReadStartElement("EvaluationData");
                            // Parsed with the invariant culture to match how WriteData formats the
                            // dates. Any other culture could swap day and month.
                            firstUseDate = DateTime.Parse(r.ReadElementString("FirstUseDate"),
                                System.Globalization.CultureInfo.InvariantCulture);
                            lastUseDate = DateTime.Parse(r.ReadElementString("LastUseDate"),
                                System.Globalization.CultureInfo.InvariantCulture);
                            r.ReadEndElement();
                        }
                    }
                }
            }
        }

        // writes plugin's evaluation data to isolated storage
        protected void WriteData(string productId, DateTime firstUseDate, DateTime lastUseDate)
        {
            using (var fs = new IsolatedStorageFileStream(productId, FileMode.OpenOrCreate, _isoStore))
            {
                using (var cs = new CryptoStream((Stream)fs, _tripleDes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // Disposing the writer, then the crypto stream, flushes the final cipher block
                    // before the file closes. Without that block the file cannot be decrypted.
                    using (var w = new XmlTextWriter(cs, Encoding.UTF8))
                    {
                        w.WriteStartElement("EvaluationData");
                        w.WriteElementString("FirstUseDate",
                            firstUseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        w.WriteElementString("LastUseDate",
                            lastUseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        w.WriteEndElement();
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the data.
        /// </summary>
        /// <param name="productId">The product id.</param>
        protected void DeleteData(string productId)
        {
            _isoStore.DeleteFile(productId);
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            _isoStore.Close();
        }
    }
    #endregion

    #region Domain Licensing Checks



    /// <summary>
    /// Domains with their last check time and status, serialized as a "Domains" array of "Domain"
    /// items.
    /// </summary>
    [Serializable]
    public class LicenseDomainsInfo
    {
        [XmlArray("Domains")]
        [XmlArrayItem("Domain", typeof(LicenseDomain))]
        public List<LicenseDomain> _listDomains;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseDomainsInfo()
        {
            _listDomains = new List<LicenseDomain>();
        }
        #endregion

        /// <summary>
        /// Adds the edit domain.
        /// </summary>
        /// <param name="domainAlias">The domain alias.</param>
        /// <param name="pLastDateCheck">The p last date checked.</param>
        /// <param name="pDomainStatus">The p domain status.</param>
        public void AddEditDomain(string domainAlias, DateTime pLastDateCheck, string pDomainStatus)
        {
            // Matching is by exact, case-sensitive alias. An existing entry is updated in place,
            // so an alias added only through this method appears at most once.
            LicenseDomain _domainInfo = _listDomains.Find(delegate(LicenseDomain p) { return p.DomainAlias == domainAlias; });

            if (_domainInfo != null)
            {
                //Edit
                _domainInfo.DomainStatus = pDomainStatus;
                _domainInfo.LastDateCheck = pLastDateCheck;
            }
            else
            {
                //Add
                LicenseDomain _domain = new LicenseDomain();
                _domain.DomainAlias = domainAlias;
                _domain.LastDateCheck = pLastDateCheck;
                _domain.DomainStatus = pDomainStatus;
                _listDomains.Add(_domain);
            }
        }
    }
    public class LicenseDomain
    {
        /// <summary>
        /// Gets or sets the domain alias.
        /// </summary>
        /// <value>
        /// The domain alias.
        /// </value>
        public string DomainAlias { get; set; }
        /// <summary>
        /// Gets or sets the last date check.
        /// </summary>
        /// <value>
        /// The last date check.
        /// </value>
        public DateTime LastDateCheck { get; set; }
        /// <summary>
        /// Gets or sets the domain status.
        /// </summary>
        /// <value>
        /// The domain status.
        /// </value>
        public string DomainStatus { get; set; }
    }
    [Serializable]
    public class LicenseKeyInfo
    {
        /// <summary>
        /// Gets or sets the license key.
        /// </summary>
        /// <value>
        /// The license key.
        /// </value>
        public string LicenseKey { get; set; }
    }
    #endregion

    #region MPUSX License Tools
    /// <summary>
    /// MPUSX License Tools
    /// </summary>
    public abstract class LicenseTools
    {
        /// <summary>
        /// how many days a trial will last
        /// </summary>
        const int _trialDays = 14;
        /// <summary>
        /// how many days an extended trial will last
        /// </summary>
        const int _extendedTrialDays = 14;
        /// <summary>
        /// Determines whether [is evaluation expired].
        /// </summary>
        /// <param name="pHostUrl">The p host URL.</param>
        /// <returns>
        /// 	<c>true</c> if [is evaluation expired] [the specified p host URL]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEvaluationExpired(string pHostUrl)
        {
            // The result is cached application-wide for 15 minutes with an absolute expiry. The
            // host URL of the first caller therefore decides the answer for every host until the
            // entry expires.
            bool _isExpired = false;
            // check cache
            bool isFirstTime = HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_IsExpired_Cache] == null;
            if (isFirstTime)
            {
                var _checker = new TrialChecker(Assembly.GetExecutingAssembly(), pHostUrl);
                _checker.Check();
                _isExpired = _checker.IsExpired;

                // cache expiry
                DateTime _timeout = DateTime.Now.AddMinutes(LicenseConsts._c_ZalneLix_MPUS_License_CacheTimeout);

                // Checked again before Add. Cache.Add keeps an existing entry, so when callers
                // race, the first stored value wins.
                if (HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_IsExpired_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(LicenseConsts._c_ZalneLix_MPUS_License_IsExpired_Cache, _isExpired, null, _timeout, TimeSpan.Zero,
                            System.Web.Caching.CacheItemPriority.High, null);
                }				
            }
            else
            {
                _isExpired = (bool)HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_IsExpired_Cache];
            }

            return _isExpired;
        }

        /// <summary>
        /// Returnses the evaluation days left.
        /// </summary>
        /// <param name="pHostUrl">The p host URL.</param>
        /// <returns></returns>
        public static int ReturnEvaluationDaysLeft(string pHostUrl)
        {
            int _returnDays = 0;
            
            // check cache
            bool isFirstTime = HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_NoOfDaysLeft_Cache] == null;

            if (isFirstTime)
            {
                var _Checker_Evaluation = new TrialChecker(Assembly.GetExecutingAssembly(), pHostUrl);
                _Checker_Evaluation.Check();
                // Rounded through the "0" format. For example, 3.6 days gives "4", so 4; -0.4 days
                // gives "-0", so 0.
                _returnDays = Convert.ToInt32(_Checker_Evaluation.ExpireTime.TotalDays.ToString("0"));

                // cache expiry
                DateTime _timeout = DateTime.Now.AddMinutes(LicenseConsts._c_ZalneLix_MPUS_License_CacheTimeout);

                if (HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_NoOfDaysLeft_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(LicenseConsts._c_ZalneLix_MPUS_License_NoOfDaysLeft_Cache, _returnDays, null, _timeout, TimeSpan.Zero,
                            System.Web.Caching.CacheItemPriority.High, null);
                }				
            }
            else
            {
                // The cache must hold only a boxed int under this key, or this unboxing throws.
                _returnDays = (int)HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_NoOfDaysLeft_Cache];
            }

            return _returnDays;
        }

        /// <summary>
        /// Returnses all licensed domains.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus> ReturnAllLicensedDomains()
        {

            Dictionary<string, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus> _returnDomains;

            // check cache
            bool isFirstTime = HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_Domains_Cache] == null;

            if (isFirstTime)
            {
                // The cached dictionary instance is handed to every caller for 15 minutes, so
                // callers must not modify it.
                var _controller = new RegisteredLicenseMonitorEx();
                _returnDomains = _controller.RegisteredDomainsPairs;
                
                // cache expiry
                DateTime _timeout = DateTime.Now.AddMinutes(LicenseConsts._c_ZalneLix_MPUS_License_CacheTimeout);

                if (HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_Domains_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(LicenseConsts._c_ZalneLix_MPUS_License_Domains_Cache, _returnDomains, null, _timeout, TimeSpan.Zero,
                            System.Web.Caching.CacheItemPriority.High, null);
                }				
            }
            else
            {
                _returnDomains = (Dictionary<string, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus>)HttpContext.Current.Cache[LicenseConsts._c_ZalneLix_MPUS_License_Domains_Cache];
            }

            return _returnDomains;
        }

        /// <summary>
        /// Determines whether [is domain registered] [the specified domain name].
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <returns>
        /// 	<c>true</c> if [is domain registered] [the specified domain name]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDomainRegistered(string domainName)
        {
            Dictionary<string, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus> _returnDomains = ReturnAllLicensedDomains();

            // domainName is looked up exactly as passed; only the portal aliases below are
            // lowercased. A domain found here with any status other than Registered returns false
            // without checking the aliases.
            if (_returnDomains.ContainsKey(domainName))
            {
                return (_returnDomains[domainName] == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.Registered);
            }

            // Now check all the portal alias
            PortalAliasController _portalAliasController = new PortalAliasController();

            PortalAliasCollection _portalAliasCollection = _portalAliasController.GetPortalAliases();
            bool _isRegistered = false;

            // Returns the status of the first portal alias present in the map, in collection
            // order; later aliases are not consulted. Returns false when no alias matches.
            foreach (DictionaryEntry _Item in _portalAliasCollection)
            {
                string _httpAlias = (_Item.Value as PortalAliasInfo).HTTPAlias.ToLower();

                if (_returnDomains.ContainsKey(_httpAlias))
                {
                    return (_returnDomains[_httpAlias] == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.Registered);
                }
            }
            return _isRegistered;
        }

        /// <summary>
        /// Determines whether [is any domain registered].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is any domain registered]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAnyDomainRegistered()
        {
            Dictionary<string, ZalneLix.Fusion.LS.Client.LicService.InstallationStatus> _returnDomains = ReturnAllLicensedDomains();

            bool _isRegistered = false;

            // True when any entry is Registered, whatever host is asking.
            foreach (var _Item in _returnDomains)
            {
                if (_Item.Value == ZalneLix.Fusion.LS.Client.LicService.InstallationStatus.Registered)
                {
                    _isRegistered = true;
                    break;
                }
            }

            return _isRegistered;
        }
    }
    #endregion

    
}
