// Stand-in for the game's server: the protocol's encoding.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// The protocol's encoding, as the client's CmdRequestData has it: AES (ECB, PKCS7) with the
    /// key AesKey of GameConfig.json, then URL-safe Base64 without padding.
    /// </summary>
    public class Codec
    {
        private readonly Aes _aes = Aes.Create();

        public Codec(string configPath)
        {
            using JsonDocument config = JsonDocument.Parse(File.ReadAllText(configPath));
            _aes.Key = Encoding.UTF8.GetBytes(config.RootElement.GetProperty("AesKey").GetString());
        }

        public string Encrypt(string plain)
        {
            byte[] data = _aes.EncryptEcb(Encoding.UTF8.GetBytes(plain), PaddingMode.PKCS7);
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>Text that is not an encoding of this key gives "".</summary>
        public string Decrypt(string text)
        {
            try
            {
                string base64 = text.Replace('-', '+').Replace('_', '/');
                base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
                return Encoding.UTF8.GetString(_aes.DecryptEcb(Convert.FromBase64String(base64), PaddingMode.PKCS7));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return "";
            }
        }
    }
}
