using System.IO;

// 文件信息
class InfoFile
{
	public string Path;
	public string Md5;
	public string Name = null;
}
