/*
 * Stores new-line items and finds one either by its description or by its new-line string; it also
 * lists the item names.
 */
using System.Collections.Generic;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public interface INewLineItemRepository
    {
        NewLineItemCollection NewLineItems { get; }
        NewLineItem GetNewLineItemByDescription(string itemDescription);
        NewLineItem GetNewLineItemByNewLineString(string newLineString);
        IList<string> GetNewLineItemNames();
    }
}
