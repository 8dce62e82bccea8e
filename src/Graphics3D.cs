internal partial class Graphics3D
{
	private const uint GL_DEPTH_TEST = 0x0B71;
	private const uint GL_CULL_FACE = 0x0B44;
	private const uint GL_BACK = 0x0405;
	private const uint GL_LIGHT0 = 0x4000;
	private const uint GL_DEPTH_BUFFER_BIT = 0x0100;
	private const uint GL_STENCIL_BUFFER_BIT = 0x0400;
	private const uint GL_COLOR_BUFFER_BIT = 0x4000;
	private const uint GL_ALPHA_TEST = 0x0BC0;
	private const uint GL_GREATER = 0x0204;
	private const uint GL_TEXTURE_2D = 0x0DE1;
	private const uint GL_TEXTURE_MAG_FILTER = 0x2800;
	private const uint GL_TEXTURE_MIN_FILTER = 0x2801;
	private const uint GL_TEXTURE_WRAP_S = 0x2802;
	private const uint GL_TEXTURE_WRAP_T = 0x2803;
	private const int GL_LINEAR = 0x2601;
	private const int GL_CLAMP_TO_EDGE = 0x812F;
	private const uint GL_MODELVIEW = 0x1700;
	private const uint GL_PROJECTION = 0x1701;

	/// <summary>
	/// Size from the latest setParallelView or setPerspectiveView; static, so shared by all
	/// instances.
	/// </summary>
	public static int m_iSY, m_iSX;

	public int m_bLightAMBIENT;
	public float m_fLightAMBIENT;
	public int m_iLightAMBIENT;
	public int m_bLightDIRECTIONAL;
	public float m_fLightDIRECTIONAL;
	public readonly Vector3D m_vLightDIRECTIONAL = new Vector3D();

	/// <summary>
	/// Needs a current OpenGL context. Enables depth test and back-face culling, clears to the
	/// given colour (alpha 0), depth 1 and stencil 0, and turns on light 0.
	/// </summary>
	public Graphics3D(float red, float green, float blue)
	{
		Module1.glEnable(GL_DEPTH_TEST);
		Module1.glEnable(GL_CULL_FACE);
		Module1.glCullFace(GL_BACK);
		Module1.glClearColor(red, green, blue, 0.0F);
		Module1.glClearDepth(1.0F);
		Module1.glClearStencil(0);
		Module1.glEnable(GL_LIGHT0);
		Module1.glClear(GL_STENCIL_BUFFER_BIT | GL_DEPTH_BUFFER_BIT | GL_COLOR_BUFFER_BIT);
		Module1.glLoadIdentity();
	}

	public Graphics3D() : this(0.8F, 0.9F, 1.0f)
	{
	}

	public void flushBuffer()
	{
		m_bLightAMBIENT = 0;
		m_bLightDIRECTIONAL = 0;
	}

	/// <summary>
	/// Fixed-point input where 4096 is 1.0: 4096, 0, -2048 gives (1, 0, -0.5).
	/// </summary>
	public static void m_glNormal3iv(int[] v, int i)
	{
		Module1.glNormal3f(v[i] / 4096.0f, v[i + 1] / 4096.0f, v[i + 2] / 4096.0f);
	}

	public static void m_glNormal3fv(float[] v, int i)
	{
		Module1.glNormal3f(v[i], v[i + 1], v[i + 2]);
	}

	/// <summary>
	/// Without a texture it only calls TUOGL._glPixelTransferi(0). With one it binds it, drops
	/// fragments with alpha 0.5 or less, clamps and filters linearly; renderObject3D_Primitive
	/// undoes this after drawing.
	/// </summary>
	public void reflectTexture(Primitive pr)
	{
		if (pr.m_texture == null)
		{
			TUOGL._glPixelTransferi(0);
			return;
		}

		pr.getTexCoordArray_f();

		pr._BindTexture();
		Module1.glEnable(GL_ALPHA_TEST);
		Module1.glAlphaFunc(GL_GREATER, 0.5F);
		Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_WRAP_S, GL_CLAMP_TO_EDGE);
		Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_WRAP_T, GL_CLAMP_TO_EDGE);
		Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_LINEAR);
		Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, GL_LINEAR);
		Module1.glEnable(GL_TEXTURE_2D);
	}

	/// <summary>
	/// Pushes only for a non-null transform, matching the pop in renderObject3D_Primitive. Vertices
	/// end up scaled, then rotated by each (angle, x, y, z) group of m_fRotate in turn, then
	/// translated.
	/// </summary>
	public void reflectTransform(Transform tr)
	{
		if (tr == null)
		{
			return;
		}

		Module1.glPushMatrix();
		Module1.glTranslatef(tr.m_fTranslateX, tr.m_fTranslateY, tr.m_fTranslateZ);

		for (int i = 0; i < tr.m_fRotate.Length; i += 4)
			Module1.glRotatef(tr.m_fRotate[i], tr.m_fRotate[i + 1], tr.m_fRotate[i + 2],
					tr.m_fRotate[i + 3]);

		Module1.glScalef(tr.m_fScaleX, tr.m_fScaleY, tr.m_fScaleZ);
	}

	/// <summary>
	/// A nonzero blend mode wins: m_color[0] with m_fTransparency, no texture coordinates or colour
	/// array. Otherwise a texture sends texture coordinates, no colour means white, one colour is
	/// set once, and more become a per-vertex array.
	/// </summary>
	public byte drawArrays(PrimitiveEx pr)
	{
		float[] color = null;
		float[] normal = null;
		float[] tex = null;

		if (pr.m_normal != null)
		{
			normal = pr.getNormalArray_f();
		}
		if (pr.m_iBlendMode != 0)
		{
			TUOGL.setBlend(1);
			m_glColor4f(pr.m_color[0], pr.m_fTransparency);
		}
		else if (pr.m_texture != null)
			tex = pr.getTexCoordArray_f();
		else if (pr.m_color == null)
			m_glColor3f(0xFFFFFF);
		else if (pr.m_color.Length == 1)
			m_glColor3f(pr.m_color[0]);
		else
		{
			color = pr.getColorArray_f();
		}

		TUOGL.drawArrays(pr._getMode(), pr.getVertexArrayf(), normal, tex, color);

		if (pr.m_iBlendMode != 0)
		{
			TUOGL.setBlend(0);
		}
		return 1;
	}

	/// <summary>
	/// Type 6 draws a primitive; type 7 recurses into each element with the same transform, which
	/// each primitive pushes and pops itself; other types draw nothing.
	/// </summary>
	public void renderObject3D(DrawableObject3D obj, Transform transform)
	{
		if (obj == null) return;
		TUOGL.s_iMaterial = -1;
		int ty = obj.m_iType;

		switch (ty)
		{
			case 6:
				renderObject3D_Primitive((PrimitiveEx)obj, transform);
				break;
			case 7:
				Group gr = (Group)obj;
				int i;
				for (i = 0; i < gr.getNumElements(); i++)
					renderObject3D(gr.getElement(i), transform);
				break;
		}
	}

	public void renderObject3D_Primitive(PrimitiveEx pr, Transform transform)
	{
		reflectTransform(transform);
		reflectTexture(pr);

		// With normals, lighting is on and a single colour, or white, becomes the material;
		// without normals the colour is set to white, which drawArrays may replace.
		if (pr.m_normal != null)
		{
			TUOGL.setLighting(1);

			if (pr.m_color == null)
			{
				TUOGL.m_glMaterialfv(0xFFFFFF);
			}
			else if (pr.m_color.Length == 1)
			{
				TUOGL.m_glMaterialfv(pr.m_color[0]);
			}
		}
		else
		{
			m_glColor3f(0xFFFFFF);
		}

		drawArrays(pr);

		if (pr.m_normal != null)
		{
			TUOGL.setLighting(0);
		}
		if (pr.m_texture != null)
		{
			Module1.glDisable(GL_TEXTURE_2D);
			Module1.glBindTexture(GL_TEXTURE_2D, 0);
			Module1.glDisable(GL_ALPHA_TEST);
		}
		if (transform != null)
		{
			Module1.glPopMatrix();
		}
	}

	/// <summary>
	/// Centred on the origin; integer division turns a width of 641 into -320 to 320.
	/// </summary>
	public void setParallelView(int width, int height)
	{
		m_iSY = height;
		m_iSX = width;

		Module1.glMatrixMode(GL_PROJECTION);
		Module1.glLoadIdentity();
		Module1.glOrtho(-width / 2, width / 2, -height / 2, height / 2, 0, 32767);
		Module1.glMatrixMode(GL_MODELVIEW);
		Module1.glLoadIdentity();
	}

	public void setPerspectiveView(float zNear, float zFar, int width, int height, float angle)
	{
		m_iSY = height;
		m_iSX = width;

		Module1.glMatrixMode(GL_PROJECTION);
		Module1.glLoadIdentity();
		// Divided in double, so 640 by 480 gives 1.333 rather than 1; height must be nonzero.
		Module1.gluPerspective(angle, (double)width / height, zNear, zFar);
		Module1.glMatrixMode(GL_MODELVIEW);
		Module1.glLoadIdentity();
	}

	public void setPerspectiveView(float zNear, float zFar, int width, int height)
	{
		// Defaults to a 30-degree vertical field of view.
		setPerspectiveView(zNear, zFar, width, height, 30.0f);
	}

	public void setTransform(Transform t)
	{
	}
}
