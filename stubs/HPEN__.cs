// Stands in for the Win32 pen handle type HPEN (struct HPEN__ * in windows.h), as returned
// by Module1.CreatePen. Only its address is ever used.
internal struct HPEN__
{
	public int unused;
}
