/*
 * Saves and restores the game's shared static arrays, and holds helpers for money and for
 * demolishing rails, facilities and station buildings. getSaveAry wraps each array in an MTP entry
 * that has a name and a compression type. saveGame writes the entries with SPWrite, and loadGame
 * reads them back in the same order with SPRead before setSaveAry returns the arrays to their
 * owning classes. The entry order in getSaveAry and the indexes in setSaveAry must therefore stay
 * in step. The read and write helpers come in parallel FileDataInput/FileDataOutput and
 * DataInputStream/DataOutputStream overloads. addFund charges every removal and also keeps the
 * income and expense totals that setFund shows.
 */
using System;
using javax.microedition.io;
using j2me;

internal partial class MainCanvas : CanvasEx
{

	/// <summary>
	/// Fills v in place with v.Length longs. A read failure is swallowed and stops the filling, so
	/// the caller gets no sign that the data ran short.
	/// </summary>
	public void readDIS(FileDataInput fdi, long[] v)
	{
		try
		{
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = fdi.readLong();
			}
		}
		catch (Exception)
		{
		}
		return;
	}
	
	/// <summary>
	/// Same as the FileDataInput overload: a failure stops the filling and is not reported.
	/// </summary>
	public void readDIS(DataInputStream dis, long[] v)
	{
		try
		{
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = dis.readLong();
			}
		}
		catch (Exception)
		{
		}
		return;
	}
	
	public void readDIS(FileDataInput fdi, int[] v)
	{
		try
		{
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = fdi.readInt();
			}
		}
		catch (Exception)
		{
		}
		return;
	}
	
	public void readDIS(DataInputStream dis, int[] v)
	{
		try
		{
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = dis.readInt();
			}
		}
		catch (Exception)
		{
		}
		return;
	}
	
	public void readDIS(FileDataInput fdi, short[] v)
	{
		try
		{
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = fdi.readShort();
			}
		}
		catch (Exception)
		{
		}
		return;
	}
	
	/// <summary>
	/// Reads the whole short array in one call on the stream rather than one readShort per element.
	/// </summary>
	public void readDIS(DataInputStream dis, short[] v)
	{
		try
		{
			dis.read(v);
		}
		catch (Exception)
		{
		}
		return;
	}
	
	/// <summary>
	/// readFully is asked to fill all of v; any exception is swallowed, so the caller cannot tell
	/// that an entry was truncated.
	/// </summary>
	public void readDIS(FileDataInput fdi, sbyte[] v)
	{
		try
		{
			fdi.readFully(v);
		}
		catch (Exception)
		{
		}
		return;
	}
	
	public void readDIS(DataInputStream dis, sbyte[] v)
	{
		try
		{
			dis.readFully(v);
		}
		catch (Exception)
		{
		}
		return;
	}
	
	/// <summary>
	/// Reads a byte-count prefix and divides it by 8 to get the element count. v is reused when it
	/// already has that length, otherwise a new array is allocated; for example, a prefix of 96
	/// gives 12 longs. The caller must store the returned array. Unlike readDIS, a failure while
	/// reading the prefix propagates.
	/// </summary>
	public long[] readDISAry(FileDataInput fdi, long[] v)
	{
		int a = fdi.readInt();
		if (a / 8 != v.Length)
		{
			v = new long[a / 8];
		}
		readDIS(fdi, v);
		return v;
	}
	
	public long[] readDISAry(DataInputStream dis, long[] v)
	{
		int a = dis.readInt();
		if (a / 8 != v.Length)
		{
			v = new long[a / 8];
		}
		readDIS(dis, v);
		return v;
	}
	
	/// <summary>
	/// Same as the long version, but the prefix is divided by 4; for example, a prefix of 40 gives
	/// 10 ints.
	/// </summary>
	public int[] readDISAry(FileDataInput fdi, int[] v)
	{
		int a = fdi.readInt();
		if (a / 4 != v.Length)
		{
			v = new int[a / 4];
		}
		readDIS(fdi, v);
		return v;
	}
	
	public int[] readDISAry(DataInputStream dis, int[] v)
	{
		int a = dis.readInt();
		if (a / 4 != v.Length)
		{
			v = new int[a / 4];
		}
		readDIS(dis, v);
		return v;
	}
	
	/// <summary>
	/// The prefix counts stored shorts at 2 bytes each. With typ 2 those shorts were written
	/// through compressSW, so they are expanded with decompressSW. Any other typ returns the array
	/// as read, which may be a new array.
	/// </summary>
	public short[] readDISAry(FileDataInput fdi, short[] v, int typ)
	{
		short[] a;
		int b = fdi.readInt();
		if (b / 2 != v.Length)
		{
			v = new short[b / 2];
		}
		readDIS(fdi, v);
		if (typ == 2)
		{
			a = TUJLib.decompressSW(v);
		}
		else
		{
			a = v;
		}
		return a;
	}
	
	public short[] readDISAry(DataInputStream dis, short[] v, int typ)
	{
		short[] a;
		int b = dis.readInt();
		if (b / 2 != v.Length)
		{
			v = new short[b / 2];
		}
		readDIS(dis, v);
		if (typ == 2)
		{
			a = TUJLib.decompressSW(v);
		}
		else
		{
			a = v;
		}
		return a;
	}
	
	/// <summary>
	/// The prefix is the byte count itself. typ 1 means the bytes are decompressed with
	/// decompressSB after reading.
	/// </summary>
	public sbyte[] readDISAry(FileDataInput fdi, sbyte[] v, int typ)
	{
		sbyte[] a;
		int b = fdi.readInt();
		if (b != v.Length)
		{
			v = new sbyte[b];
		}
		readDIS(fdi, v);
		if (typ == 1)
		{
			a = TUJLib.decompressSB(v);
		}
		else
		{
			a = v;
		}
		return a;
	}
	
	public sbyte[] readDISAry(DataInputStream dis, sbyte[] v, int typ)
	{
		sbyte[] a;
		int b = dis.readInt();
		if (b != v.Length)
		{
			v = new sbyte[b];
		}
		readDIS(dis, v);
		if (typ == 1)
		{
			a = TUJLib.decompressSB(v);
		}
		else
		{
			a = v;
		}
		return a;
	}
	
	/// <summary>
	/// Applies m_iRailSpd to each rail in m_iaRailList. Entries come in strides of 5 with the rail
	/// index first. The cost for the rail's length at the new speed is charged only when the speed
	/// actually changes, so applying the same speed again costs nothing. A null list does nothing.
	/// </summary>
	public void changeRail()
	{
		if (m_iaRailList == null)
		{
			return;
		}
		for (int i = 0; i < m_iaRailList.Length; i += 5)
		{
			int r = m_iaRailList[i];
			if (Rail.getSpd(r) != m_iRailSpd)
			{
				Rail.setSpd(r, m_iRailSpd);
				addFund((-getRailCost(Rail.length_cm(r), m_iRailSpd)));
			}
		}
		return;
	}
	
	/// <summary>
	/// Removes each valid rail in m_iaRailList (stride 5, rail index first). Trains on those rails
	/// are first set as not placed, and each removed rail costs 20. The loop reads
	/// m_iaRailList.Length, so the list must not be null here.
	/// </summary>
	public void removeRail()
	{
		int[] a = null;
		int r;
		int fy;
		int fx;
		int ty;
		int tx;
		int i;
		Train.setNonPlacement_Rail(m_iaRailList);
		for (int i2 = 0; i2 < m_iaRailList.Length; i2 += 5)
		{
			r = m_iaRailList[i2];
			if (Rail.isValid(r) == 0)
			{
				continue;
			}
			// The endpoints are copied before Heisoku.removeRail and then used to list the meshes
			// the rail covered, as y,x pairs.
			fy = Rail.m_iFY[r];
			fx = Rail.m_iFX[r];
			ty = Rail.m_iTY[r];
			tx = Rail.m_iTX[r];
			Heisoku.removeRail(r);
			a = Sub.getUseMeshRail(fy, fx, ty, tx, 19);
			i = 0;
			while (i < a.Length)
			{
				// A covered train mesh goes back to type 7 if no facility remains in it. Any
				// covered mesh with no rail left becomes type 2.
				removeFoBuild_setIdx_main(a[i], a[i+1]);
				if (Rail.getAllM_main(a[i], a[i+1], (-32768), 32767).Length == 0)
				{
					setMapTyp(a[i], a[i+1], 2, 1);
				}

				i += 2;
			}
			addFund(-20L);
		}
		// Clears m_iaTrainPassenger after the layout change, as takeTrain also does.
		m_iaTrainPassenger = null;
		return;
	}
	
	/// <summary>
	/// Removes the facility between the from point (m_iFZ,m_iFY,m_iFX) and the to point
	/// (m_iNZ,m_iNY,m_iNX). Stations at the midpoint mesh are collected before the removal so that
	/// those made invalid can have their travelers removed afterwards. The radius is the value
	/// Heisoku returns divided by the mesh size m_swa[6], plus 1; for example, 250 with a mesh size
	/// of 100 gives 3.
	/// </summary>
	public void removeFoBuild()
	{
		int[] u = null;
		u = Station.searchStIndex_myx((((m_iFY + m_iNY) / 2) / m_swa[6]), (((m_iFX + m_iNX) / 2) / m_swa[6]));
		int s = (Heisoku.removeFoBuild(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX) / m_swa[6]) + 1;
		// Both end meshes are reset within that radius, and each call charges 1000, so this
		// removal costs 2000.
		removeFoBuild_setIdx((m_iFY / m_swa[6]), (m_iFX / m_swa[6]), s);
		removeFoBuild_setIdx((m_iNY / m_swa[6]), (m_iNX / m_swa[6]), s);
		Traveler.setTrainNonPlacement_RZYX(m_iFZ, m_iFY, m_iFX);
		Traveler.setTrainNonPlacement_RZYX(m_iNZ, m_iNY, m_iNX);
		// Walks the list from the end and removes the travelers of every station that is no longer
		// valid.
		for (int q = (u.Length-1); q >= 0; q -= 1)
		{
			if (Station.isValid(u[q]) == 0)
			{
				Traveler.remove_Station(u[q]);
			}
		}
		return;
	}
	
	/// <summary>
	/// Clears facilities on every rail in mesh (my,mx) and ORs the per-rail results into r. s
	/// tracks the largest value of rail length over mesh size plus 1; for example, lengths 450 and
	/// 120 with a mesh size of 100 give s = 5.
	/// </summary>
	public void removeFoBuild(int my, int mx)
	{
		int[] d = Station.searchStIndex_myx(my, mx);
		int[] df = Rail.getAllM(my, mx, 0, 32767);
		byte r = 0;
		int s = 0;
		for (int i = 0; i < df.Length; i++)
		{
			r = (byte)(r | Heisoku.removeFoBuild_rail(df[i]));
			if (s > (Rail.length_cm(df[i]) / m_swa[6]) + 1)
			{
				s = s;
			}
			else
			{
				s = (Rail.length_cm(df[i]) / m_swa[6]) + 1;
			}
		}
		// If no rail reported a removal, stations, meshes and funds are left untouched.
		if (r == 0)
		{
			return;
		}
		for (int j = d.Length-1; j >= 0; j -= 1)
		{
			if (Station.isValid(d[j]) == 0)
			{
				Traveler.remove_Station(d[j]);
			}
		}
		removeFoBuild_setIdx(my, mx, s);
		return;
	}
	
	/// <summary>
	/// Visits rows my-s to my+s-1 and columns mx-s to mx+s-1, clamped to 0 and to the map size
	/// m_swa[0] by m_swa[1]. For example, my=1 and s=3 covers rows 0 to 3. Each call charges 1000
	/// once, whatever the area.
	/// </summary>
	public void removeFoBuild_setIdx(int my, int mx, int s)
	{
		int i;
		for (int y = (0 > (my - s) ? 0 : (my - s)); y < ((my + s) < m_swa[0] ? (my + s) : m_swa[0]); y += 1)
		{
			for (i = (0 > (mx - s) ? 0 : (mx - s)); i < ((mx + s) < m_swa[1] ? (mx + s) : m_swa[1]); i += 1)
			{
				removeFoBuild_setIdx_main(y, i);
			}
		}
		addFund(-1000L);
		return;
	}
	
	public void removeFoBuild_setIdx_main(int my, int mx)
	{
		int[] a = null;
		// Only train meshes (7-9) are reset, to plain track once no facility remains in them.
		if (Map.isTrain(getMapTyp(my, mx)) == 0)
		{
			return;
		}
		a = FoBuild.getAllM_main(my, mx, 0, 32767);
		if (a.Length == 0)
		{
			setMapTyp(my, mx, 7, 1);
		}
		return;
	}
	
	/// <summary>
	/// Removes the station building at mesh (m_swa[4], m_swa[5]) and passes the result to
	/// RoadExtend. The mesh then becomes type 2 and 1000 is charged. Stations there are listed
	/// first so that travelers of any station made invalid can be removed afterwards.
	/// </summary>
	public void removeStBuild()
	{
		int[] u = null;
		u = Station.searchStIndex_myx(m_swa[4], m_swa[5]);
		RoadExtend.removeStBuild(Station.removeStBuild(m_swa[4], m_swa[5]));
		setMapTyp(m_swa[4], m_swa[5], 2, 1);
		addFund(-1000L);
		for (int q = (u.Length-1); q >= 0; q -= 1)
		{
			if (Station.isValid(u[q]) == 0)
			{
				Traveler.remove_Station(u[q]);
			}
		}
		return;
	}
	
	/// <summary>
	/// Block.restore runs on every call. Only when nt is 0 is one random mesh picked, and its block
	/// is found by dividing by Map.m_bms.
	/// </summary>
	public void renewPassenger(int nt)
	{
		Block.restore();
		if (nt != 0)
		{
			return;
		}
		int my = RND_get(m_swa[0]);
		int mx = RND_get(m_swa[1]);
		int by = my / Map.m_bms;
		int bx = mx / Map.m_bms;
		int ho = Block.getHIn(by, bx);
		int oi = Block.getOIn(by, bx);
		// If the H value is negative and below the O value (or O is non-negative), a mesh of type
		// 28 to 39 drops to type 3 with value -2. The next check mirrors this for types 40 to 51.
		// The two conditions exclude each other; for example, ho = -5 and oi = -2 reset only the
		// first range.
		if (ho < 0)
		{
			if (oi >= 0 || ho < oi)
			{
				int tp = getMapTyp(my, mx);
				if (tp >= 28 && tp <= 39)
				{
					setMapTyp(my, mx, 3);
					addMapVal_myx(my, mx, -2);
				}
			}
		}
		if (oi < 0)
		{
			if (ho >= 0 || oi < ho)
			{
				int tp = getMapTyp(my, mx);
				if (tp >= 40 && tp <= 51)
				{
					setMapTyp(my, mx, 3);
					addMapVal_myx(my, mx, -2);
				}
			}
		}
		return;
	}
	
	/// <summary>
	/// Writes the settings file in this order: version byte, login ID, password and plugin (each a
	/// length byte plus bytes), then m_sba[20]. Version 0 is raised to 1 so that loadStat reads the
	/// rest. Returns 1 on success or 0 on any failure, closing the stream if it was opened.
	/// </summary>
	public byte saveStat()
	{
		DataOutputStream dos = null;
		try
		{
			dos = openSavedataOutput(0);
			if (m_sbVer == 0)
			{
				m_sbVer = 1;
			}
			dos.writeByte(m_sbVer);
			writeDOS(dos, LoginID);
			writeDOS(dos, LoginPass);
			writeDOS(dos, Plugin);
			dos.writeByte(m_sba[20]);
			dos.close();
		}
		catch (Exception)
		{
			try
			{
				if (dos != null)
				{
					dos.close();
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}
		return 1;
	}
	
	public void saveGameSTK5K8()
	{
		return;
	}
	
	/// <summary>
	/// Connects, reads one buffer of up to 1024 response bytes and discards it, then closes the
	/// stream and the connection. Exceptions reach the caller.
	/// </summary>
	public void saveGameNet_read_close(HttpConnection hc)
	{
		sbyte[] buf = null;
		InputStream ins = null;
		hc.connect();
		buf = new sbyte[1024];
		ins = hc.openInputStream();
		ins.read(buf);
		ins.close();
		hc.close();
		return;
	}
	
	/// <summary>
	/// Reads one entry in SPWrite's layout: name, type byte, then one prefixed array for each array
	/// field of mtp that is currently non-null, in the order sb, sw, sdw, sqw. The name is
	/// discarded, so entries are matched by position. A name read that returns 0 gives 0 and leaves
	/// mtp untouched.
	/// </summary>
	public int SPRead(FileDataInput fdi, MTP mtp)
	{
		J_String j = null;
		int s = readDIS(fdi, ref j) + (1);
		if (s == (1))
		{
			return (0);
		}
		// The type byte chooses decompression for the byte and short arrays only; int and long
		// arrays are stored raw.
		int typ = fdi.readByte();
		if (mtp.sb != null)
		{
			// The field takes the returned array, which is new whenever the stored length differs
			// from the current one.
			mtp.sb = readDISAry(fdi, mtp.sb, typ);
		}
		if (mtp.sw != null)
		{
			mtp.sw = readDISAry(fdi, mtp.sw, typ);
		}
		if (mtp.sdw != null)
		{
			mtp.sdw = readDISAry(fdi, mtp.sdw);
		}
		if (mtp.sqw != null)
		{
			mtp.sqw = readDISAry(fdi, mtp.sqw);
		}
		return (((s + (1)) + (mtp.size())) + (4));
	}
	
	/// <summary>
	/// Same layout and result as the FileDataInput overload.
	/// </summary>
	public int SPRead(DataInputStream dis, MTP mtp)
	{
		J_String j = null;
		int s = readDIS(dis, ref j) + (1);
		if (s == (1))
		{
			return (0);
		}
		int typ = dis.readByte();
		if (mtp.sb != null)
		{
			mtp.sb = readDISAry(dis, mtp.sb, typ);
		}
		if (mtp.sw != null)
		{
			mtp.sw = readDISAry(dis, mtp.sw, typ);
		}
		if (mtp.sdw != null)
		{
			mtp.sdw = readDISAry(dis, mtp.sdw);
		}
		if (mtp.sqw != null)
		{
			mtp.sqw = readDISAry(dis, mtp.sqw);
		}
		return (((s + (1)) + (mtp.size())) + (4));
	}
	
	/// <summary>
	/// idx &lt;= 0 starts an entry with the name and type byte; a 10-byte name gives r = 11 + 4 =
	/// 15. idx &gt; 0 continues a chunked short or int array from that element without the header
	/// or prefix. Byte and long arrays are written whole with their prefix on every call.
	/// </summary>
	public int SPWrite(FileDataOutput fdo, MTP mtp, int idx)
	{
		int s = 0;
		int c = mtp.m_typ;
		int r = 0;
		try
		{
			if (idx <= 0)
			{
				r = writeDOS(fdo, mtp.m_sName) + (4);
				fdo.writeByte(c);
			}
			if (mtp.sb != null)
			{
				// c chooses compression: 1 compresses a byte array and 2 a short array; any other
				// value writes raw data.
				writeDOSAry(fdo, mtp.sb, c);
			}
			if (mtp.sw != null)
			{
				s = writeDOSAry(fdo, mtp.sw, idx, c);
			}
			if (mtp.sdw != null)
			{
				s = writeDOSAry(fdo, mtp.sdw, idx);
			}
			if (mtp.sqw != null)
			{
				writeDOSAry(fdo, mtp.sqw);
			}
		}
		catch (Exception)
		{
			return -1;
		}
		// With idx >= 0 the result is the resume index from the last chunked array written. With
		// idx < 0 it is the total byte size of the entry. A write error gives -1.
		return ((idx >= 0 ? s : r + mtp.size()));
	}
	
	/// <summary>
	/// Same as the FileDataOutput overload. saveGame passes idx -1, so each array goes out whole
	/// and the result is the entry's size.
	/// </summary>
	public int SPWrite(DataOutputStream dos, MTP mtp, int idx)
	{
		int s = 0;
		int c = mtp.m_typ;
		int r = 0;
		try
		{
			if (idx <= 0)
			{
				r = writeDOS(dos, mtp.m_sName) + (4);
				dos.writeByte((sbyte)(c));
			}
			if (mtp.sb != null)
			{
				writeDOSAry(dos, mtp.sb, c);
			}
			if (mtp.sw != null)
			{
				s = writeDOSAry(dos, mtp.sw, idx, c);
			}
			if (mtp.sdw != null)
			{
				s = writeDOSAry(dos, mtp.sdw, idx);
			}
			if (mtp.sqw != null)
			{
				writeDOSAry(dos, mtp.sqw);
			}
		}
		catch (Exception)
		{
			return -1;
		}
		return ((idx >= 0 ? s : r + mtp.size()));
	}
	
	/// <summary>
	/// Returns each loaded array to its owner by position, so index k here must name the same array
	/// as entry k in getSaveAry. Classes with setAry are sized from the length of their first
	/// loaded array before their other arrays are set.
	/// </summary>
	public void setSaveAry(MTP[] mtpa)
	{
		m_sba = mtpa[0].sb;
		m_swa = mtpa[1].sw;
		m_sdwa = mtpa[2].sdw;
		m_la = mtpa[3].sqw;
		// The map arrays go into the C fields; loadGame makes them the live m_aTyp and m_aSLv
		// afterwards.
		Map.m_aTyC = mtpa[4].sb;
		Map.m_aSLC = mtpa[5].sw;
		Block.m_sbC = mtpa[6].sb;
		Block.m_swC = mtpa[7].sw;
		Block.m_swLVC = mtpa[8].sw;
		BuyTrainClr = mtpa[9].sdw;
		Bunki.m_sbaDia = mtpa[10].sb;
		Bunki.m_z = mtpa[11].sw;
		Bunki.m_y = mtpa[12].sdw;
		Bunki.m_x = mtpa[13].sdw;
		Bunki.m_my = mtpa[14].sw;
		Bunki.m_mx = mtpa[15].sw;
		Station.m_y = mtpa[16].sw;
		Station.m_x = mtpa[17].sw;
		Station.m_PDH = mtpa[18].sdw;
		Station.m_PDO = mtpa[19].sdw;
		Station.m_PLM = mtpa[20].sdw;
		Station.m_PTM = mtpa[21].sdw;
		Station.m_sName = mtpa[22].sb;
		Train.setAry(mtpa[23].sw.Length);
		Train.m_n = mtpa[23].sw;
		Train.setAry_rc(mtpa[24].sb);
		Train.setAry_rs(mtpa[25].sw);
		Train.m_re = mtpa[26].sw;
		Train.m_NF = mtpa[27].sw;
		Train.m_NP = mtpa[28].sdw;
		Train.m_di = mtpa[29].sw;
		Train.m_SP = mtpa[30].sdw;
		Train.m_ac = mtpa[31].sb;
		Train.m_lLastMS = mtpa[32].sqw;
		Train.m_Typ = mtpa[33].sb;
		Train.m_Clr = mtpa[34].sdw;
		Train.m_Signal = mtpa[35].sb;
		Train.m_IncomeD = mtpa[36].sqw;
		Train.m_IncomeM = mtpa[37].sqw;
		Train.m_IncomeY = mtpa[38].sqw;
		Train.m_DiaIdx = mtpa[39].sw;
		Train.m_aDiaFo = mtpa[40].sw;
		Train.m_aDiaAr = mtpa[41].sdw;
		Train.m_aDiaLe = mtpa[42].sdw;
		Train.m_sName = mtpa[43].sb;
		Train_rs.m_ac = mtpa[44].sw;
		Train_rs.m_ari = mtpa[45].sdw;
		Train_rs.m_arp = mtpa[46].sdw;
		Train_rs.m_gym = mtpa[47].sw;
		Train_rs.m_az = mtpa[48].sdw;
		Train_rs.m_ay = mtpa[49].sdw;
		Train_rs.m_ax = mtpa[50].sdw;
		Rail.m_typ = mtpa[51].sb;
		Rail.m_spd = mtpa[52].sb;
		Rail.m_iFZ = mtpa[53].sw;
		Rail.m_iFY = mtpa[54].sdw;
		Rail.m_iFX = mtpa[55].sdw;
		Rail.m_iTZ = mtpa[56].sw;
		Rail.m_iTY = mtpa[57].sdw;
		Rail.m_iTX = mtpa[58].sdw;
		Rail.m_iHS = mtpa[59].sw;
		Rail.m_iSS = mtpa[60].sw;
		Rail.m_iSE = mtpa[61].sw;
		Rail.m_iRL = mtpa[62].sb;
		Form.m_st = mtpa[63].sw;
		Form.m_no = mtpa[64].sb;
		Form.m_DD = mtpa[65].sb;
		FoBuild.m_typ = mtpa[66].sb;
		FoBuild.m_fo = mtpa[67].sw;
		FoBuild.m_ri = mtpa[68].sdw;
		FoBuild.m_fz = mtpa[69].sw;
		FoBuild.m_fy = mtpa[70].sdw;
		FoBuild.m_fx = mtpa[71].sdw;
		FoBuild.m_tz = mtpa[72].sw;
		FoBuild.m_ty = mtpa[73].sdw;
		FoBuild.m_tx = mtpa[74].sdw;
		FoBuild.m_gym = mtpa[75].sw;
		StBuild.setAry(mtpa[76].sw.Length);
		StBuild.setAry_st(mtpa[76].sw);
		StBuild.setAry_my(mtpa[77].sw);
		StBuild.setAry_mx(mtpa[78].sw);
		StBuild.setAry_gym(mtpa[79].sw);
		Property.m_bi = mtpa[80].sw;
		Building.setAry(mtpa[81].sb.Length);
		Building.setAry_type(mtpa[81].sb);
		Building.setAry_my(mtpa[82].sw);
		Building.setAry_mx(mtpa[83].sw);
		Building.setAry_an3(mtpa[84].sb);
		Building.m_id = mtpa[85].sdw;
		Heisoku.m_ti = mtpa[86].sw;
		Antenna.m_t = mtpa[87].sb;
		Antenna.m_z = mtpa[88].sw;
		Antenna.m_y = mtpa[89].sdw;
		Antenna.m_x = mtpa[90].sdw;
		Signal.m_st = mtpa[91].sb;
		RoadExtend.m_sb = mtpa[92].sw;
		RoadExtend.m_my = mtpa[93].sw;
		RoadExtend.m_mx = mtpa[94].sw;
		RoadExtend.m_vy = mtpa[95].sb;
		RoadExtend.m_vx = mtpa[96].sb;
		Traveler.setAry(mtpa[97].sw.Length);
		Traveler.setAry_DI(mtpa[97].sw);
		Traveler.setAry_DTI(mtpa[98].sb);
		Traveler.setAry_TRI(mtpa[99].sb);
		Traveler.setAry_FT(mtpa[100].sdw);
		Traveler.setAry_NP(mtpa[101].sw);
		Destination.m_swaP = mtpa[102].sw;
		Destination.m_swaC = mtpa[103].sw;
		Transfer.m_typ = mtpa[104].sb;
		Transfer.m_swaP = mtpa[105].sw;
		Transfer.m_swaC = mtpa[106].sw;
		Route.m_sw = mtpa[107].sw;
		Crossing.m_my = mtpa[108].sw;
		Crossing.m_mx = mtpa[109].sw;
		Crossing.m_aNI = mtpa[110].sw;
		Crossing.m_aNT = mtpa[111].sw;
		Car.setAry(mtpa[112].sw.Length);
		Car.setAry_DI(mtpa[112].sw);
		Car.setAry_DTI(mtpa[113].sb);
		Car.setAry_TRI(mtpa[114].sb);
		Car.setAry_NP(mtpa[115].sw);
		Car.setAry_fy(mtpa[116].sdw);
		Car.setAry_fx(mtpa[117].sdw);
		Car.setAry_ty(mtpa[118].sdw);
		Car.setAry_tx(mtpa[119].sdw);
		Car.setAry_SP(mtpa[120].sdw);
		Car.setAry_RP(mtpa[121].sqw);
	}
	
	/// <summary>
	/// Boards travelers onto train n unless it is on a test run. The three counts from
	/// Traveler.takeTrain are added to PTM, PDH and PDO of the station for the train's current
	/// form.
	/// </summary>
	public void takeTrain(int n)
	{
		int[] s = null;
		if (Train.isTestRun(n) != 0)
		{
			return;
		}
		s = Traveler.takeTrain(n);
		// With m_bTravelerLock set, m_iIdx is replaced by the index getMerge returns for it, when
		// that index is non-negative.
		if (m_bTravelerLock != 0)
		{
			int tm = Traveler.getMerge(m_iIdx);
			if (tm >= 0)
			{
				m_iIdx = tm;
			}
		}
		int st = Form.m_st[Train.m_NF[n]];
		Station.m_PTM[st] = Station.m_PTM[st] + s[0];
		Station.m_PDH[st] = Station.m_PDH[st] + s[1];
		Station.m_PDO[st] = Station.m_PDO[st] + s[2];
		// Above 200, PDH and PDO are overwritten with negatives: a rate of 250 gives -500 and
		// -250. From 129 to 200, PDH becomes 128 minus the rate and PDO drops by the same amount,
		// floored at 0: a rate of 150 with PDO 30 gives -22 and 8. At 128 or below, both values
		// are only floored at 0.
		if (Train.getTakeRate(n) > 200)
		{
			Station.m_PDH[st] = ((-Train.getTakeRate(n)) * 2);
			Station.m_PDO[st] = (-Train.getTakeRate(n));
		}
		else if (Train.getTakeRate(n) > 128)
		{
			Station.m_PDH[st] = 128 - Train.getTakeRate(n);
			Station.m_PDO[st] = Station.m_PDO[st] + (128 - Train.getTakeRate(n));
			if (0 > Station.m_PDO[st])
			{
				Station.m_PDO[st] = 0;
			}
			else
			{
				Station.m_PDO[st] = Station.m_PDO[st];
			}
		}
		else
		{
			if (Station.m_PDH[st] > 0)
			{
				Station.m_PDH[st] = Station.m_PDH[st];
			}
			else
			{
				Station.m_PDH[st] = 0;
			}
			if (Station.m_PDO[st] > 0)
			{
				Station.m_PDO[st] = Station.m_PDO[st];
			}
			else
			{
				Station.m_PDO[st] = 0;
			}
		}
		setTakeTrainInf();
		m_iaTrainPassenger = null;
		return;
	}
	
	/// <summary>
	/// Writes the string's bytes after a one-byte length and returns the bytes written; a 3-byte
	/// string writes 4 bytes and returns 4.
	/// </summary>
	public int writeDOS(FileDataOutput fdo, J_String s)
	{
		sbyte[] bytes = null;
		bytes = s.getBytes();
		fdo.writeByte(bytes.Length);
		writeDOS(fdo, bytes);
		return bytes.Length + 1;
	}
	
	public int writeDOS(DataOutputStream dos, J_String s)
	{
		sbyte[] bytes = null;
		bytes = s.getBytes();
		dos.writeByte((sbyte)(bytes.Length));
		writeDOS(dos, bytes);
		return bytes.Length + 1;
	}
	
	/// <summary>
	/// Writes the longs with no prefix; writeDOSAry adds the prefix.
	/// </summary>
	public void writeDOS(FileDataOutput fdo, long[] dt)
	{
		for (int i = 0; i < dt.Length; i += 1)
		{
			fdo.writeLong(dt[i]);
		}
		return;
	}
	
	public void writeDOS(DataOutputStream dos, long[] dt)
	{
		for (int i = 0; i < dt.Length; i += 1)
		{
			dos.writeLong(dt[i]);
		}
		return;
	}
	
	/// <summary>
	/// With idx &lt; 0, writes every int and returns 0. Otherwise writes at most 16384 ints from
	/// idx and returns the index to resume from, or 0 when it is done. For example, 40000 ints
	/// starting at 0 return 16384, then 32768, then 0.
	/// </summary>
	public int writeDOS(FileDataOutput fdo, int[] dt, int idx)
	{
		if (idx < 0)
		{
			for (int i = 0; i < dt.Length; i += 1)
			{
				fdo.writeInt(dt[i]);
			}
			return 0;
		}
		for (int i = idx; i < dt.Length; i += 1)
		{
			if ((i - idx) == 16384)
			{
				return i;
			}
			fdo.writeInt(dt[i]);
		}
		return 0;
	}
	
	public int writeDOS(DataOutputStream dos, int[] dt, int idx)
	{
		if (idx < 0)
		{
			for (int i = 0; i < dt.Length; i += 1)
			{
				dos.writeInt(dt[i]);
			}
			return 0;
		}
		for (int i = idx; i < dt.Length; i += 1)
		{
			if ((i - idx) == 16384)
			{
				return i;
			}
			dos.writeInt(dt[i]);
		}
		return 0;
	}
	
	/// <summary>
	/// Chunked like the int version, but 36864 shorts per call; 50000 shorts starting at 0 return
	/// 36864, then 0.
	/// </summary>
	public int writeDOS(FileDataOutput fdo, short[] dt, int idx)
	{
		if (idx < 0)
		{
			for (int i = 0; i < dt.Length; i += 1)
			{
				fdo.writeShort(dt[i]);
			}
			return 0;
		}
		for (int i = idx; i < dt.Length; i += 1)
		{
			if ((i - idx) == 36864)
			{
				return i;
			}
			fdo.writeShort(dt[i]);
		}
		return 0;
	}
	
	/// <summary>
	/// With idx &lt; 0, the whole array goes out in one write call instead of one writeShort per
	/// element.
	/// </summary>
	public int writeDOS(DataOutputStream dos, short[] dt, int idx)
	{
		if (idx < 0)
		{
			dos.write(dt, 0, dt.Length);
			return 0;
		}
		for (int i = idx; i < dt.Length; i += 1)
		{
			if ((i - idx) == 36864)
			{
				return i;
			}
			dos.writeShort(dt[i]);
		}
		return 0;
	}
	
	/// <summary>
	/// Writes the raw bytes with no length prefix.
	/// </summary>
	public void writeDOS(FileDataOutput fdo, sbyte[] dt)
	{
		fdo.write(dt, 0, dt.Length);
		return;
	}
	
	public void writeDOS(DataOutputStream dos, sbyte[] dt)
	{
		dos.write(dt, 0, dt.Length);
		return;
	}
	
	/// <summary>
	/// Prefixes the array with its size in bytes, 8 per long, which readDISAry divides back into a
	/// count.
	/// </summary>
	public void writeDOSAry(FileDataOutput fdo, long[] dt)
	{
		fdo.writeInt(dt.Length * (8));
		writeDOS(fdo, dt);
		return;
	}
	
	public void writeDOSAry(DataOutputStream dos, long[] dt)
	{
		dos.writeInt(dt.Length * (8));
		writeDOS(dos, dt);
		return;
	}
	
	/// <summary>
	/// The byte-count prefix is written only when idx &lt;= 0, so a continuation chunk adds no
	/// header. The prefix covers the whole array; for example, 40000 ints give 160000.
	/// </summary>
	public int writeDOSAry(FileDataOutput fdo, int[] dt, int idx)
	{
		if (idx <= 0)
		{
			fdo.writeInt(dt.Length * (4));
		}
		return (writeDOS(fdo, dt, idx));
	}
	
	public int writeDOSAry(DataOutputStream dos, int[] dt, int idx)
	{
		if (idx <= 0)
		{
			dos.writeInt(dt.Length * (4));
		}
		return (writeDOS(dos, dt, idx));
	}
	
	/// <summary>
	/// Compression happens before the prefix, so the prefix counts compressed shorts, which is what
	/// readDISAry reads before it decompresses. The resume index counts elements of the compressed
	/// array.
	/// </summary>
	public int writeDOSAry(FileDataOutput fdo, short[] dt, int idx, int typ)
	{
		if (typ == 2)
		{
			dt = TUJLib.compressSW(dt);
		}
		if (idx <= 0)
		{
			fdo.writeInt(dt.Length * (2));
		}
		return (writeDOS(fdo, dt, idx));
	}
	
	public int writeDOSAry(DataOutputStream dos, short[] dt, int idx, int typ)
	{
		if (typ == 2)
		{
			dt = TUJLib.compressSW(dt);
		}
		if (idx <= 0)
		{
			dos.writeInt(dt.Length * (2));
		}
		return (writeDOS(dos, dt, idx));
	}
	
	/// <summary>
	/// typ 1 compresses first, so the byte-count prefix is the compressed length.
	/// </summary>
	public void writeDOSAry(FileDataOutput fdo, sbyte[] dt, int typ)
	{
		if (typ == 1)
		{
			dt = TUJLib.compressSB(dt);
		}
		fdo.writeInt(dt.Length);
		writeDOS(fdo, dt);
		return;
	}
	
	public void writeDOSAry(DataOutputStream dos, sbyte[] dt, int typ)
	{
		if (typ == 1)
		{
			dt = TUJLib.compressSB(dt);
		}
		dos.writeInt(dt.Length);
		writeDOS(dos, dt);
		return;
	}
	
	public int[] searchFormIndex(int y, int x)
	{
		return Form.searchIndex(y, x);
	}
	
	/// <summary>
	/// Converts the point to a mesh with Sub.RtoM before searching for stations there.
	/// </summary>
	public int[] searchStationIndex(int y, int x)
	{
		return Station.searchStIndex_myx(Sub.RtoM(y, x));
	}
	
	/// <summary>
	/// Returns the first station at the point (m_sdwa[13], m_sdwa[14]), or -1 if there is none.
	/// </summary>
	public int searchStationIndex()
	{
		int[] u = null;
		u = searchStationIndex(m_sdwa[13], m_sdwa[14]);
		if (u.Length == 0)
		{
			return -1;
		}
		return u[0];
	}
	
	/// <summary>
	/// A negative amount adds its size to the expense counters m_sdwa[6..8]; zero or a positive
	/// amount goes to the income counters m_sdwa[0..2], one counter per period that setFund picks.
	/// For example, addFund(-1000) raises m_sdwa[6], [7] and [8] by 1000 each and lowers the fund
	/// by 1000. The counters are ints, so each sum is narrowed.
	/// </summary>
	public void addFund(long l)
	{
		if (l < 0L)
		{
			m_sdwa[6] = (int)(m_sdwa[6] - l);
			m_sdwa[7] = (int)(m_sdwa[7] - l);
			m_sdwa[8] = (int)(m_sdwa[8] - l);
		}
		else
		{
			m_sdwa[0] = (int)(m_sdwa[0] + l);
			m_sdwa[1] = (int)(m_sdwa[1] + l);
			m_sdwa[2] = (int)(m_sdwa[2] + l);
		}
		setFund(m_la[1] + l);
		return;
	}
	
	/// <summary>
	/// Stores the fund in m_la[1] and redraws the fund window.
	/// </summary>
	public void setFund(long l)
	{
		m_la[1] = l;
		setFund();
		return;
	}

	/// <summary>
	/// Writes the fund window: the fund, the equity ratio, and the previous and current profit,
	/// income and expense of the day, month or business year that m_sba[15] picks.
	/// </summary>
	public void setFund()
	{
		int k = m_sba[15];
		TUWnd.setString(m_iWndFund, 1, LongToFundString(m_la[1], 11));
		TUWnd.setString(m_iWndFund, 3, IntToString(getEquityRatio(), 10, " ") + "%");
		// With k as the period, m_sdwa[3+k] and m_sdwa[9+k] give the previous profit; the next
		// line gives the current profit.
		TUWnd.setString(m_iWndFund, 5, LongToFundString((long)m_sdwa[3 + k] - m_sdwa[9 + k], 11));
		TUWnd.setString(m_iWndFund, 7, LongToFundString((long)m_sdwa[k] - m_sdwa[6 + k], 11));
		TUWnd.setString(m_iWndFund, 9, LongToFundString(m_sdwa[k], 11));
		TUWnd.setString(m_iWndFund, 11, LongToFundString(m_sdwa[6 + k], 11));
	}
	
	/// <summary>
	/// A fund of 0 or more counts as 100. With debt, the ratio is (assets + fund) * 100 / assets;
	/// assets of 800 and a fund of -200 give 75. Zero assets give 0, and the result goes negative
	/// when debt exceeds assets.
	/// </summary>
	public int getEquityRatio()
	{
		long w;
		if (m_la[1] >= 0L)
		{
			return 100;
		}
		w = getAssets();
		if (w == 0L)
		{
			return 0;
		}
		return (int)(((w + m_la[1]) * 100L) / w);
	}
	
	/// <summary>
	/// Gives 3 minus ratio/10, floored at 0; a ratio of 75 gives 0 and 25 gives 1. The result is
	/// forced to 4 whenever debt exceeds assets.
	/// </summary>
	public int getCapitalState()
	{
		int cs = 3 - (getEquityRatio() / 10);
		if (cs < 0)
		{
			cs = 0;
		}
		if (getAssets() < (-m_la[1]))
		{
			cs = 4;
		}
		return cs;
	}

	/// <summary>
	/// セーブの一項目。a は sbyte[], short[], int[], long[] のどれか。c は MTP.m_typ
	/// </summary>
	public static MTP toMTP(string n, int c, object a)
	{
		MTP m = new MTP();
		m.m_sName = new J_String(n);
		m.m_typ = c;
		// Only the field whose type matches a holds the array and the others are null, which tells
		// SPRead and SPWrite which array to handle. A null a writes only the header.
		m.sb = a as sbyte[];
		m.sw = a as short[];
		m.sdw = a as int[];
		m.sqw = a as long[];
		return m;
	}

	/// <summary>
	/// セーブする配列の一覧。名前と並びは setSaveAry と mergeMap のもの。
	/// 地図は m_aTyC / m_aSLC (m_aTyp / m_aSLv と同じ配列) として、名前に C の付くものは圧縮して書く。
	/// </summary>
	public MTP[] getSaveAry()
	{
		Map.m_aTyC = Map.m_aTyp;
		Map.m_aSLC = Map.m_aSLv;
		// loadGame uses this same list, so on load each entry reads only the array kinds that are
		// non-null at that moment.
		MTP[] a = {
			toMTP("m_sba.bin", 0, m_sba), toMTP("m_swa.bin", 0, m_swa), toMTP("m_sdwa.bin", 0, m_sdwa), toMTP("m_la.bin", 0, m_la),
			toMTP("Map-m_aTyC.bin", 1, Map.m_aTyC), toMTP("Map-m_aSLC.bin", 2, Map.m_aSLC),
			toMTP("Block-m_sbC.bin", 1, Block.m_sbC), toMTP("Block-m_swC.bin", 2, Block.m_swC), toMTP("Block-m_swLVC.bin", 2, Block.m_swLVC),
			toMTP("BuyTrainClr.bin", 0, BuyTrainClr),
			toMTP("Bunki-m_sbaDia.bin", 0, Bunki.m_sbaDia), toMTP("Bunki-m_z.bin", 0, Bunki.m_z), toMTP("Bunki-m_y.bin", 0, Bunki.m_y),
			toMTP("Bunki-m_x.bin", 0, Bunki.m_x), toMTP("Bunki-m_my.bin", 0, Bunki.m_my), toMTP("Bunki-m_mx.bin", 0, Bunki.m_mx),
			toMTP("Station-m_my.bin", 0, Station.m_y), toMTP("Station-m_mx.bin", 0, Station.m_x), toMTP("Station-m_PDH.bin", 0, Station.m_PDH),
			toMTP("Station-m_PDO.bin", 0, Station.m_PDO), toMTP("Station-m_PLM.bin", 0, Station.m_PLM), toMTP("Station-m_PTM.bin", 0, Station.m_PTM),
			toMTP("Station-m_sName.bin", 0, Station.m_sName),
			toMTP("Train-m_n.bin", 0, Train.m_n), toMTP("Train-m_rc.bin", 0, Train.getAry_rc()), toMTP("Train-m_rs.bin", 0, Train.getAry_rs()),
			toMTP("Train-m_re.bin", 0, Train.m_re), toMTP("Train-m_NF.bin", 0, Train.m_NF), toMTP("Train-m_NP.bin", 0, Train.m_NP),
			toMTP("Train-m_di.bin", 0, Train.m_di), toMTP("Train-m_SP.bin", 0, Train.m_SP), toMTP("Train-m_ac.bin", 0, Train.m_ac),
			toMTP("Train-m_lLastMS.bin", 0, Train.m_lLastMS), toMTP("Train-m_Typ.bin", 0, Train.m_Typ), toMTP("Train-m_Clr.bin", 0, Train.m_Clr),
			toMTP("Train-m_Signal.bin", 0, Train.m_Signal), toMTP("Train-m_IncomeD.bin", 0, Train.m_IncomeD),
			toMTP("Train-m_IncomeM.bin", 0, Train.m_IncomeM), toMTP("Train-m_IncomeY.bin", 0, Train.m_IncomeY),
			toMTP("Train-m_DiaIdx.bin", 0, Train.m_DiaIdx), toMTP("Train-m_aDiaFo.bin", 0, Train.m_aDiaFo),
			toMTP("Train-m_aDiaAr.bin", 0, Train.m_aDiaAr), toMTP("Train-m_aDiaLe.bin", 0, Train.m_aDiaLe), toMTP("Train-m_sName.bin", 0, Train.m_sName),
			toMTP("Train_rs-m_ac.bin", 0, Train_rs.m_ac), toMTP("Train_rs-m_ari.bin", 0, Train_rs.m_ari), toMTP("Train_rs-m_arp.bin", 0, Train_rs.m_arp),
			toMTP("Train_rs-m_gym.bin", 0, Train_rs.m_gym), toMTP("Train_rs-m_az.bin", 0, Train_rs.m_az), toMTP("Train_rs-m_ay.bin", 0, Train_rs.m_ay),
			toMTP("Train_rs-m_ax.bin", 0, Train_rs.m_ax),
			toMTP("Rail-m_typ.bin", 0, Rail.m_typ), toMTP("Rail-m_spd.bin", 0, Rail.m_spd), toMTP("Rail-m_iFZ.bin", 0, Rail.m_iFZ),
			toMTP("Rail-m_iFY.bin", 0, Rail.m_iFY), toMTP("Rail-m_iFX.bin", 0, Rail.m_iFX), toMTP("Rail-m_iTZ.bin", 0, Rail.m_iTZ),
			toMTP("Rail-m_iTY.bin", 0, Rail.m_iTY), toMTP("Rail-m_iTX.bin", 0, Rail.m_iTX), toMTP("Rail-m_iHS.bin", 0, Rail.m_iHS),
			toMTP("Rail-m_iSS.bin", 0, Rail.m_iSS), toMTP("Rail-m_iSE.bin", 0, Rail.m_iSE), toMTP("Rail-m_iRL.bin", 0, Rail.m_iRL),
			toMTP("Form-m_st.bin", 0, Form.m_st), toMTP("Form-m_no.bin", 0, Form.m_no), toMTP("Form-m_DD.bin", 0, Form.m_DD),
			toMTP("FoBuild-m_typ.bin", 0, FoBuild.m_typ), toMTP("FoBuild-m_fo.bin", 0, FoBuild.m_fo), toMTP("FoBuild-m_ri.bin", 0, FoBuild.m_ri),
			toMTP("FoBuild-m_fz.bin", 0, FoBuild.m_fz), toMTP("FoBuild-m_fy.bin", 0, FoBuild.m_fy), toMTP("FoBuild-m_fx.bin", 0, FoBuild.m_fx),
			toMTP("FoBuild-m_tz.bin", 0, FoBuild.m_tz), toMTP("FoBuild-m_ty.bin", 0, FoBuild.m_ty), toMTP("FoBuild-m_tx.bin", 0, FoBuild.m_tx),
			toMTP("FoBuild-m_gym.bin", 0, FoBuild.m_gym),
			toMTP("StBuild-m_st.bin", 0, StBuild.getAry_st()), toMTP("StBuild-m_my.bin", 0, StBuild.getAry_my()),
			toMTP("StBuild-m_mx.bin", 0, StBuild.getAry_mx()), toMTP("StBuild-m_gym.bin", 0, StBuild.getAry_gym()),
			toMTP("Property-m_bi.bin", 0, Property.m_bi),
			toMTP("Building-m_type.bin", 0, Building.getAry_type()), toMTP("Building-m_my.bin", 0, Building.getAry_my()),
			toMTP("Building-m_mx.bin", 0, Building.getAry_mx()), toMTP("Building-m_an3.bin", 0, Building.getAry_an3()),
			toMTP("Building-m_id.bin", 0, Building.m_id),
			toMTP("Heisoku-m_ti.bin", 0, Heisoku.m_ti),
			toMTP("Antenna-m_t.bin", 0, Antenna.m_t), toMTP("Antenna-m_z.bin", 0, Antenna.m_z), toMTP("Antenna-m_y.bin", 0, Antenna.m_y),
			toMTP("Antenna-m_x.bin", 0, Antenna.m_x),
			toMTP("Signal-m_st.bin", 0, Signal.m_st),
			toMTP("Road-m_sb.bin", 0, RoadExtend.m_sb), toMTP("Road-m_my.bin", 0, RoadExtend.m_my), toMTP("Road-m_mx.bin", 0, RoadExtend.m_mx),
			toMTP("Road-m_vy.bin", 0, RoadExtend.m_vy), toMTP("Road-m_vx.bin", 0, RoadExtend.m_vx),
			toMTP("Traveler-m_swDI.bin", 0, Traveler.getAry_DI()), toMTP("Traveler-m_sbDTI.bin", 0, Traveler.getAry_DTI()),
			toMTP("Traveler-m_sbTRI.bin", 0, Traveler.getAry_TRI()), toMTP("Traveler-m_sdwFT.bin", 0, Traveler.getAry_FT()),
			toMTP("Traveler-m_swNP.bin", 0, Traveler.getAry_NP()),
			toMTP("Destination-m_swaP.bin", 0, Destination.m_swaP), toMTP("Destination-m_swaC.bin", 2, Destination.m_swaC),
			toMTP("Transfer-m_typ.bin", 0, Transfer.m_typ), toMTP("Transfer-m_swaP.bin", 0, Transfer.m_swaP), toMTP("Transfer-m_swaC.bin", 2, Transfer.m_swaC),
			toMTP("Route-m_sw.bin", 0, Route.m_sw),
			toMTP("Crossing-m_my.bin", 0, Crossing.m_my), toMTP("Crossing-m_mx.bin", 0, Crossing.m_mx), toMTP("Crossing-m_aNI.bin", 0, Crossing.m_aNI),
			toMTP("Crossing-m_aNT.bin", 0, Crossing.m_aNT),
			toMTP("Car-m_swDI.bin", 0, Car.getAry_DI()), toMTP("Car-m_sbDTI.bin", 0, Car.getAry_DTI()), toMTP("Car-m_sbTRI.bin", 0, Car.getAry_TRI()),
			toMTP("Car-m_swNP.bin", 0, Car.getAry_NP()), toMTP("Car-m_fy.bin", 0, Car.getAry_fy()), toMTP("Car-m_fx.bin", 0, Car.getAry_fx()),
			toMTP("Car-m_ty.bin", 0, Car.getAry_ty()), toMTP("Car-m_tx.bin", 0, Car.getAry_tx()), toMTP("Car-m_SP.bin", 0, Car.getAry_SP()),
			toMTP("Car-m_RP.bin", 0, Car.getAry_RP())
		};
		return a;
	}

	/// <summary>
	/// ゲームをファイル fn に書く (getSaveAry の順に SPWrite)。書けなければ 0
	/// </summary>
	public unsafe byte saveGame(sbyte* fn)
	{
		MTP[] a = getSaveAry();
		DataOutputStream dos;
		try
		{
			dos = new DataOutputStream(System.IO.File.Create(new string(fn)));
		}
		catch (Exception)
		{
			return 0;
		}
		for (int i = 0; i < a.Length; i++)
		{
			// Each entry is written whole (idx -1). The first failure closes the file and returns
			// 0, leaving a partly written file.
			if (SPWrite(dos, a[i], -1) < 0)
			{
				dos.close();
				return 0;
			}
		}
		dos.close();
		return 1;
	}

	/// <summary>
	/// saveGame の書いたファイル fn を読み、地図の大きさを合わせて setSaveAry, loadGameProcess,
	/// startGame (保存した時のカーソルの所を 2D で見る)。開けなければ IOException (今のゲームはそのまま)
	/// </summary>
	public unsafe void loadGame(sbyte* fn)
	{
		MTP[] a = getSaveAry();
		// Entries are read in getSaveAry order into the current arrays, or into new ones where
		// sizes differ. SPRead results are not checked.
		DataInputStream dis = new DataInputStream(new FileInputStream(fn));
		for (int i = 0; i < a.Length; i++)
			SPRead(dis, a[i]);
		dis.close();
		// m_swa[6] is the mesh size, and m_swa[0] and m_swa[1] are the map height and width. They
		// are taken from the loaded array before setSaveAry installs it.
		setMeshSize(a[1].sw[6]);
		setMapSize(a[1].sw[0], a[1].sw[1]);
		setSaveAry(a);
		Sub.create(m_sba, m_swa, m_sdwa, m_la);
		// The loaded map arrays become the live ones before loadGameProcess runs.
		Map.m_aTyp = Map.m_aTyC;
		Map.m_aSLv = Map.m_aSLC;
		loadGameProcess();
		startGame();
		// 時計は今から進む (読み込む前の時刻から数えない)
		m_iFrame = getFrameTMS();
	}

	/// <summary>
	/// 設定 (saveStat の書いたもの: 版, ログイン ID とパスワード, 買った追加物, m_sba[20]) を読む。
	/// ファイルが無ければ openSavedata_0 が版 0 (中身なし) で作る。
	/// </summary>
	public void loadStat()
	{
		DataInputStream dis = openSavedata_0();
		if (dis == null)
			return;
		try
		{
			m_sbVer = dis.readByte();
			if (m_sbVer != 0)
			{
				readDIS(dis, LoginID);
				readDIS(dis, LoginPass);
				readDIS(dis, Plugin);
				m_sba[20] = dis.readByte();
			}
		}
		catch (IOException)
		{
		}
		// The stream is closed whether reading finished or stopped at an IOException; fields read
		// before the failure keep their new values.
		dis.close();
	}
}
