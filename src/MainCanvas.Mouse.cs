

internal partial class MainCanvas : CanvasEx {
	public long getTMSFrame(int f) {
		// Integer scaling by m_sba[22]; e.g. f=120 with m_sba[22]=30 gives 12000.
		return f*3000L/m_sba[22];
	}
	public int getCountFrame(int f) {
		return f*60/m_sba[22];
	}
	//２行目はm_la[0]をframeにすると、1時間ちょうどの時に実行されないため。
	public void nextHour() {
		int i = 216000;
		sbyte saved = m_sba[2];
		m_sba[2] = 0;
		// Advances by the frames left until m_la[0] reaches the next multiple of 216000 (e.g.
		// 216100 gives 215900), with m_sba[2] cleared for the call and restored afterwards.
		nextFrame((int)(i-(m_la[0]%i)), 1);
		m_sba[2] = saved;
	}
	public override void wm_MouseMove() {
		m_bMouseMove = 1;
	}
	public override void wm_LButtonDown() {
		m_iMouseLY = TUBase.m_iMouseY;
		m_iMouseLX = TUBase.m_iMouseX;
		clickFuncArea();
		return;
	}
	public override void wm_LButtonUp() {
		return;
	}


	
	public override void wm_RButtonDown() {
		return;		//使わない
	}

	public override void wm_MouseWheelDown() {
		//スクロールボールダウン(スクロールボールを手前に下げる操作)
		m_iMouseWheel--;
		// Runs the timer handler at once so the changed wheel count is acted on without waiting.
		wm_timer();
	}

	public override void wm_MouseWheelUp() {
		//スクロールボールアップ(スクロールボールを奥に上げる操作)
		m_iMouseWheel++;
		wm_timer();
	}


	public unsafe void setStartFile(sbyte* sCSV,sbyte* sDXF,sbyte* sXML){
		m_sCSV.assign(sCSV);
		m_sDXF.assign(sDXF);
		m_sXML.assign(sXML);
	}







	public unsafe uint m_GetFileSize(sbyte* fn) {
		void* h = Module1.CreateFileA(fn,0x80000000U,0U,0,3U,128U,0);
		// A file that cannot be opened (INVALID_HANDLE_VALUE) has size 0.
		if (h == (void*)-1) {
			return 0;
		}
		// A null high-word pointer means only the low 32 bits of the size come back.
		uint ui = Module1.GetFileSize(h,0);
		Module1.CloseHandle(h);
		return ui;
	}






	public int getRY(double y) {
		y*=10000000.0;
		y-=m_sdwa[20];

		y/=9.0;

		return (int)(y);

	}
	public int getRX(double x) {
		x*=10000000.0;
		x-=m_sdwa[21];

		x/=9.0;
		// Unlike getRY, the x offset is further scaled by the cosine of m_sdwa[20]/10000000.
		x *= FastMath.cos((float)(m_sdwa[20]/10000000.0));

		return (int)(x);

	}
}
