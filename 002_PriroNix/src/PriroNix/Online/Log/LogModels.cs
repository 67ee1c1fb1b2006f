/*
 * Shapes for reporting a client error with user, version, stack trace and os; in the response,
 * error is a string.
 */
using System;

namespace PriroNix.Online.Log
{
	[Serializable] 
	public class LogErrorRequest
	{
		public string user_id;
		public string version;
		public string error_name;
		public string stack_trace;
		public string os;
	}


	[Serializable] 
	public class LogErrorResponse
	{
		public string error;
		public string message;
	}
}
