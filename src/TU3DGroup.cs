
// 3Dモデルを位置と向きを付けて並べた集まり（Put3D のブロック1つ分）
// 要素の位置は原点 (m_iX, m_iY, m_iZ) からの相対。描くときにディスプレイリスト m_uiDL を作る。
internal class TU3DGroup : JObject
{
	/// <summary>
	/// OpenGL's glNewList mode that records commands into the list.
	/// </summary>
	private const uint GL_COMPILE = 0x1300;

	public int m_iX, m_iY, m_iZ;			// 原点
	public TUTexture m_tex;					// テクスチャ
	/// <summary>
	/// Stays nonzero until deleteDList. Elements added after the list is built do not show until
	/// then.
	/// </summary>
	public uint m_uiDL;						// ディスプレイリスト（0:無し）

	/// <summary>
	/// Number of used entries. The arrays may have more capacity than this.
	/// </summary>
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
		// All six arrays grow together to stay parallel. Capacity goes 0→4→12→28, as m_iNum*2+4.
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
		// Positions are rebased onto this origin. For example, with g at x 100, this at x 60 and
		// an element at 5, the element is stored at 45.
		int dz = g.m_iZ - m_iZ;
		int dy = g.m_iY - m_iY;
		int dx = g.m_iX - m_iX;
		for (int i = 0; i < g.m_iNum; i++)
			addElement(g.m_t3a[i], g.m_ba[i], g.m_faZ[i] + dz, g.m_iaY[i] + dy, g.m_iaX[i] + dx, g.m_iaAngle[i]);
	}

	/// <summary>ディスプレイリストがあれば消す。次の render で作り直される。</summary>
	public void deleteDList()
	{
		// Setting 0 is what makes the next render compile a new list.
		if (m_uiDL != 0)
		{
			TUOGL._glDeleteLists((int)m_uiDL);
			m_uiDL = 0;
		}
	}

	/// <summary>
	/// 原点に置いて描く。描いたら 1。初めてのとき（deleteDList の後も）要素をディスプレイリストに
	/// まとめ、あとはそのリストを呼ぶ。
	/// </summary>
	public byte render(Graphics3D g3)
	{
		if (m_uiDL == 0)
		{
			if (m_tex != null)
				m_tex.bind();
			m_uiDL = Module1.glGenLists(1);
			Module1.glNewList(m_uiDL, GL_COMPILE);
			// One Transform is reused for every element. Only the translation and m_fRotate[0]
			// change per element.
			Transform tr = new Transform();
			tr.m_fRotate = new float[] { 0, 0, 0, 1 };
			for (int i = 0; i < m_iNum; i++)
			{
				tr.m_fTranslateX = m_iaX[i];
				tr.m_fTranslateY = m_iaY[i];
				tr.m_fTranslateZ = m_faZ[i];
				tr.m_fRotate[0] = m_iaAngle[i];
				// 法線を持つ行（light の値が 0 以外）は m_ba が 1 なら光を当て、持たない行は当てない
				renderElement(g3, m_t3a[i], 0, -3, m_ba[i], tr);
				// Four passes for each element: triangles (ty 0) and then lines (ty 2), each first
				// for rows with a nonzero normal number (-3) and then for rows with 0.
				renderElement(g3, m_t3a[i], 0, 0, 0, tr);
				renderElement(g3, m_t3a[i], 2, -3, 0, tr);
				renderElement(g3, m_t3a[i], 2, 0, 0, tr);
			}
			Module1.glEndList();
		}
		// Push and pop keep the origin translation from affecting later drawing.
		Module1.glPushMatrix();
		Module1.glTranslatef(m_iX, m_iY, m_iZ);
		Module1.glCallList(m_uiDL);
		Module1.glPopMatrix();
		return 1;
	}

	/// <summary>
	/// t3 の行のうち法線番号 no（-3 は 0 以外すべて）のものを、ty 0 なら帯を分けた三角形、2 なら線として
	/// 描く。nor が 1 なら面ごとの法線を付ける。色・テクスチャ座標は t3 が持っていれば付ける。
	/// </summary>
	private void renderElement(Graphics3D g3, TU3D t3, int ty, int no, byte nor, Transform tr)
	{
		// Null means t3 has no rows of this kind, so nothing is drawn.
		int[] va = t3.getVertexArrayi(ty, no);
		if (va == null)
			return;
		// 3 vertices per triangle, 2 per line. For example, 18 ints as triangles give 18/(3*3) = 2
		// primitives.
		int vn = (ty == 0) ? 3 : 2;
		PrimitiveEx p = new PrimitiveEx(vn, (nor != 0 ? 512 : 0) | (t3.m_cl != null ? 2048 : 0)
				| (t3.m_tc != null ? 12288 : 0), va.Length / (vn * 3));
		System.Array.Copy(va, p.m_vertex, va.Length);
		if (t3.m_cl != null)
			System.Array.Copy(t3.getColorArray(ty, no), p.m_color, p.m_color.Length);
		if (t3.m_tc != null)
		{
			System.Array.Copy(t3.getTexCoordArray(ty, no), p.m_texcoord, p.m_texcoord.Length);
			p.m_texture = m_tex;
		}
		// Runs after the vertex copy, because the normals are computed from p's own vertex array.
		if (nor != 0)
			TU3D.createNormalArrayFace(p);
		g3.renderObject3D(p, tr);
	}

	/// <summary>
	/// These helpers copy min(old length, n) entries and leave the rest zero.
	/// </summary>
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
