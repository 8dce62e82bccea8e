/*
 * Generates and grows the town on the map. createScenarioMap searches for flat ground at height 80
 * near the cursor. There it lays a long rail, FoBuild pairs, two stations and a train. Several
 * road walkers step in half- or full-cell units of m_swa[6] and call createRoad, which recomputes
 * the shape type of the cell and of its road neighbours. develop grows housing and commercial
 * buildings around stations from their demand counters and the block land values, and advances the
 * roads held in RoadExtend. The remaining helpers convert between cell, block and draw-index
 * coordinates, and clear cached ground entries after a cell changes. putMap3D and putBox3D draw
 * the 3D view.
 */
using System;


partial class MainCanvas : CanvasEx
{
	//--------------------------------------------------
	//--   初期化
	//--------------------------------------------------

	public byte createScenarioMap()
	{
		// Returns 1 when the scenario could be laid out and 0 otherwise. The start cell is the
		// cursor (m_swa[4], m_swa[5]). It is moved toward the map's middle before the height
		// search. v and b record which way it moved, and later steps use them to place the
		// stations and the rail.
		Int32 y,x,t,a,b,v;
		Byte r=1;
		y=m_swa[4];
		x=m_swa[5];


		System.GC.Collect();
		putDT();



		// In the upper half the row moves 7 down and v becomes -1. Otherwise it moves 6 up and v
		// becomes +1.
		if(y < Map.m_my/2)
		{
			y=y+7;
			v=-1;
		}else{
			y=y-6;
			v= 1;
		}

		if(x < Map.m_mx/2)
		{
			x=x+4;
			b= 1;
		}else{
			x=x-4;
			b=-1;
		}

		// This makes up to 51 probes. Each probe moves one row toward the lower of the two
		// vertical neighbours, and ties go to y+1. The search stops as soon as a cell of height 80
		// is found.
		for(t=50;t>=0 ;t=t-1 )
		{
			if(Map.getZ(y,x)==80) break;

			if(Map.getZ(y-1,x) < Map.getZ(y+1,x))
			{
				y=y-1;
			}else{
				y=y+1;
			}
		}

		if(Map.getZ(y,x) != 80)
		{
			r=0;
		}else{
			//駅設置
			m_swa[4]=(Int16)y;
			m_swa[5]=(Int16)x;
			// Stores the chosen cell's centre in rail units. For example, with m_swa[6]=100 and
			// row 10, this gives 10*100+50=1050.
			m_sdwa[13]=m_swa[4]*m_swa[6]+m_swa[6]/2;
			m_sdwa[14]=m_swa[5]*m_swa[6]+m_swa[6]/2;


			//駅中線
			Int32 my=m_swa[6]*v;
			// ry is the centre of the station row. rxH is the left edge of the station column. rxL
			// is 108 cells further in direction b.
			Int32 ry=m_swa[4]*m_swa[6]+m_swa[6]/2;
	
			Int32 rxH=m_swa[5]*m_swa[6];
			//線路の長さ
			Int32 LY=m_swa[6]*108*b;
			Int32 rxL=rxH+LY;
	
			// new3 and new4 lie two cells beyond each end of the 108-cell span. Both of these
			// points must be at height 80 before anything is built.
			Int32 new1=my*2;
			Int32 new2=m_swa[6]*b*2;
			Int32 new3=rxH-new2;
			Int32 new4=rxL+new2;
			
			if(Map.getZ_RYX(ry,new3)!=80 || Map.getZ_RYX(ry,new4)!=80)
			{
				r=0;
			} else {
				constructRailMorido(0 ,9, ry,new3, ry,new4);

				//上下分塔設置
				for(t=0; t<5 ; t=t+1 )
				{
					// For t=0..4, NY is 0, 25, 50, 75 and 100 cells in direction b. Each FoBuild
					// pair spans rxH±new1 shifted by NY along the rail row.
					Int32 NY=m_swa[6]*t*25*b;
					Int32 f=constructFoBuild(0,ry,rxH+new1+NY, ry,rxH-new1+NY);
	
					Int32 i=FoBuild.m_fo[f];
				
					//線路への接続
					for(a=0; a<Sub.getDiaCount() ; a=a+1 )
					{
						// Form.m_DD holds Sub.getDiaCount() entries per FoBuild index. Every entry
						// of row i is set to 3.
						Form.m_DD[i*Sub.getDiaCount()+a]=3;
					}
	
	
					// Only the first two positions get a station. Each one sits one row toward v
					// from the rail row, at column x and at column x+25*b.
					if(t < 2)
					{
						constructStation(0, y+v, x+t*25*b);
	
					}

				}

				//下り首都圏設置
				constructFoBuild(1, ry,rxH+new1+m_swa[6]*108*b, ry,rxH-new1+m_swa[6]*108*b);
				

				//列車設置
				buyTrain_main(0, 2, 0);


				//入庫
				Int32[] RYX=Rail.getAll_RYX(ry,new3);
				// The train is placed at the new3 end. Its direction comes from the first rail
				// that Rail.getAll_RYX reports at that point, so at least one rail must start
				// there.
				Train.setRail(0, ry,new3, Rail.getVectorY(RYX[0]),Rail.getVectorX(RYX[0]));

				r=1;
			}


		}
		return r;
	}

    public Int32[] createMap_extendRoadN(Int32 ry,Int32 rx ,Int32 vy,Int32 vx )
    {
		// Walks a random road from (ry,rx) in rail units, starting in direction (vy,vx). Each
		// outer round draws a run length of l*2+RND_get(l*4), where l=9-m_sba[17]. For example,
		// m_sba[17]=5 gives l=4 and a run of 8+RND_get(16) steps. The walk returns {ry, rx, fy,
		// fx}, which are its end point and its last direction.
		Int32 fy=vy,fx=vx;
		Int32 t,tt;
		Int32 by,bx;
		Int32[] r=null;
		Int32 i=0;
		Int32 l;
		Int32 ci,cx;
		Byte end=1;

		for(;end != 0;i=i+1 )
		{
			l=9-m_sba[17];
			t=RND_get(l*4)+l*2;
		
		

			// From the third round on, only the component across the main axis wanders. If it is
			// 0, it is changed by RND_get(3)-1. If it is non-zero, it may be reset to 0, but only
			// when the position lies on a cell boundary and RND_get(2) gives 0.
			if(i > 1)
			{
				if(vy == 0)
				{
					if(fy == 0)
					{
						fy=fy + (RND_get(3)-1);
					}else{
						if((rx % m_swa[6]==0) && RND_get(2)==0)
						{
							fy=0;
						}
					}
				}else{
					if(fx == 0)
					{
						fx=fx + (RND_get(3)-1);
					}else{
						if((ry % m_swa[6]==0) && RND_get(2)==0)
						{
							fx=0;
						}
					}
				}
			}


			for(tt=t; tt > 0 ; tt=tt-1 )
			{

				ci=ry;
				cx=rx;
				// A diagonal step moves half a cell on both axes, and a straight step moves a full
				// cell.
				if(fy != 0 && fx != 0)
				{
					ci=ci+fy*(m_swa[6]/2);
					cx=cx+fx*(m_swa[6]/2);
				}else{
					ci=ci+fy*m_swa[6];
					cx=cx+fx*m_swa[6];
				}

				//道路を引きます
				bx=(rx+cx)/2/m_swa[6];
				by=(ry+ci)/2/m_swa[6];
				ry=ci;
				rx=cx;
				// The road goes into the cell under the midpoint of the step just taken.
				createRoad(by,bx);
			
				// The whole walk ends when the road cell hits row or column 5, row m_swa[0]-6 or
				// column m_swa[1]-6 exactly.
				if(by==5 || by == m_swa[0]-6 || bx == 5  || bx == m_swa[1]-6)
				{
					end= 0;
					break;
				}
			}
		}


		r=new Int32[]{ry,rx, fy,fx};
		return r;
	}



	
	public Int32[] createMap_extendRoadP(Int32[] p,Int32 idx)
	{
		Int32 by,bx;
		Int32[] r=null;

		// p is a flat array of 4-entry records (y, x, vy, vx). idx2 is the next record, wrapping
		// around to the first. The target cell starts at the midpoint of the two record positions.
		Int32 idx2=(idx+4)%p.Length;
		by=(p[idx]+p[idx2])/2/m_swa[6];
		bx=(p[idx+1]+p[idx2+1])/2/m_swa[6];
		// The target is pushed away from the map centre on each axis by RND_get of a quarter of
		// the map size. It is then clamped to 3..size-4.
		if(by<m_swa[0]/2)
		{
			//上側
			by=by-RND_get(m_swa[0]/4);
			if(by<3 ) by=3;
		}else{
			//下側
			by=by+RND_get(m_swa[0]/4);
			if(by>m_swa[0]-4) by=m_swa[0]-4;
		}

		if(bx<m_swa[1]/2)
		{
			//左側
			bx=bx-RND_get(m_swa[1]/4);
			if(bx<3 ) bx=3;
		}else{
			//右側
			bx=bx+RND_get(m_swa[1]/4);
			if(bx>m_swa[1]-4) bx=m_swa[1]-4;
		}



		// Two roads are drawn to the same target. Each starts from one record, turned by +90 and
		// by -90 degrees respectively.
		createMap_extendRoadP_main(curve(p,idx,90),by,bx);
		createMap_extendRoadP_main(curve(p,idx2,-90),by,bx);

		r=new Int32[]{by,bx};

		return r;
	}
	
	public void createMap_extendRoadP_main(Int32[] p,Int32 my,Int32 mx)
	{
		// Lays road from (p[0],p[1]) in direction (p[2],p[3]). The loop ends only when the road
		// cell equals (my,mx).
		Int32 fy=0,fx=0;
		int t=0;
		Int32 ry1=p[0],rx1=p[1];
		fy=p[2];
		fx=p[3];
		for(;;t=t+1)
		{
			Int32 ry2=ry1;
			Int32 rx2=rx1;

			if(fy == 0)
			{
				rx2=rx2+fx*m_swa[6];
			}else if(fx == 0){
				ry2=ry2+fy*m_swa[6];
			}else{
				ry2=ry2+fy*(m_swa[6]/2);
				rx2=rx2+fx*(m_swa[6]/2);
			}
			
			
			
			
			Int32 by=(ry1+ry2)/2/m_swa[6];
			Int32 bx=(rx1+rx2)/2/m_swa[6];
			
			//道路を引きます
			createRoad(by,bx);

			if(by==my && bx==mx)
			{
				break;
			}
			
			ry1=ry2;
			rx1=rx2;

			// The first two steps always keep the starting direction.
			if(t < 2) continue;
			// Up to step 9, the direction is also kept while the cell stays more than one cell
			// inside the map edge.
			if(t < 10)
			{
				if(by > 1 && by < m_swa[0]-2 && bx > 1 && bx < m_swa[1]-2) continue;
			}
			// After that, each step heads toward the target's sign on both axes. The road
			// therefore runs diagonally until one axis matches, then straight.
			fy=getSign(my-by);
			fx=getSign(mx-bx);

		}
	}
	

    /// <summary>
    /// Draws a random cell, which is retried while any of its four neighbours is already road. It
    /// lays road there, then starts four walkers from the midpoints of its four edges, heading +x,
    /// +y, -x and -y. It returns the chosen cell.
    /// </summary>
    public Int32[] createMap_extendRoadC(Int32 rmy,Int32 smy,Int32 rmx,Int32 smx)
    {
		Int32 by,bx;
		Int32[] r=null;
		
		do
		{	
			by=smy+RND_get(rmy);
			bx=smx+RND_get(rmx);
		}while(searchNeiRoad4(by,bx,0)>=0);

		//道路を引きます
		createRoad(by,bx);
		
		createMap_extendRoadC_main(by*m_swa[6]+m_swa[6]/2,bx*m_swa[6]+m_swa[6] ,0, 1);
		createMap_extendRoadC_main(by*m_swa[6]+m_swa[6],bx*m_swa[6]+m_swa[6]/2 ,1, 0);
		
		createMap_extendRoadC_main(by*m_swa[6]+m_swa[6]/2,bx*m_swa[6] ,0,-1);
		createMap_extendRoadC_main(by*m_swa[6],bx*m_swa[6]+m_swa[6]/2 ,-1,0);
		
		
		r=new Int32[]{by,bx};
		return r;
	}

	public void createMap_extendRoadC_main(Int32 ry,Int32 rx ,Int32 vy,Int32 vx)
	{
		// Walks one road step at a time from (ry,rx). It stops when it joins a junction or comes
		// within two cells of the map edge.
		Int32 fy=vy,fx=vx;
		
		Int32 t=0;
		Int32 ci,cx;
		Int32 by,bx,id;
		for(;;t=t+1)
		{
			ci=ry;
			cx=rx;

			if(fy == 0)
			{
				cx=cx+fx*m_swa[6];
			}else if(fx == 0){
				ci=ci+fy*m_swa[6];
			}else{
				ci=ci+fy*(m_swa[6]/2);
				cx=cx+fx*(m_swa[6]/2);
			}

			//道路を引きます
			by=(ci+ry)/2/m_swa[6];
			bx=(cx+rx)/2/m_swa[6];

			id=createRoad(by,bx);

			// The first step is exempt from the junction stop. It sits next to the seed cell that
			// createMap_extendRoadC has just made road.
			if(t > 0)
			{
				// createRoad_main returns 11 plus pow_2 per road neighbour. With weights 1, 2, 4
				// and 8, these ids are the cells with three or four road neighbours.
				if(id == 18 || id == 22 || id == 24 || id == 25 || id == 26) break;
			}
			
			ry=ci;
			rx=cx;

			// The direction may wander only on steps 8, 12, 16 and so on. This uses the same rule
			// as createMap_extendRoadN.
			if(t > 5 && t%4 == 0)
			{
				if(vy == 0)
				{
					if(fy == 0)
					{
						fy=fy + (RND_get(3)-1);
					}else{
						if((rx % m_swa[6]==0) && RND_get(2)==0)
						{
							fy=0;
						}
					}
				}else{
					if(fx == 0)
					{
						fx=fx + (RND_get(3)-1);
					}else{
						if((ry % m_swa[6]==0) && RND_get(2)==0)
						{
							fx=0;
						}
					}
				}
			}
			if(by < 2) break;
			if(by > m_swa[0]-3) break;
			if(bx < 2) break;
			if(bx > m_swa[1]-3) break;
		}
	}



	//-------

	public Int32[] curve(Int32[] p,Int32 idx, Int32 an)
	{
		// Steps back half a cell along the record's direction, turns that direction by an degrees,
		// and steps half a cell along the new one. Taking the sign of sin and cos keeps each new
		// component at -1, 0 or +1.
		Int32[] r=null;
		r=new Int32[4];

		r[0]=p[idx]-   p[idx+2]*(m_swa[6]/2);
		r[1]=p[idx+1]-   p[idx+3]*(m_swa[6]/2);
		// Adding 360 means a negative an like -90 does not produce a negative remainder.
		Int32 ang=(TUJLib.getAngleYX360(p[idx+2], p[idx+3])+360+an)%360;
		r[2]=TUJLib.getSign(FastMath.sin( ang ));
		r[3]=TUJLib.getSign(FastMath.cos( ang ));
		r[0]=r[0]+r[2]*(m_swa[6]/2);
		r[1]=r[1]+r[3]*(m_swa[6]/2);

		return r;
	}



	//--------------------------------
	//      作成 道路
	//--------------------------------
	
	public Int32 createRoad(Int32 my,Int32 mx)
	{
		// Returns -2 off the map and -1 for type 27, which is left unchanged. Otherwise it returns
		// the new road type.
		Int32 id;
		if(my < 0 || my >= Map.m_my ||  mx < 0 || mx >= Map.m_mx)
		{
			id=-2;
		}else if(getMapTyp(my,mx) == 27){
			id=-1;
		}else{

			Int32 r=createRoad_main(my,mx);
			
			Int32 d4, yy,xx;
			// Each neighbour that is already road gets its shape recomputed, because it now has
			// this cell as a road neighbour. The centre must be written first so that those
			// neighbours can see it.
			for(d4=0; d4 < 4; d4=d4+1)
			{
				yy=my+getVY4(d4);
				xx=mx+getVX4(d4);

				if(isRoad(yy,xx) != 0)
				{
					createRoad_main(yy,xx);					
				}
			}
			

			id=r;
		}
		return id;
	}

	public void createRoad(Int32[] myx)
	{
		// Coordinates come in (my,mx) pairs and are handled from the last pair to the first.
		// m_sqwCost is charged once for the whole list.
		Int32 cnt;
		for(cnt=myx.Length-2; cnt >= 0; cnt=cnt-2)
		{
			createRoad(myx[cnt],myx[cnt+1]);
		}
		addFund(- m_sqwCost);
	}

	public void createRoad()
	{
		// A negative cost leaves the map and the funds untouched. Otherwise the road goes at the
		// cursor cell.
		if(m_sqwCost < 0)
		{

		}else{
			createRoad(m_swa[4],m_swa[5]);

			addFund(- m_sqwCost);
		}
	}

	public Int32 createRoad_main(Int32 my,Int32 mx)
	{
		// Builds a direction mask. searchNeiRoad4 jumps to the next road neighbour, and the loop's
		// increment then moves past it. For example, road at +x (d4 0) and at -y (d4 3) gives 1+8,
		// so the cell becomes type 20.
		Int32 id=0,d4;
		for(d4=0;d4 < 4;d4=d4+1)
		{
			d4=searchNeiRoad4(my,mx,d4);
			if(d4 < 0 )
			{
				break;
			}
			id=id+pow_2(d4);
			
		}

		// Any building is removed before the cell becomes road. A crossing is registered if
		// Map.isRoadCross reports one. The ground cache for the cell is cleared so it is redrawn.
		Building.remove(my,mx);
		setMapTyp(my,mx,id+11,1);
		if(Map.isRoadCross(my,mx) != 0)
		{
			Crossing.add(my,mx);
		}

		clearGroundID(my,mx);

		return id+11;
	}
	
	

	public void createMap_building(Int32 my,Int32 mx)
	{
		// Makes 8 tries within ±3 cells at type 40 or 41, since RND_get(5)/3 gives 0 or 1. It then
		// makes 16 tries within ±5 cells at type 28 or 29. Only cells of type 5 are built on.
		Int32 a;
		for(a=0;a < 8;a=a+1)
		{
			//建物設置
			Int32 yy=my+RND_get(7)-3;
			Int32 xx=mx+RND_get(7)-3;
			if(getMapTyp(yy,xx)==5)
			{
				// m_iIdx++ uses up one index for every building that is actually placed.
				constructBuilding_main(yy,xx,40+RND_get(5)/3,-1,m_iIdx++);
			}
		}


		for(a=0;a < 16;a=a+1)
		{
			//建物設置
			Int32 yy=my+RND_get(11)-5;
			Int32 xx=mx+RND_get(11)-5;
			if(getMapTyp(yy,xx)==5)
			{
				constructBuilding_main(yy,xx,28+RND_get(5)/3,-1,m_iIdx++);
			}
		}

	}

	

	public Byte isRoad(Int32 my,Int32 mx)
	{
		Byte r;
		r=isRoad(getMapTyp(my,mx));
		return r;
	}


	public Byte isRoad(Int32 t)
	{
		Byte r;
		// Road types are 11..26, which gives 16 values, one per neighbour mask.
		if(t >= 11 && t <= 26) r=1;
		else r=0;

		return r;
	}


	//前後左右、おなじ道路が、あるか否か
	public Int32 searchNeiRoad4(Int32 my,Int32 mx,Int32 d4)
	{
		// Scans directions from d4 up to 3 and returns the first one whose neighbour is road, or
		// -1. Starting from d4 lets callers resume the scan after a hit.
		Int32 r=-1;
		
		for(; d4 < 4;d4=d4+1)
		{
			if(isRoad(getMapTyp(my+getVY4(d4),mx+getVX4(d4))) != 0)
			{
				r=d4;
				break;
			}

		}
		return r;
	}
	
	
	//前後左右
	public Int32 getVY4(Int32 d4)
	{
		// The direction order is 0 for +x, 1 for +y, 2 for -x and 3 for -y. Any other value gives
		// 0.
		Int32 r;
		if(d4==1)
		{
			r=1;
		}else if(d4==3){
			r=-1;
		}else{
			r=0;
		}
		return r;
	}
	public Int32 getVX4(Int32 d4)
	{
		Int32 r;
		if(d4==0)
		{
			r=1;
		}else if(d4==2){
			r=-1;
		}else{
			r=0;
		}
		return r;
	}
	


	//8方向
	public Int32 getVY8(Int32 d8)
	{
		Int32 r;
		// Takes the sign of sin(d8*45), so each of the eight directions maps to -1, 0 or +1 per
		// axis.
		r=TUJLib.getSign(FastMath.sin( d8*45 ) );
		return r;
	}
	public Int32 getVX8(Int32 d8)
	{
		Int32 r;
		r=TUJLib.getSign(FastMath.cos( d8*45 ) );
		return r;
	}


	public Vector3D createNormalArray(Int32[] ia,Int32 idx)
	{
		// Takes the three vertices starting at idx and returns the cross product of (v1-v0) and
		// (v2-v0), left unnormalised.
		Vector3D a=null;
		Vector3D b=null;
		a=new Vector3D(ia[idx+3]-ia[idx],ia[idx+4]-ia[idx+1], ia[idx+5]-ia[idx+2]);
		b=new Vector3D(ia[idx+6]-ia[idx],ia[idx+7]-ia[idx+1], ia[idx+8]-ia[idx+2]);
		a.cross(b);
		
		return a;
		
	}
	

	public void createNormalArray(Primitive pr)
	{
		Int32 cnt;
		Int32[] na=null;
		Vector3D ve=null;
		// Nothing is done when m_bBuNorNow is 0.
		if(m_bBuNorNow == 0) return;


		// Each face takes 12 ints (four vertices), or 9 for primitive type 3 (three vertices).
		// Normals are scaled by 4096 before Primitive.normalize.
		Int32 i=12;
		if(pr.getPrimitiveType() == 3) i=9;
		na=pr.getNormalArray();
		for(cnt=0;cnt < pr.size() ;cnt=cnt+1)
		{

			ve=createNormalArray(pr.getVertexArray(),cnt*i);
			na[cnt*3+0]=(Int32)(ve.getX()*4096);
			na[cnt*3+1]=(Int32)(ve.getY()*4096);
			na[cnt*3+2]=(Int32)(ve.getZ()*4096);
			Primitive.normalize(na,cnt*3);
		}
	}
	

    public void checkMapVal_myx(Int32 my,Int32 mx)
    {
        checkMapVal_byx(my/Map.m_bms,mx/Map.m_bms);
	}
    public void checkMapVal(Int32 i)
    {
        checkMapVal_byx(i/Sub.m_iBX,i%Sub.m_iBX);
	}

    public void checkMapVal_byx(Int32 by,Int32 bx)
    {
		// Only odd values, the ones marked by setMapValBit_byx, are adjusted. Adding ±1 makes the
		// value even. For example, v=7 with m_sba[17]=3 and a neighbour maximum of 12 gives 12>10,
		// so v becomes 8.
		Int32 v=getMapVal_byx(by,bx);

		//最低より低いのなら調整の対象から外す
		if((v&0x01) == 0) return;

        //上下左右と比べて、自分の値が小さいのなら大きく
        if(getNeiMapValMax_byx(by,bx) > v+ m_sba[17]    )
        {
            addMapVal_byx(by,bx,1);
        }else{
            addMapVal_byx(by,bx,-1);
        }

		// Marking the four neighbours lets later checks spread the smoothing outward.
		setMapValBit_byx(by-1,bx,1);
		setMapValBit_byx(by+1,bx,1);
		setMapValBit_byx(by,bx-1,1);
		setMapValBit_byx(by,bx+1,1);
	}


	//都市計画
	public void develop()
	{
		// Runs three passes. The first covers valid non-yard stations. The second covers valid
		// StBuild objects. The third advances every valid RoadExtend entry.
		Int32 sta,d;
		Int32 my,mx,t,vy,vx,val,i;

		for(sta=Station.size()-1; sta >= 0;sta=sta-1)
		{
			if(Station.isValid(sta) == 0 || Station.isYard(sta) != 0) continue;

			develop_main(sta,-1);
		}

		

		for(sta=StBuild.size()-1; sta >= 0;sta=sta-1)
		{
			if(StBuild.isValid(sta) == 0) continue;
			
			develop_main(-1,sta);
		}
		
		
		for(i=0;i < RoadExtend.size() ;i=i+1)
		{
			if(RoadExtend.isValid(i) == 0) continue;

			my=RoadExtend.m_my[i];
			mx=RoadExtend.m_mx[i];

			vy=RoadExtend.m_vy[i];
			vx=RoadExtend.m_vx[i];

			// t is the cell that the entry would extend into next.
			t=getMapTyp(my+vy,mx+vx);

			if(t==27)
			{
				RoadExtend.erase(i);
				continue;
			}
			// Types 7, 8 and 9 ahead make the entry try to turn instead of extending.
			switch(t)
			{
				case 7:
				case 9:
				case 8:
					extendRoadCurve(i);
					continue;
			}
			val=getMapTyp(my,mx);
			// When the current cell and the cell ahead are the same straight type, 16 or 21, vy
			// and vx are swapped and the road is not extended this turn.
			if(val==t && (val==16 || val==21))
			{
				//十字路か十字路
				RoadExtend.m_vy[i]=(SByte)vx;
				RoadExtend.m_vx[i]=(SByte)vy;
				continue;
			}
			
			// Only one pass in 16 goes on to extend the road.
			if(RND_get(16) > 0) continue;


			val=RoadExtend.m_sb[i];
			// The land value must be at least a quarter of the Manhattan distance to the entry's
			// StBuild. For example, a distance of 40 needs a value of 10.
			if(getMapVal_myx(my,mx) < (Math.Abs(StBuild.obj[val].m_my-my)+Math.Abs(StBuild.obj[val].m_mx-mx))/4 ) continue;
			if(extendRoad(my,mx,vy,vx) != 0)
			{
				RoadExtend.advance(i);
				if(Map.isRoadCurve(my+vy,mx+vx) != 0)
				{
					//曲がり角を見る。
					extendRoadCurve(i);
				}


				//周囲より低い値なら整える
				d=getNeiMapValMax_myx(my,mx)-getMapVal_myx(my,mx);
				// A cell sitting more than m_sba[17] below its highest neighbour is raised to
				// exactly that margin. For example, a neighbour of 12, an own value of 5 and
				// m_sba[17]=3 gives d=7, so 4 is added and the cell reaches 9.
				if(d > m_sba[17]) addMapVal_myx(my,mx,d-m_sba[17]);
			}else{
				RoadExtend.erase(i);
			}
		}
	}



	//道伸びしてたら方向をかえる。
	public void extendRoadCurve(Int32 i)
	{
		// Tries a left turn first. The entry is erased only when neither turn is possible.
		if(extendRoadCurveL(i) != 0)
		{
		}else if(extendRoadCurveR(i)==0)
		{
			RoadExtend.erase(i);
		}
	}
	
	
	public Byte extendRoadCurveL(Int32 i)
	{	//左折
		Int32 vy=RoadExtend.m_vy[i];
		Int32 vx=RoadExtend.m_vx[i];
		// Maps (0,1) to (1,0), (1,0) to (0,-1), (0,-1) to (-1,0), and anything else to (0,1).
		// extendRoadCurveR applies the reverse mapping.
		if(vx == 1)
		{
			vy= 1;	vx= 0;
		}else if(vy == 1){
			vy= 0;	vx=-1;
		}else if(vx == -1){
			vy=-1;	vx= 0;
		}else {
			vy= 0;	vx= 1;
		}
		return extendRoadCurve_main(i,vy,vx);
	}
	
	public Byte extendRoadCurveR(Int32 i)
	{	//右折
		Int32 vy=RoadExtend.m_vy[i];
		Int32 vx=RoadExtend.m_vx[i];
		if(vx == 1)
		{
			vy=-1;	vx= 0;
		}else if(vy == 1){
			vy= 0;	vx= 1;
		}else if(vx == -1){
			vy= 1;	vx= 0;
		}else {
			vy= 0;	vx=-1;
		}
		
		return extendRoadCurve_main(i,vy,vx);
	}
	
	
	public Byte extendRoadCurve_main(Int32 i,Int32 vy,Int32 vx)
	{
		Byte r;
		// Checks the cell one step from the entry in the new direction, and the cell two steps
		// away.
		Int32 my=RoadExtend.m_my[i]+vy;
		Int32 mx=RoadExtend.m_mx[i]+vx;
		Int32 t=getMapTyp(my,mx);
		Int32 t2=getMapTyp(my+vy,mx+vx);
		// A turn is accepted only when the first cell is neither rail nor road and the second is
		// not road. Only the direction is stored, and the position stays the same.
		if(Map.isTrain(t) == 0 && Map.isRoad(t) == 0 && Map.isRoad(t2) == 0)
		{
			RoadExtend.m_vy[i]=(SByte)vy;
			RoadExtend.m_vx[i]=(SByte)vx;
			r=1;
		}else{
			r=0;
		}
		return r;
	}
	



	//建設できるなら1
	public Byte isConstruct(Int32 my,Int32 mx)
	{
		Byte r;
		// Off-map cells (type -1) pass this check. In develop_main they are stopped later because
		// eviction returns Int32.MaxValue for them.
		Int32 t=getMapTyp(my,mx);
		if     (t == 0 )      r=0;
		else if(t == 1 )      r=0;
		else if(t == 2 )      r=0;
		else if(t ==10 )      r=0;
		else if(Map.isTrain(t) != 0)      r=0;
		else if(isRoad(t) != 0)      r=0;
		else                  r=1;

		return r;
	}



	public void develop_main(Int32 st,Int32 sb)
	{
		Int32 mx,my;

		// A StBuild supplies its own cell and its station index. The method returns without
		// building if that index is negative.
		if(sb >= 0)
		{
			st=StBuild.obj[sb].m_st;
			my=StBuild.obj[sb].m_my;
			mx=StBuild.obj[sb].m_mx;
		}else{
			my=Station.m_y[st];
			mx=Station.m_x[st];
		}



		//駅か
		if(st < 0) return;

			

		// One pass in 32 nudges the station's land value. It adds 3 while the value is below
		// sqrt(m_PDH... no, below sqrt(m_PLM>>4), and otherwise subtracts 1. For example,
		// m_PLM=1600 gives sqrt(100)=10.
		if(RND_get(32)==0)
		{
			if(getMapVal_myx(my,mx) < Math.Sqrt(Station.m_PLM[st]>>4))
			{
				addMapVal_myx(my,mx,3);
			}else{
				addMapVal_myx(my,mx,-1);
			}
		}


		// m_sba[17] must be non-zero. A larger value gives a smaller spread.
		Int32 spread=2048/m_sba[17];

		Int32 l,y,x,n,v,id,val,ty,tx;

		Int32 w=0;

		//集合住宅
		if((l=Station.m_PDH[st]) >= 1<<4)
		{

			// A product of two draws divided by 4096 makes small offsets more likely. The offset
			// stays below about spread*spread/4096, and the sign is random.
			y=RND_get(spread)* RND_get(spread) / 4096 * (RND_get( 2 )*2-1);
			x=RND_get(spread)* RND_get(spread) / 4096 * (RND_get( 2 )*2-1);
			// ty and tx are the random target cell, offset from the station cell.
			ty=y+my; tx=x+mx;
			if(isConstruct(ty,tx) != 0)
			{
				checkMapVal_myx(ty,tx);
				v=eviction(ty,tx);

				//属性
				Int32 roadN=getRoadNeighbor(ty,tx);
				// w is 5, 2, 1, 1 or 1 for 0 to 4 road neighbours. Cells with fewer roads nearby
				// are therefore penalised more for distance.
				w=5/(roadN+1);
				
				val=l;
				// Capping val at 2386092 keeps val*400 plus the random draw of up to val*500 at or
				// below 2,147,482,800. That stays inside Int32. For example, val=10000 with a draw
				// of 2,250,000 gives sqrt(sqrt(6,250,000))=50. At distance 0 that becomes 50/5=10,
				// so n=10 on a type 3-5 cell.
				if(val>2386092) val=2386092;
				n=(Int32)(
							Math.Sqrt(
								Math.Sqrt(  
									(RND_get(val*500)+val*400)
								)
							)
							/((Math.Abs(y)+Math.Abs(x))*w/(7-m_sba[17])+5)
						-v);
				
				
				// A building needs n≥1 and must be at least as big as the eviction cost, except on
				// type 6.
				if(n >= 1 && (n >= v || getMapTyp(ty,tx) == 6))
				{
					if(n>= 12) n=12;
					// The housing demand is reduced by n*n*128 and floored at 0. The building type
					// is 28..39 for n from 1 to 12.
					Station.m_PDH[st]=Station.m_PDH[st]-n*n*128;
					if(Station.m_PDH[st] < 0) Station.m_PDH[st]=0;
					constructBuilding(ty,tx,n-1+28,-1);
					addMapVal_myx(ty,tx,1);
				}
			}
		}

		id=-1;
		
		Int32 hpOther=Station.m_PDO[st];
		// Commercial buildings use half the spread.
		spread=spread/2;

		if(hpOther < 1<<4) return;


		//商工住宅
		y=RND_get(spread)* RND_get(spread) / 4096 * (RND_get( 2 )*2-1);
		x=RND_get(spread)* RND_get(spread) / 4096 * (RND_get( 2 )*2-1);
	
		ty=y+my; tx=x+mx;
		
		if(isConstruct(ty,tx) == 0) return;
		checkMapVal_myx(ty,tx);
		v=eviction(ty,tx);
	
		// id starts at -1. It becomes 0 when any neighbour has type 40 or higher, which removes
		// the size penalty.
		if(getMapTyp(ty-1,tx)>=40) id=0;
		if(getMapTyp(ty+1,tx)>=40) id=0;
		if(getMapTyp(ty,tx-1)>=40) id=0;
		if(getMapTyp(ty,tx+1)>=40) id=0;
		
		// Each neighbour of type 41 or higher doubles the demand used for the size, up to 16
		// times.
		if(getMapTyp(ty-1,tx)>=41) hpOther=hpOther*2;
		if(getMapTyp(ty+1,tx)>=41) hpOther=hpOther*2;
		if(getMapTyp(ty,tx-1)>=41) hpOther=hpOther*2;
		if(getMapTyp(ty,tx+1)>=41) hpOther=hpOther*2;


			
		
		//属性
		Int32 roadNeighbor=getRoadNeighbor(ty,tx);
		w=5/(roadNeighbor+1);
		
		val=hpOther;
		if(val>2386092) val=2386092;
		n=(Int32)(
					Math.Sqrt(
						Math.Sqrt(  
							(RND_get(val*500)+val*400)
						)
					)
					/(
					(Math.Abs(y)+Math.Abs(x))*w/(7-m_sba[17])+5
					)
					-v+id);
		
		
		if(n < 1) return;
		// A building that costs more to clear than its size still goes ahead on type 6.
		if(n < v && getMapTyp(ty,tx)!= 6) return;
		
		
		if(n>= 12) n=12;
		Station.m_PDO[st]=Station.m_PDO[st]-n*n*128;
		if(Station.m_PDO[st] < 0) Station.m_PDO[st]=0;
		// The commercial building type is 40..51.
		constructBuilding(ty,tx,n-1+40,-1);
		addMapVal_myx(ty,tx,1);
	}




	public Byte extendRoad(Int32 my,Int32 mx,Int32 vy,Int32 vx)
	{
		// Lays road on the current cell and on the next one. Returns 0 only when the next cell is
		// off the map or of type 27.
		createRoad(my,mx);
		Byte r;
		if(createRoad(my+vy,mx+vx) >= 0)
		{
			r=1;
		}else{
			r= 0;
		}
		return r;
	}


	public Int32 getDI_dyx(Int32 dy,Int32 dx)
	{
		// Folds coordinates into a 49×49 table (2401 slots) with a modulo on each axis. getDI_ryx
		// divides rail units by 800 first. For example, ry=40000 gives 50, which folds to 1.
		Int32 di=dy%49*49+dx%49;
		return di;
		
	}
	public Int32 getDI_ryx(Int32 ry,Int32 rx)
	{
		Int32 di=getDI_dyx(ry/800,rx/800);
		return di;
		
	}
	public Int32 getDI_myx(Int32 my,Int32 mx)
	{
		Int32 di=getDI_ryx(my*m_swa[6],mx*m_swa[6]);
		return di;
		
	}

	public void constructBuilding(Int32 my,Int32 mx,Int32 t,Int32 owner)
	{
		// Picks a random model id for type t from getBuildingList.
		constructBuilding2(my,mx,t,rndID(t),owner);
	}

	public void constructBuilding2(Int32 my,Int32 mx,Int32 t,Int32 id,Int32 owner)
	{
		setMapTyp(my,mx,t,1);
		Building.add(my,mx,t,id,owner);
		
		clearGroundID(my,mx);
	}

	/// <summary>
	/// Writes the type and adds the building through Building.add_main. It marks the folded draw
	/// slot with -1 instead of clearing the ground cache.
	/// </summary>
	public void constructBuilding_main(Int32 my,Int32 mx,Int32 t,Int32 id ,Int32 owner,Int32 a)
	{
		setMapTyp(my,mx,t,1);
		Building.add_main(my,mx,t,id,owner,a);
		m_iaDraw[getDI_myx(my,mx)]=-1;
	}
	public void constructBuilding_main(Int32 my,Int32 mx,Int32 t,Int32 owner ,Int32 a)
	{
		constructBuilding_main(my,mx,t,rndID(t),owner,a);
	}
	public void checkTanbo(Int32 my,Int32 mx)
	{
		// For a type 5 cell, calls setMapTyp at the even-aligned corner of its 2-by-2 group.
		if(getMapTyp(my,mx) == 5)
		{
			setMapTyp(my/2*2,mx/2*2,2,2,4,5);
		}
	}

	public void clearGroundID(Int32[] am)
	{
		Int32 x;
        for (x = 0; x < am.Length; x = x + 2)
        {
            clearGroundID(am[x], am[x + 1]);
        }
	}
	public void clearGroundID(Int32 my,Int32 mx)
	{
		// Each ground entry covers 8×8 cells. The row-major index is folded into the 2401-entry
		// table.
		Int32 bx=my/8*Map.m_pux+mx/8;
		clearGroundID(bx%2401);
	}
	public void clearGroundID(Int32 ig)
	{
		m_iaGroundID[ig]=-1;
		// The flag in m_baGroundP_DL is cleared only when that array exists.
		if(m_baGroundP_DL != null && m_baGroundP_DL[ig]!=0) m_baGroundP_DL[ig]=0;
	}
	
	public void clearGroundID()
	{
		Int32 x;

		for(x=0;x<2401;x=x+1)
		{
			clearGroundID(x);
		}
	}

	public Int32 rndID(Int32 t)
	{
		Int32[] idL=null;
		
		idL=getBuildingList(t);
		// The list always begins with 0, so it is never empty and 0 can be drawn.
		Int32 r=idL[RND_get(idL.Length)];
		return r;
	}
	
	public Int32[] getBuildingList(Int32 t)
	{
		Int32 cnt;
		Int32[] r=null;
		r=new Int32[1];
		r[0]=0;
		Int32 a=0;
		Int32 o=0;

		// Types 40 and above match model lists with o=t-39 and a=0. Lower types match a=t-27 and
		// o=0. For example, t=29 gives a=2.
		if(t>=40)
		{
			o=t-40+1;
		}else{
			a=t-28+1;
		}
		
		for(cnt=0;cnt < m_iMPCnt;cnt=cnt+1)
		{

			if(a == m_iMPHL[cnt] && o == m_iMPOL[cnt])
			{
				// Each matching model index is stored with 0x010000 added.
				r=TUJLib.arrayadd(r,cnt+0x010000);
			}
		}
		return r;
	}
	
	//-------drawArrow------


	public Int32 diffVector(Int32 a,Int32 b)
	{
		// Gives the distance between two of the eight directions, wrapping around. For example, 1
		// and 7 give 6, so the result is 8-6=2.
		Int32 d=Math.Abs(a-b);
		Int32 r;
		
		if(d < 4)
		{
			r=d;
		}else{
			r=8-d;
		}
		return r;
	}


	public float distance(Int32 a,Int32 b)
	{//ABの距離(駅のことね)
		float r;
		Int32 x,y;
		y=Station.m_y[a]-Station.m_y[b];
		x=Station.m_x[a]-Station.m_x[b];
		r=(float)Math.Sqrt(y*y+x*x);
		return r;
		
	}


	/// <summary>
	/// Computes l*pow_2(m_sba[17]-1)*360*60/cnt in floating point and truncates the result to an
	/// Int32.
	/// </summary>
	public Int32 getScheduledSpeed(float l,Int64 cnt)
	{
		//1周ｖki／ｈの速度
		Int32 r=(Int32)((double)l*pow_2(m_sba[17]-1)*360*60/(float)cnt);
		
		return r;
	}



	//矢印の描画
	public void drawArrow()
	{
		Int32 x,y;
		Int32[] dy,dx;
		Int32 sy,sx;
		Int32[] ve=null;
		dy=null;dx=null;

// No arrow is drawn when m_sba[5] is above 1.
if( m_sba[5] > 1) return;

		// Cell is half the block size, rounded up. getArrowVYX has length 50, so sy and sx reach
		// at most Cell.
		Int32 Cell=(m_iBlockSize+1)/2;
	
		ve=getArrowVYX();
		sy=ve[0]*Cell/50;
		sx=ve[1]*Cell/50;
		y=getPYfromRY(m_sdwa[13]);
		x=getSXfromRX(m_sdwa[14]);
		dy=new Int32[3];
		dx=new Int32[3];
		// The tip sits two units ahead of the cursor centre, and screen y moves opposite to the
		// map y component. The base centre sits a quarter unit behind, and its two corners are
		// half a unit to each side.
		dy[0]=y-sy*2; dx[0]=x+sx*2;
		y=y+sy/4;x=x-sx/4;
		dx[1]=x+sy/2; dy[1]=y+sx/2;
		dx[2]=x-sy/2; dy[2]=y-sx/2;
		
		s_tug.setColor(0xff0000);
		s_tug.m_g.fillPolygon(dx,dy,3);

	}



	//コストの値
	public Int32 eviction(Int32 y,Int32 x)
	{
		Int32 t=getMapTyp(y,x);
		Int32 r;

		// Returns the cost of clearing a cell. Off-map, rail, road and type 2 cells get
		// Int32.MaxValue, so no building can beat them. Types 3 to 5 cost 0 and type 6 costs 2. A
		// building of type t costs t-26 (28..39) or t-38 (40 and above), so type 31 costs 5.
		if(t == -1) 
		{
			r=Int32.MaxValue;
		}else if(Map.isTrain(t) != 0 || isRoad(t) != 0 || t == 2){
			r=Int32.MaxValue;
		}else{
			switch(t)
			{
				case 3:
				case 4:
				case 5:
					r=0;
					break;
				default:
					if(t== 6)
					{
						r=2;
					}else if(t <= 39){
						r=t-28+2;
					}else{
						r=t-40+2;
					}
					break;
			}
		}
		return r;
	}


	public Int32 getDiffAngle(Int32 z,Int32 y,Int32 x,Int32 w,Int32 v)
	{
		Int32[] all=null;
		all=Rail.getAll_RZYX(z,y,x);
		Int32 r;
		// Returns -1 when there is no rail at (z,y,x) and -2 when there is more than one.
		// Otherwise it returns the angle difference to (w,v).
		if(all.Length == 0)
		{
			r=-1;
		}else if(all.Length == 1){
			r=Rail.diffAngleYX360(w,v,all[0]);
		}else{
			r=-2;
		}
		return r;
	}
	// セルの種類。地図の外は -1
	public int getMapTyp(int my, int mx)
	{
		return Map.getTyp(my, mx);
	}
	// 地価の値 v (Block.m_swLVC) の1セルの値段 [円]。v=0 で 1000、(v+1)^2 で上がる
	public long getLandValue(int v)
	{
		return (long)(v + 1) * (v + 1) * 1000L;
	}
	public long getLandValue_byx(int by, int bx)
	{
		return getLandValue(getMapVal_byx(by, bx));
	}
	public long getLandValue_myx(int my, int mx)
	{
		return getLandValue_byx(my / Map.m_bms, mx / Map.m_bms);
	}
	// ブロックの地価の値。奇数は checkMapVal で整える印 (setMapValBit_byx)。地図の外は 0
	public int getMapVal_byx(int by, int bx)
	{
		if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX)
			return 0;
		return Block.m_swLVC[by * Sub.m_iBX + bx];
	}
	public int getMapVal_myx(int my, int mx)
	{
		return getMapVal_byx(my / Map.m_bms, mx / Map.m_bms);
	}
	// 上下左右のブロックの地価の値の一番大きいもの
	public int getNeiMapValMax_byx(int by, int bx)
	{
		int r = 0;
		for (int d4 = 0; d4 < 4; d4++)
			r = Math.Max(r, getMapVal_byx(by + getVY4(d4), bx + getVX4(d4)));
		return r;
	}
	public int getNeiMapValMax_myx(int my, int mx)
	{
		return getNeiMapValMax_byx(my / Map.m_bms, mx / Map.m_bms);
	}
	// 前後左右の道の数 (0..4)
	public int getRoadNeighbor(int my, int mx)
	{
		int r = 0;
		for (int d4 = 0; d4 < 4; d4++)
			r += isRoad(my + getVY4(d4), mx + getVX4(d4));
		return r;
	}
	// 線路を描く矢印の向き (m_iArrowY, m_iArrowX) を長さ 50 にしたもの (vy, vx)。drawArrow は 50 で割って半マスにする
	public int[] getArrowVYX()
	{
		int[] r = new int[2];
		double l = Math.Sqrt((double)m_iArrowY * m_iArrowY + (double)m_iArrowX * m_iArrowX);
		if (l > 0)
		{
			// For example, (3,4) becomes (30,40). A zero vector leaves (0,0).
			r[0] = (int)Math.Round(m_iArrowY * 50 / l);
			r[1] = (int)Math.Round(m_iArrowX * 50 / l);
		}
		return r;
	}
	// 3D の建物などを法線つき (b 1: 光を当てる) か無し (0) にする。Put3D のブロックは（clear が
	// ディスプレイリストを消して）捨て、描くときに b の描き方で作り直される（m_iPut3DCreate）
	public void setPrimitiveBuilding(byte b)
	{
		m_bBuNorNow = b;
		Put3D.clear(b);
	}
	/// <summary>
	/// 3D の表示。m_sba[5] 2, 3 は方位 m_swa[3] の get3DPos の離れ、m_iVA の高さから中心 (m_la[15], m_la[16],
	/// m_lMCZ) を見下ろす平行投影（2D と同じ1マス m_iBlockSize 画素）、4 は同じ向きの透視投影で離れは
	/// m_swa[2] に比例。追従の表示は対象の m_iVV 上（右へ m_iVH）から、対象の向き＋m_iVR の方を水平に見る。
	/// 地面と建物は Put3D のブロック（作れていない数を m_iPut3DCreate に）、線路・信号・列車・人・車・
	/// カーソルはここで描き、最後に奥行きを消して、このあとの窓が上に描かれるようにする。
	/// </summary>
	public void putMap3D()
	{
		Graphics3D g3 = new Graphics3D();
		// 平行投影は拡大するので、法線の長さを光の計算の前に 1 に戻す (GL_NORMALIZE)
		Module1.glEnable(0x0BA1);
		// Map positions are stored in thousandths and are converted here. The default eye distance
		// is 16000.
		float x = m_la[16] / 1000f, y = m_la[15] / 1000f, z = m_lMCZ / 1000f, an = m_swa[3], el = 0, d = 16000;
		byte follow = (byte)((m_iTrainView > 0 || m_bTravelerView != 0 || m_bCarView != 0) ? 1 : 0);
		if (follow != 0)
		{
			an = m_iVR + (m_iTrainView > 0 ? TUJLib.getAngle(Train.getVY(m_iTrainIdx, 0), Train.getVX(m_iTrainIdx, 0))
					: (m_bCarView != 0) ? Car.obj[m_iIdx].getAngle() : Traveler.obj[m_iIdx].getAngle());
			x += m_iVH * FastMath.sin(an);
			y -= m_iVH * FastMath.cos(an);
			z += m_iVV;
			// 目から中心への向きの逆が方位
			an += 180;
			d = 0;
			g3.setPerspectiveView(1, 40000, getWidth(), getHeight(), 60);
		}
		else
		{
			// The elevation is the angle of m_iVA over a fixed 13856. For example, m_iVA=13856
			// gives 45 degrees.
			el = (float)(Math.Atan2(m_iVA, 13856) * 180 / Math.PI);
			if (m_sba[5] == 4)
			{
				// The perspective distance is the eye-line length scaled by m_swa[2]/64. The near
				// plane is d/50 and the far plane is d*4+40000.
				d = (float)Math.Sqrt(13856.0 * 13856.0 + (double)m_iVA * m_iVA) * m_swa[2] / 64;
				g3.setPerspectiveView(d / 50, d * 4 + 40000, getWidth(), getHeight());
			}
			else
				g3.setParallelView(getWidth(), getHeight());
		}
		// 目を原点に、見る向きを -z に: 中心を原点へ、方位を -y へ、仰角を起こし、離れだけ奥へ
		Module1.glTranslatef(0, 0, -d);
		Module1.glRotatef(el - 90, 1, 0, 0);
		if (m_sba[5] < 4)
			Module1.glScalef((float)m_iBlockSize / m_swa[6], (float)m_iBlockSize / m_swa[6], (float)m_iBlockSize / m_swa[6]);
		Module1.glRotatef(-90 - an, 0, 0, 1);
		Module1.glTranslatef(-x, -y, -z);
		// 光は空から (1, 2, 3) の向きに来る（GL_LIGHT0 の GL_POSITION。今の座標変換で地図の向きになる）
		Module1.glLightfv(0x4000, 0x1203, new float[] { 1, 2, 3, 0 });

		Put3D.start(g3, m_texMain[0], null, m_bBuNorNow);
		m_iPut3DCreate = Put3D.putAll(0);

		// 線路（置こうとしている線路 m_bPutRail3D を最後に足す）: 幅 20 の帯
		if (Rail.m_iaPutList == null)
		{
			setPutArea();
			Rail.renewPutList();
		}
		int[] pl = Rail.m_iaPutList;
		// Each rail record has 12 ints. Slots 3-5 hold the start z, y, x and slots 6-8 the end z,
		// y, x. Slot 1 feeds getRailColor_spd and slot 2 is the Heisoku index. The appended
		// preview, if any, is the record at index n.
		int n = pl.Length / 12, i;
		if (m_bPutRail3D != 0)
			pl = TUJLib.arrayadd(pl, new int[] { 0, 0, -1, m_iPutRailFZ, m_iPutRailFY, m_iPutRailFX, m_iPutRailTZ, m_iPutRailTY, m_iPutRailTX, 0, 0, 0 });
		m_bPutRail3D = 0;
		// PrimitiveEx is sized for the preview as well, so its index n gets m_iPutRailCol.
		PrimitiveEx p = new PrimitiveEx(4, 2048 | (m_bBuNorNow != 0 ? 512 : 0), pl.Length / 12);
		int[] va = p.getVertexArray();
		for (i = 0; i < pl.Length / 12; i++)
		{
			int j = i * 12, c = (m_sba[14] != 0) ? getRailColor_spd(pl[j + 1]) : 0xffffff;
			if (i == n)
				c = m_iPutRailCol;
			else if (m_sba[12] != 0 && pl[j + 2] >= 0 && Heisoku.m_ti[pl[j + 2]] >= 0)
				c = Train.m_Clr[Heisoku.m_ti[pl[j + 2]]];
			p.getColorArray()[i] = c;
			double l = Math.Sqrt((double)(pl[j + 7] - pl[j + 4]) * (pl[j + 7] - pl[j + 4]) + (double)(pl[j + 8] - pl[j + 5]) * (pl[j + 8] - pl[j + 5]));
			// A zero-length segment keeps only its colour, and its vertices are not written.
			if (l == 0)
				continue;
			// 左へ半幅 (py, px)。右の始点、右の終点、左の終点、左の始点の順（上から見て反時計回り）
			int py = (int)((pl[j + 8] - pl[j + 5]) * 10 / l), px = (int)(-(pl[j + 7] - pl[j + 4]) * 10 / l);
			int[] q = { pl[j + 5] - px, pl[j + 4] - py, pl[j + 3] + 2, pl[j + 8] - px, pl[j + 7] - py, pl[j + 6] + 2,
					pl[j + 8] + px, pl[j + 7] + py, pl[j + 6] + 2, pl[j + 5] + px, pl[j + 4] + py, pl[j + 3] + 2 };
			Array.Copy(q, 0, va, j, 12);
		}
		if (m_bBuNorNow != 0)
			TU3D.createNormalArrayFace(p);
		if (pl.Length > 0)
			g3.renderObject3D(p, null);

		// 信号（線路の始点から 1/8 マス先の左 1/5 マス）、列車、人、車
		for (i = 0; i < Rail.size(); i++)
		{
			for (int e = 0; Rail.isValid(i) != 0 && e < 2; e++)
			{
				// r selects the rail end through Rail.DIR. The post is 24 high and the lamp sits
				// on top. Signal.m_st 0 shows red, 1 shows yellow, and anything else shows green.
				int r = i | (e * Rail.DIR), sg = Rail.getSignal(r);
				if (sg < 0)
					continue;
				long q = Rail.getStartRYXq(r);
				float a = Rail.getAngle(r);
				float sx = TUJLib.toInt(q, 1) + FastMath.cos(a) * Map.m_ms / 8 + FastMath.cos(a + 90) * Map.m_ms / 5;
				float sy = TUJLib.toInt(q, 0) + FastMath.sin(a) * Map.m_ms / 8 + FastMath.sin(a + 90) * Map.m_ms / 5;
				int sz = (r == i) ? Rail.m_iFZ[i] : Rail.m_iTZ[i];
				putBox3D(g3, sx, sy, sz, a, 4, 4, 24, 0x666666);
				putBox3D(g3, sx, sy, sz + 24, a, 8, 8, 8, (Signal.m_st[sg] == 0) ? 0xff0000 : (Signal.m_st[sg] == 1) ? 0xffff00 : 0x00ff00);
			}
		}
		for (i = 0; i < Train.size(); i++)
		{
			// Draws each car of an arranged train until getRSIndex returns a negative index. Each
			// box is as long as the car's direction vector and is lifted by 2.
			for (int a = 0; Train.isArrange(i) != 0 && Train.getRSIndex(i, a) >= 0; a++)
			{
				int vy = Train.getVY(i, a), vx = Train.getVX(i, a);
				putBox3D(g3, Train.getRCX(i, a), Train.getRCY(i, a), Train.getRZ(i, a) + 2, TUJLib.getAngle(vy, vx),
						(float)Math.Sqrt((double)vy * vy + (double)vx * vx), 30, 30, Train.m_Clr[i]);
			}
		}
		for (i = 0; i < Traveler.size(); i++)
		{
			// Travelers are drawn only once they have started and have a non-negative position.
			// They stand on the ground height there.
			if (Traveler.obj[i].isStart() == 0 || Traveler.obj[i].getRYXq() < 0)
				continue;
			long q = Traveler.obj[i].getRYXq();
			putBox3D(g3, TUJLib.toInt(q, 1), TUJLib.toInt(q, 0), Map.getZ_RYX(TUJLib.toInt(q, 0), TUJLib.toInt(q, 1)), 0, 6, 6, 16, 0xffff66);
		}
		for (i = 0; i < Car.size(); i++)
		{
			// Invalid cars and cars with a negative m_SP are skipped.
			if (Car.obj[i].isValid() == 0 || Car.obj[i].m_SP < 0)
				continue;
			long q = Car.obj[i].getRYXq();
			putBox3D(g3, TUJLib.toInt(q, 1), TUJLib.toInt(q, 0), Map.getZ_RYX(TUJLib.toInt(q, 0), TUJLib.toInt(q, 1)), Car.obj[i].getAngle(), 24, 12, 12, 0xff0000);
		}

		// カーソル（半透明なので最後に）。追従の表示では対象がカーソルの位置
		if (follow == 0)
		{
			Transform t = new Transform();
			// The rail cursor uses its stored point m_sdwa[12..14]. The cell cursor uses the
			// centre of the cursor cell at ground height.
			t.m_fTranslateX = (m_bCursorR != 0) ? m_sdwa[14] : m_swa[5] * m_swa[6] + m_swa[6] / 2;
			t.m_fTranslateY = (m_bCursorR != 0) ? m_sdwa[13] : m_swa[4] * m_swa[6] + m_swa[6] / 2;
			t.m_fTranslateZ = (m_bCursorR != 0) ? m_sdwa[12] : Map.getZ_RYX((int)t.m_fTranslateY, (int)t.m_fTranslateX);
			g3.renderObject3D((m_bCursorR != 0) ? m_grCursorR : m_grCursorM, t);
		}
		Module1.glClear(0x0100);	// GL_DEPTH_BUFFER_BIT
		// 光を GL の初めの向き（目の方から）に戻す
		Module1.glLoadIdentity();
		Module1.glLightfv(0x4000, 0x1203, new float[] { 0, 0, 1, 0 });
	}
	/// <summary>
	/// 底の中心 (rx, ry, z) に、an 度の向きに長さ l、幅 w、高さ hi の箱を色 c で描く。
	/// 描く範囲 Map.m_rfy..m_rty, m_rfx..m_rtx の外なら描かない。
	/// </summary>
	void putBox3D(Graphics3D g3, float rx, float ry, float z, float an, float l, float w, float hi, int c)
	{
		if (ry < Map.m_rfy || ry > Map.m_rty || rx < Map.m_rfx || rx > Map.m_rtx)
			return;
		// Five quads make the four sides and the top. No bottom face is emitted.
		PrimitiveEx p = new PrimitiveEx(4, 1024 | (m_bBuNorNow != 0 ? 512 : 0), 5);
		int[] v = p.getVertexArray();
		// 底の角 0..3 は上から見て反時計回り。側面 k は角 k, k+1 の下から上へ、最後が上面
		int[] cx = { -1, 1, 1, -1 }, cy = { -1, -1, 1, 1 };
		for (int k = 0; k < 4; k++)
		{
			int k1 = (k + 1) & 3;
			int[] q = { (int)(cx[k] * l / 2), (int)(cy[k] * w / 2), 0, (int)(cx[k1] * l / 2), (int)(cy[k1] * w / 2), 0,
					(int)(cx[k1] * l / 2), (int)(cy[k1] * w / 2), (int)hi, (int)(cx[k] * l / 2), (int)(cy[k] * w / 2), (int)hi };
			Array.Copy(q, 0, v, k * 12, 12);
			// The top face reuses the upper corner of each side, so its corners follow the same
			// 0..3 order.
			Array.Copy(q, 9, v, 48 + k * 3, 3);
		}
		p.getColorArray()[0] = c;
		if (m_bBuNorNow != 0)
			TU3D.createNormalArrayFace(p);
		Transform t = new Transform();
		t.m_fTranslateX = rx;
		t.m_fTranslateY = ry;
		t.m_fTranslateZ = z;
		t.m_fRotate = new float[] { an, 0, 0, 1 };
		g3.renderObject3D(p, t);
	}
}
