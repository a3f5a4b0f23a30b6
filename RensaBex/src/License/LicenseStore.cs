/*
 * Keeps one StoredLicense per user as an encrypted file under the roaming application-data folder.
 * Save turns the record into JSON and encrypts it with AES-GCM, using a key derived by PBKDF2 from
 * MachineId.Get. It then writes a short header before the ciphertext. Load reverses these steps
 * and returns null when the file is missing, too short, wrongly tagged or fails authentication. If
 * MachineId.Get returns a different value, the derived key differs and Load returns null. Clear
 * overwrites the file and then deletes it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace RensaBex.License;

/// <summary>
/// JSON payload of the encrypted file; LicenseService both reads and rewrites every field.
/// </summary>
public class StoredLicense
{
    public string LicenseKey { get; set; } = "";
    public string Mode { get; set; } = "";       // demo | licensed
    public string Edition { get; set; } = "";
    public string CustomerName { get; set; } = "";
    public string MachineId { get; set; } = "";
    public DateTime? ExpiresAt { get; set; }
    public DateTime LastVerified { get; set; } = DateTime.UtcNow;
    public int DaysLeft { get; set; }
}

/// <summary>AES-256-GCM encrypted store at %APPDATA%/RensaBex/lic.dat</summary>
public static class LicenseStore
{
    private static readonly string StorePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "RensaBex", "lic.dat");
    /// <summary>
    /// Fixed salt for PBKDF2, so the same machine identifier always yields the same key across
    /// runs.
    /// </summary>
    private static readonly byte[] AppSalt = Convert.FromHexString("0000000000000000000000000000000000000000000000000000000000000000");
    /// <summary>
    /// Four ASCII bytes at the start of the file that mark the format.
    /// </summary>
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("DJLS");

    /// <summary>
    /// File layout: 4 magic bytes, a version byte of 1, a 12-byte nonce, a 16-byte tag and then the
    /// ciphertext, which is as long as the JSON; the header totals 33 bytes.
    /// </summary>
    public static void Save(StoredLicense lic)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(StorePath)!);
        var key = DeriveKey();
        var plain = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(lic));
        var nonce = new byte[12];
        var tag = new byte[16];
        var cipher = new byte[plain.Length];
        // A fresh random nonce on every save, so the same key never encrypts twice under one
        // nonce.
        RandomNumberGenerator.Fill(nonce);
        using var gcm = new AesGcm(key, 16);
        gcm.Encrypt(nonce, plain, cipher, tag);
        using var ms = new MemoryStream();
        ms.Write(Magic);
        ms.WriteByte(1);
        ms.Write(nonce); ms.Write(tag); ms.Write(cipher);
        File.WriteAllBytes(StorePath, ms.ToArray());
        CryptographicOperations.ZeroMemory(key);
        CryptographicOperations.ZeroMemory(plain);
    }

    public static StoredLicense? Load()
    {
        if (!File.Exists(StorePath)) return null;
        try
        {
            var data = File.ReadAllBytes(StorePath);
            // 33 header bytes plus at least one ciphertext byte; anything shorter cannot be a
            // saved record.
            if (data.Length < 34) return null;
            if (!data.AsSpan(0, 4).SequenceEqual(Magic)) return null;
            if (data[4] != 1) return null;
            var nonce = data.AsSpan(5, 12);
            var tag = data.AsSpan(17, 16);
            var cipher = data.AsSpan(33);
            var plain = new byte[cipher.Length];
            var key = DeriveKey();
            using var gcm = new AesGcm(key, 16);
            // Throws when the tag does not match the key and data, which the catch turns into
            // null.
            gcm.Decrypt(nonce, cipher, tag, plain);
            CryptographicOperations.ZeroMemory(key);
            var json = Encoding.UTF8.GetString(plain);
            CryptographicOperations.ZeroMemory(plain);
            return JsonSerializer.Deserialize<StoredLicense>(json);
        }
        catch { return null; }
    }

    public static void Clear()
    {
        if (!File.Exists(StorePath)) return;
        long size = new FileInfo(StorePath).Length;
        using (var fs = new FileStream(StorePath, FileMode.Open, FileAccess.Write))
        {
            // Zeroes at most the first 64 KiB; e.g. a 300-byte file gets 300 zero bytes before it
            // is deleted.
            var zeros = new byte[Math.Min(size, 65536)];
            fs.Write(zeros);
            fs.Flush();
        }
        File.Delete(StorePath);
    }

    /// <summary>
    /// 200,000 iterations of PBKDF2 with SHA-512, giving a 32-byte key for AES-256; this runs on
    /// every Save and Load.
    /// </summary>
    private static byte[] DeriveKey() =>
        Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(MachineId.Get()), AppSalt, 200_000, HashAlgorithmName.SHA512, 32);
}
