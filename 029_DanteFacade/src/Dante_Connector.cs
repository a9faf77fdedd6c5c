/*
 * Declares value types that exist to occupy an exact number of bytes in memory that native code
 * can share. Each type's size is set by the StructLayout Size argument rather than by its fields:
 * only a leading field is declared, and the remaining bytes are reserved but unnamed. The types
 * have no methods and hold nothing beyond that raw storage. Reading any bytes past the declared
 * field from managed code needs pointer access or marshalling copies.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size, not the field list, fixes this struct at 128 bytes: sizeof and Marshal.SizeOf report 128,
/// while the declared long covers only bytes 0 to 7.
/// </summary>
[StructLayout (LayoutKind.Sequential, Size = 128)]
[NativeCppClass]
[UnsafeValueType]
struct sockaddr_storage
{
    /// <summary>
    /// The long also gives the struct 8-byte alignment, so instances start on 8-byte boundaries
    /// inside arrays or other structs; 128 is a multiple of 8, so no extra padding is added.
    /// </summary>
    long data;
}

/// <summary>
/// The total is 28 bytes; the int at offset 0 names the first 4 and the other 24 are reachable only
/// through the struct's full size.
/// </summary>
[StructLayout (LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
[UnsafeValueType]
struct sockaddr_in6
{
    /// <summary>
    /// This int sets 4-byte alignment, and 28 divides evenly by 4, so the stated Size stays exact.
    /// </summary>
    int data;

    /// <summary>
    /// The nested Union types are type declarations, not instance fields, so they add nothing to
    /// the 28 bytes of the enclosing struct. Each is 4 bytes with one int at offset 0.
    /// </summary>
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union01
    {
        /// <summary>
        /// Explicit layout requires every field to carry a FieldOffset; any further field given
        /// offset 0 would overlap this int, which is how union storage is expressed.
        /// </summary>
        [FieldOffset (0)] private int value;
    }

    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union02
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union03
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union04
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union05
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union06
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union07
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union08
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union09
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union10
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union11
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union12
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union13
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union14
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union15
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union16
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union17
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union18
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union19
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union20
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union21
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union22
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union23
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union24
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union25
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union26
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union27
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union28
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union29
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union30
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union31
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union32
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union33
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union34
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union35
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union36
    {
        [FieldOffset (0)] private int value;
    }
    [StructLayout (LayoutKind.Explicit, Size = 4)]
    [NativeCppClass]
    internal struct Union37
    {
        /// <summary>
        /// Like Union01 to Union36, this last union has the same single 4-byte int at offset 0.
        /// </summary>
        [FieldOffset (0)] private int value;
    }
}

/// <summary>
/// Unlike the two address structs, tagMSG has no UnsafeValueType attribute, so it gets no
/// buffer-overrun marking; Size reserves its 48 bytes.
/// </summary>
[StructLayout (LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
struct tagMSG
{
    /// <summary>
    /// The long names bytes 0 to 7 and gives 8-byte alignment; 48 is six longs wide, so the size
    /// needs no rounding.
    /// </summary>
    long data;
}
