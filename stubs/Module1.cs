using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

// Stands in for the Win32/CRT/OpenGL imports that the C++/CLI program reached through its
// Module1 (windows.h, mmsystem.h, wingdi.h, gl.h, glu.h, stdlib.h, string.h):
//  - gl* and glu* are real bindings to Mesa's libGL.so.1 and libGLU.so.1 with the C signatures;
//  - the file calls (CreateFileA, GetFileSize, CloseHandle) run over a FileStream kept in a
//    handle table, timeGetTime/Sleep over Environment.TickCount/Thread.Sleep, GetKeyState over
//    the WinForms modifier keys, atoi/strchr as in the C library;
//  - SendMessage(WM_DESTROY) closes the game's window; the GDI pen, line and bitmap calls draw
//    with System.Drawing;
//  - the WGL calls (wglCreateContext, wglMakeCurrent, wglGetCurrentDC, SwapBuffers, g_hRC) run on
//    GLX in the X display of Mono's WinForms; the GL window's HDC is a DC whose Graphics
//    (Activity.s_gl) has the GL child control as m_ctl.
internal unsafe class Module1
{
	//========
	// OpenGL (libGL.so.1)
	//========
	[DllImport("libGL.so.1")] public static extern void glEnable(uint cap);
	[DllImport("libGL.so.1")] public static extern void glDisable(uint cap);
	[DllImport("libGL.so.1")] public static extern void glCullFace(uint mode);
	[DllImport("libGL.so.1")] public static extern void glClearColor(float red, float green, float blue, float alpha);
	[DllImport("libGL.so.1")] public static extern void glClearDepth(double depth);
	[DllImport("libGL.so.1")] public static extern void glClearStencil(int s);
	[DllImport("libGL.so.1")] public static extern void glClear(uint mask);
	[DllImport("libGL.so.1")] public static extern void glFlush();
	[DllImport("libGL.so.1")] public static extern void glLoadIdentity();
	[DllImport("libGL.so.1")] public static extern void glMatrixMode(uint mode);
	[DllImport("libGL.so.1")] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
	[DllImport("libGL.so.1")] public static extern void glPushMatrix();
	[DllImport("libGL.so.1")] public static extern void glPopMatrix();
	[DllImport("libGL.so.1")] public static extern void glTranslatef(float x, float y, float z);
	[DllImport("libGL.so.1")] public static extern void glRotatef(float angle, float x, float y, float z);
	[DllImport("libGL.so.1")] public static extern void glScalef(float x, float y, float z);
	[DllImport("libGL.so.1")] public static extern void glNormal3f(float nx, float ny, float nz);
	[DllImport("libGL.so.1")] public static extern void glColor3f(float red, float green, float blue);
	[DllImport("libGL.so.1")] public static extern void glAlphaFunc(uint func, float reference);
	[DllImport("libGL.so.1")] public static extern void glBlendFunc(uint sfactor, uint dfactor);
	[DllImport("libGL.so.1")] public static extern void glMaterialfv(uint face, uint pname, float[] param);
	[DllImport("libGL.so.1")] public static extern void glLightfv(uint light, uint pname, float[] param);
	[DllImport("libGL.so.1")] public static extern void glBindTexture(uint target, uint texture);
	[DllImport("libGL.so.1")] public static extern void glTexParameteri(uint target, uint pname, int param);
	[DllImport("libGL.so.1")] public static extern void glDeleteLists(uint list, int range);
	[DllImport("libGL.so.1")] public static extern uint glGenLists(int range);
	[DllImport("libGL.so.1")] public static extern void glNewList(uint list, uint mode);
	[DllImport("libGL.so.1")] public static extern void glEndList();
	[DllImport("libGL.so.1")] public static extern void glCallList(uint list);
	[DllImport("libGL.so.1")] public static extern void glColor4f(float red, float green, float blue, float alpha);
	[DllImport("libGL.so.1")] public static extern void glEnableClientState(uint array);
	[DllImport("libGL.so.1")] public static extern void glDisableClientState(uint array);
	[DllImport("libGL.so.1")] public static extern void glVertexPointer(int size, uint type, int stride, float* pointer);
	[DllImport("libGL.so.1")] public static extern void glNormalPointer(uint type, int stride, float* pointer);
	[DllImport("libGL.so.1")] public static extern void glTexCoordPointer(int size, uint type, int stride, float* pointer);
	[DllImport("libGL.so.1")] public static extern void glColorPointer(int size, uint type, int stride, float* pointer);
	[DllImport("libGL.so.1")] public static extern void glDrawArrays(uint mode, int first, int count);
	[DllImport("libGL.so.1")] public static extern void glGenTextures(int n, uint* textures);
	[DllImport("libGL.so.1")] public static extern void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, int* pixels);
	[DllImport("libGL.so.1")] public static extern void glPixelTransferi(uint pname, int param);
	[DllImport("libGL.so.1")] public static extern void glViewport(int x, int y, int width, int height);

	//========
	// GLU (libGLU.so.1)
	//========
	[DllImport("libGLU.so.1")] public static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);

	//========
	// WGL over GLX (libGL.so.1, libX11.so.6). HGLRC is the GLXContext; the X window of an HDC is
	// the Handle of its Graphics' control; the display is the one WinForms draws with.
	//========
	[DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr dpy, IntPtr vis, IntPtr shareList, int direct);
	[DllImport("libGL.so.1")] private static extern int glXMakeCurrent(IntPtr dpy, IntPtr drawable, IntPtr ctx);
	[DllImport("libGL.so.1")] private static extern void glXSwapBuffers(IntPtr dpy, IntPtr drawable);
	[DllImport("libX11.so.6")] private static extern int XDefaultScreen(IntPtr dpy);
	[DllImport("libX11.so.6")] private static extern IntPtr XDefaultVisual(IntPtr dpy, int screen);
	[DllImport("libX11.so.6")] private static extern long XVisualIDFromVisual(IntPtr visual);
	[DllImport("libX11.so.6")] private static extern IntPtr XGetVisualInfo(IntPtr dpy, long mask, long[] vinfo, out int n);

	// The rendering context made current with Activity.s_gl.m_hDC (HGLRC).
	public static void* g_hRC;
	private static HDC__* s_hdcCurrent;
	private static IntPtr s_ipDisplay;

	private static IntPtr getWindow(HDC__* hdc)
	{
		return ((DC)getGDI(hdc)).m_g.m_ctl.Handle;
	}

	/// <summary>
	/// A direct GLX context with the visual that WinForms gives its windows (the screen's default),
	/// as SetPixelFormat + wglCreateContext would give one for the window of hdc.
	/// </summary>
	public static void* wglCreateContext(HDC__* hdc)
	{
		s_ipDisplay = (IntPtr)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11")
			.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		// XVisualInfo の2番目の欄 visualid で探す（VisualIDMask = 1）
		long[] vi = new long[8];
		vi[1] = XVisualIDFromVisual(XDefaultVisual(s_ipDisplay, XDefaultScreen(s_ipDisplay)));
		int n;
		return (void*)glXCreateContext(s_ipDisplay, XGetVisualInfo(s_ipDisplay, 1, vi, out n), IntPtr.Zero, 1);
	}

	/// <summary>hglrc が null なら今のコンテキストを外す。成功で 1。</summary>
	public static int wglMakeCurrent(HDC__* hdc, void* hglrc)
	{
		s_hdcCurrent = (hglrc == null) ? null : hdc;
		return glXMakeCurrent(s_ipDisplay, (hglrc == null) ? IntPtr.Zero : getWindow(hdc), (IntPtr)hglrc);
	}

	public static HDC__* wglGetCurrentDC()
	{
		return s_hdcCurrent;
	}

	public static int SwapBuffers(HDC__* hdc)
	{
		glXSwapBuffers(s_ipDisplay, getWindow(hdc));
		return 1;
	}

	//========
	// Files (kernel32)
	//========
	private const uint GENERIC_READ = 0x80000000U;
	private const uint GENERIC_WRITE = 0x40000000U;
	private const uint INVALID_FILE_SIZE = 0xFFFFFFFFU;

	// Handle n (1, 2, ...) is the stream in slot n-1; a closed slot is null and reused.
	private static FileStream[] s_fsaFile = new FileStream[0];

	private static void* invalidHandle()
	{
		return (void*)(-1);
	}

	private static FileStream getFile(void* h)
	{
		long i = (long)h - 1;
		if ((i < 0) || (i >= s_fsaFile.Length))
			return null;
		return s_fsaFile[i];
	}

	/// <summary>
	/// lpSecurityAttributes and hTemplateFile are taken as ints because the callers pass 0.
	/// Returns INVALID_HANDLE_VALUE ((void*)-1) when the file cannot be opened.
	/// </summary>
	public static void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode,
			int lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile)
	{
		FileAccess fa;
		if (((dwDesiredAccess & GENERIC_READ) != 0) && ((dwDesiredAccess & GENERIC_WRITE) != 0))
			fa = FileAccess.ReadWrite;
		else if ((dwDesiredAccess & GENERIC_WRITE) != 0)
			fa = FileAccess.Write;
		else
			fa = FileAccess.Read;

		FileMode fm;
		// CREATE_NEW 1, CREATE_ALWAYS 2, OPEN_EXISTING 3, OPEN_ALWAYS 4, TRUNCATE_EXISTING 5
		switch (dwCreationDisposition)
		{
			case 1: fm = FileMode.CreateNew; break;
			case 2: fm = FileMode.Create; break;
			case 3: fm = FileMode.Open; break;
			case 4: fm = FileMode.OpenOrCreate; break;
			case 5: fm = FileMode.Truncate; break;
			default: return invalidHandle();
		}

		// FILE_SHARE_READ 1, FILE_SHARE_WRITE 2 and FILE_SHARE_DELETE 4 have FileShare's values.
		FileShare fs = (FileShare)(dwShareMode & 7);

		FileStream st;
		try
		{
			st = new FileStream(new string(lpFileName), fm, fa, fs);
		}
		catch (IOException)
		{
			return invalidHandle();
		}
		catch (UnauthorizedAccessException)
		{
			return invalidHandle();
		}
		catch (ArgumentException)
		{
			return invalidHandle();
		}
		catch (NotSupportedException)
		{
			return invalidHandle();
		}

		int i;
		for (i = 0; i < s_fsaFile.Length; i++)
		{
			if (s_fsaFile[i] == null)
				break;
		}
		if (i == s_fsaFile.Length)
		{
			FileStream[] fsa = new FileStream[i + 1];
			Array.Copy(s_fsaFile, fsa, i);
			s_fsaFile = fsa;
		}
		s_fsaFile[i] = st;
		return (void*)(i + 1);
	}

	/// <summary>
	/// Low 32 bits of the size; lpFileSizeHigh is taken as an int because the callers pass 0.
	/// </summary>
	public static uint GetFileSize(void* hFile, int lpFileSizeHigh)
	{
		FileStream st = getFile(hFile);
		if (st == null)
			return INVALID_FILE_SIZE;
		return (uint)(st.Length & 0xFFFFFFFFL);
	}

	public static int CloseHandle(void* hObject)
	{
		FileStream st = getFile(hObject);
		if (st == null)
			return 0;
		st.Close();
		s_fsaFile[(long)hObject - 1] = null;
		return 1;
	}

	//========
	// Keys, timing, messages (user32, winmm, kernel32)
	//========
	/// <summary>
	/// The high bit (a negative result) is set while the key is down. The game asks only for
	/// VK_SHIFT (16), read from the WinForms modifier keys.
	/// </summary>
	public static short GetKeyState(int nVirtKey)
	{
		return (nVirtKey == 16 && (Control.ModifierKeys & Keys.Shift) != 0) ? unchecked((short)0x8000) : (short)0;
	}

	/// <summary>Milliseconds since the system started, wrapping like the Win32 DWORD.</summary>
	public static uint timeGetTime()
	{
		return unchecked((uint)Environment.TickCount);
	}

	public static void Sleep(uint dwMilliseconds)
	{
		Thread.Sleep((int)dwMilliseconds);
	}

	/// <summary>Only WM_DESTROY (2) is known: it closes the game's window.</summary>
	public static int SendMessage(void* hWnd, uint Msg, uint wParam, int lParam)
	{
		if (Msg == 2 && Activity.s_o != null)
			Activity.s_o.destroy();
		return 0;
	}

	public const uint OFN_OVERWRITEPROMPT = 2;

	/// <summary>
	/// The open-file dialog (GetOpenFileNameA): filter is the "name\0pattern\0...\0\0" list;
	/// the chosen path is written to fn, a buffer of size bytes (ANSI, 0-terminated), and fn's
	/// text is the name first shown. With OFN_OVERWRITEPROMPT in flags it is the save dialog
	/// (GetSaveFileNameA). It opens beside the exe, where the save data is, and gives the game's
	/// window its keys back when it closes. Returns 1 when a file was chosen, 0 on cancel or a
	/// path too long.
	/// </summary>
	public static int openFile(sbyte* fn, sbyte* filter, uint size, uint flags, int hwndOwner)
	{
		string f = "";
		for (sbyte* p = filter; *p != 0; p = strchr(p, 0) + 1)
			f = (f.Length == 0) ? new string(p) : f + "|" + new string(p);
		FileDialog d = ((flags & OFN_OVERWRITEPROMPT) != 0) ? new SaveFileDialog() : new OpenFileDialog();
		d.Filter = f;
		d.FileName = new string(fn);
		d.InitialDirectory = Path.GetDirectoryName(typeof(Module1).Assembly.Location);
		DialogResult r = d.ShowDialog(Activity.s_o);
		Activity.s_o.Focus();
		// a key let go while the dialog was open never reached the game's window
		for (int i = 0; i < CanvasEx.KEYS; i++)
			CanvasEx.keyUp(i);
		if (r != DialogResult.OK)
			return 0;
		byte[] b = System.Text.Encoding.Default.GetBytes(d.FileName);
		if (b.Length >= size)
			return 0;
		for (int i = 0; i < b.Length; i++)
			fn[i] = (sbyte)b[i];
		fn[b.Length] = 0;
		return 1;
	}

	//========
	// GDI (gdi32) over System.Drawing. Handles are indexes (from 1) into s_oaGDI: a DC, a Pen or a
	// Bitmap. A DC draws on the back buffer of a Graphics, or on the bitmap selected into it.
	//========
	internal class DC
	{
		public Graphics m_g;
		public System.Drawing.Bitmap m_bmp;
		public System.Drawing.Pen m_pen = System.Drawing.Pens.Black;
		public int m_iX;
		public int m_iY;

		public System.Drawing.Graphics getGraphics()
		{
			return m_g != null ? m_g.m_g : System.Drawing.Graphics.FromImage(m_bmp);
		}
	}

	private static object[] s_oaGDI = new object[0];

	public static void* addGDI(object o)
	{
		int i;
		for (i = 0; i < s_oaGDI.Length; i++)
			if (s_oaGDI[i] == null)
				break;
		if (i == s_oaGDI.Length)
			Array.Resize(ref s_oaGDI, i + 1);
		s_oaGDI[i] = o;
		return (void*)(i + 1);
	}

	public static object getGDI(void* h)
	{
		return s_oaGDI[(long)h - 1];
	}

	public static HPEN__* CreatePen(int iStyle, int cWidth, uint color)
	{
		// COLORREF is 0x00BBGGRR.
		return (HPEN__*)addGDI(new System.Drawing.Pen(System.Drawing.Color.FromArgb(255,
			(int)(color & 255), (int)(color >> 8 & 255), (int)(color >> 16 & 255)), cWidth));
	}

	/// <summary>Selects a pen or a bitmap into the DC and returns the one it replaces.</summary>
	public static void* SelectObject(HDC__* hdc, void* h)
	{
		DC dc = (DC)getGDI(hdc);
		object o = getGDI(h);
		void* old = null;
		if (o is System.Drawing.Pen)
		{
			old = find(dc.m_pen);
			dc.m_pen = (System.Drawing.Pen)o;
		}
		else
		{
			old = find(dc.m_bmp);
			dc.m_bmp = (System.Drawing.Bitmap)o;
		}
		return old;
	}

	private static void* find(object o)
	{
		int i = Array.IndexOf(s_oaGDI, o);
		return i < 0 ? addGDI(o) : (void*)(i + 1);
	}

	/// <summary>lppt is taken as an int because the callers pass 0.</summary>
	public static int MoveToEx(HDC__* hdc, int x, int y, int lppt)
	{
		DC dc = (DC)getGDI(hdc);
		dc.m_iX = x;
		dc.m_iY = y;
		return 1;
	}

	public static int LineTo(HDC__* hdc, int x, int y)
	{
		DC dc = (DC)getGDI(hdc);
		dc.getGraphics().DrawLine(dc.m_pen, dc.m_iX, dc.m_iY, x, y);
		dc.m_iX = x;
		dc.m_iY = y;
		return 1;
	}

	public static HDC__* CreateCompatibleDC(HDC__* hdc)
	{
		return (HDC__*)addGDI(new DC());
	}

	public static int DeleteDC(HDC__* hdc)
	{
		s_oaGDI[(long)hdc - 1] = null;
		return 1;
	}

	public static int DeleteObject(void* ho)
	{
		s_oaGDI[(long)ho - 1] = null;
		return 1;
	}

	/// <summary>Only SRCCOPY is known: the source part is stretched onto the destination.</summary>
	public static int StretchBlt(HDC__* hdcDest, int xDest, int yDest, int wDest, int hDest,
			HDC__* hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, uint rop)
	{
		DC src = (DC)getGDI(hdcSrc);
		((DC)getGDI(hdcDest)).getGraphics().DrawImage(src.m_bmp, new System.Drawing.Rectangle(xDest, yDest, wDest, hDest),
			new System.Drawing.Rectangle(xSrc, ySrc, wSrc, hSrc), System.Drawing.GraphicsUnit.Pixel);
		return 1;
	}

	//========
	// C library
	//========
	/// <summary>As C atoi: leading white space, an optional sign, then decimal digits.</summary>
	public static int atoi(sbyte* s)
	{
		while ((*s == ' ') || ((*s >= '\t') && (*s <= '\r')))
			s++;
		int sign = 1;
		if (*s == '-')
		{
			sign = -1;
			s++;
		}
		else if (*s == '+')
		{
			s++;
		}
		int v = 0;
		while ((*s >= '0') && (*s <= '9'))
		{
			v = unchecked(v * 10 + (*s - '0'));
			s++;
		}
		return unchecked(sign * v);
	}

	/// <summary>
	/// As C strchr: the first c in s, or null; the terminating zero counts as part of the string.
	/// </summary>
	public static sbyte* strchr(sbyte* s, int c)
	{
		sbyte ch = unchecked((sbyte)c);
		while (true)
		{
			if (*s == ch)
				return s;
			if (*s == 0)
				return null;
			s++;
		}
	}
}
