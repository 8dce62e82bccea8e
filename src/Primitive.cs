
// 図形の頂点・色・法線・テクスチャ座標の配列（DoJa の Primitive に当たる）
// type 1:点 2:線 3:三角形 4:四角形 5:ポイントスプライト、size は図形の数。
// param の組み合わせで配列が作られる:
//   法線 512:面ごと 768:頂点ごと、色 1024:全体で1色 2048:面ごと、テクスチャ座標 12288:頂点ごと
// 頂点・法線は整数で、法線は 4096 を 1 とする固定小数点。
internal class Primitive : DrawableObject3D
{
	public int m_iPrimitiveType;			// 種類 1～5
	public int m_iParam;					// 配列の指定
	public int m_iSize;						// 図形の数

	public int[] m_vertex;					// 頂点 xyz
	public int[] m_normal;					// 法線 xyz (4096 = 1.0)
	public int[] m_color;					// 色 0xRRGGBB
	public int[] m_texcoord;				// テクスチャ座標 uv（画素）
	public TUTexture m_texture;				// テクスチャ（無ければ null）

	public int m_iBlendMode;				// ブレンド 0:なし 32:半透明
	public float m_fTransparency;			// 透明度

	public Primitive(int type, int param, int size)
	{
		m_iType = 6;
		m_iPrimitiveType = type;
		m_iParam = param;
		m_iSize = size;

		int vn = size * getVertexNum();
		m_vertex = new int[vn * 3];

		int nor = param & 0x0300;
		if (nor == 512)
			m_normal = new int[size * 3];
		else if (nor == 768)
			m_normal = new int[vn * 3];

		int clr = param & 0x0C00;
		if (clr == 1024)
			m_color = new int[1];
		else if (clr == 2048)
			m_color = new int[size];

		if ((param & 0x3000) == 12288)
			m_texcoord = new int[vn * 2];
	}

	/// <summary>
	/// 図形1つの頂点数。点とポイントスプライトは1、線は2、三角形は3、四角形は4。
	/// </summary>
	public int getVertexNum()
	{
		if ((m_iPrimitiveType >= 2) && (m_iPrimitiveType <= 4))
			return m_iPrimitiveType;
		return 1;
	}

	public int getPrimitiveType()
	{
		return m_iPrimitiveType;
	}

	public int size()
	{
		return m_iSize;
	}

	public int[] getVertexArray()
	{
		return m_vertex;
	}

	public int[] getNormalArray()
	{
		return m_normal;
	}

	public int[] getColorArray()
	{
		return m_color;
	}

	public void setBlendMode(int mode)
	{
		m_iBlendMode = mode;
	}

	public void setTransparency(float tr)
	{
		m_fTransparency = tr;
	}

	/// <summary>
	/// テクスチャ座標（画素）をテクスチャの幅・高さで割った 0～1 の値にする。
	/// テクスチャ座標かテクスチャが無ければ null。
	/// </summary>
	public float[] getTexCoordArray_f()
	{
		if ((m_texcoord == null) || (m_texture == null))
			return null;
		float[] f = new float[m_texcoord.Length];
		for (int i = m_texcoord.Length - 2; i >= 0; i -= 2)
		{
			f[i] = m_texcoord[i] / (float)m_texture.m_iWidth;
			f[i + 1] = m_texcoord[i + 1] / (float)m_texture.m_iHeight;
		}
		return f;
	}

	/// <summary>m_texture を GL のテクスチャとして結び付ける。</summary>
	public void _BindTexture()
	{
		m_texture.bind();
	}

	/// <summary>
	/// a[i], a[i+1], a[i+2] の向きを保ったまま長さを 4096 にする。長さ 0 ならそのまま。
	/// </summary>
	public static void normalize(int[] a, int i)
	{
		double x = a[i], y = a[i + 1], z = a[i + 2];
		double len = System.Math.Sqrt(x * x + y * y + z * z);
		if (len == 0)
			return;
		a[i] = (int)(x * 4096 / len);
		a[i + 1] = (int)(y * 4096 / len);
		a[i + 2] = (int)(z * 4096 / len);
	}
}
