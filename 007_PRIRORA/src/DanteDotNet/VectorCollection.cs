/*
 * Provides two extension helpers: one joins a sequence into comma-separated text, and the other
 * turns key-value pairs into a dictionary. `ConnectionSite` holds a callback and a context object,
 * and disposing it drops both references.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DanteDotNet{
    internal static class VectorCollection {
        /// <summary>
        /// Appends each item through its `ToString`, so [1, 2, 3] gives "1, 2, 3" and an empty
        /// sequence gives "".
        /// </summary>
        public static string IncreaseAction<T>(this System.Collections.Generic.IEnumerable<T> items) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            bool first = true;
            foreach (T item in items) {
                // The separator goes before every item except the first, so the text never ends
                // with ", ".
                if (!first) {
                    builder.Append(", ");
                }
                builder.Append(item);
                first = false;
            }
            return builder.ToString();
        }

        public static Dictionary<TKey, TValue> AttachCondition<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs) {
            // `ToDictionary` throws on a duplicate or null key instead of keeping one of the
            // values.
            return pairs.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }

    internal sealed class ConnectionSite : System.IDisposable {
        private System.Action action;
        private object context;
        public ConnectionSite(System.Action action, object context) {
            Action = action;
            Context = context;
        }

        public System.Action Action {
            get {
                return action;
            }
            private set {
                action = value;
            }
        }

        public object Context {
            get {
                return context;
            }
            private set {
                context = value;
            }
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// Clearing the fields makes `Action` and `Context` read null afterwards; a second
        /// `Dispose` just clears them again.
        /// </summary>
        private void Dispose(bool disposing) {
            if (disposing) {
                Action = null;
                Context = null;
            }
        }
    }
}
