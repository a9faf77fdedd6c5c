/*
 * Converts a domain field to a zero-based segment index by subtracting one, and rejects None with
 * an ArgumentException.
 */
using System;

namespace PRIRORA.SolraLor {
    public static class DomainFieldExtensions {
        public static int AsIndex(this DomainField domainField) {
            if (domainField == DomainField.None) {
                throw new ArgumentException("Can not use as index", nameof(domainField));
            }
            // Host is 1, so it reads segment 0.
            return (int) domainField - 1;
        }
    }
}
