/*
 * Reads typed values from SimpleJson objects and arrays without throwing on a missing key, a wrong
 * type or a bad index. The Get forms return null on failure. The TryGet forms return a bool and
 * set the out value, using -1 or null as the failure value. GetError and TryGetError build a
 * message from the status, code and msg fields on top of TryGetInt and TryGetString.
 */
using SimpleJson;

///<summary>
/// SimpleJson.JsonObject扩展说明:
///1. 对于JsonObject可以读取到JsonArray; 读取不到返回null;
///2. 对于JsonObject可以读取到int，if-{先判定不为空}-{再判定是否能解析},注意这里可能不会产生异常的.
///3. 对于JsonObject可以读取到float, if-{先判定不为空}-{再判定是否能解析},注意这里可能不会产生异常的.
///4. 对于JsonObject可以读取到string ,if-{成功读到}返回string,不成功的返回为null
///</summary>
public static class ExtendSimpleJson
{
    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到JsonArray,成功,返回JsonArray;不成功返回Null
    /// </summary>
    public static JsonArray GetNode (this JsonObject json, string name)
    {
        object ret = null;
        // A key that holds something other than a JsonArray also yields null, through the as cast.
        if (null == json || null == name || false == json.TryGetValue (name, out ret)) {
            return null;
        }
        return (ret as JsonArray);
    }

    public static JsonObject GetNode (this JsonArray json, int index)
    {
        object ret = null;
        // Bounds are checked before indexing, so an index of -1 or Count returns null instead of
        // throwing. A null element or a non-object element also returns null.
        if (null == json || 0 > index || index >= json.Count ||
            null == (ret = json [index])) {
            return null;
        }
        return (ret as JsonObject);
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到int,成功,返回对应值;不成功返回空
    /// </summary>
   
    public static int? GetInt (this JsonObject json, string name)
    {

        object ret = null;
        int outInt = -1;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret ||
            false == int.TryParse (ret.ToString (), out outInt)) {
            return null;
        }
        return outInt;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到float,成功,返回对应值;不成功返回空
    /// </summary>
    public static float? GetFloat (this JsonObject json, string name)
    {

        object ret = null;
        float outFloat = -1.0f;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret ||
            false == float.TryParse (ret.ToString (), out outFloat)) {
            return null;
        }
        return outFloat;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到string,成功,返回对应值;不成功返回空
    /// </summary>
    public static string GetString (this JsonObject json, string name)
    {
        object ret = null;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret) {
            return null;
        }
        // Any value that is not a string comes back in its ToString form, so the number 7 is
        // returned as "7".
        return ret.ToString ();
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到JsonArray,成功,返回true;不成功返回false
    /// </summary>
    public static bool TryGetNode (this JsonObject json, string name, out JsonArray outData)
    {
        object ret = null;
        if (null == json || null == name || false == json.TryGetValue (name, out ret)) {
            outData = null;
            return false;
        }
        outData = ret as JsonArray;
        // Returns false when the key exists but holds something other than a JsonArray, and
        // outData is then null.
        return null != outData;
    }

    public static bool TryGetNode (this JsonArray json, int index, out JsonObject outData)
    {
        object ret = null;
        if (null == json || 0 > index || index >= json.Count ||
            null == (ret = json [index])) {
            outData = null;
            return false;
        }
        outData = ret as JsonObject;
        return null != outData;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到JsonObject,成功,返回true;不成功返回false
    /// </summary>
    public static bool TryGetNode (this JsonObject json, string name, out JsonObject outData)
    {
        object ret = null;
        if (null == json || null == name || false == json.TryGetValue (name, out ret)) {
            outData = null;
            return false;
        }
        outData = ret as JsonObject;
        return null != outData;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到int,成功,返回true;不成功返回false
    /// </summary>
    public static bool TryGetInt (this JsonObject json, string name, out int outData)
    {
        object ret = null;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret ||
            false == int.TryParse (ret.ToString (), out outData)) {
            // Every failure path, a missing key included, leaves outData at -1, replacing the 0
            // that a failed TryParse writes.
            outData = -1;
            return false;
        }
        return true;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到float,成功,返回true;不成功返回false
    /// </summary>
    public static bool TryGetFloat (this JsonObject json, string name, out float outData)
    {
        object ret = null;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret ||
            false == float.TryParse (ret.ToString (), out outData)) {
            outData = -1.0f;
            return false;
        }
        return true;
    }

    /// <summary>
    /// SimpleJson.JsonObject扩展说明:
    /// 如果读取到string,成功,返回true;不成功返回false
    /// </summary>
    public static bool TryGetString (this JsonObject json, string name, out string outData)
    {
        object ret = null;
        if (null == json || false == json.TryGetValue (name, out ret) || null == ret) {
            outData = null;
            return false;
        }
        // A key that is present counts as success, whatever type its value has, unless it holds
        // null.
        outData = ret.ToString ();
        return true;
    }

    /// <summary>
    /// 得到错误信息
    /// </summary>
    public static string GetError (this JsonObject data)
    {
        if (null == data) {
            return null;
        }

        int status = 0;
        // The status field is checked first, and code is tried only when status is absent or
        // cannot be parsed. A code is reported under the status label, with msg always shown as
        // null. For example, {"code":500} gives "status:500;  msg:null", and a status of zero
        // still produces a message.
        if (data.TryGetInt ("status", out status)) {
            string msg = null;
            if (data.TryGetString("msg", out msg)) {
                return string.Format ("status:{0};  msg:{1}", status, msg);
            } else {
                return string.Format ("status:{0};  msg:{1}", status, "null");
            }
        }

        if (data.TryGetInt ("code", out status)) {
            return string.Format ("status:{0};  msg:{1}", status, "null");
        }

        return null;
    }

    /// <summary>
    ///  得到错误信息
    /// </summary>
    public static bool TryGetError (this JsonObject data, out string error)
    {
        int code = 0;
        // A null message counts as an error, with a fixed text, and the method returns true.
        if (null == data)
        {
            error = "message is empty";
            return true;
        }


        // A missing code or a code of zero means success: error is null and the method returns
        // false. For example, {"code":2,"msg":"bad"} gives "code:2;  msg:bad".
        if (data.TryGetInt("code",out code) && 0 != code)
        {
            string msg = null;
            if (data.TryGetString("msg", out msg))
            {
                error = string.Format("code:{0};  msg:{1}", code, msg);
            }
            else
            {
                error = string.Format("code:{0};  msg:{1}", code, "null");
            }
            return true;
        }

        if (data.TryGetInt("code", out code) && 0 != code)
        {
            error = string.Format("code:{0};  msg:{1}", code, "null");
            return true;
        }
        error = null;
        return false;
    }

}
