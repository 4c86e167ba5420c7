/*
 * Message carried as length-prefixed JSON over the launcher's named pipe.
 */
using System;

namespace Data
{
	class Request
	{
		public Guid   Id      { get; set; }
		public string Command { get; set; }
		public string Data    { get; set; }
	}
}
