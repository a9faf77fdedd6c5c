namespace PRIRORA.SolraLor.Domains {
    using System;

    /// <summary>
    /// Defines a pair of <see cref="Domains.Domain"/>s.
    /// </summary>
    public class MappingEventArgs : EventArgs {
        /// <summary>
        /// Carries the pair in a fixed order: First is the original and Second the redirected
        /// domain, as raised by the redirection map.
        /// </summary>
        private readonly Domain first;
        private readonly Domain second;

        /// <summary>
        /// Constructs a new instance of <see cref="Domains.MappingEventArgs"/>.
        /// </summary>
        /// <param name="first">The first <see cref="Domain"/> of the pair.</param>
        /// <param name="second">The second <see cref="Domain"/> of the pair.</param>
        public MappingEventArgs(Domain first, Domain second) {
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Gets the first <see cref="Domain"/> of the pair.
        /// </summary>
        public Domain First {
            get { return this.first; }
        }

        /// <summary>
        /// Gets the second <see cref="Domain"/> of the pair.
        /// </summary>
        public Domain Second {
            get { return this.second; }
        }
    }
}
