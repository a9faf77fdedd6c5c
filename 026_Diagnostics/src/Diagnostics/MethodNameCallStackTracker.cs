/*
 * Tracks calls to dispatcher operations whose name contains a given method name, by passing a
 * name-matching predicate to the base tracker. Equality and hashing go by that name alone.
 */
namespace Diagnostics
{
    internal sealed class MethodNameCallStackTracker : CallOutCallStackTracker, System.IEquatable<MethodNameCallStackTracker>
    {
        private readonly string methodName;

        public MethodNameCallStackTracker(string methodName)
            : base(new MethodNameMatcher { methodName = methodName }.Matches)
        {
            this.methodName = methodName;
        }

        public string MethodName
        {
            get
            {
                return this.methodName;
            }
        }

        public override int GetHashCode()
        {
            // A null name hashes to 0, which keeps hashing consistent with Equals, where two null
            // names compare equal.
            if (this.MethodName == null)
            {
                return 0;
            }

            return this.MethodName.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as MethodNameCallStackTracker);
        }

        public bool Equals(MethodNameCallStackTracker other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            return other.MethodName == this.MethodName;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format("[\"{0}\"]", this.methodName);
        }

        private sealed class MethodNameMatcher
        {
            public string methodName;

            internal bool Matches(DispatcherOperationInfo operation)
            {
                // This is a substring test, so a tracker for "Save" also matches an operation
                // named "AutoSave".
                return operation.Name.Contains(this.methodName);
            }
        }
    }
}
