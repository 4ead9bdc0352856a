// Stands in for the WindowsInput keyboard simulator: it types nothing and keeps what it would type in Simulate.Typed.
using System.Collections.Generic;
using System.Threading.Tasks;
using WindowsInput.Events;

namespace WindowsInput
{
    /// <summary>
    /// Keeps what would be typed.
    /// </summary>
    public static class Simulate
    {
        // What Invoke would have typed, in order: a string for text, a KeyCode for a key.
        public static readonly List<object> Typed = new List<object>();

        public static EventBuilder Events()
        {
            return new EventBuilder();
        }
    }

    /// <summary>
    /// Collects the keys and text to type.
    /// </summary>
    public class EventBuilder
    {
        private readonly List<object> _events = new List<object>();

        public EventBuilder Click(string text)
        {
            _events.Add(text);
            return this;
        }

        public EventBuilder Click(params KeyCode[] keys)
        {
            foreach (var key in keys)
            {
                _events.Add(key);
            }
            return this;
        }

        public Task Invoke()
        {
            lock (Simulate.Typed)
            {
                Simulate.Typed.AddRange(_events);
            }
            return Task.CompletedTask;
        }
    }
}

namespace WindowsInput.Events
{
    /// <summary>
    /// The keys the code types.
    /// </summary>
    public enum KeyCode
    {
        Tab = 0x09,
        Enter = 0x0D
    }
}
