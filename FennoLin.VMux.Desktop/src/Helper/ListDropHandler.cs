using System.Collections;
using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace FennoLin.VMux.Desktop.Helper
{
    /// <summary>
    /// Moves a dragged item of type T to the drop position within its list.
    /// </summary>
    public class ListDropHandler<T> : IDropTarget
    {
        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is T && dropInfo.TargetCollection is IList)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var list = (IList)dropInfo.TargetCollection;
            var index = list.IndexOf(dropInfo.Data);
            var insertIndex = index < dropInfo.InsertIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;

            list.RemoveAt(index);
            list.Insert(insertIndex, dropInfo.Data);
        }
    }
}
