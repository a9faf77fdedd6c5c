using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    /// <summary>
    /// Marks a view-model property that holds an assigner control view model. The control is named
    /// by <see cref="Name"/> and is bound either to an assigner function named
    /// <see cref="FunctionName"/> or to a device parameter <see cref="ParameterId"/> (any enum of
    /// parameter ids; subclasses fix the enum type), with an optional <see cref="Suffix"/>.
    /// The parameter id is taken as <c>object</c> because <see cref="Enum"/> is not a valid
    /// attribute parameter type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AssignableControlAttribute : Attribute
    {
        public AssignableControlAttribute(string name)
        {
            Name = name;
        }

        public AssignableControlAttribute(string name, string functionName)
        {
            Name = name;
            FunctionName = functionName;
        }

        public AssignableControlAttribute(string name, object parameterId)
            : this(name, parameterId, null)
        {
        }

        public AssignableControlAttribute(string name, object actionDelegate, string suffix)
        {
            Name = name;
            ParameterId = (Enum)actionDelegate;
            Suffix = suffix;
        }

        /// <summary>The name of the control.</summary>
        public string Name { get; private set; }

        /// <summary>The assigner function the control is bound to, where given by name.</summary>
        public string FunctionName { get; private set; }

        /// <summary>The device parameter the control is bound to, where given by id; else null.</summary>
        public Enum ParameterId { get; private set; }

        /// <summary>Text appended to the name, e.g. ".Switch" or ".Momentary"; else null.</summary>
        public string Suffix { get; private set; }
    }
}
