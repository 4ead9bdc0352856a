using System;

namespace FennoLin.VMux.Infrastructure.Annotations
{
    /// <summary>
    /// Marks a value that may be null, so analysis warns where it is used without a check. It is
    /// only a hint for tools and is never enforced at run time.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Counterpart of CanBeNull: the value is never expected to be null. Putting both on one target
    /// gives contradictory hints.
    /// </summary>
    [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>Indicates that collection or enumerable value can't contain null elements.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class ItemNotNullAttribute : Attribute { }

    /// <summary>Indicates that collection or enumerable value can contain null elements.</summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter |
      AttributeTargets.Delegate)]
    public sealed class ItemCanBeNullAttribute : Attribute { }


    /// <summary>Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string 
    /// should be in String.Format-compatible syntax
    /// </summary>
    [AttributeUsage(
     AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Must match the format parameter's name exactly, e.g. "format" for Log(string format,
        /// params object[] args). Using nameof keeps it correct after a rename.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// The private setter keeps the name fixed after construction.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates that the value of the marked type (or its derivatives) 
    /// cannot be compared using '==' or '!=' operators.
    /// There is only exception to compare with <c>null</c>, it is permitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }

    /// <summary>
    /// When applied to a target attribute, specifies a requirement for any type marked
    /// with the target attribute to implement or inherit specific type or types.
    /// </summary>
    /// <example>
    /// <code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
    /// public class ComponentAttribute : Attribute
    /// {}
    /// 
    /// [Component] // ComponentAttribute requires implementing IComponent interface
    /// public class MyComponent : IComponent
    /// {}
    /// </code>
    /// </example>
    [BaseTypeRequired(typeof(Attribute))]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// Initializes new instance of BaseTypeRequiredAttribute class with specified base type.
        /// </summary>
        /// <param name="baseType">Required base type. This type must be derived from the Attribute type</param>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            // Stored as given. NotNull here is a hint only, and no null check runs.
            BaseType = baseType;
        }

        /// <summary>
        /// Gets required base type. This type must be derived from the Attribute type.
        /// </summary>
        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    /// When applied to a target attribute, specifies that the attribute should be used when localizing strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Initializes new instance of LocalizationRequiredAttribute
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
        }

        /// <summary>
        /// Initializes new instance of LocalizationRequiredAttribute
        /// </summary>
        /// <param name="required"><c>true</c> if string should be localized; 
        /// <c>false</c> if string is not required to be localized.</param>
        public LocalizationRequiredAttribute(bool required)
        {
            // The parameterless constructor passes true, so a bare [LocalizationRequired] means
            // the strings must be localized. Pass false to exempt them.
            Required = required;
        }

        /// <summary>
        /// Gets a value indicating whether string should be localized.
        /// </summary>
        public bool Required { get; private set; }
    }

    /// <summary>
    /// Indicates that the function argument should be string literal
    /// Use this attribute for IntelliSense purpose.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// Stored as given.
        /// </summary>
        public ValueProviderAttribute(string name)
        {
            Name = name;
        }

        [NotNull]
        public string Name { get; private set; }
    }

    /// <summary>
    /// Indicates that marked parameter should be name of the method parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the function is used to notify the change of a property value
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        /// <summary>
        /// With this constructor ParameterName stays null.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        /// <summary>
        /// Per the class summary, the marked method notifies a property change. parameterName is
        /// stored unchanged.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Describes dependency between method input and output. An actual <a href="http://www.jetbrains.com/resharper/features/code_analysis.html">resharper</a> implementation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        /// <summary>
        /// Shorthand for the overload below, with ForceFullStates left false.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract) : this(contract, false)
        { }

        /// <summary>
        /// contract lists input =&gt; output pairs, e.g. "null =&gt; null" when a null argument
        /// yields null. AllowMultiple lets one method carry several contracts.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        public string Contract { get; private set; }

        public bool ForceFullStates { get; private set; }
    }
}
