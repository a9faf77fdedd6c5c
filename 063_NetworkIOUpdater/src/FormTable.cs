/*
 * Holds ten child controls for Dante domain settings and, on Load, ties each one to a network
 * function. Load lets the base class load first, then builds the controls inside an AssignerScope
 * keyed by short names, then assigns each control to a NetworkFunctionId whose full name is the
 * "DanteDomains." prefix plus that short name. ExitDevice pushes a string out through the
 * selected-domain control.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOUpdater
{
	public class FormTable : ContainerViewModel
	{
		/// <summary>
		/// Cast from a raw number; the scope and every NetworkFunctionId in Load get this same
		/// value, so they must stay in step.
		/// </summary>
		private const AssignerRegularity MyRegularityType = ( AssignerRegularity ) 5;
		/// <summary>
		/// Used as the scope's name prefix; the full names in Load repeat this text by hand.
		/// </summary>
		private const string MyConstant = "DanteDomains.";

		private readonly ValueDisplayStringViewModel ddmNameOrIpAddress;
		private readonly ValueDisplayStringViewModel ddmPort;
		private readonly LedAssignerControlViewModel domainHandlerState;
		private readonly ValueDisplayStringViewModel domainHandlerStateDescription;
		private readonly ValueDisplayStringViewModel userName;
		private readonly ValueDisplayStringViewModel userPassword;
		private readonly StringListAssignerControlViewModel availableDomains;
		private readonly StringAssignerControlViewModel selectedDomain;
		private readonly StringAssignerControlViewModel currentDomain;
		private readonly LedSwitchAssignerControlViewModel attemptReconnection;

		public FormTable ( )
		{
			// Each field is assigned inside the array, so the stored control and the registered
			// child are the same instance.
			AddChildren( new ViewModel [ ]
			{
				ddmNameOrIpAddress = new ValueDisplayStringViewModel ( ) ,
				ddmPort = new ValueDisplayStringViewModel ( ) ,
				domainHandlerState = new LedAssignerControlViewModel ( ) ,
				domainHandlerStateDescription = new ValueDisplayStringViewModel ( ) ,
				userName = new ValueDisplayStringViewModel ( ) ,
				userPassword = new ValueDisplayStringViewModel ( ) ,
				availableDomains = new StringListAssignerControlViewModel ( ) ,
				selectedDomain = new StringAssignerControlViewModel ( ) ,
				currentDomain = new StringAssignerControlViewModel ( ) ,
				attemptReconnection = new LedSwitchAssignerControlViewModel ( ) ,
			} );
		}

		public ValueDisplayStringViewModel DdmNameOrIpAddress { get { return ( ddmNameOrIpAddress ); } }
		public ValueDisplayStringViewModel DdmPort { get { return ( ddmPort ); } }
		public LedAssignerControlViewModel DomainHandlerState { get { return ( domainHandlerState ); } }
		public ValueDisplayStringViewModel DomainHandlerStateDescription { get { return ( domainHandlerStateDescription ); } }
		public ValueDisplayStringViewModel UserName { get { return ( userName ); } }
		public ValueDisplayStringViewModel UserPassword { get { return ( userPassword ); } }
		public StringListAssignerControlViewModel AvailableDomains { get { return ( availableDomains ); } }
		public StringAssignerControlViewModel SelectedDomain { get { return ( selectedDomain ); } }
		public StringAssignerControlViewModel CurrentDomain { get { return ( currentDomain ); } }
		public LedSwitchAssignerControlViewModel AttemptReconnection { get { return ( attemptReconnection ); } }

		public override void Load ( )
		{
			base.Load ( );

			// These values match those given to each NetworkFunctionId below: minimum regular
			// value and index 0. The scope is disposed before the assignments start.
			using ( var assigner = new AssignerScope
			{
				Regularity = MyRegularityType ,
				Regular = MyRegularityType.Min ( ) ,
				Index = 0 ,
				NamePrefix = MyConstant ,
			} )
			{
				// Short names here must match the text after the prefix in the map below; a
				// control in only one map is built but not assigned, or assigned but not built.
				assigner.BuildAssignerControls ( new Dictionary < IBuildsAssignerControl , string > ( )
				{
					{ DdmNameOrIpAddress , "DdmNameOrIpAddress" } ,
					{ DdmPort , "DdmPort" } ,
					{ DomainHandlerState , "DomainHandlerState" } ,
					{ DomainHandlerStateDescription , "DomainHandlerStateDescription" } ,
					{ UserName , "UserName" } ,
					{ UserPassword , "UserPassword" } ,
					{ AvailableDomains , "AvailableDomains" } ,
					{ SelectedDomain , "SelectedDomain" } ,
					{ CurrentDomain , "CurrentDomain" } ,
					{ AttemptReconnection , "AttemptReconnection" } ,
				} );
			}

			// Adding the same control twice to either map throws ArgumentException when Load runs,
			// since collection initializers call Dictionary.Add.
			foreach ( var kvp in new Dictionary < AssignerControlViewModel , string > ( )
			{
				{ DdmNameOrIpAddress , "DanteDomains.DdmNameOrIpAddress" } ,
				{ DdmPort , "DanteDomains.DdmPort" } ,
				{ DomainHandlerState , "DanteDomains.DomainHandlerState" } ,
				{ DomainHandlerStateDescription , "DanteDomains.DomainHandlerStateDescription" } ,
				{ UserName , "DanteDomains.UserName" } ,
				{ UserPassword , "DanteDomains.UserPassword" } ,
				{ AvailableDomains , "DanteDomains.AvailableDomains" } ,
				{ SelectedDomain , "DanteDomains.SelectedDomain" } ,
				{ CurrentDomain , "DanteDomains.CurrentDomain" } ,
				{ AttemptReconnection , "DanteDomains.AttemptReconnection" } ,
			} )
			{
				// For example, DdmPort is bound to "DanteDomains.DdmPort" with location Hardware.
				kvp.Key.AssignControlToFunction ( new NetworkFunctionId ( kvp.Value , MyRegularityType , MyRegularityType.Min ( ) , 0 , AssignerFunctionLocation.Hardware ) );
			}
		}

		/// <summary>
		/// Sends parentTimer as it is through SelectedDomain; nothing here checks for null or empty
		/// input.
		/// </summary>
		public void ExitDevice ( string parentTimer )
		{
			SelectedDomain.Send ( parentTimer );
		}
	}
}
