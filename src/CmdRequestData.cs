using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityFramework;

/// <summary>
/// The server protocol's encodings. AESEncryptAndEncode: AES (ECB, PKCS7) with the key of the
/// setting AesKey, then URL-safe Base64 without padding; Decode is its inverse. A reply is JSON
/// {"code":int,"msg":string,"data":{...}}.
/// </summary>
public static class CmdRequestData
{
    public static string AESEncryptAndEncode(string plain)
    {
        byte[] data = CreateAes().EncryptEcb(Encoding.UTF8.GetBytes(plain), PaddingMode.PKCS7);
        return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    /// <summary>
    /// Plain JSON (text starting with '{' or '[') is returned unchanged, since files written
    /// locally are plain; text that is neither gives "".
    /// </summary>
    public static string Decode(string text)
    {
        if (string.IsNullOrEmpty(text) || text.TrimStart().StartsWith("{") || text.TrimStart().StartsWith("["))
        {
            return text;
        }
        try
        {
            string base64 = text.Trim().Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(CreateAes().DecryptEcb(Convert.FromBase64String(base64), PaddingMode.PKCS7));
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException)
        {
            return "";
        }
    }

    /// <summary>
    /// Reads a reply. isEncoded: the reply text is Decode()d first. A null handle, a failed
    /// transfer or a reply that is not the protocol's JSON gives NetError.
    /// </summary>
    public static NetResultData GetResultData(HttpHandle handle, bool isEncoded)
    {
        NetResultData result = new NetResultData();
        result.ErrorCode = EERRORCODE.NetError;
        result.Msg = "网络连接失败，请检查网络";
        Hashtable reply = handle == null || handle.State != EHTTPHANDLESTATE.DONE ? null
            : MiniJSON.jsonDecode(isEncoded ? Decode(handle.Result) : handle.Result) as Hashtable;
        if (reply == null || !reply.ContainsKey("code"))
        {
            return result;
        }
        result.ErrorCode = (EERRORCODE)HashtableUtility.GetSafeIntValue(reply, "code");
        result.Msg = HashtableUtility.GetSafeStringValue(reply, "msg");
        result.ResultData = reply["data"] as Hashtable;
        return result;
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(ConfigManager.Instance.GetString("AesKey"));
        return aes;
    }
}
