/*
 * Thin static wrappers over Registry.GetValue and Registry.SetValue, addressed by full key names
 * that begin with a hive name.
 */
using System;
using Microsoft.Win32;

namespace garlato.util
{
	/// <summary>
	/// "HKEY_CURRENT_USER\\Software\\…" のような完全なキー名でレジストリの値を読み書きします。
	/// </summary>
	public class HandlingRegistry
	{
		/// <summary>
		/// 保存されている値を返します。キーや値がなければnullを返します。
		/// </summary>
		public static object Read(string keyName, string valueName)
		{
			return Registry.GetValue(keyName, valueName, null);
		}

		/// <summary>
		/// 値を保存します。byte[]はバイナリ、intはDWORDとして保存されます。
		/// </summary>
		public static void Write(string keyName, string valueName, object value)
		{
			// SetValue creates the key when it does not exist yet.
			Registry.SetValue(keyName, valueName, value);
		}
	}
}
