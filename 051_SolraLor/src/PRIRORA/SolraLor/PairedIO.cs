/*
 * Holds an input and an output Address as one value, with equality that compares both addresses
 * using Address's == operator.
 */
using System;

namespace PRIRORA.SolraLor
{
  public sealed class PairedIO : IEquatable<PairedIO>
  {
    private Address m_inputAddress;
    private Address m_outputAddress;

    public PairedIO()
    {
    }

    public Address Input
    {
      get { return m_inputAddress; }
      set { m_inputAddress = value; }
    }

    public Address Output
    {
      get { return m_outputAddress; }
      set { m_outputAddress = value; }
    }

    public bool Equals(PairedIO other)
    {
      if (other == null)
        return false;

      return Input == other.Input && Output == other.Output;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as PairedIO);
    }

    public override int GetHashCode()
    {
      // Multiplication binds before XOR, so this is (Input hash * 397) ^ Output hash, and swapping
      // the two addresses usually changes the result.
      return Input.GetHashCode() * 397 ^ Output.GetHashCode();
    }
  }
}
