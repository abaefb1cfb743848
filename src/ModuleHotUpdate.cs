/*
 * Checks a JSON version file on start-up and brings local content up to date before entering a
 * scene. Start runs LoadVersionFromServer, which downloads the version file for the running
 * platform, retries on failure, skips a UTF-8 byte order mark and parses the JSON. On Android, a
 * newer app version in that file leads UpdateApp to download and install an APK. Otherwise
 * UpdateFile queues files whose local MD5 differs, and LoadFile downloads them from each source in
 * turn before handing mSceneName to ModuleSceneLoader. mSourceMap, mFileMap and mProgress carry
 * sources, pending files and the shown percentage between these coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ModuleHotUpdate : MonoBehaviour
{
    /// <summary>
    /// Maps a source name to a base URL prefix; each file's relative path is appended to it. Adding
    /// a name that is already present throws, as Dictionary.Add does.
    /// </summary>
    private Dictionary<string, string> mSourceMap = new Dictionary<string, string>();
    public string mSceneName;
    /// <summary>
    /// Holds the files whose local copy is missing or differs from the remote MD5; LoadFile removes
    /// each one once it has been saved.
    /// </summary>
    private List<InfoFile> mFileMap = new List<InfoFile>();

    /// <summary>
    /// Last percentage sent as "ui_progress_step", from 0 to 100. It is shared by every download so
    /// the bar continues where the previous one stopped.
    /// </summary>
    private int mProgress = 0;
    /// <summary>
    /// Compared with the server's app version in UpdateApp; "1.0.0" packs to 1000000.
    /// </summary>
    private string mVersion = "1.0.0";
    /// <summary>
    /// Worked out once from persistentDataPath for the first Android Assembly-CSharp.dll entry,
    /// then reused.
    /// </summary>
    private string mPackageName = string.Empty;

    /// <summary>
    /// Decremented on each failed version download. Retries continue while it stays at or above
    /// zero, so 3 allows four attempts in all.
    /// </summary>
    private int mCountTry = 3;
	// Use this for initialization
	void Start () {
        // Everything else runs from this coroutine; the scene is entered only at the end of
        // LoadFile.
        StartCoroutine(LoadVersionFromServer());
	}

    /// <summary>
    /// Reads "sources" and "files" from the version JSON into mSourceMap and mFileMap, and returns
    /// false when either array is missing. A file is queued when no local copy exists or when the
    /// uppercase hex from calMd5 differs from "md5". The comparison is exact, so a current file is
    /// skipped only if the server sends uppercase hex.
    /// </summary>
    private bool UpdateFile(SimpleJson.JsonObject json)
    {
        //update sources
        SimpleJson.JsonObject jsonObject = null;
        SimpleJson.JsonArray jsonArray = null;
        if (!json.TryGetNode("sources", out jsonArray))
        {
            return false;
        }

        {
            string name;
            string path;

            for (int i = 0; i < jsonArray.Count; i++)
            {
                // Any failed lookup skips only this entry.
                if (!jsonArray.TryGetNode(i, out jsonObject)
                    || !jsonObject.TryGetString("name", out name)
                    || !jsonObject.TryGetString("path", out path))
                {
                    Debug.LogError(string.Format("get attr[name] failed"));
                    continue;
                }

                mSourceMap.Add(name, path);
            }
        }

        SimpleJson.JsonArray jsonArrayFiles = null;
        //get file
        if (!json.TryGetNode("files", out jsonArrayFiles))
        {
            return false;
        }

        InfoFile infoFile = null;
        string fileMd5 = null;
        
        {
            string fileName;

            for (int i = 0; i < jsonArrayFiles.Count; i++)
            {
                // Needs a fresh instance on each pass, because the out arguments write straight
                // into its fields and queued instances are kept in mFileMap.
                infoFile = new InfoFile();
                if (!jsonArrayFiles.TryGetNode(i, out jsonObject)
                || !jsonObject.TryGetString("name", out infoFile.Name)
                || !jsonObject.TryGetString("path", out infoFile.Path)
                || !jsonObject.TryGetString("md5", out infoFile.Md5))
                {
                    continue;
                }

                //已安装的应用无法修改文件？
                fileName = Application.persistentDataPath + "/" + infoFile.Name;
                // On Android this DLL, matched ignoring case, is written under
                // /data/data/<package>/files/ instead of persistentDataPath.
                if (Application.platform == RuntimePlatform.Android
                    && "Assembly-CSharp.dll".ToLower() == infoFile.Name.ToLower())
                {
                    if (0 == mPackageName.Length)
                    {
                        // Takes the package name from the path. For "/data/data/com.x.y/files",
                        // "data/com" is found at 6, the next "/" from index 14 is at 18, and
                        // Substring(11, 7) gives "com.x.y".
                        int start = Application.persistentDataPath.IndexOf("data/com");
                        if (0 > start)
                        {
                            Debug.LogError(string.Format("can not find start path:{0}", Application.persistentDataPath));
                            // Without a package name the target directory cannot be built, so the
                            // entry is dropped and not downloaded.
                            continue;//必须写
                        }
                        else
                        {
                            int end = Application.persistentDataPath.IndexOf("/", start + 8);
                            if (0 > end)
                            {
                                Debug.LogError(string.Format("can not find end path:{0}", Application.persistentDataPath));
                                continue;//必须写
                            }
                            else
                            {
                                mPackageName = Application.persistentDataPath.Substring(start + 5, end - (start + 5));
                                Debug.Log(string.Format("package name:{0};  persistentDataPath:{1}", mPackageName, Application.persistentDataPath));
                            }
                        }
                    }
                    string fileParent = "/data/data/" + mPackageName + "/files/";
                    if (!Directory.Exists(fileParent))
                    {
                        Directory.CreateDirectory(fileParent);
                    }
                    fileName = fileParent + infoFile.Name;
                }

                if (File.Exists(fileName))
                {
                    fileMd5 = calMd5(fileName);
                    Debug.Log(string.Format("file:{0}; local md5:{1};  remote md5:{2}", fileName, fileMd5, infoFile.Md5));
                    // An empty local hash means hashing failed; the existing file is then kept and
                    // not queued.
                    if (infoFile.Md5 == fileMd5
                    || fileMd5 == string.Empty)
                    {
                        continue;
                    }
                }
                else
                {
                    Debug.LogWarning(string.Format("file not exist:{0};  remote md5:{1}", fileName, infoFile.Md5));
                }

                // LocalPath is set only for queued files and is where SaveFile later writes.
                infoFile.LocalPath = fileName;
                mFileMap.Add(infoFile);
            }

        }

        // Returns true even when every entry was skipped.
        return true;
    }
    
    private string calMd5(string path)
    {
        // Reads the whole file into memory before hashing.
        return calMd5FromData(File.ReadAllBytes(path));
    }

    /// <summary>
    /// Returns the MD5 as 32 uppercase hex digits: each byte is formatted "x2" and the string is
    /// then upper-cased, so 0xab becomes "AB". Any exception is logged and gives an empty string.
    /// </summary>
    private string calMd5FromData(byte[] data)
    {
        try
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(data, 0, data.Length);

            StringBuilder hexBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                hexBuilder.Append(hash[i].ToString("x2"));
            }
            return hexBuilder.ToString().ToUpper();
        }
        catch (Exception e)
        {
            Debug.LogError("GetMD5HashFromFile() fail, error:" + e.Message);
        }
        return string.Empty;
    }

    /// <summary>
    /// For each source in turn, tries every file still in mFileMap, iterating a ToArray snapshot so
    /// that files can be removed mid-loop. A download is saved only if it finished without error
    /// and its hash matches; otherwise the file waits for the next source. Files that fail at every
    /// source stay as they were on disk. The bar is then filled and the scene loaded, even if
    /// nothing was downloaded.
    /// </summary>
    IEnumerator LoadFile()
    {
        {
            foreach (var pair in mSourceMap)
            {
                foreach (var file in mFileMap.ToArray())
                {
                    // The URL is the source's base prefix followed by the file's relative path.
                    WWW w = new WWW(pair.Value + file.Path);
                    // The target gives this file an equal share of what remains: with mProgress 20
                    // and 4 files left it is 20 + 80/4 = 40. The count shrinks as files are
                    // removed, so later files get larger shares.
                    ServiceMessage.GetInstance().Notify<string>("ui_progress_content", string.Format("下载资源文件：{0}", file.Name));
                    //显示进度，剩下的百分比由还没下完的文件平分；

                    yield return StartCoroutine(DisplayProgress(w, mProgress + (100 - mProgress) / mFileMap.Count));
                    //下载失败或md5不符的不保存，留给下一个源；保存过的不再下载
                    if (w.isDone && null == w.error && file.Md5 == calMd5FromData(w.bytes))
                    {
                        byte[] byteRawData = w.bytes;
                        int length = byteRawData.Length;
                        SaveFile(file.LocalPath, byteRawData, length);
                        mFileMap.Remove(file);
                    }
                    // Disposed whether or not the file was saved.
                    w.Dispose();
                }

            }
        }

        {
            // Fills the rest of the bar one percent per frame; mProgress itself is left unchanged
            // here.
            int stepShown = mProgress;
            while (stepShown < 100)
            {
                stepShown++;
                ServiceMessage.GetInstance().Notify<int>("ui_progress_step", stepShown);
                yield return null;
            }

        }
        {
            Debug.Log("load scene:" + mSceneName);
            // GetInstance returns the instance set in ModuleSceneLoader.Start, so that component
            // must have started by now.
            ModuleSceneLoader.GetInstance().LoadScene(mSceneName);
        }
    }

    /// <summary>
    /// Replaces any existing file at path by deleting it and creating a new one, then writes the
    /// first length bytes of info. It does not create missing directories.
    /// </summary>
    void SaveFile(string path, byte[] info, int length)
    {
        FileInfo t = new FileInfo(path);
        if (t.Exists)
        {
            t.Delete();
            t = new FileInfo(path);
        }
        Stream sw;
        sw = t.Create();
        sw.Write(info, 0, length);
        sw.Close(); //写进去后关闭写入对象  
        sw.Dispose();
    }

    /// <summary>
    /// Other platforms log an error and end without loading any scene. After the last failed retry
    /// it falls back to LoadFile, which only fills the bar and enters the scene, since UpdateFile
    /// has not queued anything. A parsed file goes to UpdateApp first, and files are compared only
    /// when UpdateApp declines.
    /// </summary>
    IEnumerator LoadVersionFromServer()
    {
        WWW w = null;
        Debug.Log("platform:" + Application.platform);
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
                w = new WWW("http://version.example/pritevo/windows/version_default.json");
                break;
            case RuntimePlatform.WindowsWebPlayer:
                w = new WWW("file:///E:/Projects/version/pritevo/windows/version_default.json");
                break;
            case RuntimePlatform.Android:
                w = new WWW("http://version.example/pritevo/android/version_default.json");
                break;
            default:
                Debug.LogError("unknow platform");
                yield return null;
                yield break;
        }
        Debug.Log("version url:" + w.url);
        ServiceMessage.GetInstance().Notify<string>("ui_progress_content", "正在下载版本文件");

        // Allots 10 percent above the current progress to this download; each retry adds another
        // 10 from wherever the bar stopped.
        yield return StartCoroutine(DisplayProgress(w, mProgress+10));
        if (w.isDone)
        {
            if (w.error != null)
            {
                Debug.LogError("load version file error:" + w.error);
                w.Dispose();
                mCountTry--;
                if (0 <= mCountTry)
                {
                    Debug.Log("try again download version file:" + mCountTry);
                    // Waits for the nested retry, including any LoadFile it ends in, before this
                    // call breaks out.
                    yield return StartCoroutine(LoadVersionFromServer());
                }
                else
                {
                    Debug.LogError("try count is out");
                    yield return StartCoroutine(LoadFile()); //用本地文件进入场景
                }
                // Skips the Dispose at the end, since w was already disposed above.
                yield break;
            }

            byte[] data = w.bytes;
            int length = data.Length;
            int index = 0;
            // A leading UTF-8 byte order mark would otherwise reach the JSON parser as text, so it
            // is dropped by offsetting index and shortening length.
            if (3 <= length
                && 239 == data[0]
                && 187 == data[1]
                && 191 == data[2])
            {
                Debug.Log("data content BOM,jump BOM");
                index = 3;//jump 3 characters
                length -= 3;
            }

            string jsonInfo = System.Text.Encoding.UTF8.GetString(data, index, length);
            Debug.Log("json string:" + jsonInfo);
            SimpleJson.JsonObject json = SimpleJson.SimpleJson.DeserializeObject(jsonInfo) as SimpleJson.JsonObject;
            // A result that is not a JSON object is handled like a parse failure.
            if (null == json)
            {
                Debug.LogError("decode json file failed");
                yield return StartCoroutine(LoadFile()); //用本地文件进入场景
            }
            //更新应用
            else if (!UpdateApp(json))
            {
                // The return value is ignored: missing "sources" or "files" only leaves less to
                // download, and LoadFile still enters the scene. When UpdateApp returns true no
                // scene is loaded here, because LoadAppAndUpdate takes over.
                UpdateFile(json); //没有文件列表时也用本地文件进入场景
                yield return StartCoroutine(LoadFile()); //进度100
            }

        }
        w.Dispose();

    }

    /// <param name="progressDesc">各个内容不同</param>
    IEnumerator DisplayProgress(WWW w, int progressDesc)
    {
        // While w runs, moves the shown percentage from mProgress toward w.progress times
        // progressDesc, one step per frame, then stores the last shown step in mProgress. The
        // product scales the absolute target: with mProgress 20 and progressDesc 40, no step is
        // sent until progress passes 0.5. mProgress can end below progressDesc if w finishes
        // between frames.
        int step = 0;
        int stepShown = mProgress;
        while (!w.isDone)
        {
            step = (int)(w.progress * progressDesc);// as [0,1]
            while (stepShown < step)
            {
                stepShown++;
                ServiceMessage.GetInstance().Notify<int>("ui_progress_step", stepShown);
                yield return null;
            }
            yield return null;
        }
        // Waits on w once more; it is already done here.
        yield return w;
        if (w.isDone)
        {
            mProgress = stepShown;
        }
    }

    /// <summary>
    /// Works on Android only. It returns true and starts LoadAppAndUpdate when "app" has a path and
    /// a version newer than mVersion and "sources" exists; only on that path are sources added to
    /// mSourceMap. A missing field, a version without three parts, or an equal or older version
    /// returns false, so the caller goes on with file updates.
    /// </summary>
    bool UpdateApp(SimpleJson.JsonObject json)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        SimpleJson.JsonObject jsonApp = null;

        if (!json.TryGetNode("app", out jsonApp))
        {
            return false;
        }

        string appPath;
        string appVersion;
        if (!jsonApp.TryGetString("path", out appPath)
            || !jsonApp.TryGetString("version", out appVersion))
        {
            return false;
        }

        int curVersion = GetVersionFromString(mVersion);
        int serverVersion = GetVersionFromString(appVersion);
        // Zero means the string did not have three parts, and such versions never trigger an app
        // update.
        if (0 == curVersion
            || 0 == serverVersion
            || curVersion >= serverVersion)
        {
            return false;
        }

        SimpleJson.JsonArray jsonArray = null;
        //update sources
        if (!json.TryGetNode("sources", out jsonArray))
        {
            return false;
        }

        {
            SimpleJson.JsonObject jsonObject = null;
            string name;
            string path;

            for (int i = 0; i < jsonArray.Count; i++)
            {
                if (!jsonArray.TryGetNode(i, out jsonObject)
                    || !jsonObject.TryGetString("name", out name)
                    || !jsonObject.TryGetString("path", out path))
                {
                    Debug.LogError(string.Format("get attr[name] failed"));
                    continue;
                }

                mSourceMap.Add(name, path);
            }
        }

        Debug.Log(string.Format("update app; path:{0}; version current:{1}; version server:{2}", appPath, mVersion, appVersion));
        StartCoroutine(LoadAppAndUpdate(appPath));
        return true;
    }
    /// <summary>
    /// 级别权重改从100到1000000
    /// </summary>
    int GetVersionFromString(string version)
    {
        // Packs "a.b.c" as a*1000000 + b*1000 + c, so "1.2.3" gives 1002003 and "1.10.0" gives
        // 1010000. This ordering matches part-by-part order while b and c stay below 1000. A part
        // that is not numeric makes int.Parse throw.
        int versionNum = 0;
        string[] verStr = version.Split('.');
        if (3 != verStr.Length)
        {
            return 0;
        }
        versionNum += 1000000 * int.Parse(verStr[0]);
        versionNum += 1000 * int.Parse(verStr[1]);
        versionNum += int.Parse(verStr[2]);
        return versionNum;
    }

    /// <summary>
    /// Downloads the APK from the first source that delivers it without error and saves it under
    /// persistentDataPath with the same relative path; no hash is checked. The bar then fills to
    /// 100 and installation is attempted, with no scene loaded on this path.
    /// </summary>
    IEnumerator LoadAppAndUpdate(string path)
    {
        // The whole rest of the bar goes to this download: with mProgress 30 the target is 30 + 70
        // = 100.
        int point = 100 - mProgress;
        bool bSuccess = false;
        string pathLocal = Application.persistentDataPath + "/" + path;
        //update from server
        foreach (var pair in mSourceMap)
        {
            Debug.Log(string.Format("download from path:{0}{1}", pair.Value, path));
            WWW w = new WWW(pair.Value + path);
            ServiceMessage.GetInstance().Notify<string>("ui_progress_content", string.Format("下载程序:{0}", path));

            //显示进度，剩下的百分比都是它的；,下完了还有下面的工作
            yield return StartCoroutine(DisplayProgress(w, mProgress+point));
            if (w.isDone && null == w.error)
            {
                byte[] byteRawData = w.bytes;
                int length = byteRawData.Length;
                SaveFile(pathLocal, byteRawData, length);
                bSuccess = true;
                // Disposed before break, because the Dispose below is skipped.
                w.Dispose();
                break;
            }
            w.Dispose();
        }

        if (!bSuccess)
        {
            Debug.LogError(string.Format("update file failed:{0}", path));
        }
        else
        {
            Debug.Log("download file sucess:" + pathLocal);
        }

        {
            int stepShown = mProgress;
            while (stepShown < 100)
            {
                stepShown++;
                ServiceMessage.GetInstance().Notify<int>("ui_progress_step", stepShown);
                yield return null;
            }

        }

        // The second call runs only if the first threw, and both run only after a successful
        // download.
        if (bSuccess && !InstallAppOnAndroid(pathLocal, false) && !InstallAppOnAndroid(pathLocal, true))
            Debug.LogError("install apk failed:" + pathLocal);
    }

    /// <summary>
    /// Starts an ACTION_VIEW intent for the file as an APK through the current Unity activity. The
    /// first attempt adds FLAG_ACTIVITY_NEW_TASK and names the package installer activity
    /// explicitly; the retry leaves both out. Any Java-side exception is caught and gives false.
    /// </summary>
    bool InstallAppOnAndroid(string path, bool bReTry)
    {
        try
        {
            AndroidJavaClass intent = new AndroidJavaClass("android.content.Intent");
            String ACTION_VIEW = intent.GetStatic<String>("ACTION_VIEW");
            int FLAG_ACTIVITY_NEW_TASK = intent.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);
            AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);

            AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uri.CallStatic<AndroidJavaObject>("fromFile", file);

            intentObject.Call<AndroidJavaObject>("setDataAndType", uriObject, "application/vnd.android.package-archive");

            if (!bReTry)
            {
                intentObject.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
                intentObject.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            }

            //通过组件启动
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = player.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("startActivity", intentObject);
            Debug.Log("Install New Apk Ok");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error Install APK:" + e.Message + " -- " + e.StackTrace + "  bRetry=" + bReTry);
        }

        return false;
    }

    /// <summary>
    /// Uses the same digest format as calMd5FromData: uppercase hex, or an empty string on failure.
    /// </summary>
    private string calMd5(byte[] data)
    {
        try
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] targetData = md5.ComputeHash(data, 0, data.Length);

            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < targetData.Length; i++)
            {
                sBuilder.Append(targetData[i].ToString("x2"));
            }
            return sBuilder.ToString().ToUpper();
        }
        catch (Exception e)
        {
            Debug.LogError("GetMD5HashFromFile() fail, error:" + e.Message);
        }
        return string.Empty;
    }

    /// <summary>
    /// Gets the launch intent of the running package through the current activity and starts it.
    /// Each lookup that yields null logs an error and returns false before anything is started.
    /// </summary>
    private bool RestartAppOnAndroid()
    {
        //1. 获取UnityPlayer类  
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (null == playerClass)
        {
            Debug.LogError("get java class failed: com.unity3d.player.UnityPlayer");
            return false;
        }
        //2. 获取Activity中的Context  
        AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        if (null == activityObject)
        {
            Debug.LogError("get java class failed: currentActivity");
            return false;
        }
        //3. 要使用Activity中的方法要先获取Activity  
        //4. 获取首页的Activity，并调用之;  
        string packageName = activityObject.Call<string>("getPackageName");
        if (null == packageName)
        {
            Debug.LogError("get java class failed: getPackageName");
            return false;
        }
        Debug.Log("getPackageName:" + packageName);

        //调用PackageManager，同时通过packageName和包中指定的类名获取包中指定的Activity，
        AndroidJavaObject packageManager = activityObject.Call<AndroidJavaObject>("getPackageManager");
        if (null == packageManager)
        {
            Debug.LogError("get java class failed: getPackageManager");
            return false;
        }
        AndroidJavaObject intentObject = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
        if (null == intentObject)
        {
            Debug.LogError("get java class failed: getLaunchIntentForPackage");
            return false;
        }

        //运行这个Intent  
        activityObject.Call("startActivity", intentObject);
        return true;
    }
}
