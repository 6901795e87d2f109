/*
 * Holds one user name and password pair and compares by value.
 */
using System;

namespace garlato.openyahoo.core
{
	/// <summary>
	/// ユーザ名とパスワードの組です。
	/// </summary>
	public class AccountInfo
	{
		private string userName = null;
		private string password = null;

		public string UserName
		{
			get{ return userName; }
			set{ userName = value; }
		}

		public string Password
		{
			get{ return password; }
			set{ password = value; }
		}

		/// <summary>
		/// ユーザ名とパスワードがともに等しければ（nullどうしも含む）同じアカウントです。
		/// </summary>
		public override bool Equals(object obj)
		{
			AccountInfo other = obj as AccountInfo;
			return other != null && userName == other.userName && password == other.password;
		}

		public override int GetHashCode()
		{
			// Joins both fields with "$", so equal accounts give equal strings and equal hashes;
			// for example ("a", "b") hashes "a$b". A null field joins as empty.
			return (userName + "$" + password).GetHashCode();
		}
	}
}
