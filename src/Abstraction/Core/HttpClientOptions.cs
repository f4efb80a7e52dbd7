/*
 * Holds request headers, each name mapped to an array of values.
 */
using System.Collections.Generic;

namespace Prisatix.MAUI.Abstraction.Core
{
	public class HttpClientOptions
	{
		public static readonly Dictionary<string, string[]> defaultHeaders = new Dictionary<string, string[]>();

		public readonly Dictionary<string, string[]> requestHeaders;

		/// <summary>
		/// All instances built here share the one static dictionary, so a change to it shows in
		/// every one of them.
		/// </summary>
		public HttpClientOptions() : this(defaultHeaders){}

		public HttpClientOptions(Dictionary<string, string[]> requestHeaders) => this.requestHeaders = requestHeaders;
	}}
