
//──────────────────────────────────────

// 車
class Car : JObject
{
	/// <summary>
	/// Slot pool shared by every static method. A slot whose m_swDI is negative is free, and add
	/// reuses it. It starts as null, so init or setAry must run before anything that calls size().
	/// </summary>
	public static Car[] obj = null;
	/// <summary>
	/// Enforced only by add. If the first free slot sits at or past this index, add refuses even
	/// when that slot exists.
	/// </summary>
	public static int m_max = 0;			// 最大数

	/// <summary>
	/// Scale applied in advance: each frame subtracts m_timesc * 40 from m_RP.
	/// </summary>
	public static int m_timesc = 0;			// 移動速度


	public short m_swDI;					// 行き先 
	public sbyte m_sbDTI;					// 登板情報（搭乗する場所） @see Destination Transfer.getTransferTyp()
	public sbyte m_sbTRI;					// 通った配管内の現在地 //@see Transfer .getGoalTYX()
	public short m_swNP;					// 車の現在位置を表す配管点


	public int m_fy;						// from y(point) どっから来た　yの実値
	public int m_fx;						// from x(point) どっから来た　xの実値
	public int m_ty;						// to y(point) どこに行く yの実値
	public int m_tx;						// to x(point) どこに行く　xの実値

	/// <summary>
	/// When negative, advance uses it as a frame countdown before the car starts moving.
	/// </summary>
	public int m_SP;						// 速度 単位0.1km/h
	/// <summary>
	/// Distance still to cover before reaching (m_ty, m_tx), in getLength_um units. advance lowers
	/// it, then adds the next segment's length each time it drops below zero, so any overshoot
	/// carries over.
	/// </summary>
	public long m_RP; //次の位置まで距離	//@see getLength_um	

	public Car(int di, int ms, int np)
	{
		m_swDI = (short)di;
		m_sbDTI = 0;
		m_sbTRI = 0;

		int ri = getRouteIndex();
		int my = Route.getFY(ri) * Map.m_ms;
		int mx = Route.getFX(ri) * Map.m_ms;

		// From and to lie 50 before and after the cell offset along the route's direction signs.
		// For example, with VYS 0 and VXS 1 the car runs from (my+50, mx) to (my+50, mx+100).
		m_fy = my + 50 - Route.getVYS(ri) * 50;
		m_fx = mx + 50 - Route.getVXS(ri) * 50;

		m_ty = my + 50 + Route.getVYS(ri) * 50;
		m_tx = mx + 50 + Route.getVXS(ri) * 50;

		m_SP = ms;
		// Leaving half the segment length puts the starting position midway between from and to.
		m_RP = getLength_um() / 2;
	}
	public Car()
	{
	}


	/// <summary>
	/// Takes the lowest free slot, or appends one slot if none is free. For example, with 3 valid
	/// cars and m_max 5, it resizes to 4 and returns 3. With m_max 3 it returns -1.
	/// </summary>
	public static int add(int di, int ms, int np)
	{
		int i;
		for (i = 0; i < size(); i++)
			if (obj[i].isValid() == 0)
				break;

		if (i >= m_max)
			return -1;

		if (i == size())
			resize(i + 1);

		obj[i] = new Car(di, ms, np);
		return i;
	}

	// 移動
	public static void advance(int cnt)
	{
		for (int i = 0; i < size(); i++)
		{
			Car obj_i = obj[i];

			// 無効ならやらん
			if (obj_i.isValid() == 0)
				continue;

			// 速度が設定されていなかった場合。フレーム単位
			int lcnt = cnt;
			// Example: m_SP -3 and cnt 5 make m_SP 2, so only the 2 frames past zero move the car
			// this call.
			if (obj_i.m_SP < 0)
			{
				obj_i.m_SP += cnt;
				if (obj_i.m_SP < 0)
					continue;
				lcnt = obj_i.m_SP;
			}

			// 位置を移動
			obj_i.m_RP -= m_timesc * 40L * lcnt;

			// 1個ブロック終わったら次。あまりは繰り越し。
			while (obj_i.m_RP < 0)
			{
				// Each pass handles one segment boundary: it picks the next point as a packed y/x
				// long in ryx, then shifts from/to and refills m_RP. Any break ends the car's
				// trip, and any continue re-runs with m_RP still negative.
				long ryx;

				// 目的地リミット
				int my = obj_i.getMY();
				int mx = obj_i.getMX();
				// Stops the vehicle once its cell leaves the map (y below Map.m_my, x below Map.m_mx).
				if (my < 0 || my >= Map.m_my || mx < 0 || mx >= Map.m_mx)
				{
					obj_i.delDestination();
					break;
				}


				// 交差点にいるなら
				if (obj_i.isToCrossing() != 0)
				{
					// Transfer types 3 and 5 take the crossing path, which is steered by the
					// route's target point at Route.m_sw[ai] and [ai+1].
					int ai = obj_i.getRouteTYXAddress();
					if (ai >= Route.m_sw.Length)
					{
						obj_i.delDestination();
						break;
					}

					// 引数の傾きに従う
					ryx = Crossing.getRoadNextRYX(my, mx, Route.m_sw[ai], Route.m_sw[ai + 1]);
					// -1 means the crossing gives no way toward this target. The route advances
					// and the crossing is asked once more with the new target.
					if (ryx == -1)
					{
						//次の経路へ行く
						obj_i.nextRoute();
						long ryx2 = obj_i.getRouteTYX();
						if (ryx2 == -1)		//無理な場合は削除
						{
							obj_i.delDestination();
							break;
						}

						ryx = Crossing.getRoadNextRYX(my, mx, TUJLib.toInt(ryx2, 0), TUJLib.toInt(ryx2, 1));
						if (ryx == -1)		//無理な場合は削除
						{
							obj_i.delDestination();
							break;
						}
					}
					else
					{
						// A valid crossing move from a cell the map marks as a road crossing ends
						// the car.
						if (Map.isRoadCross(my, mx) != 0)	//なぜかぶつかった場合、削除
						{
							obj_i.delDestination();
							break;
						}
					}
				}
				else
				{
					// Manhattan distance in cells from the current cell to the route target: 0
					// means the target is reached, 1 means it is adjacent.
					int gl = obj_i.getGoalLen();

					if (gl == 0)
					{
						// When another route or transfer remains, the loop re-runs against it
						// without moving.
						if (obj_i.nextRoute() != 0)
							continue;

						// Only the car is cleared here; unlike delDestination, the destination is
						// left in place even if no car uses it.
						obj_i.remove();
						break;
					}

					// 自分がいる道の特殊用途
					// 道での特殊用途

					if (gl == 1)
					{
						int ai = obj_i.getRouteTYXAddress();
						// Next to the target, the map supplies the point that leads onto it.
						ryx = Map.getRoadRTYX(my, mx, Route.m_sw[ai], Route.m_sw[ai + 1]);
						if (obj_i.m_ty == TUJLib.toInt(ryx, 0) && obj_i.m_tx == TUJLib.toInt(ryx, 1))
						{
							// ここなら主要道路へ
							obj_i.m_fy = my * Map.m_ms + 50;
							obj_i.m_fx = mx * Map.m_ms + 50;
							continue;
						}
					}
					else
					{
						if (Map.isRoadCross(my, mx) != 0)	//なぜかぶつかった場合、削除
						{
							obj_i.delDestination();
							break;
						}
						if (Map.isRoad(my, mx) == 0)		//なぜかいなくなった場合、削除
						{
							obj[i].delDestination();
							break;
						}

						// ふつー
						ryx = Map.getRoadNextRYX(my, mx, obj_i.getD4());
					}
				}


				// 到着地点±50メートルで
				if (obj_i.m_ty == TUJLib.toInt(ryx, 0) && obj_i.m_tx == TUJLib.toInt(ryx, 1))
				{
					// ここならなくなる
					obj_i.delDestination();
					break;
				}

				// 位置を次のブロックへ移動
				obj_i.m_fy = obj_i.m_ty;
				obj_i.m_fx = obj_i.m_tx;
				obj_i.m_ty = TUJLib.toInt(ryx, 0);
				obj_i.m_tx = TUJLib.toInt(ryx, 1);
				obj_i.m_RP += obj_i.getLength_um();
			}
		}
	}

	// 現在利用されているインデックスのカウント
	public static int count()
	{
		int cnt = 0;
		for (int i = size() - 1; i >= 0; i--)
		{
			if (obj[i].isValid() != 0)
				cnt++;
		}
		return cnt;
	}

	// 行き先を削除する 
	public void delDestination()
	{
		// The index is saved before remove() clears m_swDI, so this car no longer counts when the
		// loop looks for other users of the destination.
		int di = m_swDI;
		remove();
		if (di < 0)
			return;

		int i;
		for (i = 0; i < size(); i++)
		{
			if (obj[i].isValid() == 0)
				continue;

			if (obj[i].m_swDI == di)
				break;
		}

		// No other valid car shares the destination, so it is deleted too.
		if (i == size())
			Destination.del(di);
	}

	//現在地と次の位置から
	public float getAngle()
	{
		return TUJLib.getAngle(getVY(), getVX());
	}
	public int getAngleZ()
	{
		return 0;
	}
	public int getD4()
	{
		int r;
		// Offsets of the target point inside the current cell pick an edge code. The x offset 0
		// gives 0, the y offset 0 gives 1, the x offset Map.m_ms gives 2, and anything else gives
		// 3. The result is passed to Map.getRoadNextRYX.
		int my = m_ty - getMY() * Map.m_ms;
		int mx = m_tx - getMX() * Map.m_ms;
		if (mx == 0) r = 0;
		else if (my == 0) r = 1;
		else if (mx == Map.m_ms) r = 2;
		else r = 3;
		return r;
	}
	public int getDI()
	{
		return m_swDI;
	}
	public static Car getObj(int i)
	{
		return (isValid(i) != 0) ? obj[i] : null;
	}
	// [my] 配管内の現在地
	public int getMY() { int r = (m_ty + getVYS()) / Map.m_ms; return r; }
	// [my] 配管内の現在地
	public int getMX() { int r = (m_tx + getVXS()) / Map.m_ms; return r; }
	public int getVY() { int r = m_ty - m_fy; return r; }
	public int getVX() { int r = m_tx - m_fx; return r; }
	/// <summary>
	/// getMY and getMX add these signs to the target coordinate, so a target lying exactly on a
	/// cell border counts in the cell ahead. Moving +y to m_ty = k*Map.m_ms gives cell k; moving -y
	/// gives cell k-1.
	/// </summary>
	public int getVYS() { int r = TUJLib.getSign(getVY()); return r; }
	public int getVXS() { int r = TUJLib.getSign(getVX()); return r; }
	
	// 次の仕様に行く
	public byte nextRoute()
	{
		// Advances to the next route within the current transfer. If that route does not exist, it
		// restarts at route 0 of the next transfer. Returns 0 only when no further transfer
		// exists.
		m_sbTRI++;
		if (getRouteIndex() >= 0)
			return 1;

		m_sbTRI = 0;
		m_sbDTI++;
		return (getTransferIndex() >= 0) ? (byte)1 : (byte)0;
	}

	// ゴールまでの長さ
	public int getGoalLen()
	{
		long ryx = getRouteTYX();
		// Returns -1 when there is no route target. Otherwise it returns the distance summed over
		// both axes.
		return (ryx == -1) ? -1 : TUJLib.abs(TUJLib.toInt(ryx, 0) - getMY()) + TUJLib.abs(TUJLib.toInt(ryx, 1) - getMX());
	}

	// 目標地点
	public long getRouteTYX()
	{
		int ai = getRouteTYXAddress();
		// -1 marks a route address outside Route.m_sw.
		return (ai < 0 || ai >= Route.m_sw.Length) ? -1 : TUJLib.toLong(Route.m_sw[ai], Route.m_sw[ai + 1]);
	}

	// @see Destination .setRouteTransferObj(through)
	public int getRouteIndex()
	{
		int ri = Destination.getRouteIndex(m_swDI, m_sbDTI, m_sbTRI);
		return ri;
	}

	public int getRouteTYXAddress()
	{
		int ta = Destination.getRouteTYXAddress(m_swDI, m_sbDTI, m_sbTRI);
		return ta;
	}

	public int getTransferIndex()
	{
		int ti = Destination.getTI(m_swDI, m_sbDTI);
		return ti;
	}

	// 登板タイプ
	public int getTransferTyp()
	{
		int typ = Destination.getTransferTyp(m_swDI, m_sbDTI);
		return typ;
	}

	// [num] その時点で走った距離 @see m_RP
	public long getLength_um()
	{
		long len = Sub.getLength_um(m_fy, m_fx, m_ty, m_tx);
		return len;
	}

	// getRYXq で整数化してから, キャラクタのでかさぶんだけ適当にずらすのがよい
	public int[] getRYX()
	{
		int[] ryx = null;
		ryx = new int[2];
		ryx[0] = m_ty;
		ryx[1] = m_tx;
		// Interpolates backward from the target by the fraction of the segment still left. For
		// example, from x 0 to x 100 with a quarter remaining gives x 75.
		float f_RP = (float)(m_RP / (float)getLength_um());
		ryx[0] = (int)(ryx[0] - (m_ty - m_fy) * f_RP);
		ryx[1] = (int)(ryx[1] - (m_tx - m_fx) * f_RP);
		return ryx;
	}

	public long getRYXq()
	{
		// Same interpolation as getRYX, returned as one packed long.
		int y = m_ty;
		int x = m_tx;
		float f_RP = (float)(m_RP / (float)getLength_um());
		y = (int)(y - (m_ty - m_fy) * f_RP);
		x = (int)(x - (m_tx - m_fx) * f_RP);
		return TUJLib.toLong(y, x);
	}

	// 初期化
	public static void init()
	{
		resize(0);
	}

	// 交差点にいるのか
	public byte isToCrossing()
	{
		// Only these two transfer types count as crossings; every other type returns 0.
		switch (getTransferTyp())
		{
			case 3:
			case 5:
			return 1;
		}
		return 0;
	}

	// 目的地を使っているか
	public static byte isUseDestination(int di)
	{
		for (int i = size() - 1; i >= 0; i--)
		{
			if (obj[i].isValid() != 0 && obj[i].m_swDI == di)
				return 1;
		}
		return 0;
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && obj[i].isValid() != 0) ? (byte)1 : (byte)0;
	}
	//有効かどうか
	public byte isValid()
	{
		// Validity depends solely on m_swDI, so remove() and setAry_DI decide which slots are
		// live.
		return (m_swDI < 0) ? (byte)0 : (byte)1;
	}

	// この種のオブジェクトを削除する
	public void remove()
	{
		// The object stays in the array so add can overwrite the slot later.
		m_swDI = -1;
		m_RP = 0;
	}

	/// <summary>
	/// Copies the first min(n, old length) entries. Any slots beyond the old length stay null until
	/// filled, and n 0 empties the pool.
	/// </summary>
	public static void resize(int n)
	{
		Car[] new_obj = null;
		new_obj = new Car[n];

		if (n > 0 && obj != null)
		{
			int j;
			if (n < obj.Length)
			{
				j = n;
			}
			else
			{
				j = obj.Length;
			}
			JSystem.arraycopy(obj, 0, new_obj, 0, j);
		}

		obj = new_obj;
	}

	// マップ上の座標から, そこにいるオブジェクトのインデックスを調べる
	public static int[] searchIndex(int y, int x, int s)
	{
		int[] r = null;
		int[] ryx = null;
		r = new int[0];
		for (int i = size() - 1; i >= 0; i--)
		{
			if (obj[i].isValid() == 0)
				continue;
			ryx = obj[i].getRYX();
			if (ryx == null)
				continue;
			// Square test: a car matches when both interpolated coordinates are within s of (y,
			// x).
			if (ryx[0] >= y - s && ryx[0] <= y + s
			&& ryx[1] >= x - s && ryx[1] <= x + s)
			{
				r = TUJLib.arrayadd(r, i);
			}
		}
		return r;
	}

	// 容量
	public static int size()
	{
		return obj.Length;
	}

	/// <summary>
	/// These getAry_ methods and the setAry_ methods below move the pool in and out as one array
	/// per field, index for index.
	/// </summary>
	public static short[] getAry_DI()
	{
		short[] ro = null;
		ro = new short[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_swDI;
		}
		return ro;
	}
	public static sbyte[] getAry_DTI()
	{
		sbyte[] ro = null;
		ro = new sbyte[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_sbDTI;
		}
		return ro;
	}
	public static sbyte[] getAry_TRI()
	{
		sbyte[] ro = null;
		ro = new sbyte[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_sbTRI;
		}
		return ro;
	}
	public static short[] getAry_NP()
	{
		short[] ro = null;
		ro = new short[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_swNP;
		}
		return ro;
	}
	public static int[] getAry_fy()
	{
		int[] ro = null;
		ro = new int[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_fy;
		}
		return ro;
	}
	public static int[] getAry_fx()
	{
		int[] ro = null;
		ro = new int[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_fx;
		}
		return ro;
	}
	public static int[] getAry_ty()
	{
		int[] ro = null;
		ro = new int[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_ty;
		}
		return ro;
	}
	public static int[] getAry_tx()
	{
		int[] ro = null;
		ro = new int[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_tx;
		}
		return ro;
	}
	public static int[] getAry_SP()
	{
		int[] ro = null;
		ro = new int[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_SP;
		}
		return ro;
	}
	public static long[] getAry_RP()
	{
		long[] ro = null;
		ro = new long[obj.Length];
		for (int i = 0; i < obj.Length; i++)
		{
			ro[i] = obj[i].m_RP;
		}
		return ro;
	}

	/// <summary>
	/// Fresh cars have m_swDI 0 and so count as valid. setAry must therefore run first, and
	/// setAry_DI must then write the saved indices before the pool is used.
	/// </summary>
	public static void setAry(int size)
	{
		resize(size);
		for (int i = 0; i < size; i++)
			obj[i] = new Car();
	}
	public static void setAry_DI(short[] src)
	{
		// Writes src.Length entries, so src must not be longer than the pool sized by setAry. The
		// same holds for the other setAry_ methods.
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_swDI = src[i];
		}
	}
	public static void setAry_DTI(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_sbDTI = src[i];
		}
	}
	public static void setAry_TRI(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_sbTRI = src[i];
		}
	}
	public static void setAry_NP(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_swNP = src[i];
		}
	}
	public static void setAry_fy(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_fy = src[i];
		}
	}
	public static void setAry_fx(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_fx = src[i];
		}
	}
	public static void setAry_ty(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_ty = src[i];
		}
	}
	public static void setAry_tx(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_tx = src[i];
		}
	}
	public static void setAry_SP(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_SP = src[i];
		}
	}
	public static void setAry_RP(long[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_RP = src[i];
		}
	}
}
