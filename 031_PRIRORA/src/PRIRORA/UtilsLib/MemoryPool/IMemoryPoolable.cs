namespace PRIRORA.UtilsLib.MemoryPool
{
    /// <summary>
    /// An object that a <see cref="MemoryPool{T}"/> hands out and takes back for reuse.
    /// </summary>
    public interface IMemoryPoolable
    {
        /// <summary>Reset the object to its default state, ready for its next use.</summary>
        void Reset();

        /// <summary>Free this object so that it can be re-used.</summary>
        void Free();
    }
}
