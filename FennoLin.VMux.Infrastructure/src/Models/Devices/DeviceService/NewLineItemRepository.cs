using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    /// <summary>
    /// Saved and loaded as XAML through NewLineRepositoryHelper; the content property lets the item
    /// list appear directly inside the repository element.
    /// </summary>
    [Serializable]
    [ContentProperty("NewLineItems")]
    public class NewLineItemRepository : INewLineItemRepository
    {
        private NewLineItemCollection newLineItems;

        public NewLineItemRepository()
        {
            // The collection must exist before Initialize adds to it.
            NewLineItems = new NewLineItemCollection();
            // Every new instance starts with CR+LF, LF and CR in that order, so
            // GetNewLineItemNames lists them in that order.
            Initialize();
        }

        private void Initialize()
        {
            var CrLf = new NewLineItem { Description = "CR+LF", NewLineString = "\r\n" };
            var Lf = new NewLineItem { Description = "LF", NewLineString = "\n" };
            var Cr = new NewLineItem { Description = "CR", NewLineString = "\r" };

            NewLineItems.Add(CrLf);
            NewLineItems.Add(Lf);
            NewLineItems.Add(Cr);
        }

        public NewLineItemCollection NewLineItems
        {
            get => newLineItems;
            // Private setter, so callers can change the items but never swap the collection
            // itself.
            private set => newLineItems = value;
        }

        /// <summary>
        /// Gets the NewLineItem by NewLineItem description
        /// </summary>
        /// <param name="itemDescription">Description of the new line item</param>
        /// <returns><see cref="NewLineItem"/>Copy of the last item found with item 
        /// description equal to the passed parameter</returns>
        public NewLineItem GetNewLineItemByDescription(string itemDescription)
        {
            // Null or empty input returns null without scanning the list.
            if (String.IsNullOrEmpty(itemDescription))
                return null;

            NewLineItem resultItem = null;
            // All matches are visited, so with duplicate descriptions the last one wins; null when
            // none matches.
            foreach(NewLineItem item in NewLineItems.Where(i => i.Description == itemDescription))
                resultItem = (NewLineItem)item.Clone();

            return resultItem;
        }

        /// <summary>
        /// Gets the NewLineItem by NewLineItem string
        /// </summary>
        /// <param name="newLineString">NewLineItem string of the new line</param>
        /// <returns><see cref="NewLineItem"/>Copy of the last item found with new line 
        /// string equal to the passed parameter</returns>
        public NewLineItem GetNewLineItemByNewLineString(string newLineString)
        {
            if (String.IsNullOrEmpty(newLineString))
                return null;

            NewLineItem resultItem = null;
            // Same last-match rule as the description lookup, keyed on the exact character
            // sequence, e.g. "\n" finds LF.
            foreach (NewLineItem item in NewLineItems.Where(i => i.NewLineString == newLineString))
                resultItem = (NewLineItem)item.Clone();

            return resultItem;
        }

        /// <summary>
        /// Gets the new line items names as list.
        /// </summary>
        /// <returns>Returns an <see cref="IList{String}"/> with all item names</returns>
        public IList<string> GetNewLineItemNames()
        {
            // Duplicates and nulls are kept as they stand, one name per item.
            return NewLineItems.Select(item => item.Description).ToList();
        }
    }
}
