
// OpenGL で描くための Primitive
// 整数の配列を glDrawArrays に渡せる float の頂点ごとの配列にする。
internal class PrimitiveEx : Primitive
{
	private const uint GL_POINTS = 0x0000;
	private const uint GL_LINES = 0x0001;
	private const uint GL_TRIANGLES = 0x0004;
	private const uint GL_QUADS = 0x0007;

	public PrimitiveEx(int type, int param, int size) : base(type, param, size)
	{
	}

	/// <summary>図形の種類に当たる GL の描画モード。</summary>
	public uint _getMode()
	{
		// Types 1 (points) and 5 (point sprites) both fall to the default and draw as GL_POINTS.
		switch (m_iPrimitiveType)
		{
			case 2: return GL_LINES;
			case 3: return GL_TRIANGLES;
			case 4: return GL_QUADS;
			default: return GL_POINTS;
		}
	}

	public float[] getVertexArrayf()
	{
		// Each integer coordinate becomes the same value as a float, so the layout stays xyz per
		// vertex.
		float[] f = new float[m_vertex.Length];
		for (int i = m_vertex.Length - 1; i >= 0; i--)
			f[i] = m_vertex[i];
		return f;
	}

	/// <summary>
	/// 頂点ごとの法線 (1.0 = 4096)。面ごとの法線はその面の頂点すべてに配る。
	/// </summary>
	public float[] getNormalArray_f()
	{
		if (m_normal == null)
			return null;
		int vn = getVertexNum();
		int n = m_iSize * vn;
		float[] f = new float[n * 3];
		// 頂点ごとの法線なら1頂点に1つ、面ごとなら vn 頂点に1つ
		int div = (m_normal.Length == n * 3) ? 1 : vn;
		for (int i = n - 1; i >= 0; i--)
		{
			// With per-face normals, div is vn, so every vertex of a face reads the face's one
			// xyz. For triangles, vertex 4 reads j = (4/3)*3 = 3, the second face's normal.
			int j = (i / div) * 3;
			f[i * 3] = m_normal[j] / 4096.0f;
			f[i * 3 + 1] = m_normal[j + 1] / 4096.0f;
			f[i * 3 + 2] = m_normal[j + 2] / 4096.0f;
		}
		return f;
	}

	/// <summary>
	/// 頂点ごとの色 rgb (0～1)。面ごとの色はその面の頂点すべてに、1色ならすべての頂点に配る。
	/// </summary>
	public float[] getColorArray_f()
	{
		if (m_color == null)
			return null;
		int vn = getVertexNum();
		int n = m_iSize * vn;
		float[] f = new float[n * 3];
		for (int i = n - 1; i >= 0; i--)
		{
			// A one-entry array colours every vertex; otherwise vertex i takes face i/vn, so quad
			// vertex 5 uses m_color[1]. The 0xRRGGBB channels are split into 0..1 floats.
			int c = (m_color.Length == 1) ? m_color[0] : m_color[i / vn];
			f[i * 3] = ((c >> 16) & 0xff) / 255.0f;
			f[i * 3 + 1] = ((c >> 8) & 0xff) / 255.0f;
			f[i * 3 + 2] = (c & 0xff) / 255.0f;
		}
		return f;
	}
}
