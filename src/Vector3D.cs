
// 3次元ベクトル（DoJa の Vector3D に当たる）
internal class Vector3D : JObject
{
	public float m_fX, m_fY, m_fZ;

	public Vector3D()
	{
	}

	public Vector3D(float x, float y, float z)
	{
		m_fX = x;
		m_fY = y;
		m_fZ = z;
	}

	/// <summary>
	/// この×v を自分に入れる（正規化はしない）。
	/// </summary>
	public void cross(Vector3D v)
	{
		// Results go into locals first because v may be this object, and early writes would
		// corrupt later terms; e.g. (1,0,0)×(0,1,0) gives (0,0,1).
		float x = m_fY * v.m_fZ - m_fZ * v.m_fY;
		float y = m_fZ * v.m_fX - m_fX * v.m_fZ;
		float z = m_fX * v.m_fY - m_fY * v.m_fX;
		m_fX = x;
		m_fY = y;
		m_fZ = z;
	}

	public float getX()
	{
		return m_fX;
	}

	public float getY()
	{
		return m_fY;
	}

	public float getZ()
	{
		return m_fZ;
	}
}
