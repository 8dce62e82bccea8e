// 配列・数値・セーブファイル・リソースの小道具
internal class TUJLib
{
	//────────────────────────── 数値

	public static int abs(int a)
	{
		// Negating int.MinValue overflows back to itself, so abs(int.MinValue) stays negative.
		return a < 0 ? -a : a;
	}

	// -1, 0, 1
	public static int getSign(int a)
	{
		return a > 0 ? 1 : (a < 0 ? -1 : 0);
	}

	public static int getSign(float a)
	{
		return a > 0f ? 1 : (a < 0f ? -1 : 0);
	}

	// 最大公約数 (0 以上)。getGCD(0, n) は |n|
	public static int getGCD(int a, int b)
	{
		a = abs(a);
		b = abs(b);
		// Euclid's algorithm on the absolute values. For example, getGCD(12, -18) goes (12,18) →
		// (18,12) → (12,6) → (6,0) and returns 6.
		while (b != 0)
		{
			int t = a % b;
			a = b;
			b = t;
		}
		return a;
	}

	// 2 点間の距離 (切り捨て)
	public static int getLength(int z1, int y1, int x1, int z2, int y2, int x2)
	{
		double dz = z2 - z1;
		double dy = y2 - y1;
		double dx = x2 - x1;
		// The differences are held as doubles so that squaring large coordinates cannot overflow
		// int. The cast truncates, so points (0,0,0) and (0,1,1) give sqrt 2 → 1.
		return (int)System.Math.Sqrt(dz * dz + dy * dy + dx * dx);
	}

	// 向き (vy, vx) の角度。度で 0 以上 360 未満、(0,1) が 0 度、(1,0) が 90 度
	public static float getAngle(int vy, int vx)
	{
		// Atan2 returns radians in (-π, π], and negative angles are shifted up by 360. For
		// example, (vy,vx) = (-1,0) gives -90, which becomes 270.
		double a = System.Math.Atan2(vy, vx) * 180.0 / System.Math.PI;
		if (a < 0)
			a += 360.0;
		float r = (float)a;
		// A double just below 360 can round to 360f when narrowed to float, so that case is folded
		// to 0 to keep the result below 360.
		return r >= 360f ? 0f : r;
	}

	// getAngle を整数の度に丸めたもの (0～359)
	public static int getAngleYX360(int vy, int vx)
	{
		// Rounding can reach 360 (for example 359.6), and % 360 folds that to 0.
		return ((int)System.Math.Round(getAngle(vy, vx))) % 360;
	}

	/// <summary>
	/// 中心 (cy,cx) から向き (vy,vx) に長さ len、幅 d の長方形。
	/// 4 隅を (y,x) の組で返す: 前左, 前右, 後右, 後左。向きが (0,0) なら (0,1) とみなす。
	/// </summary>
	public static int[] getPolygon_CenterVectorLenD(int cy, int cx, int vy, int vx, int len, int d)
	{
		// The length is computed in double so that vy*vy cannot overflow int. A zero vector keeps
		// the default unit direction (0,1).
		double l = System.Math.Sqrt((double)vy * vy + (double)vx * vx);
		double uy = 0, ux = 1;
		if (l > 0)
		{
			uy = vy / l;
			ux = vx / l;
		}
		// h is half the length along the unit direction, and w is the unit direction turned to
		// (ux, -uy) scaled by half the width. With centre (0,0), v=(0,1), len 4 and d 2, the
		// corners come out as (1,2), (-1,2), (-1,-2), (1,-2).
		double hy = uy * len / 2.0, hx = ux * len / 2.0;		// 前後
		double wy = ux * d / 2.0, wx = -uy * d / 2.0;			// 左右
		int[] r = new int[8];
		r[0] = (int)System.Math.Round(cy + hy + wy); r[1] = (int)System.Math.Round(cx + hx + wx);
		r[2] = (int)System.Math.Round(cy + hy - wy); r[3] = (int)System.Math.Round(cx + hx - wx);
		r[4] = (int)System.Math.Round(cy - hy - wy); r[5] = (int)System.Math.Round(cx - hx - wx);
		r[6] = (int)System.Math.Round(cy - hy + wy); r[7] = (int)System.Math.Round(cx - hx + wx);
		return r;
	}

	// (y,x) を 1 つの long に。上位 32 ビット y、下位 32 ビット x
	public static long toLong(int y, int x)
	{
		// x is cast to uint so that a negative x does not sign-extend over the y bits. For
		// example, toLong(1,-1) is 0x00000001FFFFFFFF.
		return ((long)y << 32) | (uint)x;
	}

	// toLong の逆。idx 0 で y、1 で x
	public static int toInt(long l, int idx)
	{
		// Any idx other than 0 returns the low 32 bits, which is x.
		return idx == 0 ? (int)(l >> 32) : (int)l;
	}

	//────────────────────────── 配列

	// 末尾に v を足した新しい配列 (a は null でもよい)
	public static int[] arrayadd(int[] a, int v)
	{
		// Every call allocates and copies the whole array, so building an array by repeated adds
		// costs quadratic time.
		int n = a == null ? 0 : a.Length;
		int[] r = new int[n + 1];
		if (n > 0)
			System.Array.Copy(a, r, n);
		r[n] = v;
		return r;
	}

	// 末尾に v1, v2 を足した新しい配列
	public static int[] arrayadd(int[] a, int v1, int v2)
	{
		int n = a == null ? 0 : a.Length;
		int[] r = new int[n + 2];
		if (n > 0)
			System.Array.Copy(a, r, n);
		r[n] = v1;
		r[n + 1] = v2;
		return r;
	}

	// a の後に b を続けた新しい配列。どちらも null なら null
	public static int[] arrayadd(int[] a, int[] b)
	{
		if (b == null)
			return a == null ? null : (int[])a.Clone();
		// When only a is null, the result is a fresh copy of b.
		return arrayadd(a, b, 0, b.Length);
	}

	// a の後に b[off..off+len) を続けた新しい配列
	public static int[] arrayadd(int[] a, int[] b, int off, int len)
	{
		int n = a == null ? 0 : a.Length;
		int[] r = new int[n + len];
		if (n > 0)
			System.Array.Copy(a, r, n);
		// b must be non-null and off+len must lie inside b, otherwise Array.Copy throws.
		System.Array.Copy(b, off, r, n, len);
		return r;
	}

	public static float[] arrayadd(float[] a, float[] b)
	{
		if (b == null)
			return a == null ? null : (float[])a.Clone();
		return arrayadd(a, b, 0, b.Length);
	}

	public static float[] arrayadd(float[] a, float[] b, int off, int len)
	{
		int n = a == null ? 0 : a.Length;
		float[] r = new float[n + len];
		if (n > 0)
			System.Array.Copy(a, r, n);
		System.Array.Copy(b, off, r, n, len);
		return r;
	}

	// a の後に b を整数へ切り捨てて続けた新しい配列
	public static int[] arrayadd(int[] a, float[] b)
	{
		if (b == null)
			return a == null ? null : (int[])a.Clone();
		return arrayadd(a, b, 0, b.Length);
	}

	public static int[] arrayadd(int[] a, float[] b, int off, int len)
	{
		int n = a == null ? 0 : a.Length;
		int[] r = new int[n + len];
		if (n > 0)
			System.Array.Copy(a, r, n);
		for (int i = 0; i < len; i++)
			r[n + i] = (int)b[off + i];
		return r;
	}

	// 長さ n に詰め直した新しい配列 (伸ばした所は 0)
	public static int[] arrayresize(int[] a, int n)
	{
		// An n smaller than the current length cuts off the tail. A negative n throws when the
		// array is created.
		int[] r = new int[n];
		if (a != null)
			System.Array.Copy(a, r, System.Math.Min(n, a.Length));
		return r;
	}

	public static sbyte[] arrayresize(sbyte[] a, int n)
	{
		sbyte[] r = new sbyte[n];
		if (a != null)
			System.Array.Copy(a, r, System.Math.Min(n, a.Length));
		return r;
	}

	public static short[] arrayresize(short[] a, int n)
	{
		short[] r = new short[n];
		if (a != null)
			System.Array.Copy(a, r, System.Math.Min(n, a.Length));
		return r;
	}

	public static long[] arrayresize(long[] a, int n)
	{
		long[] r = new long[n];
		if (a != null)
			System.Array.Copy(a, r, System.Math.Min(n, a.Length));
		return r;
	}

	// 行を並べた配列 a の後に b の行を続ける (行そのものは共有)。どちらも null なら null
	public static float[][] jagadd(float[][] a, float[][] b)
	{
		if (a == null && b == null)
			return null;
		int na = a == null ? 0 : a.Length;
		int nb = b == null ? 0 : b.Length;
		float[][] r = new float[na + nb][];
		// Only the row references are copied, so changing a row in the result also changes it in a
		// or b.
		for (int i = 0; i < na; i++)
			r[i] = a[i];
		for (int i = 0; i < nb; i++)
			r[na + i] = b[i];
		return r;
	}

	public static int[][] jagadd(int[][] a, int[][] b)
	{
		if (a == null && b == null)
			return null;
		int na = a == null ? 0 : a.Length;
		int nb = b == null ? 0 : b.Length;
		int[][] r = new int[na + nb][];
		for (int i = 0; i < na; i++)
			r[i] = a[i];
		for (int i = 0; i < nb; i++)
			r[na + i] = b[i];
		return r;
	}

	public static void fillArray(int[] a, int v)
	{
		for (int i = 0; i < a.Length; i++)
			a[i] = v;
	}

	// (y,x) の組が並んだ a から (y,x) を探し、その y の添字を返す。無ければ -1
	public static int searchIndex2(int[] a, int y, int x)
	{
		if (a == null)
			return -1;
		// Steps by 2 and ignores an odd trailing value, so the returned index is always even. For
		// example, searching (3,4) in {1,2,3,4} returns 2.
		for (int i = 0; i + 1 < a.Length; i += 2)
		{
			if (a[i] == y && a[i + 1] == x)
				return i;
		}
		return -1;
	}

	// n 個ずつの組が並んだ a で、列 c が v の最初の組の番号 (添字 / n)。無ければ -1
	public static int searchIndexColumn(int[] a, int n, int c, int v)
	{
		if (a == null)
			return -1;
		// A trailing partial group is ignored. c must be less than n.
		for (int j = 0; j * n + n <= a.Length; j++)
		{
			if (a[j * n + c] == v)
				return j;
		}
		return -1;
	}

	/// <summary>
	/// n 個ずつの組が並んだ a を、列 c の値で並べ替えた新しい配列。d が 0 なら小さい順、
	/// それ以外は大きい順。同じ値の組は元の順のまま。
	/// </summary>
	public static int[] sortAry(int[] a, int n, int c, int d)
	{
		if (a == null)
			return null;
		int[] r = (int[])a.Clone();
		// n must not be 0, because it divides the length.
		int m = r.Length / n;
		int[] t = new int[n];
		// Insertion sort over whole groups, with t holding the group being placed. The strict
		// comparison never moves a group past an equal key. For example, n=2, c=1, d=0 turns {5,3,
		// 7,1} into {7,1, 5,3}.
		for (int i = 1; i < m; i++)
		{
			System.Array.Copy(r, i * n, t, 0, n);
			int j = i - 1;
			while (j >= 0 && (d == 0 ? r[j * n + c] > t[c] : r[j * n + c] < t[c]))
			{
				System.Array.Copy(r, j * n, r, (j + 1) * n, n);
				j--;
			}
			System.Array.Copy(t, 0, r, (j + 1) * n, n);
		}
		return r;
	}

	// n 個ずつの組が並んだ a から、前にある組と全く同じ組を除いた新しい配列
	public static int[] eraseRepeatN(int[] a, int n)
	{
		if (a == null)
			return null;
		int[] r = new int[a.Length];
		int p = 0;
		for (int i = 0; i + n <= a.Length; i += n)
		{
			bool same = false;
			// Each group is compared with every group already kept in r, so the cost grows with
			// the square of the group count. For example, {1,2, 3,4, 1,2} with n=2 becomes {1,2,
			// 3,4}.
			for (int j = 0; j < p && !same; j += n)
			{
				same = true;
				for (int k = 0; k < n; k++)
				{
					if (r[j + k] != a[i + k])
					{
						same = false;
						break;
					}
				}
			}
			if (!same)
			{
				System.Array.Copy(a, i, r, p, n);
				p += n;
			}
		}
		return arrayresize(r, p);
	}

	// s を buf[l..] へ写し (s の 0 の文字か buf の終わりまで)、次の位置を返す
	public static int strcat(char[] buf, int l, char[] s)
	{
		if (s == null)
			return l;
		// Copying stops at a 0 char, at the end of s, or when buf is full. The returned index lets
		// calls be chained to keep appending.
		for (int i = 0; i < s.Length && s[i] != 0 && l < buf.Length; i++)
			buf[l++] = s[i];
		return l;
	}

	//────────────────────────── 連長圧縮
	// 見出し h の後に値が続く。h >= 0 なら h+1 個の値がそのまま続き、
	// h < 0 なら次の値 1 つを 1-h 回 (2 回以上) 繰り返す。

	public static sbyte[] compressSB(sbyte[] a)
	{
		// A max of 128 keeps the run header 1-run at -127 or above and the literal header lit-1 at
		// 127 or below, so both fit an sbyte. 32768 does the same for short.
		return (sbyte[])compress(a, 128);
	}

	public static short[] compressSW(short[] a)
	{
		return (short[])compress(a, 32768);
	}

	public static sbyte[] decompressSB(sbyte[] a)
	{
		return (sbyte[])decompress(a);
	}

	public static short[] decompressSW(short[] a)
	{
		return (short[])decompress(a);
	}

	// a (sbyte[] か short[]) を圧縮して同じ型で返す。1 つの見出しに続く値は max 個まで
	static System.Array compress(System.Array a, int max)
	{
		int[] v = toInts(a);
		// Each header is followed by at least one value, so 2n+2 slots are always enough for the
		// output.
		int[] r = new int[v.Length * 2 + 2];
		int p = 0;
		int i = 0;
		while (i < v.Length)
		{
			int run = 1;
			// Counts how many values equal v[i], starting at i, up to max.
			while (i + run < v.Length && run < max && v[i + run] == v[i])
				run++;
			if (run >= 2)
			{
				// A run of three 4s is written as header -2 followed by value 4.
				r[p++] = 1 - run;
				r[p++] = v[i];
				i += run;
				continue;
			}
			// 同じ値が 2 つ続く所の手前までをそのまま
			int lit = 1;
			// The literal stretch grows until the next two values are equal, so that pair becomes
			// a run. For example, {1,2,3,3} encodes as {1,1,2, -1,3}.
			while (i + lit < v.Length && lit < max
					&& !(i + lit + 1 < v.Length && v[i + lit] == v[i + lit + 1]))
				lit++;
			r[p++] = lit - 1;
			for (int k = 0; k < lit; k++)
				r[p++] = v[i + k];
			i += lit;
		}
		return toArray(a, r, p);
	}

	static System.Array decompress(System.Array a)
	{
		int[] v = toInts(a);
		int n = 0;
		int i = 0;
		// The first pass only reads the headers to size the output.
		while (i < v.Length)
		{
			int h = v[i];
			n += (h >= 0) ? h + 1 : 1 - h;
			i += (h >= 0) ? h + 2 : 2;
		}
		int[] r = new int[n];
		int p = 0;
		i = 0;
		while (i < v.Length)
		{
			int h = v[i++];
			if (h >= 0)
			{
				// If the input ends in the middle of a literal, the copy stops there and the
				// remaining output slots stay 0.
				for (int k = 0; k <= h && i < v.Length; k++)
					r[p++] = v[i++];
			}
			else
			{
				// A run header with no value after it repeats 0.
				int c = i < v.Length ? v[i] : 0;
				i++;
				for (int k = 0; k < 1 - h; k++)
					r[p++] = c;
			}
		}
		return toArray(a, r, n);
	}

	static int[] toInts(System.Array a)
	{
		int[] v = new int[a.Length];
		for (int i = 0; i < v.Length; i++)
			v[i] = System.Convert.ToInt32(a.GetValue(i));
		return v;
	}

	// r の先頭 n 個を a と同じ型の配列に
	static System.Array toArray(System.Array a, int[] r, int n)
	{
		System.Type t = a.GetType().GetElementType();
		System.Array o = System.Array.CreateInstance(t, n);
		for (int i = 0; i < n; i++)
			o.SetValue(System.Convert.ChangeType(r[i], t), i);
		return o;
	}

	//────────────────────────── セーブファイル
	// 一項目: 名前の長さ(1 バイト), 名前, 型(1 バイト), 配列ごとにバイト数(int) と中身。
	// TUFile_read* は名前 fn の項目まで読み進み(他の項目は読み飛ばす)、その配列を
	// 保存されたまま(圧縮されていれば圧縮のまま)返す。見つからずに終われば IOException。

	// 名前 fn の項目まで進み、配列のバイト数を返す
	static int TUFile_seek(j2me.DataInputStream di, string fn)
	{
		for (;;)
		{
			// The name length is read as an unsigned byte, so it ranges from 0 to 255.
			int l = di.readByte() & 0xff;
			sbyte[] nm = new sbyte[l];
			di.readFully(nm);
			di.readByte();								// 型
			int size = di.readInt();
			int n = 0;
			// The stored name ends at its first 0 byte or after l bytes.
			while (n < l && nm[n] != 0)
				n++;
			bool same = n == fn.Length;
			for (int i = 0; same && i < n; i++)
				same = (char)(nm[i] & 0xff) == fn[i];
			if (same)
				return size;
			// When fewer bytes than size can be skipped, the stream is treated as ended.
			if (di.skipBytes(size) != size)
				throw new j2me.IOException("EOF");
		}
	}

	public static sbyte[] TUFile_readSBYTE(j2me.DataInputStream di, string fn)
	{
		sbyte[] r = new sbyte[TUFile_seek(di, fn)];
		di.readFully(r);
		return r;
	}

	public static short[] TUFile_readSWORD(j2me.DataInputStream di, string fn)
	{
		// Bytes are turned into element counts (÷2, ÷4, ÷8 in the three readers), and any leftover
		// bytes are not read.
		short[] r = new short[TUFile_seek(di, fn) / 2];
		for (int i = 0; i < r.Length; i++)
			r[i] = di.readShort();
		return r;
	}

	public static int[] TUFile_readSDWORD(j2me.DataInputStream di, string fn)
	{
		int[] r = new int[TUFile_seek(di, fn) / 4];
		for (int i = 0; i < r.Length; i++)
			r[i] = di.readInt();
		return r;
	}

	public static long[] TUFile_readSQWORD(j2me.DataInputStream di, string fn)
	{
		long[] r = new long[TUFile_seek(di, fn) / 8];
		for (int i = 0; i < r.Length; i++)
			r[i] = di.readLong();
		return r;
	}

	//────────────────────────── リソース
	// "resource:///NAME" も "NAME" も exe の横の res/NAME を読む。タブ(か空白)区切りの文字、
	// 空行は飛ばす。無ければ・読めなければ j2me.IOException

	/// <summary>
	/// The file of resource "resource:///NAME" (or "NAME"): res/NAME beside the program.
	/// </summary>
	public static string getResPath(string name)
	{
		string n = name;
		// The prefix is optional. A rooted path is returned unchanged.
		if (n.StartsWith("resource:///"))
			n = n.Substring("resource:///".Length);
		if (System.IO.Path.IsPathRooted(n))
			return n;
		// A relative name resolves under res in the directory of the assembly that holds TUJLib.
		return System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(TUJLib).Assembly.Location), "res"), n);
	}

	static string[][] readResourceTable(string name)
	{
		string path = getResPath(name);
		string[] lines;
		try
		{
			lines = System.IO.File.ReadAllLines(path, System.Text.Encoding.UTF8);
		}
		catch (System.IO.IOException e)
		{
			throw new j2me.IOException(e.Message);
		}
		catch (System.UnauthorizedAccessException e)
		{
			throw new j2me.IOException(e.Message);
		}
		string[][] t = new string[lines.Length][];
		int p = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			// Tab, space and CR all separate fields, and runs of separators count as one. Lines
			// with no fields are dropped.
			string[] f = lines[i].Split(new char[] { '\t', ' ', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (f.Length > 0)
				t[p++] = f;
		}
		string[][] r = new string[p][];
		// Trims the table to the p non-empty rows.
		System.Array.Copy(t, r, p);
		return r;
	}

	static int parseInt(string s, string name)
	{
		try
		{
			if (s.StartsWith("0x") || s.StartsWith("0X"))
				return (int)System.Convert.ToUInt32(s.Substring(2), 16);
			// The invariant culture makes parsing independent of the machine's locale settings.
			return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.FormatException)
		{
			// Both format and overflow errors become j2me.IOException carrying the resource name
			// and the bad text.
			throw new j2me.IOException(name + ": " + s);
		}
		catch (System.OverflowException)
		{
			throw new j2me.IOException(name + ": " + s);
		}
	}

	static float parseFloat(string s, string name)
	{
		try
		{
			return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (System.FormatException)
		{
			throw new j2me.IOException(name + ": " + s);
		}
		catch (System.OverflowException)
		{
			throw new j2me.IOException(name + ": " + s);
		}
	}

	// 1 行を 1 つの float[] に
	public static float[][] readResourceFloatJag(string name)
	{
		string[][] t = readResourceTable(name);
		float[][] r = new float[t.Length][];
		for (int i = 0; i < t.Length; i++)
		{
			r[i] = new float[t[i].Length];
			for (int j = 0; j < t[i].Length; j++)
				r[i][j] = parseFloat(t[i][j], name);
		}
		return r;
	}

	// 1 行を 1 つの int[] に
	public static int[][] readResourceIntJag(string name)
	{
		string[][] t = readResourceTable(name);
		int[][] r = new int[t.Length][];
		for (int i = 0; i < t.Length; i++)
		{
			r[i] = new int[t[i].Length];
			for (int j = 0; j < t[i].Length; j++)
				r[i][j] = parseInt(t[i][j], name);
		}
		return r;
	}

	// すべての値を並べた int[]
	public static int[] readResourceIntAry(string name)
	{
		string[][] t = readResourceTable(name);
		// Two passes: the first counts all fields to size the array, and the second parses them in
		// row order.
		int n = 0;
		for (int i = 0; i < t.Length; i++)
			n += t[i].Length;
		int[] r = new int[n];
		int p = 0;
		for (int i = 0; i < t.Length; i++)
			for (int j = 0; j < t[i].Length; j++)
				r[p++] = parseInt(t[i][j], name);
		return r;
	}
}
