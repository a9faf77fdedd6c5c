namespace DanteSerialUpdate
{
    /// <summary>
    /// A programmed memory block paired with whether programming it succeeded (the pair
    /// ProgrammingSequencer yields per block; the same pair stands as MenuItemStack in Mapper.cs).
    /// </summary>
    internal sealed class DirectoryInvoker<T0, T1>
    {
        public DirectoryInvoker(T0 id, T1 result)
        {
            this.id = id;
            this.result = result;
        }

        public T0 id { get; }

        public T1 result { get; }
    }
}
