/*
 * Defines the view-model tree for a network I/O updater. MainViewModel holds a settings branch and
 * an update branch, and the settings branch holds DanteDomainsViewModel. That view model owns ten
 * controls for a domain connection: address, port, handler state and description, credentials,
 * domain lists and a reconnection switch. Each control is created in the constructor and exposed
 * through a read-only property. Load must run before the controls are usable: it builds every
 * control under one scope, then binds each to a network function id. SelectDomain sends a value
 * through the selected-domain control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace NetworkIOUpdater
{
    public class DanteDomainsViewModel : ContainerViewModel
    {
        /// <summary>
        /// Each field is assigned once, inside the constructor's AddChildren call, so the same
        /// instance is both stored here and registered as a child. Load uses these instances as the
        /// keys of both its dictionaries.
        /// </summary>
        private readonly ValueDisplayStringViewModel ddmNameOrIpAddress;
        private readonly ValueDisplayStringViewModel ddmPort;
        private readonly LedAssignerControlViewModel domainHandlerState;
        private readonly ValueDisplayStringViewModel domainHandlerStateDescription;
        private readonly ValueDisplayStringViewModel userName;
        private readonly StringListAssignerControlViewModel availableDomains;
        private readonly StringAssignerControlViewModel selectedDomain;
        private readonly StringAssignerControlViewModel currentDomain;
        private readonly ValueDisplayStringViewModel userPassword;
        private readonly LedSwitchAssignerControlViewModel attemptReconnection;

        public DanteDomainsViewModel()
        {
            // Assigning inside the argument list keeps each field and its child entry in step. A
            // new control also needs a property and an entry in each dictionary in Load, or it is
            // never built or bound.
            AddChildren(
                ddmNameOrIpAddress = new ValueDisplayStringViewModel(),
                ddmPort = new ValueDisplayStringViewModel(),
                domainHandlerState = new LedAssignerControlViewModel(),
                domainHandlerStateDescription = new ValueDisplayStringViewModel(),
                userName = new ValueDisplayStringViewModel(),
                userPassword = new ValueDisplayStringViewModel(),
                availableDomains = new StringListAssignerControlViewModel(),
                selectedDomain = new StringAssignerControlViewModel(),
                currentDomain = new StringAssignerControlViewModel(),
                attemptReconnection = new LedSwitchAssignerControlViewModel()
                );
        }

        public ValueDisplayStringViewModel DdmNameOrIpAddress 
        { 
            get 
            {
                return ddmNameOrIpAddress;
            } 
        }

        public ValueDisplayStringViewModel DdmPort
        {
            get
            {
                return ddmPort;
            }
        }

        public LedAssignerControlViewModel DomainHandlerState
        {
            get
            {
                return domainHandlerState;
            }
        }

        public ValueDisplayStringViewModel DomainHandlerStateDescription
        {
            get
            {
                return domainHandlerStateDescription;
            }
        }

        public ValueDisplayStringViewModel UserName
        {
            get
            {
                return userName;
            }
        }

        public ValueDisplayStringViewModel UserPassword
        {
            get
            {
                return userPassword;
            }
        }

        public StringListAssignerControlViewModel AvailableDomains
        {
            get
            {
                return availableDomains;
            }
        }

        public StringAssignerControlViewModel SelectedDomain
        {
            get
            {
                return selectedDomain;
            }
        }

        public StringAssignerControlViewModel CurrentDomain
        {
            get
            {
                return currentDomain;
            }
        }

        public LedSwitchAssignerControlViewModel AttemptReconnection
        {
            get
            {
                return attemptReconnection;
            }
        }

        /// <summary>
        /// Calls the base Load first, then makes two passes over the same ten controls: first it
        /// builds them within a scope, then it binds each one to its function id. Adding or
        /// renaming a control means editing both dictionaries the same way.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // The scope carries the Network regularity, its Min() regular, index 0 and the name
            // prefix shared by every control. The binding loop below repeats the same values, so
            // changing one place without the other leaves built names and bound ids out of step.
            // The using block disposes the scope before binding starts.
            using (var scope = new AssignerScope
            {
                Regularity = AssignerRegularity.Network,
                Regular = AssignerRegularity.Network.Min(),
                Index = 0,
                NamePrefix = "DanteDomains." 
            })
            {
                // Each short name here, with the scope's NamePrefix in front, equals the full name
                // used for the same control below, for example DdmPort and "DanteDomains.DdmPort".
                // A duplicate key makes the dictionary initializer throw ArgumentException before
                // any control is built.
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {
                            DdmNameOrIpAddress,
                            "DdmNameOrIpAddress"
                        },
                        {
                            DdmPort,
                            "DdmPort"
                        },
                        {
                            DomainHandlerState,
                            "DomainHandlerState"
                        },
                        {
                            DomainHandlerStateDescription,
                            "DomainHandlerStateDescription"
                        },
                        {
                            UserName,
                            "UserName"
                        },
                        {
                            UserPassword,
                            "UserPassword"
                        },
                        {
                            AvailableDomains,
                            "AvailableDomains"
                        },
                        {
                            SelectedDomain,
                            "SelectedDomain"
                        },
                        {
                            CurrentDomain,
                            "CurrentDomain"
                        },
                        {
                            AttemptReconnection,
                            "AttemptReconnection"
                        },
                    }
                    );
            }

            // This dictionary is typed with AssignerControlViewModel keys rather than
            // IBuildsAssignerControl. Every control placed here must therefore derive from that
            // type.
            foreach (var kvp in new Dictionary<AssignerControlViewModel, string>
                {
                    {
                        DdmNameOrIpAddress,
                        "DanteDomains.DdmNameOrIpAddress"
                    },
                    {
                        DdmPort,
                        "DanteDomains.DdmPort"
                    },
                    {
                        DomainHandlerState,
                        "DanteDomains.DomainHandlerState"
                    },
                    {
                        DomainHandlerStateDescription,
                        "DanteDomains.DomainHandlerStateDescription"
                    },
                    {
                        UserName,
                        "DanteDomains.UserName"
                    },
                    {
                        UserPassword,
                        "DanteDomains.UserPassword"
                    },
                    {
                        AvailableDomains,
                        "DanteDomains.AvailableDomains"
                    },
                    {
                        SelectedDomain,
                        "DanteDomains.SelectedDomain"
                    },
                    {
                        CurrentDomain,
                        "DanteDomains.CurrentDomain"
                    },
                    {
                        AttemptReconnection,
                        "DanteDomains.AttemptReconnection"
                    },
                })
            {
                // Each id combines the full name with the same regularity, regular and index 0 as
                // the scope, plus the Primary location. That location matches what
                // PrimaryFunctionsLocationProvider reports for any id.
                kvp.Key.AssignControlToFunction(
                        new NetworkFunctionId(
                            kvp.Value,
                            AssignerRegularity.Network,
                            AssignerRegularity.Network.Min(),
                            0,
                            AssignerFunctionLocation.Primary)
                    );
            }
        }

        /// <summary>
        /// Passes the caller's string straight to the SelectedDomain control without any checking.
        /// CurrentDomain is a separate control and is left unchanged here.
        /// </summary>
        public void SelectDomain( String domain )
        {
            SelectedDomain.Send( domain );
        }
    }


    /// <summary>
    /// Reports the Primary location for every function id and ignores its argument. MainViewModel
    /// gives one to the updater, so any lookup made through it yields Primary.
    /// </summary>
    internal sealed class PrimaryFunctionsLocationProvider : PRIRORA.UIFramework.Assigner.IProvidesFunctionsLocation
    {
        public PRIRORA.NetworkTypes.AssignerFunctionLocation GetFunctionsLocation(PRIRORA.NetworkTypes.FunctionId functionId)
        {
            return PRIRORA.NetworkTypes.AssignerFunctionLocation.Primary;
        }
    }

    /// <summary>
    /// Root of the tree: it builds the settings branch and an update view model whose DanteUpdater
    /// receives a PrimaryFunctionsLocationProvider, and it exposes both through read-only
    /// properties.
    /// </summary>
    internal sealed class MainViewModel : ContainerViewModel
    {
        private readonly SettingsViewModel settings;
        private readonly PRIRORA.UIFramework.Assigner.Versioning.UpdateViewModel versions;

        public MainViewModel()
        {
            AddChildren(
                settings = new SettingsViewModel(),
                versions = new PRIRORA.UIFramework.Assigner.Versioning.UpdateViewModel(
                    new PRIRORA.DanteUpdateClient.DanteUpdater(new PrimaryFunctionsLocationProvider())
                    )
                );
        }

        public SettingsViewModel Settings
        {
            get
            {
                return settings;
            }
        }

        public PRIRORA.UIFramework.Assigner.Versioning.UpdateViewModel Versions
        {
            get
            {
                return versions;
            }
        }
    }
}
