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
    ///     <see cref="T:PRIRORA.WelveZo.Annotations.SubjectToOwnershipAttribute" />.
    /// </remarks>
    /// <typeparam name="TParameterId">
    ///     The enum type that defines the IDs of the various parameters contained in the domain.
    /// </typeparam>
    public sealed class
        SpecifiedOwnershipContext<TParameterId> : IDisposable, IOwnershipContext
        where TParameterId : struct
    {
        /// <summary>
        /// Built once per closed generic type from the enum's attributes, so each enum is scanned
        /// for the attribute a single time and every instance shares the set.
        /// </summary>
        private static readonly HashSet<TParameterId> SubjectParameterIds = new HashSet<TParameterId>(
            from sli in (IEnumerable<KeyValuePair<TParameterId, SubjectToOwnershipAttribute>>)AttributeHelpers.GetFromEnumEntries<TParameterId, SubjectToOwnershipAttribute>()
            where sli.Value != null
            select sli.Key);

        /// <summary>
        /// Nulled on dispose; the SubjectDomains getter then yields an empty sequence rather than
        /// null.
        /// </summary>
        private Domain[] subjectDomains;
        /// <summary>
        /// Doubles as the disposed flag: once null, ParametersSubjectToOwnership throws
        /// ObjectDisposedException.
        /// </summary>
        private Func<TParameterId, DeviceParameter> getParameter;

        /// <summary>
        /// Passed in rather than looked up by ID, which is why this type needs no enum annotation
        /// for the state parameter.
        /// </summary>
        private LocalOwnershipStateDeviceParameter localOwnershipStateParameter;

        /// <summary>
        ///     Constructs a new ownership context object from the given local ownership state parameter, iterable of subject
        ///     domains, and parameter retrieval function.
        /// </summary>
        /// <param name="stateParameter">The local ownership state parameter.</param>
        /// <param name="subjectDomains">The subject domains.</param>
        /// <param name="getParameter">The parameter retrieval function.</param>
        public SpecifiedOwnershipContext(LocalOwnershipStateDeviceParameter stateParameter,
            IEnumerable<Domain> subjectDomains, Func<TParameterId, DeviceParameter> getParameter)
        {
            localOwnershipStateParameter = stateParameter;
            this.getParameter = getParameter;
            // Copied to an array so later changes to the caller's sequence do not alter the
            // domains this context covers.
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
        public LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter => localOwnershipStateParameter;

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

        /// <summary>Releases all resources used by this <see cref="SpecifiedOwnershipContext&lt;TParameterId&gt;" />.</summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only managed references are dropped; there is nothing unmanaged to release, so the
        /// disposing flag just guards that path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                subjectDomains = null;
                getParameter = null;
                localOwnershipStateParameter = null;
            }
        }
    }
}
