/*
 * Recovers or creates the domain for one AES audio pair in a slot and hands out per-channel
 * providers over it. The constructor builds a nested address from the pair number and io style. If
 * the slot already holds an Io there, that Io is renamed and its sub-domains are reused, sorted by
 * component address. Otherwise a new audio Io and its components are built. GetDomainsProvider
 * then pairs the shared Io with one chosen component.
 */
using System;
using System.Linq;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public class AesAudioChannelDomainsProvider
    {
        public AesAudioChannelDomainsProvider(SolraLor.Domains.Slot slot, uint pairNumber, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, uint summingCount = 1)
        {
            var ioAddress = slot.Address.CreateNested((ushort)pairNumber, ioStyle);
            var name = TalbeVik.IO.AesAudioHelpers.ConvertPairNumberToName(pairNumber);
            if (slot.Get(ioAddress) is SolraLor.Domains.Io ioDomain)
            {
                this.io = ioDomain;
                io.Name = name;
                
                // Get from ioDomain
                components = io.SubDomains.Cast<SolraLor.Domains.Component>().OrderBy(component => component.Address.Component).ToArray();

                // A recovered pair must hold exactly two components. Any other count, including
                // zero, throws instead of giving a half-built pair.
                if (components.Length != 2)
                {
                    throw new ApplicationException($"Recovered incorrect number of AES audio channel components (got {components.Length}, expected 2).");
                }
            }
            else
            {
                // Nothing to recover - build new
                this.io = new SolraLor.Domains.Io(slot, (ushort)pairNumber, ioStyle, name, SolraLor.Signals.Audio, summingCount);
                this.components = BuildComponents(summingCount);
            }
        }

        /// <summary>
        /// numberInPair is 1-based: 1 picks components[0] and 2 picks components[1]. Values outside
        /// the array's range throw IndexOutOfRangeException.
        /// </summary>
        public IProvidesChannelDomains GetDomainsProvider(int numberInPair) => new ExistingChannelDomainsProvider(io, components[numberInPair - 1]);

        #region Provider Implementation

        /// <summary>
        /// Alternative implementation of IProvidesChannelDomains: Rather than build new
        /// domain infrastructure, pick-up existing domains.
        /// </summary>
        private class ExistingChannelDomainsProvider : IProvidesChannelDomains
        {
            public ExistingChannelDomainsProvider(SolraLor.Domains.Io io, SolraLor.Domains.Component component)
            {
                Io = io;
                Components = new[] { component };
            }

            #region IProvidesChannelDomains Members
            public SolraLor.Domains.Io Io { get; private set; }

            public SolraLor.Domains.Component[] Components { get; private set; }
            #endregion
        }

        #endregion

        /// <summary>
        /// This reads this.io, which is why the constructor assigns io before calling it.
        /// </summary>
        SolraLor.Domains.Component[] BuildComponents(uint summingCount)
        {
             // The method makes one component per entry in NumbersInPair. Each component carries
             // the Io's own signals and the given summing count.
             return TalbeVik.IO.AesAudioHelpers.NumbersInPair.Select(numberInPair => new SolraLor.Domains.Component(this.io, numberInPair, TalbeVik.IO.AesAudioHelpers.ConvertNumberInPairToName(numberInPair), this.io.CarriedSignals, summingCount)).ToArray();
        }

        private readonly SolraLor.Domains.Io io;
        private readonly SolraLor.Domains.Component[] components;
    }
}
