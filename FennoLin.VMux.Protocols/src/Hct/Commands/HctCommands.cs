/*
 * Exposes a fixed, read-only set of HCT commands: the constructor fills an internal list with one
 * DeviceClass instance and caches its count, and enumeration forwards to that list.
 */
using System.Collections;
using System.Collections.Generic;

namespace FennoLin.VMux.Protocols.Hct.Commands
{
    public class HctCommands : IReadOnlyCollection<IHctCommands>
    {
        private readonly IReadOnlyCollection<IHctCommands> m_commands;
        /// <summary>
        /// Captured once in the constructor; nothing in this class changes the list afterward.
        /// </summary>
        private readonly int m_count;
        
        public HctCommands()
        {
            this.m_commands = new List<IHctCommands>() { new DeviceClass() };
            this.m_count = this.m_commands.Count;
        }

        public IReadOnlyCollection<IHctCommands> HctCommandsCollection => this.m_commands;

        public IEnumerator<IHctCommands> GetEnumerator()
        {
            return this.m_commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => this.m_count;
    }
}
