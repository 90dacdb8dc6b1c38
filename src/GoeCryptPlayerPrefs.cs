using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// PlayerPrefs with encrypted values. The *Crypt methods keep the value encrypted under the key
/// they are given, with the player's key set by SetCryptKey (the device id); the fixed-key
/// values (device and login ids) are written before that key is known. The plain methods store
/// as PlayerPrefs does. Flash writes everything to storage.
/// </summary>
public class GoeCryptPlayerPrefs : MonoBehaviour
{
	private static GoeCryptPlayerPrefs instance;

	public static GoeCryptPlayerPrefs Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeCryptPlayerPrefs)) as GoeCryptPlayerPrefs;
			}
			return instance;
		}
	}

	private const string FixedKey = "GoeCryptPlayerPrefs";
	private string cryptKey = FixedKey;

	/// <summary>
	/// 暗号キーの設定
	/// </summary>
	public void SetCryptKey(string key)
	{
		cryptKey = key;
	}

	/// <summary>
	/// 保存
	/// </summary>
	public void Flash()
	{
		PlayerPrefs.Save();
	}

	public void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public void SetIntArray(string key, int[] values)
	{
		PlayerPrefs.SetString(key, JoinInts(values));
	}

	/// <summary>
	/// An array of defaultSize values of defaultValue when nothing is stored.
	/// </summary>
	public int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			int[] values = new int[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				values[i] = defaultValue;
			}
			return values;
		}
		return SplitInts(PlayerPrefs.GetString(key, string.Empty));
	}

	public void SetStringCrypt(string key, string value)
	{
		PlayerPrefs.SetString(key, Encrypt(value, cryptKey));
	}

	public void SetStringFixedCrypt(string key, string value)
	{
		PlayerPrefs.SetString(key, Encrypt(value, FixedKey));
	}

	/// <summary>
	/// defaultValue when nothing is stored or the value was not written by SetStringFixedCrypt.
	/// </summary>
	public string GetStringFixedCrypt(string key, string defaultValue)
	{
		return Decrypt(PlayerPrefs.GetString(key, string.Empty), FixedKey) ?? defaultValue;
	}

	/// <summary>
	/// defaultValue when nothing is stored or the value was not written with the current key.
	/// </summary>
	public string GetStringCrypt(string key, string defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}
		string value = Decrypt(PlayerPrefs.GetString(key, string.Empty), cryptKey);
		return value ?? defaultValue;
	}

	public void SetIntCrypt(string key, int value)
	{
		SetStringCrypt(key, value.ToString());
	}

	public int GetIntCrypt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(GetStringCrypt(key, null), out value) ? value : defaultValue;
	}

	public void SetIntArrayCrypt(string key, int[] values)
	{
		SetStringCrypt(key, JoinInts(values));
	}

	public int[] GetIntArrayCrypt(string key)
	{
		return SplitInts(GetStringCrypt(key, string.Empty));
	}

	/// <summary>
	/// Each entry is kept in base64 so that any text survives the join.
	/// </summary>
	public void SetStringArrayCrypt(string key, string[] values)
	{
		string[] parts = new string[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			parts[i] = Convert.ToBase64String(Encoding.UTF8.GetBytes(values[i] ?? string.Empty));
		}
		SetStringCrypt(key, string.Join(",", parts));
	}

	public string[] GetStringArrayCrypt(string key)
	{
		string joined = GetStringCrypt(key, string.Empty);
		if (joined.Length == 0)
		{
			return new string[0];
		}
		string[] parts = joined.Split(',');
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i] = Encoding.UTF8.GetString(Convert.FromBase64String(parts[i]));
		}
		return parts;
	}

	public bool HasKeyCrypt(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public void DeleteKeyCrypt(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	private static string JoinInts(int[] values)
	{
		string[] parts = new string[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			parts[i] = values[i].ToString();
		}
		return string.Join(",", parts);
	}

	private static int[] SplitInts(string joined)
	{
		if (string.IsNullOrEmpty(joined))
		{
			return new int[0];
		}
		string[] parts = joined.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = int.Parse(parts[i]);
		}
		return values;
	}

	/// <summary>
	/// AES with a key hashed from the given one; a fresh IV goes before the cipher text, and the
	/// whole is kept in base64.
	/// </summary>
	private static string Encrypt(string value, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = HashKey(key);
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			byte[] data = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
			return Convert.ToBase64String(data);
		}
	}

	/// <summary>
	/// null when the text was not written by Encrypt with this key.
	/// </summary>
	private static string Decrypt(string text, string key)
	{
		try
		{
			byte[] data = Convert.FromBase64String(text);
			using (Aes aes = Aes.Create())
			{
				aes.Key = HashKey(key);
				byte[] iv = new byte[aes.BlockSize / 8];
				Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
				return Encoding.UTF8.GetString(plain);
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static byte[] HashKey(string key)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
		}
	}
}
