/*
 * Finds the add-in's folders and lets the user pick an Excel workbook. Install path comes from the
 * running assembly's code base; the per-user data path sits under local application data. The
 * static methods share no state and need no call order.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace MimeRo.Helpers
{
    class FilesystemHelpers
    {
        /// <summary>
        /// This contains a search for the excel add-in installation directory.
        /// </summary>
        public static string GetInstallDirectoryPath()
        {
            //get the path to the dll we're loading
            Uri codeUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            //get the url as local path
            return Path.GetDirectoryName(codeUri.LocalPath);
        }

        /// <summary>
        /// Only builds the path; the folder is not created here.
        /// </summary>
        public static string GetLocalAppDataFolderForAddin()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(appDataFolder, "RalteTra");
        }

        public static string GetFileName(string defaultDirectory)
        {
            System.Windows.Forms.FileDialog openFileDialog = new OpenFileDialog();
            // If the directory is missing or null, the dialog opens at its own default folder.
            if (Directory.Exists(defaultDirectory))
            {
                openFileDialog.InitialDirectory = defaultDirectory;
            }
            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel file|*.xlsx;*.xlsb;*.xlsa;*.xls";
            // False keeps the older-style dialog rather than the newer Vista-style one.
            openFileDialog.AutoUpgradeEnabled = false;

            DialogResult result = openFileDialog.ShowDialog();
            // Cancel, or OK with no file name, both count as no selection and give null, never an
            // empty string.
            if (openFileDialog.FileName == string.Empty || result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            return openFileDialog.FileName;

        }
    }
}
