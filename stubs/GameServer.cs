using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

// Stands in for the game's server (the login and net-save service that the program reaches over
// HTTP with TUFile.getPostHed and HttpConnection). It listens on this machine at the address of
// the setting TUFile.getServer() (environment variable IXNEVEL_SERVER, by default
// http://localhost:8731/ixnevel/) and answers the requests of getPostHed
// (?id=…&pass=…&apl=…&cmd=…&prm=…) with one short line that saveGameNet_read_close reads:
//  - cmd "login": "OK" when the password is the one of the ID (an unknown ID is registered with
//    it), else "NG";
//  - cmd "save": as login, and on "OK" it keeps prm as the ID's net save;
//  - anything else: "NG".
// Nothing is bought through it: the add-ons (MainCanvas.Plugin) stay as the program has them.
internal class GameServer
{
	static HttpListener s_hl;
	public static Dictionary<string, string> s_pass = new Dictionary<string, string>();
	public static Dictionary<string, string> s_save = new Dictionary<string, string>();

	/// <summary>Starts listening (once) at TUFile.getServer().</summary>
	public static void start()
	{
		if (s_hl != null)
			return;
		s_hl = new HttpListener();
		s_hl.Prefixes.Add(TUFile.getServer());
		s_hl.Start();
		s_hl.BeginGetContext(onRequest, null);
	}

	public static void stop()
	{
		if (s_hl != null)
			s_hl.Close();
		s_hl = null;
	}

	static void onRequest(IAsyncResult ar)
	{
		HttpListener hl = s_hl;
		if (hl == null)
			return;
		HttpListenerContext c;
		try
		{
			c = hl.EndGetContext(ar);
			hl.BeginGetContext(onRequest, null);
		}
		catch (Exception)
		{
			return;
		}
		byte[] b = Encoding.ASCII.GetBytes(answer(c.Request.QueryString["id"] ?? "", c.Request.QueryString["pass"] ?? "",
			c.Request.QueryString["cmd"] ?? "", c.Request.QueryString["prm"] ?? "") + "\n");
		c.Response.ContentLength64 = b.Length;
		c.Response.OutputStream.Write(b, 0, b.Length);
		c.Response.Close();
	}

	static string answer(string id, string pass, string cmd, string prm)
	{
		lock (s_pass)
		{
			if ((cmd != "login" && cmd != "save") || id.Length == 0)
				return "NG";
			if (!s_pass.ContainsKey(id))
				s_pass[id] = pass;
			if (s_pass[id] != pass)
				return "NG";
			if (cmd == "save")
				s_save[id] = prm;
			return "OK";
		}
	}
}
