using System;

namespace AssignerGroups
{
    /// <summary>
    /// Immutable pair of a control id and a function id.
    /// </summary>
    /// <typeparam name="T0">The control id type.</typeparam>
    /// <typeparam name="T1">The function id type.</typeparam>
    internal sealed class PaneSet<T0, T1> {
	/// <summary>
	/// Creates a new instance.
	/// </summary>
	/// <param name="controlId">The control id.</param>
	/// <param name="functionId">The function id.</param>
	[System.Diagnostics.DebuggerHidden]
	public PaneSet(T0 controlId, T1 functionId) {
		// Both fields are readonly and set only here, so the pair never changes and stays stable
		// as a dictionary or set key.
		this.controlIdField = controlId;
		this.functionIdField = functionId;
	}

	/// <summary>
	/// Gets the control id.
	/// </summary>
	public T0 controlId {
		get {
			return controlIdField;
		}
	}

	/// <summary>
	/// Gets the function id.
	/// </summary>
	public T1 functionId {
		get {
			return functionIdField;
		}
	}

	[System.Diagnostics.DebuggerBrowsable(
	  System.Diagnostics.DebuggerBrowsableState.Never
	)]
	private readonly T0 controlIdField;

	[System.Diagnostics.DebuggerBrowsable(
	  System.Diagnostics.DebuggerBrowsableState.Never
	)]
	private readonly T1 functionIdField;

	/// <summary>
	/// Gets the <see cref="T:System.String"/> representation of the <see cref="PaneSet{T0, T1}"/> instance.
	/// </summary>
	/// <returns>The <see cref="T:System.String"/> representation of this <see cref="PaneSet{T0, T1}"/> instance.</returns>
	[System.Diagnostics.DebuggerHidden]
	public override string ToString() {
		// A null format provider means the current culture formats both ids.
		return string.Format(
		  /*formatProvider:*/ null,
		  "{{ controlId = {0}, functionId = {1} }}",
		  this.controlIdField,
		  this.functionIdField
		);
	}

	/// <summary>
	/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="PaneSet{T0, T1}"/> instance.
	/// </summary>
	/// <returns>true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="PaneSet{T0, T1}"/> instance; otherwise, false.</returns>
	/// <param name="value">The <see cref="T:System.Object"/> to compare with the current <see cref="PaneSet{T0, T1}"/> instance.</param>
	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value) {
		var vClone = value as PaneSet<T0, T1>;

		// Equal only to another PaneSet with the same type arguments and equal ids under the
		// default comparers. A subclass can't match because the class is sealed, and null never
		// matches.
		return (vClone != null)
		  && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(
		    this.controlIdField,
		    vClone.controlIdField
		  ) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(
		    this.functionIdField,
		    vClone.functionIdField
		  );
	}

	/// <summary>
	/// Returns a hash code for the current <see cref="PaneSet{T0, T1}"/> instance.
	/// </summary>
	/// <returns>A hash code for the current <see cref="PaneSet{T0, T1}"/> instance.</returns>
	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode() {
		// Combines the two field hashes as (seed * -1521134295 + hash0) * -1521134295 + hash1, so
		// swapping the two ids usually gives a different hash. The seed product is folded in
		// unchecked; the later arithmetic follows the project's overflow setting.
		return (unchecked(1544339505 * -1521134295)
		  + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(
		    this.controlIdField
		  )) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(
		    this.functionIdField
		  );
	}
}

/// <summary>
/// Immutable pair of a contained control group and a contained function group.
/// </summary>
/// <typeparam name="T0">The control group type.</typeparam>
/// <typeparam name="T1">The function group type.</typeparam>
internal sealed class PcitureStack<T0, T1> {
	/// <summary>
	/// Creates a new instance.
	/// </summary>
	/// <param name="containedControlGroup">The contained control group.</param>
	/// <param name="containedFunctionGroup">The contained function group.</param>
	[System.Diagnostics.DebuggerHidden]
	public PcitureStack(T0 containedControlGroup, T1 containedFunctionGroup) {
		// Both fields are readonly and set only here, so Equals and GetHashCode stay consistent
		// for the whole life of the instance.
		this.controlGroupField = containedControlGroup;
		this.functionGroupField = containedFunctionGroup;
	}

	/// <summary>
	/// Gets the contained control group.
	/// </summary>
	public T0 containedControlGroup {
		get {
			return this.controlGroupField;
		}
	}

	/// <summary>
	/// Gets the contained function group.
	/// </summary>
	public T1 containedFunctionGroup {
		get {
			return this.functionGroupField;
		}
	}

	[System.Diagnostics.DebuggerBrowsable(
	  System.Diagnostics.DebuggerBrowsableState.Never
	)]
	private readonly T0 controlGroupField;

	[System.Diagnostics.DebuggerBrowsable(
	  System.Diagnostics.DebuggerBrowsableState.Never
	)]
	private readonly T1 functionGroupField;

	/// <summary>
	/// Gets the <see cref="T:System.String"/> representation of the <see cref="PcitureStack{T0, T1}"/> instance.
	/// </summary>
	/// <returns>The <see cref="T:System.String"/> representation of this <see cref="PcitureStack{T0, T1}"/> instance.</returns>
	[System.Diagnostics.DebuggerHidden]
	public override string ToString() {
		return string.Format(
		  /*formatProvider:*/ null,
		  "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}",
		  this.controlGroupField,
		  this.functionGroupField
		);
	}

	/// <summary>
	/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="PcitureStack{T0, T1}"/> instance.
	/// </summary>
	/// <returns>true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="PcitureStack{T0, T1}"/> instance; otherwise, false.</returns>
	/// <param name="value">The <see cref="T:System.Object"/> to compare with the current <see cref="PcitureStack{T0, T1}"/> instance.</param>
	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value) {
		var vClone = value as PcitureStack<T0, T1>;

		// Null fields compare equal to each other through EqualityComparer.Default, so two pairs
		// of nulls are equal.
		return (vClone != null)
		  && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(
		    this.controlGroupField,
		    vClone.controlGroupField
		  ) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(
		    this.functionGroupField,
		    vClone.functionGroupField
		  );
	}

	/// <summary>
	/// Returns a hash code for the current <see cref="PcitureStack{T0, T1}"/> instance.
	/// </summary>
	/// <returns>A hash code for the current <see cref="PcitureStack{T0, T1}"/> instance.</returns>
	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode() {
		// Same hash scheme as PaneSet but with a different seed, so the two pair types rarely
		// collide when they share one hash table.
		return (unchecked(-784656359 * -1521134295)
		  + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(
		    this.controlGroupField
		  )) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(
		    this.functionGroupField
		  );
	}
}
}
