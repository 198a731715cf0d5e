// Stand-in for the CryptoLicensing library (namespace LogicNP.CryptoLicensing), written from the
// project's callers only. It stores, loads and removes the licence code it is given, in a file or in
// the current user's registry (as Mono emulates it). It holds no key and validates nothing: no code,
// date or setting ever gives the status Valid.
namespace LogicNP.CryptoLicensing
{
    using System;
    using System.IO;
    using Microsoft.Win32;

    public enum LicenseStorageMode
    {
        ToFile,
        ToRegistry
    }

    public enum LicenseStatus
    {
        Invalid,
        Valid,
        ValidDateExpires,
        ValidMaxUsageDaysExceeded,
        InvalidSystemTimeChanged,
        InvalidMacMismatch
    }

    public class CryptoLicense : IDisposable
    {
        private const string RegistryKeyPath = @"Software\CryptoLicensing";

        private readonly LicenseStorageMode storageMode;
        private readonly string fileName;
        private readonly string validationKey;

        public CryptoLicense(LicenseStorageMode storageMode, string validationKey)
            : this(storageMode, null, validationKey)
        {
        }

        public CryptoLicense(LicenseStorageMode storageMode, string fileName, string validationKey)
        {
            this.storageMode = storageMode;
            this.fileName = fileName;
            this.validationKey = validationKey;
        }

        public string LicenseCode { get; set; }

        /// <summary>
        /// No code can be checked without the library's key, so none is ever found valid.
        /// </summary>
        public LicenseStatus Status
        {
            get { return LicenseStatus.Invalid; }
        }

        /// <summary>
        /// Read from a validated code only; nothing is validated, so there is no expiry date.
        /// </summary>
        public DateTime DateExpires
        {
            get { return DateTime.MinValue; }
        }

        public bool HasDateExpires
        {
            get { return false; }
        }

        public bool HasMaxUsageDays
        {
            get { return false; }
        }

        public int RemainingUsageDays
        {
            get { return 0; }
        }

        /// <summary>
        /// Reads the stored code into LicenseCode; false when none is stored.
        /// </summary>
        public bool Load()
        {
            string code;
            if (this.storageMode == LicenseStorageMode.ToFile)
            {
                code = File.Exists(this.fileName) ? File.ReadAllText(this.fileName) : null;
            }
            else
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
                {
                    code = key == null ? null : key.GetValue(this.validationKey) as string;
                }
            }
            if (code == null)
            {
                return false;
            }
            this.LicenseCode = code;
            return true;
        }

        public void Save()
        {
            if (this.storageMode == LicenseStorageMode.ToFile)
            {
                File.WriteAllText(this.fileName, this.LicenseCode ?? string.Empty);
            }
            else
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
                {
                    key.SetValue(this.validationKey, this.LicenseCode ?? string.Empty);
                }
            }
        }

        public void Remove()
        {
            if (this.storageMode == LicenseStorageMode.ToFile)
            {
                File.Delete(this.fileName);
            }
            else
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(this.validationKey, false);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
