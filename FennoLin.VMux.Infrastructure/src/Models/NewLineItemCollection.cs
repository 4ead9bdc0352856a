/*
 * Observable list of new-line items that raises change notifications when items are added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace FennoLin.VMux.Infrastructure.Models
{
    public class NewLineItemCollection : ObservableCollection<NewLineItem>
    {
    }
}
