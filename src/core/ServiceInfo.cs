using System;

namespace garlato.openyahoo.core
{
	/// <summary>
	/// サービスを開く方法です。
	/// </summary>
	public enum enumMethod
	{
		GET,
		POST
	}

	/// <summary>
	/// サービス定義ファイルの1サービス分の情報です。{0}はユーザ名、{1}はパスワードに置き換えられます。
	/// </summary>
	public class ServiceInfo
	{
		/// <summary>メニューに表示する名前</summary>
		public string caption;
		/// <summary>GETで開くURL</summary>
		public string url;
		/// <summary>POSTで自動送信する一時ページ</summary>
		public string html;
		public enumMethod method;
	}
}
