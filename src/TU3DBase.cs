/*
 * Holds a model as parts: each m_ve row is one part's x, y, z triples, with a matching m_tc row of
 * texture coordinate pairs, and m_no and m_cl give each part one normal value and one colour. The
 * get*Array methods walk all parts, keep those isIndex accepts for a draw type and normal value,
 * and append them to one flat array, splitting strips into separate triangles for type 0. Vertex,
 * coordinate and colour calls need the same type and normal value to select the same parts.
 */
using j2me;
internal class TU3DBase : JObject
{
	public float[][] m_ve;
	public int[][] m_tc;
	public int[] m_no;
	public int[] m_cl;

	public TUTexture m_tex;

	/// <summary>
	/// Shares the arrays rather than copying them, so setColor on either object changes both; m_tex
	/// is not carried over.
	/// </summary>
	public TU3DBase(TU3DBase t3b)
	{
		m_ve = t3b.m_ve;
		m_tc = t3b.m_tc;
		m_no = t3b.m_no;
		m_cl = t3b.m_cl;
	}

	public TU3DBase(string res, int y, int x)
	{
		create(TUJLib.readResourceFloatJag(res + "/vertex.tsv"), TUJLib.readResourceIntJag(res + "/texcoord.tsv"),
				TUJLib.readResourceIntAry(res + "/light.txt"), y, x);
	}

	/// <summary>
	/// Tries the textured form first; if any step fails, it reloads the vertices with color.tsv,
	/// gives every part the normal value no, and leaves m_tex null.
	/// </summary>
	public TU3DBase(string res, int no)
	{
		try
		{
			create(TUJLib.readResourceFloatJag(res + "/vertex.tsv"), TUJLib.readResourceIntJag(res + "/texcoord.tsv"),
					TUJLib.readResourceIntAry(res + "/light.txt"), 0, 0);
			try
			{
				m_tex = new TUTexture("resource:///" + res + "/texture.bmp");
			}
			catch (System.IO.IOException)
			{
				throw new IOException();
			}
		}
		catch (System.Exception)
		{
			// The texcoords and normals of the failed textured attempt are dropped first.
			m_tc = null;
			m_no = null;
			create(TUJLib.readResourceFloatJag(res + "/vertex.tsv"), TUJLib.readResourceIntAry(res + "/color.tsv"), no);
		}
	}

	public TU3DBase(float[][] ve, int[][] tc, int[] no, int y, int x)
	{
		create(ve, tc, no, y, x);
	}

	public TU3DBase(float[][] ve, int[][] tc, int[] no)
	{
		m_ve = ve;
		m_tc = tc;
		m_no = no;
	}

	public TU3DBase(float[][] ve, int[] cl, int no)
	{
		create(ve, cl, no);
	}

	public TU3DBase(float[][] ve, int[][] tc, int[] no, int[] cl)
	{
		m_ve = ve;
		m_tc = tc;
		m_no = no;
		m_cl = cl;
	}

	/// <summary>
	/// Shifts every texture coordinate pair in place, x to the first value and y to the second:
	/// (10, 20) with y 32, x 64 becomes (74, 52). The passed tc array itself changes.
	/// </summary>
	public void create(float[][] ve, int[][] tc, int[] no, int y, int x)
	{
		m_ve = ve;
		m_tc = tc;
		m_no = no;
		for (int i = m_tc.Length - 1; i >= 0; i--)
		{
			for (int j = m_tc[i].Length - 2; j >= 0; j -= 2)
			{
				m_tc[i][j] = (m_tc[i][j] + x);
				m_tc[i][j + 1] = (m_tc[i][j + 1] + y);
			}
		}
	}

	/// <summary>
	/// A nonzero no fills m_no with one copy per colour; zero leaves m_no as it was, so a fresh
	/// object's getNormal reads 0.
	/// </summary>
	public void create(float[][] ve, int[] cl, int no)
	{
		m_ve = ve;
		m_cl = cl;
		if (no != 0)
		{
			int max = cl.Length;
			m_no = new int[max];
			for (int i = max - 1; i >= 0; i--)
				m_no[i] = no;
		}
	}

	public int getNormal(int idx)
	{
		int no;
		if (m_no == null)
			no = 0;
		else
			no = m_no[idx];
		return no;
	}

	/// <summary>
	/// Matches on whether the part has any normal: no is 1 for parts with a nonzero value, 0 for
	/// parts without.
	/// </summary>
	public byte isNormal(int idx, byte no)
	{
		return (getNormal(idx) != 0 ? 1 : 0) == no ? (byte)1 : (byte)0;
	}

	/// <summary>
	/// -3 accepts any nonzero normal value; any other number must match exactly.
	/// </summary>
	public byte isNormal(int idx, int no)
	{
		return no == -3 ? (getNormal(idx) != 0 ? (byte)1 : (byte)0) : getNormal(idx) == no ? (byte)1 : (byte)0;
	}

	public byte isIndex(int idx, int ty, byte no)
	{
		if (isNormal(idx, no) == 0)
			return 0;
		// dim is the vertex count. Types 0 and 5 take every part but two-vertex ones; other types
		// need exactly ty vertices.
		var dim = m_ve[idx].Length / 3;
		return (ty == 0 || ty == 5) ? (dim != 2 ? (byte)1 : (byte)0) : dim == ty ? (byte)1 : (byte)0;
	}

	public byte isIndex(int idx, int ty, int no)
	{
		if (isNormal(idx, no) == 0)
			return 0;
		var dim = m_ve[idx].Length / 3;
		return (ty == 0 || ty == 5) ? (dim != 2 ? (byte)1 : (byte)0) : (dim == ty ? (byte)1 : (byte)0);
	}

	public int[] addTriangleTexCoord(int[] a, int idx, int clm)
	{
		int[] ret;
		if (clm % 2 == 0)
			ret = TUJLib.arrayadd(a, m_tc[idx], clm * 2, 6);
		else
		{
			a = TUJLib.arrayadd(a, m_tc[idx], clm * 2 + 2 + 2, 2);
			a = TUJLib.arrayadd(a, m_tc[idx], clm * 2 + 1 + 1, 2);
			ret = TUJLib.arrayadd(a, m_tc[idx], clm * 2, 2);
		}
		return ret;
	}

	public int[] addColorArray(int[] a, int idx, int ty, byte no)
	{
		int[] ret;
		if (isIndex(idx, ty, no) == 0)
			ret = a;
		else
			ret = addColorArray(a, idx, ty);
		return ret;
	}

	public int[] addColorArray(int[] a, int idx, int ty, int no)
	{
		int[] ret;
		if (isIndex(idx, ty, no) == 0)
			ret = a;
		else
			ret = addColorArray(a, idx, ty);
		return ret;
	}

	/// <summary>
	/// Type 0 repeats the part's colour once per triangle, three times for a five-vertex strip;
	/// other types add it once.
	/// </summary>
	public int[] addColorArray(int[] a, int idx, int ty)
	{
		if (ty == 0)
		{
			for (int i = 0; i < getTriangleNum(idx); i++)
				a = TUJLib.arrayadd(a, m_cl[idx]);
			return a;
		}
		else
			return TUJLib.arrayadd(a, m_cl[idx]);
	}

	public int[] addTexCoordArray(int[] a, int idx, int ty, int no)
	{
		int[] ret;
		if (isIndex(idx, ty, no) == 0)
			ret = a;
		else if (ty == 0)
		{
			for (int i = 0; i < getTriangleNum(idx); i++)
				a = addTriangleTexCoord(a, idx, i);
			ret = a;
		}
		else if (ty == 2 || ty == 3)
			ret = TUJLib.arrayadd(a, m_tc[idx]);
		else if (ty == 4)
		{
			// draw3D_TRIANGLYSTRIP，4は「1つ飛ばし」
			a = TUJLib.arrayadd(a, m_tc[idx], 0, 4);
			a = TUJLib.arrayadd(a, m_tc[idx], 6, 2);
			ret = TUJLib.arrayadd(a, m_tc[idx], 4, 2);
		}
		else
			ret = TUJLib.arrayadd(a, m_tc[idx]);
		return ret;
	}

	/// <summary>
	/// Five vertices give 3 triangles; fewer than three vertices give zero or less, so loops add
	/// nothing.
	/// </summary>
	public int getTriangleNum(int idx)
	{
		int max = m_ve[idx].Length / 3 - 2;
		return max;
	}

	/// <summary>
	/// Triangle clm uses vertices clm to clm+2; odd ones are taken in reverse so all keep one
	/// winding. A five-vertex strip yields (0,1,2), (3,2,1), (2,3,4).
	/// </summary>
	public float[] addTriangleVertexf(float[] a, int idx, int clm)
	{
		float[] ret;
		if (clm % 2 == 0)
			ret = TUJLib.arrayadd(a, m_ve[idx], clm * 3, 9);
		else
		{
			a = TUJLib.arrayadd(a, m_ve[idx], clm * 3 + 6, 3);
			a = TUJLib.arrayadd(a, m_ve[idx], clm * 3 + 3, 3);
			ret = TUJLib.arrayadd(a, m_ve[idx], clm * 3, 3);
		}
		return ret;
	}

	public int[] addTriangleVertexi(int[] a, int idx, int clm)
	{
		int[] ret;
		if (clm % 2 == 0)
			ret = TUJLib.arrayadd(a, m_ve[idx], clm * 3, 9);
		else
		{
			a = TUJLib.arrayadd(a, m_ve[idx], clm * 3 + 6, 3);
			a = TUJLib.arrayadd(a, m_ve[idx], clm * 3 + 3, 3);
			ret = TUJLib.arrayadd(a, m_ve[idx], clm * 3, 3);
		}
		return ret;
	}

	public float[] addVertexArrayf(float[] a, int idx, int ty, int no)
	{
		float[] ret;
		if (isIndex(idx, ty, no) == 0)
			ret = a;
		else if (ty == 0)
		{
			for (int i = 0; i < getTriangleNum(idx); i++)
				a = addTriangleVertexf(a, idx, i);
			ret = a;
		}
		else if (ty == 2 || ty == 3)
			ret = TUJLib.arrayadd(a, m_ve[idx]);
		else if (ty == 4)
		{
			// Reorders a quad's vertices to 0, 1, 3, 2: six floats from 0, three from 9, three
			// from 6.
			a = TUJLib.arrayadd(a, m_ve[idx], 0, 6);
			a = TUJLib.arrayadd(a, m_ve[idx], 9, 3);
			ret = TUJLib.arrayadd(a, m_ve[idx], 6, 3);
		}
		else
			ret = TUJLib.arrayadd(a, m_ve[idx]);
		return ret;
	}

	public int[] addVertexArrayi(int[] a, int idx, int ty, int no)
	{
		int[] ret;
		if (isIndex(idx, ty, no) == 0)
			ret = a;
		else if (ty == 0)
		{
			for (int i = 0; i < getTriangleNum(idx); i++)
				a = addTriangleVertexi(a, idx, i);
			ret = a;
		}
		else if (ty == 2 || ty == 3)
			ret = TUJLib.arrayadd(a, m_ve[idx]);
		else if (ty == 4)
		{
			a = TUJLib.arrayadd(a, m_ve[idx], 0, 6);
			a = TUJLib.arrayadd(a, m_ve[idx], 9, 3);
			ret = TUJLib.arrayadd(a, m_ve[idx], 6, 3);
		}
		else
			ret = TUJLib.arrayadd(a, m_ve[idx]);
		return ret;
	}

	public int[] getColorArray(int ty, byte no)
	{
		int[] a = null;
		int[] ret;
		if (m_cl == null)
			ret = null;
		else
		{
			for (int i = 0; i < m_cl.Length; i++)
				a = addColorArray(a, i, ty, no);
			ret = a;
		}
		return ret;
	}

	public int[] getColorArray(int ty, int no)
	{
		int[] a = null;
		int[] ret;
		if (m_cl == null)
			ret = null;
		else
		{
			for (int i = 0; i < m_cl.Length; i++)
				a = addColorArray(a, i, ty, no);
			ret = a;
		}
		return ret;
	}

	public int[] getTexCoordArray(int ty, int no)
	{
		int[] a = null;
		int[] ret;
		if (m_tc == null)
			ret = null;
		else
		{
			for (int i = 0; i < m_ve.Length; i++)
				a = addTexCoordArray(a, i, ty, no);
			ret = a;
		}
		return ret;
	}

	public float[] getVertexArrayf(int ty, int no)
	{
		float[] a = null;
		for (int i = 0; i < m_ve.Length; i++)
			a = addVertexArrayf(a, i, ty, no);
		return a;
	}

	public int[] getVertexArrayi(int ty, int no)
	{
		int[] a = null;
		for (int i = 0; i < m_ve.Length; i++)
			a = addVertexArrayi(a, i, ty, no);
		return a;
	}

	public byte isTexture()
	{
		return m_tc != null ? (byte)1 : (byte)0;
	}

	/// <summary>
	/// Appends t3's parts after this model's; only its vertices are offset, by way of addVertexf.
	/// </summary>
	public void addTU3DBase(TU3DBase t3, int z, int y, int x)
	{
		m_ve = TUJLib.jagadd(m_ve, addVertexf(t3.m_ve, z, y, x));
		m_tc = TUJLib.jagadd(m_tc, t3.m_tc);
		m_no = TUJLib.arrayadd(m_no, t3.m_no);
		m_cl = TUJLib.arrayadd(m_cl, t3.m_cl);
	}

	/// <summary>
	/// Builds new rows, leaving src untouched; x goes to the first value of each triple, so (1, 2,
	/// 3) with z 10, y 20, x 30 becomes (31, 22, 13). Null gives null.
	/// </summary>
	public float[][] addVertexf(float[][] src, int z, int y, int x)
	{
		int i;
		float[][] f = null;
		int j;
		float[][] f1;
		if (src == null)
			f1 = null;
		else
		{
			int i1 = src.Length;
			f = new float[i1][];
			for (i = i1 - 1; i >= 0; i--)
			{
				int j1 = src[i].Length;
				f[i] = new float[j1];
				for (j = j1 - 3; j >= 0; j -= 3)
				{
					f[i][j] = src[i][j] + x;
					f[i][j + 1] = src[i][j + 1] + y;
					f[i][j + 2] = src[i][j + 2] + z;
				}
			}

			f1 = f;
		}
		return f1;
	}

	/// <summary>
	/// Overwrites every part's colour in place, reaching any object sharing m_cl.
	/// </summary>
	public void setColor(int cl)
	{
		for (int i = m_cl.Length - 1; i >= 0; i--)
			m_cl[i] = cl;
	}
}
