/*
 * Encrypts strings with Windows data protection in the current-user scope, so only the same user
 * can decrypt them; the UTF-8 bytes are kept as Base64 text. Decrypt throws on malformed Base64 or
 * undecryptable data.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace garlato.util
{
	/// <summary>
	/// 文字列を現在のユーザのデータ保護で暗号化し、Base64の文字列にします。
	/// </summary>
	public class Encryption
	{
		public static string Encrypt(string data)
		{
			byte[] plain = Encoding.UTF8.GetBytes(data);
			return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
		}

		public static string Decrypt(string data)
		{
			byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(data), null, DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
