//──────────────────────────────────────

// 地図を作るときの道のセル (createMapMain が建物をこの周りに置く)。
// init で空にし、最初の rnd で地図の道 (11..26) から作る。
internal class RoadCross : JObject
{
	/// <summary>
	/// Cache of road cells. A length of zero means it has not been built yet, so the first rnd
	/// after init rebuilds it from the current map.
	/// </summary>
	public static RoadCross[] obj = new RoadCross[0];

	public int m_my;
	public int m_mx;

	public static void init()
	{
		obj = new RoadCross[0];
	}

	// どれか1つ (MainCanvas.RND_get で選ぶので地図と同じ乱数の並び)
	public static RoadCross rnd()
	{
		// The cache is built in two passes. The first counts cells where getRoadBit is
		// non-negative, to size the array. The second fills it in row-major order (my outer, mx
		// inner), so which cell a given RND_get index picks depends only on the map.
		if (obj.Length == 0)
		{
			int n = 0, my, mx;
			for (my = 0; my < Map.m_my; my++)
				for (mx = 0; mx < Map.m_mx; mx++)
					if (Map.getRoadBit(my, mx) >= 0)
						n++;
			obj = new RoadCross[n];
			n = 0;
			for (my = 0; my < Map.m_my; my++)
			{
				for (mx = 0; mx < Map.m_mx; mx++)
				{
					if (Map.getRoadBit(my, mx) < 0)
						continue;
					obj[n] = new RoadCross();
					obj[n].m_my = my;
					obj[n++].m_mx = mx;
				}
			}
		}
		return obj[MainCanvas.s_o.RND_get(obj.Length)];
	}
}
