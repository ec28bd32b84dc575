// Stands in for CyroLio.Util.XmlSaver, the save-file helper: XML serialization and a file kept plain or AES-encrypted.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyroLio.Util
{
    /// <summary>
    /// While EnableEncrypt is set, a file holds Base64 of a random 16-byte IV followed by the
    /// AES-CBC (PKCS7) ciphertext of the UTF-8 text, keyed by the UTF-8 bytes of the key (32 bytes
    /// give AES-256); otherwise it holds the text itself.
    /// </summary>
    public class XmlSaver
    {
        public bool EnableEncrypt { get; set; }

        public string SerializeObject(object obj, Type type)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    new XmlSerializer(type).Serialize(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public object DeserializeObject(string text, Type type)
        {
            using (StringReader reader = new StringReader(text))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        public void CreateXML(string path, string text, string key)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, EnableEncrypt ? Encrypt(text, key) : text, new UTF8Encoding(false));
        }

        /// <summary>
        /// Throws when the file cannot be read or decrypted with this key.
        /// </summary>
        public string LoadXML(string path, string key)
        {
            string text = File.ReadAllText(path, Encoding.UTF8);
            return EnableEncrypt ? Decrypt(text, key) : text;
        }

        public bool hasFile(string path)
        {
            return File.Exists(path);
        }

        private static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                return Convert.ToBase64String(data);
            }
        }

        private static string Decrypt(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text.Trim());
            using (Aes aes = CreateAes(key))
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length <= ivLength)
                {
                    throw new CryptographicException("save file too short");
                }
                byte[] iv = new byte[ivLength];
                Array.Copy(data, iv, ivLength);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        /// <summary>
        /// The key must be 16, 24 or 32 UTF-8 bytes long.
        /// </summary>
        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            return aes;
        }
    }
}
