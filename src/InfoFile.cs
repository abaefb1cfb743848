/*
 * Holds one file's path, MD5 string, optional name and local storage path.
 */
using System.IO;

// 文件信息
class InfoFile
{
	public string Path;
	public string Md5;
	public string Name = null;
	// 本地保存路径，与检查md5时的路径相同
	public string LocalPath;
}
