
// 描画オブジェクトの集まり（DoJa の Group に当たる）
internal class Group : DrawableObject3D
{
	public DrawableObject3D[] m_oaElement = new DrawableObject3D[0];
	public int m_iNum = 0;					// 要素数

	public Group()
	{
		m_iType = 7;
	}

	public void addElement(DrawableObject3D o)
	{
		if (m_iNum == m_oaElement.Length)
		{
			// Capacity grows from 0 to 4, 12, 28 and so on, and only the used entries are copied.
			DrawableObject3D[] oa = new DrawableObject3D[m_oaElement.Length * 2 + 4];
			System.Array.Copy(m_oaElement, oa, m_iNum);
			m_oaElement = oa;
		}
		m_oaElement[m_iNum] = o;
		m_iNum++;
	}

	public DrawableObject3D getElement(int i)
	{
		// The bound is m_iNum, not the array length, because spare capacity holds null.
		if ((i < 0) || (i >= m_iNum))
			throw new System.IndexOutOfRangeException();
		return m_oaElement[i];
	}

	public int getNumElements()
	{
		return m_iNum;
	}
}
