
// java.util.Vector に当たる可変長リスト
// Put3D.addObject3D が size()/elementAt() で読み、getListBYX 系が addElement() で作る。
internal class Vector : JObject
{
	public object[] m_oa = new object[0];
	public int m_iNum = 0;					// 要素数

	public void addElement(object o)
	{
		if (m_iNum == m_oa.Length)
		{
			// Capacity grows to twice plus four, so an empty list gets 4 slots, then 12, then 28;
			// only the first m_iNum entries are copied.
			object[] oa = new object[m_oa.Length * 2 + 4];
			System.Array.Copy(m_oa, oa, m_iNum);
			m_oa = oa;
		}
		m_oa[m_iNum] = o;
		m_iNum++;
	}

	public object elementAt(int i)
	{
		// Bounds are checked against m_iNum rather than the array length, so spare slots are never
		// read.
		if ((i < 0) || (i >= m_iNum))
			throw new System.IndexOutOfRangeException();
		return m_oa[i];
	}

	public int size()
	{
		return m_iNum;
	}
}
