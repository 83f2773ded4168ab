/*
 * Keeps the list of domains registered under the product license key, together with their
 * installation statuses. The constructor reads the key from the license key file. If the table
 * reached through ZalneLix_MPUSX_LicenseDomainsController is empty, it moves the Triple
 * DES-encrypted XML list from machine isolated storage into that table and deletes the file;
 * otherwise it loads the table. checkAllDomains then rebuilds the in-memory list from the table,
 * asks the license service again about entries last checked more than seven days ago, and clears
 * the shared domains cache entry. Construction errors are logged, not thrown, so an instance may
 * hold an empty list.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Threading;
using System.Reflection;
using System.Globalization;
using System.Web;
using DotNetNuke.Services.Exceptions;
using ZalneLix.Fusion.LS.Client;

#endregion

namespace ZalneLix.MPUS.X.Engine.Licensing
{
    public class RegisteredLicenseMonitorEx : IDisposable
    {
        #region Private Fields
        private bool _invalid = false;
        private const string _c_LicenseData = "LicenseData";
        private const string _c_pregisteredDomains = "pregisteredDomains";
        private const string _c_plicenseKey = "licenseKey";
        private const string _c_lastDateCheck = "lastDateCheck";
        private const string _c_registeredDomainsStatuses = "registeredDomainsStatuses";
        private const string _c_DomainsFileName = "seodomains.rgv";
        /// <summary>
        /// Key and IV bytes assigned to the Triple DES decryptor in ReadDomains for the isolated
        /// storage domains file.
        /// </summary>
        private static byte[] _desKey = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
        private static byte[] _desIV = { 1, 2, 3, 4, 5, 6, 7, 8 };
        /// <summary>
        /// ReadDomains makes at most this many retries after its first attempt, which is five
        /// attempts in all.
        /// </summary>
        private const int MAX_ISO_STORE_FILE_OPEN_TRIES = 4;
        private TripleDESCryptoServiceProvider _tripleDes;
        /// <summary>
        /// Only set when ReadDomains runs, which happens only during the move from storage to the
        /// table; otherwise it stays null.
        /// </summary>
        private IsolatedStorageFile _isoStore;
        private string _licenseKey;
        private DateTime _lastDateCheck;
        private LicenseDomainsInfo _domainsAll;
        #endregion Private Fields

        #region Constructor
        public RegisteredLicenseMonitorEx()
        {
            // Initialize the cache.
            _licenseKey = string.Empty;
            // Not changed anywhere else in this class, so LastDateCheck reports the construction
            // time minus seven days.
            _lastDateCheck = DateTime.Now.AddDays(-7);
            _domainsAll = new LicenseDomainsInfo();
            try
            {
                ReadLicenseKeyFile();
                // Read the serialized list of registered domains from the storage.
                ZalneLix_MPUSX_LicenseDomainsController controller = new ZalneLix_MPUSX_LicenseDomainsController();
                {
                    // An empty table means the domains still live in the isolated storage file and
                    // must be moved into the database once.
                    if (controller.CountAll() == 0)
                    {
                        ReadDomains(0);

                        foreach (LicenseDomain dom in _domainsAll._listDomains)
                        {
                            // EncryptInput is set before the values are assigned, so the
                            // controller stores the domain, status and date in encrypted form.
                            ZalneLix_MPUSX_LicenseDomainsInfo license = new ZalneLix_MPUSX_LicenseDomainsInfo { EncryptInput = true };
                            license.Domain = dom.DomainAlias;
                            license.DomainStatus = dom.DomainStatus;
                            license.LastCheck = dom.LastDateCheck.ToString();
                            controller.Add(license);
                        }
                        // Remove the file after successfully upgrade
                        DeleteData(_c_DomainsFileName);
                    }
                    else
                    {
                        // Read from DB
                        foreach (ZalneLix_MPUSX_LicenseDomainsInfo item in controller.GetAll())
                        {
                            // Last-check dates are parsed with en-US culture, matching the format
                            // checkAllDomains writes.
                            _domainsAll.AddEditDomain(item.DecryptedDomain.ToLower(), Convert.ToDateTime(item.DecryptedDomainLastCheck, new CultureInfo("en-US")), item.DecryptedDomainDomainStatus);
                        }
                    }

                    // Check The Domains if expired recheck
                    checkAllDomains();
                }
            }
            catch (System.Exception ex)
            {
                // ADD LOG EVENT
                DotNetNuke.Services.Exceptions.Exceptions.LogException(ex);
            }
        }
        #endregion Constructor

        #region Public Properties
        public DateTime LastDateCheck
        {
            get { return (_lastDateCheck); }
        }


        public String LicenseKey
        {
            get { return (_licenseKey); }
            set { _licenseKey = value; }
        }

        public LicenseDomainsInfo Domains
        {
            get { return (_domainsAll); }
            set { _domainsAll = value; }
        }

        public bool Invalid
        {
            get { return (_invalid); }
        }

        /// <summary>
        /// Builds a new map on every read from the in-memory list, with lowercase aliases as keys.
        /// Empty aliases are skipped, and the first entry wins when two aliases match after
        /// lowercasing. Enum.Parse throws if a stored status is not a valid name or value of
        /// InstallationStatus.
        /// </summary>
        public Dictionary<String, LicService.InstallationStatus> RegisteredDomainsPairs
        {
            get
            {
                Dictionary<String, LicService.InstallationStatus> pairs = new Dictionary<string, LicService.InstallationStatus>();
                foreach (LicenseDomain domain in _domainsAll._listDomains)
                {
                    if (!string.IsNullOrEmpty(domain.DomainAlias))
                    {
                        if (!pairs.ContainsKey(domain.DomainAlias.ToLower()))
                        {
                            pairs.Add(domain.DomainAlias.ToLower(), (LicService.InstallationStatus)Enum.Parse(typeof(LicService.InstallationStatus), domain.DomainStatus));
                        }
                    }
                }
                return pairs;
            }

        }
        #endregion Public Properties
        #region PRIVATE
        protected void DeleteData(string productId)
        {
            try
            {
                // Checks that the domains file exists before deleting the named file; every
                // failure, including a null _isoStore, is ignored.
                if (_isoStore.GetFileNames(_c_DomainsFileName).Length != 0)
                    _isoStore.DeleteFile(productId);
            }
            catch
            {
                // swallow exception for the delete.  
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            // _isoStore is null unless ReadDomains opened it.
            if (_isoStore != null)
                _isoStore.Close();
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Removes the cached license domains.
        /// </summary>
        private void writeInternal()
        {
            // Uses the same cache key that checkAllDomains clears.
            HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_Domains_Cache");
        }

        protected void ReadLicenseKeyFile()
        {
            LicenseKeyInfo lic = new LicenseKeyInfo();
            string file = LicenseUtilsConfig.ReturnLicenseKeyFileName();
            // When the key file is missing, _licenseKey keeps its current value, which is empty
            // right after construction.
            if (File.Exists(file))
            {
                lic = (LicenseKeyInfo)LicenseUtilsConfig.Deserialize(file, lic);
                _licenseKey = lic.LicenseKey;
            }
        }
        public void SaveLicenseKey()
        {
            LicenseKeyInfo lic = new LicenseKeyInfo();
            lic.LicenseKey = _licenseKey;
            // Overwrites the key file with only the current _licenseKey.
            LicenseUtilsConfig.Serialize(LicenseUtilsConfig.ReturnLicenseKeyFileName(), lic);
        }
        /// <summary>
        /// Reads the serialized list of registered and installed domains from the storage.
        /// </summary>
        /// <exception cref="Exception">
        /// Throws an exception if could not open the storage file even after the number of retries specified in MAX_ISO_STORE_FILE_OPEN_TRIES constant. 
        /// The number of retries is set because of the multi-threading and external race conditions reading and writing the file.
        /// </exception>
        protected void ReadDomains(int count)
        {
            // Temporarly stores the current Padding mode.
            PaddingMode paddingMode = PaddingMode.PKCS7;
            // count is the number of failed attempts so far; the constructor starts it at 0.
            try
            {
                // Read the file from the isolated storage.
                try
                {
                    _isoStore = IsolatedStorageFile.GetMachineStoreForDomain();
                    // Initializes the parameters for DES decryption.
                    _tripleDes = new TripleDESCryptoServiceProvider();
                    _tripleDes.Key = _desKey;
                    _tripleDes.IV = _desIV;
                    // Saves the provider's padding mode so the finally block can set it back after
                    // decryption.
                    paddingMode = _tripleDes.Padding;
                    if (_isoStore.GetFileNames(_c_DomainsFileName).Length != 0)
                    {
                        // When the file is absent, nothing is read and _domainsAll keeps the empty
                        // list created by the constructor.
                        using (IsolatedStorageFileStream file = new IsolatedStorageFileStream(_c_DomainsFileName, FileMode.Open, _isoStore))
                        {
                            using (CryptoStream cStream = new CryptoStream(file, _tripleDes.CreateDecryptor(), CryptoStreamMode.Read))
                            {
                                StreamReader reader = new StreamReader(cStream);
                                LicenseDomainsInfo domainsInfo = new LicenseDomainsInfo();
                                XmlSerializer x = new XmlSerializer(domainsInfo.GetType());
                                // The file is XML wrapped in Triple DES encryption, so it is
                                // decrypted on the fly before the serializer reads it.
                                domainsInfo = (LicenseDomainsInfo)x.Deserialize(reader);
                                reader.Close();
                                _domainsAll = domainsInfo;
                                cStream.Close();
                            }
                            file.Close();
                        }
                    }
                }
                catch (IsolatedStorageException)
                {
                    // A bit of a race condition here.  It can take a while for this
                    // file to become available after writing it.
                    // Wait and try again.
                    Thread.Sleep(100);

                    // Trace: failures at counts 0 to 3 each sleep 100 ms and recurse. A failure at
                    // count 4 sleeps, then rethrows to the constructor, which logs it.
                    if (count >= MAX_ISO_STORE_FILE_OPEN_TRIES)
                        throw;

                    // Each retry opens the store again and replaces _isoStore and _tripleDes.
                    ReadDomains(count + 1);
                }
            }
            finally
            {
                // The recursive calls' finally blocks run too, each setting back the padding it
                // saved.
                _tripleDes.Padding = paddingMode;
            }
        }
        private void checkAllDomains()
        {
            // Discards whatever the constructor loaded; the list is rebuilt entirely from the
            // table.
            _domainsAll = new LicenseDomainsInfo();
            ZalneLix_MPUSX_LicenseDomainsController cPkg = new ZalneLix_MPUSX_LicenseDomainsController();
            foreach (ZalneLix_MPUSX_LicenseDomainsInfo item in cPkg.GetAll())
            {
                // TimeSpan.Days counts whole days, so an entry is rechecked only after 8 or more
                // days. For example, 7 days and 23 hours gives Days = 7, and the entry is kept as
                // stored.
                if ((DateTime.Now - Convert.ToDateTime(item.DecryptedDomainLastCheck, new CultureInfo("en-US"))).Days > 7)
                {
                    // re-check the license for the domain
                    try
                    {
                        // If creating the client or getting the status throws, AddEditDomain is
                        // never reached, and this domain is left out of the in-memory list for
                        // this instance.
                        LicenseUtility lic = new LicenseUtility(Assembly.GetExecutingAssembly(), _licenseKey, item.DecryptedDomain.ToLower());
                        // Get license staus
                        LicService.InstallationStatus _instAllStatus = lic.GetInstallationStatus();
                        _domainsAll.AddEditDomain(item.DecryptedDomain.ToLower(), DateTime.Now, _instAllStatus.ToString());
                        item.EncryptInput = true;
                        // Writes the date with en-US culture so the parse above and the
                        // constructor's parse can read it back.
                        item.LastCheck = DateTime.Now.ToString(new CultureInfo("en-US"));
                        item.DomainStatus = _instAllStatus.ToString();
                        cPkg.Update(item);

                    }
                    catch (Exception exc)
                    {
                        DotNetNuke.Services.Exceptions.Exceptions.LogException(exc);
                        // Just log the exception it should not effect running of the website
                    }
                }
                else
                {
                    // Entries that are still fresh are copied with their stored date and status.
                    _domainsAll.AddEditDomain(item.DecryptedDomain.ToLower(), Convert.ToDateTime(item.DecryptedDomainLastCheck, new CultureInfo("en-US")), item.DecryptedDomainDomainStatus);
                }
            }
            // Removes the shared domains cache entry so later readers build it again from the
            // refreshed data.
            if (HttpContext.Current.Cache[ "ZalneLix_MPUS_License_Domains_Cache"] != null)
                HttpContext.Current.Cache.Remove("ZalneLix_MPUS_License_Domains_Cache");
        }
        #endregion Private Methods
    }
}
