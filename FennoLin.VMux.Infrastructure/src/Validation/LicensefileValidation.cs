namespace FennoLin.VMux.Infrastructure.Validation
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// License file validation methods.
    /// </summary>
    public class LicensefileValidation
    {
        /// <summary>
        /// Stores the path of the location where the executable is run from.
        /// </summary>
        private static readonly string Path;

        /// <summary>
        /// Initializes static members of the <see cref="LicensefileValidation"/> class.
        /// </summary>
        static LicensefileValidation()
        {
            // The path is resolved once per process from the assembly location, so the license is
            // found beside the assembly rather than in the working directory.
            Path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Check license file method
        /// </summary>
        /// <param name="key">Encryption key</param>
        /// <returns>Returns true if license file is properly formatted.</returns>
        public static bool CheckLicenseFile(string key)
        {
            bool isLicense = false;
            // Any read or decryption failure gives an empty string, which CheckLicense rejects.
            string content = LicensefileReadback(key);

            if (CheckLicense(content))
            {
                isLicense = true;
            }

            return isLicense;
        }

        /// <summary>
        /// Check license method
        /// </summary>
        /// <param name="serialKey">Checks if license file contains the following contents.</param>
        /// <returns>Returns true if license file contains set of contents.</returns>
        private static bool CheckLicense(string serialKey)
        {
            bool isLicense = false;
            // Empty content, which is the result of every read failure, is never a license.
            if (string.IsNullOrEmpty(serialKey))
            {
                return false;
            }
            else if (string.Equals(serialKey, MachineAttributes.GetProcessorId()))
            {
                // The license is bound to this machine when the decrypted content equals its
                // processor ID.
                isLicense = true;
            }
            else if (string.Equals(serialKey, "MASTER"))
            {
                // The literal MASTER is accepted on any machine.
                isLicense = true;
            }

            return isLicense;
        }

        /// <summary>
        /// License file readback
        /// </summary>
        /// <param name="key">Encryption key</param>
        /// <returns>Reads-back license file.</returns>
        private static string LicensefileReadback(string key)
        {
            string content = string.Empty;
            try
            {
                // Only the first line of Temp\license.txt under the assembly folder is read and
                // decrypted.
                StreamReader reader = new StreamReader($"{Path}\\Temp\\license.txt");
                content = StringEnDeCrypter.DecryptString(reader.ReadLine(), key);
                reader.Close();
            }
            catch (Exception)
            {
                // A missing file, an empty first line, invalid Base64 or a wrong key all end here;
                // the user is told and empty content is returned.
                MessageBox.Show(@"Die Lizenzdatei ""..\Temp\license.txt""ist nicht vorhanden oder hat keinen gültigen Freischaltcode", "Fehler Lizenzdatei", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return content;
        }
    }
}
