/*
 * Abstracts a window: data context, WindowState, Show, Activate and a Closed event.
 */
using System;
using System.Windows;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IView
    {
        object DataContext { get; set; }
        WindowState WindowState { get; set; }
        void Show();
        bool Activate();

        event EventHandler Closed;
    }
}
