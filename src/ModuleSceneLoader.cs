/*
 * Loads a scene by first reading encrypted asset bundles from persistentDataPath, decrypting them
 * with DES, loading them from memory, and then calling SceneManager.LoadScene. StartScene loads a
 * shared public bundle once, then the scene's asset bundle, kept in mAssetCurrent, and then the
 * scene bundle itself. Load<T> looks up assets in the two kept bundles. Start publishes the
 * instance, and GetInstance returns null until then.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Collections;

public class ModuleSceneLoader : MonoBehaviour
{
    private AssetBundle mAssetCurrent = null;
    private AssetBundle mAssetPublic = null;
    /// <summary>
    /// Both the DES key and the IV are taken from the first 8 characters of this string, UTF-8
    /// encoded.
    /// </summary>
    private string mDESKey = "<DESKEY>";
    /// <summary>
    /// Set before the public bundle load starts, so a missing public file is not tried again for
    /// later scenes.
    /// </summary>
    private bool mFirstLoad = false;

    private static ModuleSceneLoader sInstance = null;
    public static ModuleSceneLoader GetInstance() {
        return sInstance;
    }

    public void LoadScene(string sceneName)
    {
        StartCoroutine(StartScene(sceneName));
    }

    /// <summary>
    /// The current scene's bundle takes precedence, and the public bundle is searched only when
    /// that gives null.
    /// </summary>
    public T Load<T>(string name) where T : UnityEngine.Object
    {
        T tReturn = null;
        if (null != mAssetCurrent)
        {
            tReturn = mAssetCurrent.LoadAsset<T>(name);
        }
        if (null == tReturn
                && null != mAssetPublic)
        {
            tReturn = mAssetPublic.LoadAsset<T>(name);
        }
        return tReturn;
    }

    // Use this for initialization
    void Start () {
        sInstance = this;
    }

    IEnumerator StartScene(string sceneName)
    {

        {
            string path;
            if (!mFirstLoad)
            {
                mFirstLoad = true;
                path = Application.persistentDataPath + "/public_asset";
                yield return StartCoroutine(LoadAssetPublicFromLocal(path));
            }

            // Bundle files are named after the lowercased scene name: "Main" reads "main_asset"
            // and then "main". A missing file is only logged, and the scene load still follows.
            path = Application.persistentDataPath + "/" + sceneName.ToLower() + "_asset";
            yield return StartCoroutine(LoadAssetBundleFromLocal(path));

            path = Application.persistentDataPath + "/" + sceneName.ToLower();
            yield return StartCoroutine(LoadAssetSceneFromLocal(path));


        }
        SceneManager.LoadScene(sceneName);
    }

    IEnumerator LoadAssetPublicFromLocal(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("file not find:" + path);
            yield break;
        }
        path = "file:///" + path;
        Debug.Log("load asset:" + path);
        WWW w = new WWW(path);
        yield return w;
        if (w.isDone)
        {
            byte[] byteRawData = DecryptData(w.bytes, mDESKey, mDESKey);
            Debug.Log(string.Format("public mi:{0}; data:{1}", calMd5(w.bytes), calMd5(byteRawData)));
            mAssetPublic = AssetBundle.LoadFromMemory(byteRawData);
        }
        w.Dispose();
    }

    IEnumerator LoadAssetBundleFromLocal(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("file not find:" + path);
            yield break;
        }
        path = "file:///" + path;
        Debug.Log("load asset:" + path);
        WWW w = new WWW(path);
        yield return w;
        if (w.isDone)
        {
            byte[] byteRawData = DecryptData(w.bytes, mDESKey, mDESKey);
            Debug.Log(string.Format("bundle mi:{0}; data:{1}{2}", calMd5(w.bytes), calMd5(byteRawData), ";  lenght:"+ byteRawData.Length));
            if (null != mAssetCurrent)
            {
                // Unload(false) releases the previous bundle but leaves assets already loaded from
                // it in place.
                mAssetCurrent.Unload(false);
            }
            mAssetCurrent = AssetBundle.LoadFromMemory(byteRawData);
        }
        w.Dispose();
    }

    IEnumerator LoadAssetSceneFromLocal(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("file not find:" + path);
            yield break;
        }
        path = "file:///" + path;
        Debug.Log("load asset:" + path);
        WWW w = new WWW(path);
        yield return w;
        if (w.isDone)
        {
            byte[] byteRawData = DecryptData(w.bytes, mDESKey, mDESKey);
            Debug.Log(string.Format("scene mi:{0}; data:{1}", calMd5(w.bytes), calMd5(byteRawData)));
            // The result is not stored; the bundle only needs to be loaded so
            // SceneManager.LoadScene can find the scene it contains.
            AssetBundle.LoadFromMemory(byteRawData);
        }
        w.Dispose();
    }

    /// <summary>
    /// Uses DES with the provider's defaults, which are CBC mode and PKCS7 padding. A key string
    /// shorter than 8 characters makes Substring throw.
    /// </summary>
    private byte[] DecryptData(byte[] data, string desrgbKey, string desrgbIV)
    {
        // Create a MemoryStream.
        using DESCryptoServiceProvider desCSP = new DESCryptoServiceProvider();
        using MemoryStream mStream = new MemoryStream();
        using ICryptoTransform decryptor = desCSP.CreateDecryptor(Encoding.UTF8.GetBytes(desrgbKey.Substring(0, 8)), Encoding.UTF8.GetBytes(desrgbIV.Substring(0, 8)));
        // Create a CryptoStream using the MemoryStream
        // and the passed key and initialization vector (IV).
        using CryptoStream cStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Write);

        // Write the byte array to the crypto stream and flush it.

        cStream.Write(data, 0, data.Length);
        // Processes the last block and strips padding; without this call the output would be
        // missing its final bytes.
        cStream.FlushFinalBlock();
        // Get an array of bytes from the
        // MemoryStream that holds the
        // decrypted data.
        return mStream.ToArray();
    }

    private string calMd5(byte[] data)
    {
        try
        {
            using MD5 md5 = new MD5CryptoServiceProvider();
            byte[] targetData = md5.ComputeHash(data, 0, data.Length);

            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < targetData.Length; i++)
            {
                sBuilder.Append(targetData[i].ToString("x2"));
            }
            return sBuilder.ToString().ToUpper();
        }
        catch (System.Exception e)
        {
            Debug.LogError("GetMD5HashFromFile() fail, error:" + e.Message);
        }
        return string.Empty;
    }

    public byte[] Decrypt(byte[] data)
    {
        return DecryptData(data, mDESKey, mDESKey);
    }
}
