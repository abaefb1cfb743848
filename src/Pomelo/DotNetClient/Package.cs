/*
 * Holds one frame's type and body, with length always taken from the body's size.
 */
namespace Pomelo.DotNetClient
{
    public class Package
    {
        public PackageType type;
        public int length;
        public byte[] body;


        public Package(PackageType type, byte[] body)
        {
            this.type = type;
            this.length = body.Length;
            this.body = body;
        }
    }
}
