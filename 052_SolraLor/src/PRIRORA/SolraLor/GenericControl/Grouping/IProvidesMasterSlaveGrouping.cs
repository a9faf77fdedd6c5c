/*
 * Two-sided contract for master/slave grouping. Each component holds a settable reference to its
 * grouping provider. The provider lists masters and slaves, filtered to a component type, and
 * declares SlavesChanged and MastersChanged events.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.SolraLor.GenericControl.Grouping
{
	public interface IMasterSlaveGroupingComponent
	{
		IProvidesMasterSlaveGrouping MasterSlaveGroupingProvider { get; set; }
	} // interface IMasterSlaveGroupingComponent

	public interface IProvidesMasterSlaveGrouping
	{
		System.Collections.Generic.IEnumerable<T> GetMasters<T>() where T : IMasterSlaveGroupingComponent;
		System.Collections.Generic.IEnumerable<T> GetSlaves<T>() where T : IMasterSlaveGroupingComponent;

		event EventHandler SlavesChanged;
		event EventHandler MastersChanged;
	} // interface IProvidesMasterSlaveGrouping
}
