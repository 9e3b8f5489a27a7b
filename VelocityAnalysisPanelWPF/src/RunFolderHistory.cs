namespace VelocityAnalysisPanelWPF
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Win32;

    /// <summary>
    /// Register of previously used run folders, in the order they were added.
    /// </summary>
    public class RunFolderHistory
    {
        const string KeyName = "PreviousRunFolders";
        const char Seperator = ';';

        readonly RegistryKey _registryKey;

        /// <summary>
        /// Gets or sets the folders.
        /// </summary>
        public List<string> Folders
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RunFolderHistory"/> class.
        /// </summary>
        public RunFolderHistory()
        {
            // May be null if the key cannot be created, in which case Load and Save do nothing.
            _registryKey = CreateRegistryKey();
            Folders = new List<string>();
        }

        /// <summary>
        /// Read previously used run folders from the registry.
        /// </summary>
        public void Load()
        {
            if (_registryKey == null)
            {
                return;
            }
            // A missing value yields an empty string, so nothing is added. Empty segments, such as
            // those from a trailing separator, are skipped.
            var storedString = (string)_registryKey.GetValue(KeyName, "");
            if (storedString == null)
            {
                return;
            }
            foreach (var folder in storedString.Split(Seperator))
            {
                if (!string.IsNullOrEmpty(folder))
                {
                    Folders.Add(folder);
                }
            }
        }

        /// <summary>
        /// Save unique run folders in the registry.
        /// </summary>
        public void Save()
        {
            if (_registryKey == null)
            {
                return;
            }
            // Duplicates are dropped keeping each folder's first position, then reversing, taking
            // 10 and reversing again keeps the last ten in their original order. Example: with 12
            // unique folders A..L, the stored list is C..L.
            var uniqueFolders = Folders.Distinct().ToList();
            uniqueFolders.Reverse();
            uniqueFolders = uniqueFolders.Take(10).ToList();
            uniqueFolders.Reverse();
            var stringToStore = string.Join(Seperator.ToString(CultureInfo.InvariantCulture), uniqueFolders);
            _registryKey.SetValue(KeyName, stringToStore);
        }

        /// <summary>
        /// Create registry key for this app.
        /// </summary>
        /// <returns>A key in the Windows registry, where the RunFolderPathHistory is to be stored.</returns>
        static RegistryKey CreateRegistryKey()
        {
            var companyName = System.Windows.Forms.Application.CompanyName;
            var productName = System.Windows.Forms.Application.ProductName;
            var registryPath = string.Format("{0}\\{1}\\{2}\\{3}", "Software", companyName, productName, "RunFolderPathHistory");
            // CreateSubKey opens the key if it already exists, so the history is shared by every
            // instance for the current user.
            var registryKey = Registry.CurrentUser.CreateSubKey(registryPath);
            return registryKey;
        }
    }
}
