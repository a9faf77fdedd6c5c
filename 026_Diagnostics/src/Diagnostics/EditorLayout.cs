namespace Diagnostics
{
    internal sealed class EditorLayout : CallOutCallStackTracker, System.IEquatable<EditorLayout>
    {
        private readonly string currentKeywords;

        public EditorLayout(string methodName)
            : base(new ClientHelper { currentKeywords = methodName }.ProcessContext)
        {
            this.currentKeywords = methodName;
        }

        public string UnregisterDialog
        {
            get
            {
                return this.currentKeywords;
            }
        }

        public override int GetHashCode()
        {
            if (this.UnregisterDialog == null)
            {
                return 0;
            }

            return this.UnregisterDialog.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // An object of any other type casts to null and so compares unequal.
            return this.Equals(obj as EditorLayout);
        }

        public bool Equals(EditorLayout other)
        {
            if (other == null)
            {
                return false;
            }

            if ((object)other == (object)this)
            {
                return true;
            }

            // String == compares by value, ordinally, so two entries with null keywords are equal,
            // matching the hash of 0 they share.
            return other.UnregisterDialog == this.UnregisterDialog;
        }

        public override string ToString()
        {
            // A null keyword prints as empty quotes.
            return base.ToString() + string.Format("[\"{0}\"]", this.currentKeywords);
        }

        private sealed class ClientHelper
        {
            public string currentKeywords;

            internal bool ProcessContext(DispatcherOperationInfo currentKeywords)
            {
                return currentKeywords.Name.Contains(this.currentKeywords);
            }
        }
    }
}
