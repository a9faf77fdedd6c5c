/*
 * Queries the latest software release with OS, product and version in the query string, then reads
 * the reply by plain string search for its statusCode and body fields. Every outcome becomes an
 * UpdateCheckCompletedData sent to the caller's callback. Cancellation, transport errors and parse
 * failures are reported as BadRequest, and a timeout as RequestTimeout. Exceptions thrown by the
 * callback are traced and not rethrown.
 */
using PRIRORA.Severity;
using PRIRORA.TalbeVik.SoftwareUpdate;
using System;
using System.Diagnostics;
using System.Net;

namespace TalbeVik
{
	internal sealed class TextFileSet : OptionsLoader
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("UpdateFileCheckWorker", SourceLevels.Information);

		private readonly UpdateCheckCompletedCallback updateCheckCompleted;

		private UpdateCheckCompletedCallback UpdateCheckCompleted
		{
			get
			{
				return updateCheckCompleted;
			}
		}

		public TextFileSet(SoftwareUpdateDownloader downloader, SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
			: base(downloader)
		{
			this.updateCheckCompleted = updateCheckCompleted;
			BeginDownloadString(new Uri("https://api.updates.example/software/latest?os=" + softwareData.OS + "&product=" + softwareData.Product + "&version=" + softwareData.Version));
		}

		protected override void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "Request was cancelled.", string.Empty);
			}
			else if (e.Error != null)
			{
				RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, e.Error.Message, string.Empty);
			}
			else
			{
				// The checks run in order, so the first missing or unparsable piece decides the
				// message, and a status code is only parsed once a body is present.
				if (!TryParseResponse(e.Result, out var statusCodeText, out var body))
				{
					RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse response.", string.Empty);
				}
				else if (string.IsNullOrEmpty(statusCodeText))
				{
					RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response status code found.", string.Empty);
				}
				else if (string.IsNullOrEmpty(body))
				{
					RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response body found.", string.Empty);
				}
				else if (!Enum.TryParse<HttpStatusCode>(statusCodeText, out var statusCode))
				{
					RaiseUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse HTTP status code.", string.Empty);
				}
				else if (statusCode == HttpStatusCode.OK)
				{
					RaiseUpdateCheckCompleted(HttpStatusCode.OK, string.Empty, body);
				}
				else
				{
					// For a status other than OK, the body text becomes the message and the body
					// passed on is empty.
					RaiseUpdateCheckCompleted(statusCode, body, string.Empty);
				}
			}
		}

		private static bool TryParseResponse(string response, out string statusCode, out string body)
		{
			statusCode = string.Empty;
			body = string.Empty;
			try
			{
				// Key matching ignores case, and the status value runs from after the key up to
				// the next comma.
				int statusStart = response.IndexOf("\"statusCode\":", StringComparison.OrdinalIgnoreCase);
				if (statusStart < 0)
				{
					return false;
				}
				statusStart += "\"statusCode\":".Length;
				int statusEnd = response.IndexOf(',', statusStart);
				if (statusEnd < 0)
				{
					return false;
				}
				if (statusStart >= statusEnd)
				{
					return false;
				}
				statusCode = response.Substring(statusStart, statusEnd - statusStart).Trim();
				// The body is searched only after the status value, so statusCode must come first
				// in the response.
				int bodyStart = response.IndexOf("\"body\":", statusEnd, StringComparison.OrdinalIgnoreCase);
				if (bodyStart < 0)
				{
					return false;
				}
				bodyStart += "\"body\":".Length;
				// The body ends at the first '}' after its key. Example:
				// {"statusCode":200,"body":"1.2.3"} yields status "200" and body 1.2.3 once spaces
				// and quotes are trimmed.
				int bodyEnd = response.IndexOf('}', bodyStart);
				if (bodyEnd < 0)
				{
					return false;
				}
				if (bodyStart >= bodyEnd)
				{
					return false;
				}
				body = response.Substring(bodyStart, bodyEnd - bodyStart).Trim().Trim(new char[1] { '"' });
				return true;
			}
			catch (Exception ex)
			{
				// Exceptions such as a null response end up here; they are traced and parsing
				// reports failure.
				traceSource.TraceEvent(TraceEventType.Error, "TryParseJson failed with {0}", ex);
				return false;
			}
		}

		private void RaiseUpdateCheckCompleted(HttpStatusCode statusCode, string message, string body)
		{
			try
			{
				UpdateCheckCompleted(new UpdateCheckCompletedData(statusCode, message, body));
			}
			catch (Exception value)
			{
				traceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", value);
			}
		}

		protected override void OnTimeout()
		{
			try
			{
				UpdateCheckCompleted(new UpdateCheckCompletedData(HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty));
			}
			catch (Exception value)
			{
				traceSource.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", value);
			}
		}
	}
}
