
// 3Dモデル（TU3DBase に Put3D, MainCanvas が使う作り方を加えたもの）
internal class TU3D : TU3DBase
{
	/// <summary>頂点 ve と行ごとの色 cl から作る。no は各行の法線番号。</summary>
	public TU3D(float[][] ve, int[] cl, int no) : base(ve, cl, no)
	{
	}

	/// <summary>リソース res のモデル。テクスチャ座標を (x, y) ずらす。</summary>
	public TU3D(string res, int y, int x) : base(res, y, x)
	{
	}

	/// <summary>配列を共有する複製。</summary>
	public TU3D(TU3D t3) : base(t3)
	{
	}

	/// <summary>
	/// p の面ごとの法線を、各面の最初の3頂点 v0, v1, v2 から (v1-v0)×(v2-v0) として作り、
	/// 長さ 4096 にする（面積 0 の面は 0）。
	/// </summary>
	public static void createNormalArrayFace(PrimitiveEx p)
	{
		int[] va = p.getVertexArray();
		int[] na = p.getNormalArray();
		int st = p.getVertexNum() * 3;
		for (int i = p.size() - 1; i >= 0; i--)
		{
			int j = i * st;
			Vector3D a = new Vector3D(va[j + 3] - va[j], va[j + 4] - va[j + 1], va[j + 5] - va[j + 2]);
			Vector3D b = new Vector3D(va[j + 6] - va[j], va[j + 7] - va[j + 1], va[j + 8] - va[j + 2]);
			a.cross(b);
			// 大きな面では外積×4096 が int を超えるので、float のまま長さで割る
			double len = System.Math.Sqrt((double)a.getX() * a.getX() + (double)a.getY() * a.getY()
					+ (double)a.getZ() * a.getZ());
			if (len == 0)
			{
				na[i * 3] = 0;
				na[i * 3 + 1] = 0;
				na[i * 3 + 2] = 0;
				continue;
			}
			na[i * 3] = (int)(a.getX() * 4096 / len);
			na[i * 3 + 1] = (int)(a.getY() * 4096 / len);
			na[i * 3 + 2] = (int)(a.getZ() * 4096 / len);
		}
	}
}
