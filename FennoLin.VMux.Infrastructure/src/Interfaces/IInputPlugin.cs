/*
 * Contract for an input plugin with load, unload and save-settings operations, its receivers keyed
 * by string, and an UpdatedInputs event; receivers implement an empty marker interface.
 */
using System;
using System.Collections.Generic;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IInputPlugin
    {
        IDictionary<string, IInputPluginBase> Receivers { get; }
        string PluginName { get; }
        event EventHandler UpdatedInputs;
        void LoadPlugin();
        void UnloadPlugin();
        void SavePluginSettings();
    }

    /// <summary>
    /// A receiver of an input plugin.
    /// </summary>
    public interface IInputPluginBase
    {
    }
}
