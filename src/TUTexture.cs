using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

// テクスチャ画像
// "resource:///NAME" は実行ファイルの横の res/NAME を読む。
// 画素は m_ia に上の行から 0xAARRGGBB で持つ。bind が初めて呼ばれたとき GL のテクスチャにする。
internal class TUTexture : JObject
{
	private const uint GL_TEXTURE_2D = 0x0DE1;
	private const int GL_RGBA = 0x1908;
	private const uint GL_BGRA = 0x80E1;
	private const uint GL_UNSIGNED_BYTE = 0x1401;

	public int m_iWidth;					// 幅
	public int m_iHeight;					// 高さ
	public int[] m_ia;						// 画素 0xAARRGGBB、上の行から
	public uint m_uiTex;					// GL のテクスチャ名（0:まだ送っていない）

	/// <summary>
	/// 読めなければ j2me.IOException を投げる。
	/// </summary>
	public TUTexture(string name)
	{
		Bitmap bmp = null;
		try
		{
			bmp = new Bitmap(TUJLib.getResPath(name));
		}
		catch (ArgumentException)
		{
			throw new j2me.IOException();
		}
		catch (IOException)
		{
			throw new j2me.IOException();
		}
		try
		{
			m_iWidth = bmp.Width;
			m_iHeight = bmp.Height;
			m_ia = new int[m_iWidth * m_iHeight];
			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, m_iWidth, m_iHeight), ImageLockMode.ReadOnly,
					PixelFormat.Format32bppArgb);
			for (int y = 0; y < m_iHeight; y++)
				Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), m_ia, y * m_iWidth, m_iWidth);
			bmp.UnlockBits(bd);
		}
		finally
		{
			bmp.Dispose();
		}
	}

	/// <summary>
	/// GL のテクスチャとして結び付ける。初めてなら画素を送る（上の行が t=0 なので、
	/// テクスチャ座標は画像の上からの画素数を高さで割った値のままでよい）。
	/// ディスプレイリストを作る間に初めて呼ぶと送る処理までリストに入るので、その前に呼んでおく。
	/// </summary>
	public unsafe void bind()
	{
		if (m_uiTex != 0)
		{
			Module1.glBindTexture(GL_TEXTURE_2D, m_uiTex);
			return;
		}
		uint t;
		Module1.glGenTextures(1, &t);
		m_uiTex = t;
		Module1.glBindTexture(GL_TEXTURE_2D, t);
		// 0xAARRGGBB の int はメモリ上 B, G, R, A の順
		fixed (int* p = m_ia)
			Module1.glTexImage2D(GL_TEXTURE_2D, 0, GL_RGBA, m_iWidth, m_iHeight, 0, GL_BGRA, GL_UNSIGNED_BYTE, p);
	}
}
