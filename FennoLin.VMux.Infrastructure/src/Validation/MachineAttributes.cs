namespace FennoLin.VMux.Infrastructure.Validation
{
    using System;
    using System.Management;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Machine attributes class
    /// </summary>
    public static class MachineAttributes
    {
        /// <summary>
        /// Gets processor id.
        /// </summary>
        /// <returns>Returns processor id as string.</returns>
        public static string GetProcessorId()
        {
            // Returns an empty string when no processor reports an ID.
            string serial = string.Empty;
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();

            // The loop stops at the first processor with a non-empty ID; a failed read resets the
            // result, so a later processor can still supply one.
            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // A missing or null property throws here and is caught below.
                    serial = mo["processorID"].ToString();
                    if (!string.IsNullOrEmpty(serial))
                    {
                        break;
                    }
                }
                catch(Exception e)
                {
                    serial = string.Empty;
                }
            }

            return serial;
        }

        /// <summary>
        /// Runs query
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="methodName">Method name.</param>
        /// <returns>Returns the result of the query.</returns>
        public static string RunQuery(string tableName, string methodName)
        {
            string machineKey = string.Empty;
            // tableName is appended to "Win32_", so "Processor" queries Win32_Processor.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * from Win32_" + tableName);
            ManagementObjectCollection moc = mos.Get();

            // There is no early exit: the last instance's value wins, and a failure on that
            // instance yields "not found".
            foreach (ManagementObject mo in moc)
            {
                try
                {
                    machineKey = mo[methodName].ToString();
                }
                catch
                {
                    machineKey = "not found";
                }
            }

            // Empty when the query returns no instances.
            return machineKey;
        }

        /// <summary>
        /// Gets the host name.
        /// </summary>
        /// <returns>Returns host name as string.</returns>
        public static string GetComputerName()
        {
            return IPGlobalProperties.GetIPGlobalProperties().HostName;
        }
    }
}
