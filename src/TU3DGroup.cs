
// 3Dモデルを位置と向きを付けて並べた集まり（Put3D のブロック1つ分）
// 要素の位置は原点 (m_iX, m_iY, m_iZ) からの相対。描くときにディスプレイリスト m_uiDL を作る。
internal class TU3DGroup : JObject
{
	public int m_iX, m_iY, m_iZ;			// 原点
	public TUTexture m_tex;					// テクスチャ
	public uint m_uiDL;						// ディスプレイリスト（0:無し）

	public int m_iNum = 0;					// 要素数
	public TU3D[] m_t3a = new TU3D[0];		// モデル
	public byte[] m_ba = new byte[0];		// 法線を付けるか
	public float[] m_faZ = new float[0];	// 位置 z（地面の高さ）
	public int[] m_iaY = new int[0];		// 位置 y
	public int[] m_iaX = new int[0];		// 位置 x
	public int[] m_iaAngle = new int[0];	// 向き

	public TU3DGroup(int x, int y, int z, TUTexture tex)
	{
		m_iX = x;
		m_iY = y;
		m_iZ = z;
		m_tex = tex;
	}

	/// <summary>g と同じ原点とテクスチャの空の集まり。要素は add で加える。</summary>
	public TU3DGroup(TU3DGroup g) : this(g.m_iX, g.m_iY, g.m_iZ, g.m_tex)
	{
	}

	public void addElement(TU3D t3, byte nor, float z, int y, int x, int angle)
	{
		if (m_iNum == m_t3a.Length)
		{
			int n = m_iNum * 2 + 4;
			TU3D[] t3a = new TU3D[n];
			System.Array.Copy(m_t3a, t3a, m_iNum);
			m_t3a = t3a;
			m_ba = resize(m_ba, n);
			m_faZ = resize(m_faZ, n);
			m_iaY = resize(m_iaY, n);
			m_iaX = resize(m_iaX, n);
			m_iaAngle = resize(m_iaAngle, n);
		}
		m_t3a[m_iNum] = t3;
		m_ba[m_iNum] = nor;
		m_faZ[m_iNum] = z;
		m_iaY[m_iNum] = y;
		m_iaX[m_iNum] = x;
		m_iaAngle[m_iNum] = angle;
		m_iNum++;
	}

	/// <summary>g の要素をすべて加える。位置はこちらの原点からの相対に直す。</summary>
	public void add(TU3DGroup g)
	{
		int dz = g.m_iZ - m_iZ;
		int dy = g.m_iY - m_iY;
		int dx = g.m_iX - m_iX;
		for (int i = 0; i < g.m_iNum; i++)
			addElement(g.m_t3a[i], g.m_ba[i], g.m_faZ[i] + dz, g.m_iaY[i] + dy, g.m_iaX[i] + dx, g.m_iaAngle[i]);
	}

	/// <summary>ディスプレイリストがあれば消す。次の render で作り直される。</summary>
	public void deleteDList()
	{
		if (m_uiDL != 0)
		{
			TUOGL._glDeleteLists((int)m_uiDL);
			m_uiDL = 0;
		}
	}

	/// <summary>原点に置いて描く。描いたら 1。</summary>
	public byte render(Graphics3D g3)
	{
		throw new System.NotImplementedException();
	}

	private static byte[] resize(byte[] a, int n)
	{
		byte[] b = new byte[n];
		System.Array.Copy(a, b, a.Length < n ? a.Length : n);
		return b;
	}

	private static float[] resize(float[] a, int n)
	{
		float[] b = new float[n];
		System.Array.Copy(a, b, a.Length < n ? a.Length : n);
		return b;
	}

	private static int[] resize(int[] a, int n)
	{
		int[] b = new int[n];
		System.Array.Copy(a, b, a.Length < n ? a.Length : n);
		return b;
	}
}
