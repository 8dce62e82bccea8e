using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

// テクスチャ画像
// "resource:///NAME" は実行ファイルの横の res/NAME を読む。
// 画素は m_ia に上の行から 0xAARRGGBB で持つ。GL へ送るのは Primitive._BindTexture。
internal class TUTexture : JObject
{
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
}
