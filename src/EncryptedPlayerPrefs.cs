using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs strings kept encrypted: each value is stored under its own key, AES-encrypted with a
/// key derived from the keys given to Initialize (a fresh IV a write, stored in front of the
/// cipher text, the whole in base64). Reading gives back the plain value; a value that does not
/// decrypt reads as missing.
/// </summary>
public static class EncryptedPlayerPrefs {
	private static byte[] _key;

	public static bool Initialized {
		get {
			return _key != null;
		}
	}

	public static void Initialize(string[] keys) {
		_key = DeriveKey(keys);
	}

	public static string GetString(string key) {
		return GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue) {
		if (!PlayerPrefs.HasKey(key)) {
			return defaultValue;
		}
		try {
			byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(key));
			using (Aes aes = CreateAes()) {
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(stored, iv, iv.Length);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(stored, iv.Length, stored.Length - iv.Length), iv));
			}
		} catch (Exception) {
			return defaultValue;
		}
	}

	public static void SetString(string key, string value) {
		using (Aes aes = CreateAes()) {
			byte[] iv = RandomNumberGenerator.GetBytes(aes.BlockSize / 8);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? string.Empty), iv);
			byte[] stored = new byte[iv.Length + cipher.Length];
			iv.CopyTo(stored, 0);
			cipher.CopyTo(stored, iv.Length);
			PlayerPrefs.SetString(key, Convert.ToBase64String(stored));
		}
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}

	private static byte[] DeriveKey(string[] keys) {
		return SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("\n", keys)));
	}

	/// <summary>
	/// Before Initialize the key comes from an empty list of keys.
	/// </summary>
	private static Aes CreateAes() {
		Aes aes = Aes.Create();
		aes.Key = _key ?? DeriveKey(new string[0]);
		return aes;
	}
}
