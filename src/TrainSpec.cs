
//──────────────────────────────────────

// 列車の種類の表。exe の横の res/trainspec.tsv から読む
// 1行1種類, タブ区切り: 名前, 価格(1両), 色(0xRRGGBB), 最高速度(km/h), 加速度, 減速度, 1両の長さ, 定員(1両)
// 加速度・減速度は Train.m_SP の単位 [um/カウント] で1カウントあたり（60 カウントで1秒。1km/h/s は約 77）。
// '#' で始まる行と空行は読まない
class TrainSpec : JObject
{
	public static TrainSpec[] s_o = null;

	public string m_sName;
	public int m_price;
	public int m_color;			// 購入画面で変えられる
	public int m_speed;			// km/h
	public int m_accel;
	public int m_brake;
	public int m_length;
	public int m_capacity;

	public static int getColor(int typ)
	{
		return s_o[typ].m_color;
	}

	public static int getPrice(int typ)
	{
		return s_o[typ].m_price;
	}

	// 種類 typ を色 c で塗ったテクスチャを作る（res/train.bmp の大きさで一色。絵は無い）
	public static TUTexture getTexture(int typ, int c)
	{
		TUTexture t = new TUTexture("resource:///train.bmp");
		for (int i = 0; i < t.m_ia.Length; i++)
			t.m_ia[i] = (int)(0xff000000 | (uint)c);
		return t;
	}

	// 種類 typ の車両をこれから描くテクスチャとして tex を GL に結び付ける。b 1 なら光源計算をする（法線のある描き方）
	public static void setTexture(int typ, TUTexture tex, byte b)
	{
		tex.bind();
		TUOGL.setLighting(b);
	}

	// 表を読む
	public static void load()
	{
		string[] lines = System.IO.File.ReadAllLines(TUJLib.getResPath("trainspec.tsv"));
		TrainSpec[] a = new TrainSpec[lines.Length];
		int n = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			string l = lines[i].Trim();
			if (l.Length == 0 || l[0] == '#')
				continue;
			string[] f = l.Split('\t');
			TrainSpec o = new TrainSpec();
			o.m_sName = f[0];
			o.m_price = int.Parse(f[1]);
			o.m_color = (f[2].StartsWith("0x")) ? System.Convert.ToInt32(f[2].Substring(2), 16) : int.Parse(f[2]);
			o.m_speed = int.Parse(f[3]);
			o.m_accel = int.Parse(f[4]);
			o.m_brake = int.Parse(f[5]);
			o.m_length = int.Parse(f[6]);
			o.m_capacity = int.Parse(f[7]);
			a[n] = o;
			n++;
		}
		s_o = new TrainSpec[n];
		System.Array.Copy(a, s_o, n);
	}
}
