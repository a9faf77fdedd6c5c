/*
 * Stores two values as an immutable left/right pair with value semantics: equality, hashing and
 * text all derive from both fields, compared by their default equality comparers.
 */
using System;
using System.Diagnostics;

namespace GenericFunction {
  sealed class EmulatorSet<T0, T1> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 currentKeywords;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 activeUserData;

    [DebuggerHidden]
    public EmulatorSet(T0 currentKeywords, T1 activeUserData) {
      this.currentKeywords = currentKeywords;
      this.activeUserData = activeUserData;
    }

    public T0 left {
      get {
        return currentKeywords;
      }
    }

    public T1 right {
      get {
        return activeUserData;
      }
    }

    [DebuggerHidden]
    public override bool Equals(object value) {
      EmulatorSet<T0, T1> g = value as EmulatorSet<T0, T1>;
      // Null or any other type fails the cast and returns false.
      return g != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.currentKeywords, g.currentKeywords) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.activeUserData, g.activeUserData);
    }

    [DebuggerHidden]
    public override int GetHashCode() {
      // Built from the same comparers as Equals, so equal pairs hash alike.
      return (unchecked(-674265753 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.currentKeywords)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.activeUserData);
    }

    [DebuggerHidden]
    public override string ToString() {
      // Doubled braces print literally, and a null component prints as empty, e.g. left 1 and
      // right null gives "{ left = 1, right =  }".
      return string.Format((IFormatProvider)null, "{{ left = {0}, right = {1} }}", new object[2] { this.currentKeywords?.ToString(), this.activeUserData?.ToString() });
    }
  }
}
