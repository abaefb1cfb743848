/*
 * Holds a fixed 1024-byte buffer, allocated anew for every instance.
 */
using System.Net.Sockets;

namespace Pomelo.DotNetClient
{
	class StateObject {

		public const int BufferSize = 1024;
		
		internal byte[] buffer = new byte[BufferSize];
		
		public StateObject() {
		}
	}
}
