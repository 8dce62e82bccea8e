// Stands in for the Win32 bitmap handle type HBITMAP (struct HBITMAP__ * in windows.h), as
// selected into a memory DC by Module1.SelectObject. Only its address is ever used.
internal struct HBITMAP__
{
	public int unused;
}
