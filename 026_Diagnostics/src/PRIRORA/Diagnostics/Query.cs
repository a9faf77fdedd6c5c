using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    ///     A general interface to obtain lists of objects of different types. The capabilities of this interface are limited
    ///     to what is most useful for infrequent debug time purposes (not real-time usage).
    /// </summary>
    public class Query<T> : IDisposable
    {
        private readonly List<Filter> filters = new List<Filter>();
        private ResultOutput.GetResults<T> getResults;

        public Query(ResultOutput.GetResults<T> getResults)
        {
            this.getResults = getResults;
        }

        public delegate IEnumerable<T> Filter(IEnumerable<T> input);

        public uint NumFilters
        {
            get { return (uint) filters.Count; }
        }

        public void AddFilter(Filter filter)
        {
            filters.Add(filter);
        }

        public T[] Run()
        {
            // Without filters, getResults gets null rather than a pass-through delegate, so it can
            // tell that no filtering was asked for.
            return filters.Count > 0
                       ? getResults(ApplyFilters)
                       : getResults(null);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            filters.Clear();
            getResults = null;
        }

        private IEnumerable<T> ApplyFilters(IEnumerable<T> input)
        {
            // Filters run in the order they were added, each one getting the output of the one
            // before. Example: [A, B] gives B(A(input)).
            return filters.Aggregate(input, (current, filter) => filter(current));
        }
    }
}
