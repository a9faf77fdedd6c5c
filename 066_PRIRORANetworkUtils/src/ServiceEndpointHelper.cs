/*
 * Adds a Show extension method that prints a WCF service endpoint to the console, one property per
 * line. Each line is prefixed with the caller's preamble string, so nested output can be indented.
 */
using System;
using System.ServiceModel.Description;

namespace PRIRORA.NetworkUtils
{
  /// <summary>
  /// Extension methods for the <see cref="ServiceEndpoint" /> class.
  /// </summary>
  public static class ServiceEndpointHelper
  {
    /// <summary>
    /// Writes the details of the endpoint to the console.
    /// </summary>
    /// <param name="serviceEndpoint">The service endpoint.</param>
    /// <param name="preamble">The preamble.</param>
    public static void Show(this ServiceEndpoint serviceEndpoint, string preamble)
    {
      // The name is quoted so an empty name still shows; with preamble "> " and name Http, this
      // prints > Name "Http".
      Console.WriteLine("{0}Name \"{1}\"", preamble, serviceEndpoint.Name);
      Console.WriteLine("{0}Address {1}", preamble, serviceEndpoint.Address);
      Console.WriteLine("{0}Binding {1}", preamble, serviceEndpoint.Binding);
      Console.WriteLine("{0}Contract Name {1}", preamble, serviceEndpoint.Contract.Name);
      Console.WriteLine("{0}Is system endpoint {1}", preamble, serviceEndpoint.IsSystemEndpoint);
      Console.WriteLine("{0}Listen URI {1}", preamble, serviceEndpoint.ListenUri);
      Console.WriteLine("{0}Listen URI Mode {1}", preamble, serviceEndpoint.ListenUriMode);
      Console.WriteLine("{0}Behaviours", preamble);
      // Each behaviour is written by its ToString, indented two spaces beyond the preamble.
      foreach (var behaviour in serviceEndpoint.Behaviors)
      {
        Console.WriteLine("{0}  {1}", preamble, behaviour);
      }
      Console.WriteLine("{0}Endpoint Behaviours", preamble);
      // The same layout repeats for the endpoint behaviours list.
      foreach (var endpointBehaviour in serviceEndpoint.EndpointBehaviors)
      {
        Console.WriteLine("{0}  {1}", preamble, endpointBehaviour);
      }
    }
  }
}
