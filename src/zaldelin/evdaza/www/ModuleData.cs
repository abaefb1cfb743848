/*
 * Saves values in PlayerPrefs under a key as BinaryFormatter output encoded in Base64, and reads
 * them back the same way. The single instance is created the first time GetInstance is called.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace zaldelin.evdaza.www
{
    public class ModuleData
    {
        private static ModuleData sInstance = null;

        public static ModuleData GetInstance()
        {
            if (sInstance == null)
            {
                sInstance = new ModuleData();
                sInstance.InitData();
            }

            return sInstance;
        }

        // 加载数据
        public T Read<T>(string key, T defaultValue)
        {
            // An absent key and a stored empty string both give an empty string here, so both
            // return defaultValue without deserializing.
            string stringValue = PlayerPrefs.GetString(key, string.Empty);
            if (stringValue.Length == 0)
            {
                return defaultValue;
            }

            T t = default(T);
            IFormatter formatter = new BinaryFormatter();
            byte[] binValue = Convert.FromBase64String(stringValue);
            MemoryStream stream = new MemoryStream(binValue);
            // The stored object must be castable to T; otherwise the cast throws, and malformed
            // Base64 throws earlier, in FromBase64String.
            t = (T)formatter.Deserialize(stream);
            stream.Flush();
            stream.Close();
            return t;
        }

        // 保存数据
        public void Write<T>(string key, T value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            // The value must be serializable by BinaryFormatter, or Serialize throws and nothing
            // is saved.
            formatter.Serialize(stream, value);
            // Serialize leaves the position at the end of the stream, so rewinding is needed for
            // Read to copy the bytes into binValue.
            stream.Position = 0;
            byte[] binValue = new byte[stream.Length];
            stream.Read(binValue, 0, binValue.Length);
            stream.Flush();
            stream.Close();
            PlayerPrefs.SetString(key, Convert.ToBase64String(binValue));
        }

        private bool InitData()
        {
            return true;
        }
    }
}
