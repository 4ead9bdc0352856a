/*
 * Declares marker attributes with no members or behavior. Each one only tags code, and its
 * AttributeUsage limits where it may be placed: on properties, methods, parameters, or, for
 * NoReorder, any target.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Annotations
{
    /// <summary>
    /// ASP.NET-specific annotation
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute { }

    /// <summary>
    /// Applies only to methods. Neither this nor the next two markers has a summary.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : Attribute { }

    /// <summary>
    /// Prevents to reorder the value
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NoReorder : Attribute { }
}
