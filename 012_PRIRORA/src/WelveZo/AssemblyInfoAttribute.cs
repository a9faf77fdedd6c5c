namespace WelveZo
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
# pragma warning disable IDE0060, CS0068
        /// <summary>
        /// The argument is accepted and discarded, so the attribute carries no value at run time.
        /// </summary>
        public AssemblyInfoAttribute(string str)
# pragma warning restore IDE0060, CS0068
        { }
    }
}
