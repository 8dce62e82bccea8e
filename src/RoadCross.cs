using System;

//──────────────────────────────────────

// 地図を作るときの道の交わるところ。rnd で1つ選ぶ
internal class RoadCross : JObject
{
	public static RoadCross[] obj = new RoadCross[0];

	public int m_my;
	public int m_mx;

	public static void init()
	{
		obj = new RoadCross[0];
	}

	// どれか1つ
	public static RoadCross rnd()
	{
		throw new NotImplementedException();
	}
}
