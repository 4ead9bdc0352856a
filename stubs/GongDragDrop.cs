// Stands in for GongSolutions.Wpf.DragDrop (the drop-target interface and the drop information it is handed).
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        object Data { get; }

        IEnumerable TargetCollection { get; }

        int InsertIndex { get; }

        DragDropEffects Effects { get; set; }

        Type DropTargetAdorner { get; set; }
    }

    public static class DropTargetAdorners
    {
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    public class DropTargetInsertionAdorner
    {
    }
}
