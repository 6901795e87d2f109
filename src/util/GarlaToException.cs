/*
 * Exception whose message is meant for the user; Main catches it and shows it in an error box.
 */
using System;

namespace garlato.util
{
	/// <summary>
	/// 利用者にそのまま示すメッセージを持つ例外です。
	/// </summary>
	public class GarlaToException : ApplicationException
	{
		public GarlaToException(string message) : base(message)
		{
		}

		public GarlaToException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
