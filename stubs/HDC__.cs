// Stands in for the Win32 device-context handle type HDC (struct HDC__ * in windows.h).
// Only its address is ever used: the code holds HDC__* values and passes them to the
// GDI/WGL calls in Module1.
internal struct HDC__
{
	public int unused;
}
