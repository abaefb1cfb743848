/*
 * Frames messages with a four-byte header, then the body: one type byte, followed by the body
 * length as three big-endian bytes. The decode method reverses this by splitting the header off
 * the bytes that follow it.
 */
using System;

namespace Pomelo.DotNetClient
{
	public class PackageProtocol
	{
		public const int HEADER_LENGTH = 4;
		
		public PackageProtocol ()
		{
		}
		
		public static byte[] encode(PackageType type)
		{
			byte[] buf = new byte[HEADER_LENGTH];
			buf[0] = Convert.ToByte(type);
			buf[1] = 0;
			buf[2] = 0;
			buf[3] = 0;
			return buf;
		}
		
		public static byte[] encode(PackageType type, byte[] body)
		{
			int length = HEADER_LENGTH;
			if (body != null) {
				length += body.Length;
			}
			
			int bodyLength = length - HEADER_LENGTH;
			byte[] buf = new byte[length];
			int index = 0;
			buf[index++] = Convert.ToByte(type);
			// Worked example: a 300-byte body gives length bytes 0x00, 0x01, 0x2C after the type
			// byte.
			buf[index++] = Convert.ToByte((bodyLength>>16)&0xFF);
			buf[index++] = Convert.ToByte((bodyLength>>8)&0xFF);
			buf[index++] = Convert.ToByte(bodyLength&0xFF);
			
			for(; index < length; index++) {
				buf[index] = body[index - HEADER_LENGTH];
			}
			
			return buf;
		}
		
		public static Package decode(byte[] buf)
		{
			PackageType type = (PackageType)buf[0];
			// The length bytes are not read here; everything after the header becomes the body, so
			// buf must hold at least four bytes.
			byte[] body = new byte[buf.Length - HEADER_LENGTH];
			
			for(int i = 0; i < body.Length; i++) {
				body[i] = buf[i + HEADER_LENGTH];
			}
			
			return new Package(type, body);
		}
	}
}
