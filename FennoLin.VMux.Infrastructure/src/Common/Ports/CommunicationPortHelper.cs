/*
 * Builds user-facing messages for ports the executor needs that the comport repository does not
 * list. Device ports are checked first. The executor's own port is checked after them unless it is
 * the virtual keyboard output.
 */
using System.Collections.Generic;
using System.Linq;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports.Output;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    public class CommunicationPortHelper
    {
        /// <summary>
        /// Method checks if all vMux observed ports are available
        /// </summary>
        /// <param name="virtualMuxExecutor">virtual mux</param>
        /// <param name="comportRepository">comport list</param>
        /// <returns>list of not available com ports</returns>
        public static List<string> CheckArePortsAvailable(IVirtualMuxExecutor virtualMuxExecutor, IComportRepository comportRepository)
        {
            // Either null argument throws NullReferenceException explicitly. An empty result means
            // every checked port is present.
            if (virtualMuxExecutor == null || comportRepository == null) throw new System.NullReferenceException();

            // Only Valvanex and Fischer devices are checked. Each message joins resource text,
            // port name and device name with spaces. A device without a CommunicationPort is
            // looked up by a null name and, if reported, shows an empty port name.
            List<string> errorList = virtualMuxExecutor.Devices.Where(device =>
                                                                       (device.DeviceType == ParserTypes.Valvanex || device.DeviceType == ParserTypes.Fischer) && !comportRepository.GetComportNames().Contains(device.CommunicationPort?.PortName))
                                                        .Select(device => Resources.Port + " " + device.CommunicationPort?.PortName + " " + Resources.OfDevice + " " + device.DeviceName + " " + Resources.IsNotAvailable).ToList();

            // The keyboard output has no comport, so only the device errors are returned.
            if (virtualMuxExecutor.Port is VirtualOutputKeyBoardPort) return errorList;

            if (!comportRepository.GetComportNames().Contains(virtualMuxExecutor.Port.PortName))
                errorList.Add(Resources.Port + " " + virtualMuxExecutor.Port.PortName + " " + Resources.OfVMux + " " + Resources.IsNotAvailable);

            return errorList;
        }
    }
}
