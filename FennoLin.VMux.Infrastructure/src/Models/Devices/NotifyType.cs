/*
 * Tags a notification as status or error; StatusMessage is the default.
 */
using static System.Diagnostics.Debugger;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public enum NotifyType
    {
        StatusMessage,
        ErrorMessage
    }
}
