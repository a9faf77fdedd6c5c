namespace PRIRORA.GenericFunctionLib;

using System;

/// <summary>
/// Attribute to be used to mark assigner functions as eligible for action links. If you want to disable action linking for any particular function, use the <see cref="IsActionLinkable"/> property.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class ActionLinkableAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionLinkableAttribute"/> class.
    /// </summary>
    public ActionLinkableAttribute(bool isActionLinkable = true)
    {
        this.IsActionLinkable = isActionLinkable;
    }

    /// <summary>
    /// Gets a value indicating whether the assigner function is declared as eligible for being part of action links.
    /// </summary>
    /// <value>A value indicating whether the assigner function is declared as eligible for being part of action links.</value>
    public bool IsActionLinkable { get; }

    /// <summary>
    /// True only when exactly one attribute is found on the runtime type, inherited ones included,
    /// and it is not set to false. An unmarked type gives false. A null argument throws at GetType.
    /// </summary>
    public static bool Check(object itemToCheckForLinkable)
    {
        var attr = itemToCheckForLinkable.GetType().GetCustomAttributes(typeof(ActionLinkableAttribute), true);
        return attr.Length == 1 && ((ActionLinkableAttribute)attr[0]).IsActionLinkable;
    }
}
