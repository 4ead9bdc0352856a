namespace FennoLin.Common.HelperClasses
{
    using System;

    /// <summary>
    /// Runs the first case whose type the source is an instance of, else the default case.
    /// </summary>
    public static class TypeSwitch
    {
        /// <summary>
        /// One case: the type to match, or the default, and its action.
        /// </summary>
        public class CaseInfo
        {
            public bool IsDefault { get; set; }

            public Type Target { get; set; }

            public Action Action { get; set; }
        }

        public static void Do(object source, params CaseInfo[] cases)
        {
            foreach (var entry in cases)
            {
                if (entry.IsDefault || entry.Target.IsInstanceOfType(source))
                {
                    entry.Action();
                    break;
                }
            }
        }

        public static CaseInfo Case<T>(Action action)
        {
            return new CaseInfo { Target = typeof(T), Action = action };
        }

        public static CaseInfo Default(Action action)
        {
            return new CaseInfo { IsDefault = true, Action = action };
        }
    }
}
