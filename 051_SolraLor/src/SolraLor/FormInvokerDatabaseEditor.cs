/*
 * Declares a contract for editing a collection of domains: adding a domain, removing one by
 * address, and reading domains and subdomains through the two inherited interfaces.
 */
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using PRIRORA.CmdInterp;
using Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Database;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.HostGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.TypeAdapters;
using PRIRORA.UtilsLib.TypeParsers;

namespace SolraLor
{
interface FormInvokerDatabaseEditor
 : IHasSubDomains, IGetsDomains { 
 bool Add(Domain domain);
 bool Remove(Address address);
 }
}
