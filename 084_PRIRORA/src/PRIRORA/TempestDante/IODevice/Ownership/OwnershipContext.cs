using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    ///     Manages the ownership state of device parameters in a specified set of subtended domains.
    /// </summary>
    /// <remarks>
    ///     This object only handles device parameters that are marked up with
    ///     <see cref="T:PRIRORA.WelveZo.Annotations.SubjectToOwnershipAttribute" />, and
    ///     the parameter ID enum type must be annotated with the
    ///     <see cref="T:PRIRORA.WelveZo.Annotations.ProvidesLocalOwnershipStateAttribute" />.
    /// </remarks>
    /// <typeparam name="TParameterId">
    ///     The enum type that defines the IDs of the various parameters contained in the domain.
    /// </typeparam>
    public sealed class OwnershipContext<TParameterId> : IDisposable, IOwnershipContext
        where TParameterId : struct
    {
        /// <summary>
        /// Built once per enum type from the SubjectToOwnership attributes and shared by all
        /// instances.
        /// </summary>
        private static readonly HashSet<TParameterId> SubjectParameterIds;

        /// <summary>
        /// Stays at the enum's default value when no entry carries ProvidesLocalOwnershipState.
        /// </summary>
        private static readonly TParameterId LocalOwnershipStateParameterId;
        private Domain[] subjectDomains;
        private Func<TParameterId, DeviceParameter> getParameter;

        static OwnershipContext()
        {
            SubjectParameterIds = new HashSet<TParameterId>(
                from sli in (IEnumerable<KeyValuePair<TParameterId, SubjectToOwnershipAttribute>>)AttributeHelpers.GetFromEnumEntries<TParameterId, SubjectToOwnershipAttribute>()
                where sli.Value != null
                select sli.Key);
            // First throws when no entry is annotated; the exception is swallowed so the type can
            // still load, leaving the ID at its default.
            try
            {
                LocalOwnershipStateParameterId = AttributeHelpers.GetFromEnumEntries<TParameterId, ProvidesLocalOwnershipStateAttribute>()
                    .First(sli => sli.Value != null).Key;
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        ///     Constructs a new ownership context object from the given iterable of subject domains, and parameter retrieval
        ///     function.
        /// </summary>
        /// <param name="subjectDomains">The subject domains.</param>
        /// <param name="getParameter">The parameter retrieval function.</param>
        public OwnershipContext(IEnumerable<Domain> subjectDomains, Func<TParameterId, DeviceParameter> getParameter)
        {
            // Doubles as the disposed flag for both parameter properties.
            this.getParameter = getParameter;
            this.subjectDomains = subjectDomains.ToArray();
        }

        /// <summary>Whether the local host is the owner of the domain.</summary>
        /// <value>Whether the local host is the owner of the domain.</value>
        public bool LocalHostIsOwner => LocalOwnershipStateParameter.FormattedValue == PRIRORA.WelveZo.Ownership.OwnershipState.OwnedByMe;

        /// <summary>The subject domains.</summary>
        /// <value>The subject domains.</value>
        public IEnumerable<Domain> SubjectDomains => subjectDomains ??
                                                            Enumerable.Empty<Domain>();

        /// <summary>The local ownership state parameter.</summary>
        /// <value>The local ownership state parameter.</value>
        /// <exception cref="ObjectDisposedException">Thrown when the object has been disposed.</exception>
        public LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter
        {
            get
            {
                Func<TParameterId, DeviceParameter> parameterGetter = getParameter;
                if (parameterGetter == null)
                {
                    throw new ObjectDisposedException("OwnershipContext");
                }

                // Yields null when the parameter found is not a
                // LocalOwnershipStateDeviceParameter, for example when the enum lacks the
                // annotation and the default ID names another parameter.
                return parameterGetter(LocalOwnershipStateParameterId) as LocalOwnershipStateDeviceParameter;
            }
        }

        /// <summary>
        ///     The parameters that subjet to ownership state, i.e. all the parameters that the ownership context state
        ///     should apply to.
        /// </summary>
        /// <value>The parameters that subjet to ownership state.</value>
        /// <exception cref="ObjectDisposedException">Thrown when the object has been disposed.</exception>
        public IEnumerable<DeviceParameter> ParametersSubjectToOwnership =>
            getParameter != null
                ? SubjectParameterIds.Select(getParameter)
                : throw new ObjectDisposedException("OwnershipContext");

        /// <summary>
        ///     Releases all resources used by this <see cref="OwnershipContext&lt;TParameterId&gt;" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears only what the constructor stored; the static ID tables stay for other instances.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                subjectDomains = null;
                getParameter = null;
            }
        }
    }
}
