/*
 * Keeps the game's SaveData in one encrypted file: the object is binary-serialized to Base64,
 * AES-encrypted with a key and IV derived from sKey, and written as Base64 text. Load reverses
 * this and sets SaveData._current, which Save reads. Load also moves an older unencrypted
 * savedGames.gd into the encrypted file and then deletes it. A custom binder limits which types
 * deserialization may create.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Text;


public static class SaveLoad{
	
	/// <summary>
	/// Last object saved or loaded; Load also copies it into SaveData._current.
	/// </summary>
	public static SaveData savedGame;
	public static DESCryptoServiceProvider des;

	public static string sKey="SAVE_KEY_PLACEHOLDER";
	/// <summary>
	/// Always the encrypted .ec file; the older .gd name is only checked, migrated and deleted.
	/// </summary>
	public static string path = Application.persistentDataPath + "/savedGames.ec";
	
	public static void Save()
	{
		try
		{
			savedGame = SaveData._current;

			//Save Encrypted
			string objStr = SaveLoad.ObjectToString (savedGame);
			string enc = StringEncrypt(objStr,sKey);
			// Any failure in serializing, encrypting or writing is only logged, so the caller gets
			// no signal that nothing was saved.
			File.WriteAllText(path, enc);
		}
		catch(System.Exception e)
		{
			Debug.Log(e);
		}
	}
	
	public static bool IsSaveDataExist()
	{
		// True if either the older or the encrypted save file exists.
		if (File.Exists (Application.persistentDataPath + "/savedGames.gd") || File.Exists (Application.persistentDataPath + "/savedGames.ec")) {
			return true;
		} else
			return false;
	}

	public static bool IsSavedSettingExist()
	{
		if (File.Exists (Application.persistentDataPath + "/settings.gd")) {
			return true;
		} else
			return false;
	}
	
	public static void Load()
	{
		try{
			if (File.Exists(path ))
			{
				//Encrypted
				string encryptedSave = File.ReadAllText(path);
				string decryptedSave = StringDecrypt(encryptedSave,sKey);
				savedGame = (SaveData) StringToObject(decryptedSave);
				// The .gd check below runs only after decryption and deserialization succeed, so
				// an unreadable .ec never deletes the older file.
				SaveData._current = savedGame;

				//Check if save data is in savedGames.gd. Remove if it is.
				if (File.Exists(Application.persistentDataPath + "/savedGames.gd")) {
					File.Delete (Application.persistentDataPath + "/savedGames.gd");
				}
			}
			else if (File.Exists(Application.persistentDataPath + "/savedGames.gd")) {
				//Data is not encrypted. Transfer data to ec and delete gd
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SaveDataBinder();
				FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
				savedGame = (SaveData)bf.Deserialize(file);
				SaveData._current = savedGame;
				// Writes the .ec before the .gd is deleted; if this throws, the catch block runs
				// and the .gd file stays on disk.
				TransferToEC(savedGame);
				file.Close();
				File.Delete(Application.persistentDataPath + "/savedGames.gd");
			}
			
		}catch(System.Exception e)
		{
			Debug.LogError(e.Message);
			// On any failure, such as a bad key, corrupt Base64 or a rejected type, _current
			// becomes null. If neither file exists, _current is left as it was.
			SaveData._current = null;
		}
	}

	public static void TransferToEC(object oldSaveFiles)
	{
		
		//Save Encrypted
		string objStr = SaveLoad.ObjectToString (savedGame);
		string enc = StringEncrypt(objStr,sKey);
		File.WriteAllText(path, enc);
		Debug.Log("Saved File Transfered and Encrypted!");
	}
	
	//Object to Text
	public static string ObjectToString(object obj)
	{
		using (MemoryStream stream = new MemoryStream ()) {
			IFormatter formatter = new BinaryFormatter ();
			formatter.Serialize (stream, obj);
			return System.Convert.ToBase64String (stream.ToArray ());
		}
	}
	
	//Text to Object
	public static object StringToObject(string base64String)
	{
		byte[] bytes = System.Convert.FromBase64String (base64String);
		using (MemoryStream stream = new MemoryStream(bytes, 0, bytes.Length)) {
			// Position is reset to 0 so Deserialize reads from the start.
			stream.Write(bytes,0,bytes.Length);
			stream.Position = 0;
			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = new SaveDataBinder();
			return formatter.Deserialize(stream);
		}
	}
	
	public static string StringEncrypt(string inText, string key)
	{
		
		// UTF-16 bytes; StringDecrypt must decode with the same encoding.
		byte[] inBuffer = Encoding.Unicode.GetBytes(inText);
		
		using (Aes encryptor = Aes.Create()) {
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key,
			                                                Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
			encryptor.Key = pdb.GetBytes(32);
			// Both values come from one derivation stream: the first 32 bytes become the key and
			// the next 16 the IV. StringDecrypt must request the same sizes in the same order.
			encryptor.IV = pdb.GetBytes(16);
			using (MemoryStream ms = new MemoryStream()) {
				using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write)) {
					cs.Write(inBuffer, 0, inBuffer.Length);
					// Closing writes the final padded block; reading ms before this would lose it.
					cs.Close();
				}
				inText = System.Convert.ToBase64String(ms.ToArray());
			}
		}
		return inText;
	}
	
	public static string StringDecrypt(string cryptTxt, string key)
	{
		// Turns spaces back into '+', a Base64 character, so such text still decodes.
		cryptTxt = cryptTxt.Replace(" ","+");
		byte[] cryptBuffer = System.Convert.FromBase64String(cryptTxt);
		using (Aes decryptor = Aes.Create()) {
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key,
			                                                Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
			decryptor.Key = pdb.GetBytes(32);
			decryptor.IV = pdb.GetBytes(16);
			using (MemoryStream ms = new MemoryStream()) {
				using (CryptoStream cs = new CryptoStream(ms, decryptor.CreateDecryptor(), CryptoStreamMode.Write)) {
					cs.Write(cryptBuffer, 0, cryptBuffer.Length);
					cs.Close();
				}
				cryptTxt = Encoding.Unicode.GetString(ms.ToArray());
			}
		}
		return cryptTxt;
	}

	//Limits deserialized types to the game's own types and basic system types
	private sealed class SaveDataBinder : SerializationBinder
	{
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			// Compares simple assembly names only, so the version in the stream is ignored.
			string name = new System.Reflection.AssemblyName(assemblyName).Name;
			System.Reflection.Assembly asm = null;
			if (name == typeof(SaveData).Assembly.GetName().Name) asm = typeof(SaveData).Assembly;
			else if (name == typeof(object).Assembly.GetName().Name) asm = typeof(object).Assembly;
			System.Type t = asm == null ? null : asm.GetType(typeName);
			if (t == null || !IsAllowed(t))
				throw new SerializationException("Unexpected type in save data: " + typeName);
			return t;
		}

		private static bool IsAllowed(System.Type t)
		{
			// For example, int[][] recurses twice and then checks int.
			if (t.IsArray) return IsAllowed(t.GetElementType());
			// For example, Dictionary<string, SaveData> passes: string is allowed, SaveData is in
			// the game assembly, and Dictionary itself is in System.Collections.Generic.
			if (t.IsGenericType)
				foreach (System.Type a in t.GetGenericArguments())
					if (!IsAllowed(a)) return false;
			if (t.Assembly == typeof(SaveData).Assembly) return true;
			if (t.Assembly != typeof(object).Assembly) return false;
			// Core-library types other than value types, strings and collections are rejected.
			return t.IsValueType || t == typeof(string) || t.Namespace == "System.Collections.Generic" || t.Namespace == "System.Collections";
		}
	}
}
