/*
 * Performs one HTTP GET per connection: connect sends it once and caches the response,
 * openInputStream connects on demand and reuses one stream wrapper, and close drops both so the
 * next call requests again.
 */
namespace javax.microedition.io
{
	// J2ME の HttpConnection に当たる。System.Net.HttpWebRequest で GET する。
	// connect で要求を送って応答を受け、openInputStream で応答本文を読む。
	internal class HttpConnection
	{
		string m_sURL;
		System.Net.HttpWebResponse m_res;
		j2me.InputStream m_is;

		public HttpConnection(string url)
		{
			m_sURL = url;
		}

		public void connect()
		{
			if (m_res != null)
				return;
			try
			{
				System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(m_sURL);
				req.Method = "GET";
				m_res = (System.Net.HttpWebResponse)req.GetResponse();
			}
			catch (System.Net.WebException e)
			{
				// Network failures and bad-URL failures both become j2me.IOException carrying only
				// the message.
				throw new j2me.IOException(e.Message);
			}
			catch (System.UriFormatException e)
			{
				throw new j2me.IOException(e.Message);
			}
		}

		public j2me.InputStream openInputStream()
		{
			connect();
			if (m_is == null)
				m_is = new j2me.InputStream(m_res.GetResponseStream());
			return m_is;
		}

		public void close()
		{
			if (m_is != null)
				m_is.close();
			if (m_res != null)
				m_res.Close();
			m_is = null;
			m_res = null;
		}
	}
}
