// Stand-in for the CryptoPrefs plugin (encrypted player prefs): typed values kept in memory, read lazily from
// Application.persistentDataPath/prefs.dat and written there by Save(), AES-encrypted with a key derived from
// a fixed passphrase (PBKDF2) and a random IV in front of the data.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CryptoPrefs
{
    static readonly byte[] sKey = Rfc2898DeriveBytes.Pbkdf2("ballgame prefs passphrase",
        Encoding.UTF8.GetBytes("ballgame.prefs"), 10000, HashAlgorithmName.SHA256, 32);
    static Dictionary<string, string> sValues;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.dat"); } }

    public static int GetInt(string key, int defaultValue) { return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue; }
    public static long GetLong(string key, long defaultValue) { return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : defaultValue; }
    public static bool GetBool(string key, bool defaultValue) { return bool.TryParse(Get(key), out bool v) ? v : defaultValue; }
    public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }

    public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
    public static void SetLong(string key, long value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
    public static void SetBool(string key, bool value) { Values[key] = value.ToString(); }
    public static void SetString(string key, string value) { Values[key] = value; }

    // Drops the values in memory; the next access reads the file again (the host's Reset, a "restart").
    public static void Reload()
    {
        sValues = null;
    }

    public static void Save()
    {
        MemoryStream plain = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(plain))
        {
            writer.Write(Values.Count);
            foreach (KeyValuePair<string, string> pair in Values)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
        }
        using (Aes aes = Aes.Create())
        {
            aes.Key = sKey;
            byte[] cipher = aes.EncryptCbc(plain.ToArray(), aes.IV);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream file = File.Create(FilePath))
            {
                file.Write(aes.IV, 0, aes.IV.Length);
                file.Write(cipher, 0, cipher.Length);
            }
        }
    }

    static string Get(string key)
    {
        return Values.TryGetValue(key, out string value) ? value : null;
    }

    static Dictionary<string, string> Values
    {
        get
        {
            if (sValues == null)
            {
                sValues = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    byte[] data = File.ReadAllBytes(FilePath);
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = sKey;
                        byte[] iv = data[..16];
                        byte[] plain = aes.DecryptCbc(data[16..], iv);
                        using (BinaryReader reader = new BinaryReader(new MemoryStream(plain)))
                        {
                            for (int n = reader.ReadInt32(); n > 0; --n)
                            {
                                sValues[reader.ReadString()] = reader.ReadString();
                            }
                        }
                    }
                }
            }
            return sValues;
        }
    }
}
