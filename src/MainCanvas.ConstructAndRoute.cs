/*
 * Builds on the game map and charges the fund for it: sea-level edits, rails, stations and FoBuild
 * pieces, travel plans (destinations), and a freshly generated map. createDestination tries three
 * kinds of plan in turn. It first tries a plain walk, then a train trip between stations near both
 * ends, then a road trip through crossings. Each plan is a list of Transfer records that own Route
 * segments, and a failed step releases what was already added. createTransferW finds a path by
 * flooding the shared work grid m_sbaMapWork outward from the start, then walks back from the
 * target with createRoute_len and createRoute_min. createMapMain resets every map table before it
 * raises terrain, adds forest, roads and buildings.
 */
using System;
internal partial class MainCanvas : CanvasEx
{
    public void changeSeaLevel(int z,int y,int x){
        // Visits every grid point j1,k1 from y/m_swa[6] while j1*m_swa[6] stays below y+100, and
        // the same for x. For example, with m_swa[6] = 50 and y = 120, j1 runs 2, 3, 4.
        for(int j1=y/m_swa[6];j1*m_swa[6]<y+100;j1++)
            for(int k1=x/m_swa[6];k1*m_swa[6]<x+100;k1++)
            {
                Map.setSLv(j1,k1,(short)z);
                // The four cells that share grid point (j1,k1) are rechecked, because a new level
                // can change whether each of them is horizontal.
                toKusamura(j1-1,k1-1);
                toKusamura(j1-1,k1  );
                toKusamura(j1,  k1-1);
                toKusamura(j1,  k1  );
            }
    }

    public void toKusamura(int my,int mx){
		// Only type 5 cells that Map.isHorizontal reports as not horizontal become type 4; every
		// other type is left alone.
		if( Map.getTyp(my,mx)==5  &&  Map.isHorizontal(my,mx)==0 )
			Map.setTyp(my,mx,4);
    }

    public void constructRail(int typ,int spd,int fz,int fy,int fx,int tz,int ty,int tx){
            addRail(typ,spd,fz,fy,fx,tz,ty,tx);
            // Clears the start row after an explicit rail, so any later extendRail needs a new
            // start point.
            m_iFY=-1;
    }

    public void constructRail(){
        // extendRail returns 0 when it cannot lay the track, so a failed attempt adds nothing to
        // m_la[9] and charges nothing. Land is paid separately inside addRail.
        int i=extendRail(1,m_iFT);
        m_la[9] = m_la[9] + i;
        addFund(-i);
    }

    public void constructRailMorido(int typ,int spd,int fy,int fx,int ty,int tx){
        // The ground is shaped first, because the six-argument addRail reads both end heights from
        // the map through Map.getZ_RYX.
        constructMorido(fy,fx,ty,tx);
        addRail(typ,spd,fy,fx,ty,tx);
    }

    public int constructStation(byte yard,int my,int mx,int si){
		// A negative coordinate is rejected before anything is added or paid.
		if( my < 0  ||  mx < 0 ) return -1;
        int i = Station.addStBuild(yard,my,mx,si,getYM());
		// Station.addStBuild failing leaves the map, buildings and fund untouched.
		if( i == -1 ) return -1;
		Building.remove(my,mx);
        // Land of type 2 is not bought again; every other cell is bought at its land value before
        // it becomes station type 27.
        if( getMapTyp(my,mx)!=2 )
            buyAssetsL( getLandValue_myx( my, mx ) );
		setMapTyp(my,mx,27,1);
        m_la[5] = (m_la[5] + StBuild.getCost());
        addFund(-StBuild.getCost());
        clearGroundID(my,mx);

		// Moves the anchor point one cell away from the first neighbouring train cell it finds,
		// checking below, above, right and left in that order. For example, a train at (my+1,mx)
		// gives my-1. The four road extensions of station i are then registered from that point.
		if(Map.isTrain(getMapTyp(my+1,mx))!=0)
			my--;
		else if(Map.isTrain(getMapTyp(my-1,mx))!=0)
			my++;
		else if(Map.isTrain(getMapTyp(my,mx+1))!=0)
			mx--;
		else if(Map.isTrain(getMapTyp(my,mx-1))!=0)
			mx++;
		RoadExtend.add( i, my,mx, -1, 0 );
		RoadExtend.add( i, my,mx,  0,-1 );
		RoadExtend.add( i, my,mx,  1, 0 );
		RoadExtend.add( i, my,mx,  0, 1 );
        return i;
    }
    public int constructStation(byte yard,int my,int mx){
        int[] ai = null;
        // The station given as si is the first index found in the 3x3 block around the cell,
        // scanning rows my-1 to my+1 and each row from left to right. It is -1 when none is found.
        ai = searchStIndexNeighbor(my,mx);
        int j = -1;
        if( ai.Length > 0 )
            j = ai[0];
        return constructStation(yard,my,mx,j);
    }
    public int constructStation(){
        // Builds at m_swa[4], m_swa[5], which createMapMain sets to the town centre, with yard 0.
        int i = constructStation(
0,
			m_swa[4],
			m_swa[5]
		);
        return i;
    }

    public int[] searchStIndexNeighbor(int my,int mx){
        int[] ai = null;
        ai = new int[0];
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my-1, mx-1 ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my-1, mx   ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my-1, mx+1 ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my  , mx-1 ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my  , mx   ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my  , mx+1 ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my+1, mx-1 ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my+1, mx   ) );
        ai = TUJLib.arrayadd( ai, Station.searchStIndex_myx( my+1, mx+1 ) );
        return ai;
    }

    public int constructFoBuild(
        byte yard,int fz,int fy,int fx,int tz,int ty,int tx,int si,int fi
    ){
        int i = Heisoku.addFoBuild(yard,fz,fy,fx,tz,ty,tx,si,fi,getYM());
		// A negative result from Heisoku.addFoBuild is passed back unchanged, and nothing is
		// marked or paid.
		if( i < 0 ) return i;
        // A nonzero yard marks the cells used by the piece as type 9; yard 0 marks them as type 8.
        if(yard!=0)
			setMapTyp( FoBuild.getUseMesh(i),9,1);
        else
			setMapTyp( FoBuild.getUseMesh(i),8,1);
        long l = FoBuild.getCost(i);
        m_la[5] = (m_la[5] + l);
        addFund(-l);
        return i;
    }
    public int constructFoBuild(
        byte yard,int fz,int fy,int fx,int tz,int ty,int tx
    ){
        int i = constructFoBuild(yard,fz,fy,fx,tz,ty,tx,-1,-1);
        return i;
    }
    public int constructFoBuild(byte yard,int fy,int fx,int ty,int tx){
        // Both end heights are read from the ground at each end.
        int i = constructFoBuild(yard,(int)Map.getZ_RYX( fy,fx ),fy,fx,(int)Map.getZ_RYX( ty,tx ),ty,tx,-1,-1);
        return i;
    }
    public int constructFoBuild(byte yard){
        // Runs from the rail start m_iF* to the end m_iN* that extendRail stored last.
        int i = constructFoBuild(
			yard,
			m_iFZ,m_iFY,m_iFX,m_iNZ,m_iNY,m_iNX
		);
        return i;
    }

    public int searchDestinationH(int bf,int bt){
        int i = 0;
        while(i<8){
            // Block bf owns eight slots, bf*8 to bf*8+7, so block 3 reads slots 24 to 31. The
            // first destination whose getBI(j,1) equals bt wins.
            int j = Block.m_swaDH[bf * 8 + i];
            if( bt == Destination.getBI( j, 1 ) ){
                return j;
            }
            i++;
        }
        return -1;
    }
    public int searchDestinationO(int bf,int bt){
        int i = 0;
        while(i<8){
            // Same search as searchDestinationH, but over the table Block.m_swaDO.
            int j = Block.m_swaDO[bf * 8 + i];
            if( bt == Destination.getBI( j, 1 ) ){
                return j;
            }
            i++;
        }
        return -1;
    }
    public int createDestination(int fmy,int fmx,int tmy,int tmx,byte walk,byte force){
		int transPlan_id;
        int[] transfers = null;

        // When force is 0 and the Transfer table is full, the call returns -4000 before anything
        // is created.
        if( force == 0  &&  Transfer.isMax() != 0 )
            return -4000;

        // Mesh indices are multiplied by m_swa[6] because createTransferW divides by it again.
        // Here make is walk, so with walk 0 this only tests whether the ends are within walking
        // distance.
        transfers = createTransferW(
			0,
			fmy * m_swa[6],
			fmx * m_swa[6],
			tmy * m_swa[6],
			tmx * m_swa[6],
			walk
		);

        // When the ends are within walking distance, no train or road plan is tried. With walk 0
        // the result is -1 even though the walk test passed.
        if( transfers != null ){
            if( walk != 0 )
                transPlan_id = Destination.add( fmy,fmx,tmy,tmx,transfers );
            else
                transPlan_id = -1;
            return transPlan_id;
        }

		// Search radius for stations. For example, m_sba[17] = 0 gives 45 and m_sba[17] = 4 gives
		// 25.
		int range = ( 9-m_sba[17] ) * 5;

        int[] fromStations = Station.getStList( fmy, fmx, range );
        int[] toStations = Station.getStList( tmy, tmx, range );

        for(int fi=0;fi<fromStations.Length;fi++){
            for(int ti=0;ti<toStations.Length;ti++){
                int fromSt = fromStations[fi];
                int toSt = toStations[ti];
                // Only the first station pair that Train.searchRoute can join is used. The method
                // returns from inside the loop whether or not the legs built after it succeed.
                int[] trainRoute = Train.searchRoute( fromSt, toSt );
                if( trainRoute == null ) continue;

                transfers = new int[3];

                int[] walkTransfer = createTransferW(
                    1,
                    fmy * m_swa[6],
                    fmx * m_swa[6],
                    Station.m_y[ fromSt ] * m_swa[6],
                    Station.m_x[ fromSt ] * m_swa[6],
                    1
                );

                // A failed walk to the first station ends the whole search with -1; other station
                // pairs are not tried.
                if( walkTransfer == null )
                    return -1;
                transfers[0] = walkTransfer[0];

                walkTransfer = createTransferW(
                    1,
                    Station.m_y[ toSt ] * m_swa[6],
                    Station.m_x[ toSt ] * m_swa[6],
                    tmy * m_swa[6],
                    tmx * m_swa[6],
                    1
                );

                if( walkTransfer == null ){
                    // The walk to the first station is already stored, so it is removed before
                    // giving up.
                    Transfer.remove(transfers[0]);
                    return -1;
                }
                transfers[2] = walkTransfer[0];

                // The train leg is transfer type 6 between the two stations and carries the route
                // from Train.searchRoute.
                transfers[1] = Transfer.add(6,
					Station.m_y[fromSt],Station.m_x[fromSt],
					Station.m_y[toSt],Station.m_x[toSt],
					trainRoute
				);

                if( transfers[1] < 0 ){
                    Transfer.remove(transfers[0]);
                    Transfer.remove(transfers[2]);
                    return -1;
                }

                transPlan_id = Destination.add( fmy,fmx,tmy,tmx,transfers );
                // A -2 from Destination.add with force set makes room through renewDestination(1)
                // and tries once more.
                if( transPlan_id == -2  &&  force != 0 ){
                    renewDestination(1);
                    transPlan_id = Destination.add( fmy,fmx,tmy,tmx,transfers );
                }
                return transPlan_id;
            }
        }

		// Road plans are limited to 1000 cells of Manhattan distance between the two ends.
		if( Math.Abs(fmy-tmy) + Math.Abs(fmx-tmx) > 1000 )
			return -1;

        int fromDir = Map.searchRoadNei4( fmy, fmx, 0 );
        int toDir = Map.searchRoadNei4( tmy, tmx, 0 );
        if( fromDir < 0 ) return -1;
        if( toDir < 0 ) return -1;
        // Each end steps onto the adjacent road cell found by Map.searchRoadNei4. Both ends must
        // touch a road.
        int fromRoadY = fmy + Sub.getVY4( fromDir );
        int fromRoadX = fmx + Sub.getVX4( fromDir );
        int toRoadY = tmy + Sub.getVY4( toDir );
        int toRoadX = tmx + Sub.getVX4( toDir );

        int[] via = Crossing.getViaList( fromRoadY, fromRoadX, toRoadY, toRoadX );
        if( via == null ) return -1;

        // The via list holds crossings from index 1 to Length-2, and its last entry is the
        // direction that leaves the last crossing.
        int lastDir = via[ via.Length - 1 ];
        int firstCross = via[ 1 ];
        int lastCross = via[ via.Length - 2 ];

        int firstCrossY = Crossing.m_my[ firstCross ];
        int firstCrossX = Crossing.m_mx[ firstCross ];
        int lastCrossY = Crossing.m_my[ lastCross ];
        int lastCrossX = Crossing.m_mx[ lastCross ];
        int afterY = lastCrossY + Sub.getVY4( lastDir );
        int afterX = lastCrossX + Sub.getVX4( lastDir );
        int route = Route.add( fmy, fmx, fromRoadY, fromRoadX );
        if( route < 0 ) return -1;

        int startWalk = Transfer.add(
			2,
			fmy,fmx,
			fromRoadY,fromRoadX,
			route,
			-2
		);
        if( startWalk < 0 ){
            // This route is not yet owned by any transfer, so it is removed on its own. Once a
            // transfer exists, rollback goes through Destination.removeTransfer.
            Route.remove( route );
            return -1;
        }
        route = Route.add( fromRoadY, fromRoadX, firstCrossY, firstCrossX );
        if( route < 0 ){
            Destination.removeTransfer( startWalk );
            return -1;
        }

        int toCross = Transfer.add(
			3,
			fromRoadY,fromRoadX,
			firstCrossY,firstCrossX,
			route,
			-2
		);
        if( toCross < 0 ){
            Route.remove( route );
            Destination.removeTransfer( startWalk );
            return -1;
        }
        int[] crossRoutes = new int[0];
        // Adds one route for each consecutive pair of crossings, from via[1] to via[Length-2].
        // crossRoutes keeps them so they can be freed if a later step fails.
        for(int ci=1;ci<via.Length-2;ci++){
            route = Route.add(
                Crossing.m_my[ via[ ci ] ],
                Crossing.m_mx[ via[ ci ] ],
                Crossing.m_my[ via[ ci+1 ] ],
                Crossing.m_mx[ via[ ci+1 ] ]
            );
            if( route < 0 ){
                Transfer.removeRoute(crossRoutes);
                Destination.removeTransfer( startWalk );
                Destination.removeTransfer( toCross );
                return -1;
            }
            crossRoutes = TUJLib.arrayadd( crossRoutes, route );
        }

        int crossing = Transfer.add(
			5,
			firstCrossY,firstCrossX,
			lastCrossY,lastCrossX,
			crossRoutes
		);
        if( crossing < 0 ){
            Transfer.removeRoute(crossRoutes);
            Destination.removeTransfer( startWalk );
            Destination.removeTransfer( toCross );
            return -1;
        }
        // The last road leg is made of two routes. One runs from the last crossing one cell in
        // lastDir, and the other runs from there to the road cell by the target.
        int route1 = Route.add( lastCrossY, lastCrossX, afterY, afterX );
        int route2 = Route.add( afterY, afterX, toRoadY, toRoadX );
        if( route1 < 0 || route2 < 0 ){
            Destination.removeTransfer( startWalk );
            Destination.removeTransfer( toCross );
            Destination.removeTransfer( crossing );
            return -1;
        }

        int fromCross = Transfer.add(
			4,
			lastCrossY,lastCrossX,
			toRoadY,toRoadX,
			route1,
			route2
		);
        if( fromCross < 0 ){
            Destination.removeTransfer( startWalk );
            Destination.removeTransfer( toCross );
            Destination.removeTransfer( crossing );
            return -1;
        }
        route = Route.add( toRoadY, toRoadX, tmy, tmx );
        if( route < 0 ){
            Destination.removeTransfer( startWalk );
            Destination.removeTransfer( toCross );
            Destination.removeTransfer( crossing );
            Destination.removeTransfer( fromCross );
            return -1;
        }
        int endWalk = Transfer.add(
			2,
			toRoadY,toRoadX,
			tmy,tmx,
			route,
			-2
		);
        if( endWalk < 0 ){
            Destination.removeTransfer( startWalk );
            Destination.removeTransfer( toCross );
            Destination.removeTransfer( crossing );
            Destination.removeTransfer( fromCross );
            return -1;
        }

        // The road plan uses five transfers in travel order: walk (2), road to first crossing (3),
        // crossings (5), last crossing to road (4), and walk (2).
        transfers = new int[5];
        transfers[ 0 ] = startWalk;
        transfers[ 1 ] = toCross;
        transfers[ 2 ] = crossing;
        transfers[ 3 ] = fromCross;
        transfers[ 4 ] = endWalk;
        transPlan_id = Destination.add( fmy, fmx, tmy, tmx, transfers );
        return transPlan_id;
    }
    public int createDestination(int f,int t,byte walk,byte force){//f=from,t=to
        int id;
        // Equal or negative building indices give -1; otherwise the buildings' cells are used as
        // the ends.
        if(f==t || f<0|| t<0)
            id=-1;
        else{
            id = createDestination(
                Building.obj[f].m_my,Building.obj[f].m_mx,
                Building.obj[t].m_my,Building.obj[t].m_mx,
                walk,
                force
            );
        }
        return id;
    }

    public int[] createTransferW(		//make=(0=test,1=make)
        int typ,int fy,int fx,int ty,int tx,byte make
    ){
        int fromY = fy/m_swa[6];
        int fromX = fx/m_swa[6];
        int toY = ty/m_swa[6];
        int toX = tx/m_swa[6];

        // Walk limit in cells. For example, m_sba[17] = 0 gives 112. Ends at a Manhattan distance
        // of that much or more return null.
        int maxDist = ( 7-m_sba[17] ) * 16;
        if( Math.Abs(fromY-toY) + Math.Abs(fromX-toX) >= maxDist ){
            return null;
        }else
        if( make==0 ){
            return new int[0];
        }

        int minY = fromY;
        int minX = fromX;
        int maxY = fromY;
        int maxX = fromX;
        // The work map is made again when the map's size has changed (a merge or a load).
        if(m_sbaMapWork!=null && m_sbaMapWork.Length==m_swa[0] * m_swa[1])
            System.Array.Clear(m_sbaMapWork,0,m_sbaMapWork.Length);
        else
            m_sbaMapWork = new sbyte [m_swa[0] * m_swa[1]];
        // The grid is shared with every call, so the zeroing above must come before marking the
        // start with 1.
        sbyte[] work = m_sbaMapWork;
        work[fromY * m_swa[1] + fromX] = 1;
        sbyte step;
        // Each pass gives step+1 to the empty four-neighbours of every cell holding step. It scans
        // only a box that grows by one cell each pass. Nothing blocks a cell, so every value is
        // the Manhattan distance from the start plus 1.
        for(step=1;step<maxDist;step++){
            for(int y=minY;y<=maxY;y++)
            {
                for(int x=minX;x<=maxX;x++){
                    if(work[y * m_swa[1] + x]!=step)
                        continue;
                    int idx=(y-1) * m_swa[1] + x;
                    if(y>0 && work[idx]==0)
                        work[idx] = (sbyte)(step+1);
                    idx=(y+1) * m_swa[1] + x;
                    if(y<m_swa[0]-1 && work[idx]==0)
                        work[idx] = (sbyte)(step+1);
                    idx=y * m_swa[1] + x-1;
                    if(x>0 && work[idx]==0)
                        work[idx] = (sbyte)(step+1);
                    idx=y * m_swa[1] + x+1;
                    if(x<m_swa[1]-1 && work[idx]==0)
                        work[idx] = (sbyte)(step+1);
                }
            }
            if(work[toY * m_swa[1] + toX]>0) break;

            if(minY>0)
                minY--;
            if(minX>0)
                minX--;
            if(maxY<m_swa[0]-1)
                maxY++;
            if(maxX<m_swa[1]-1)
                maxX++;
        }

        // The target was not reached within maxDist-1 passes.
        if(step==maxDist) return null;
        int[] path = new int[maxDist + 2];
        int cnt = 0;
        path[cnt] = toY;
        cnt++;
        path[cnt] = toX;
        cnt++;
        int curY = toY;
        int curX = toX;
        // Walks back from the target by taking the longest run of strictly falling values, with
        // ties going to up, down, left, then right. For example, from (0,0) to (3,5), left runs 5
        // and up runs 3, so the path is (3,5), (3,0), (0,0).
        while(curY!=fromY || curX!=fromX){
            int up = createRoute_len( work, curY, curX, -1, 0 );
            int down = createRoute_len( work, curY, curX, 1, 0 );
            int left = createRoute_len( work, curY, curX, 0, -1 );
            int right = createRoute_len( work, curY, curX, 0, 1 );

            int best = (up > down ? up : down);
            best = (best > left ? best : left);
            best = (best > right ? best : right);

            if(best==up)
                curY -= up;
            else
            if(best==down)
                curY += down;
            else
            if(best==left)
                curX -= left;
            else
                curX += right;

            path[cnt] = curY;
            cnt++;
            path[cnt] = curX;
            cnt++;
            // Returns null if the path fills its buffer of maxDist+2 entries.
            if(cnt==maxDist+2)
                return null;
        }

        int[] routes;
        routes = new int[0];
        // The path was stored target first, so it is read from the end. Each route then runs from
        // the start side toward the target.
        int pos = cnt-2;
        while(pos>0){
            int route = Route.add( path[pos], path[pos+1], path[pos-2], path[pos-1] );
            if(route<0){
                Transfer.removeRoute(routes);
                return null;
            }
            routes = TUJLib.arrayadd( routes, route );
            pos -= 2;
        }
        // The route list is closed with -1.
        routes = TUJLib.arrayadd( routes, -1 );

        int transfer=Transfer.add(typ,fy,fx,ty,tx,routes);
        if(transfer<0){
            Transfer.removeRoute(routes);
            return null;
        }
        // Only slot 0 carries a transfer, and the other seven slots are -1.
        int[] result = new int[8];
        result[0] = transfer;
        for(int i=1;i<8;i++){
            result[i] = -1;
        }
        return result;
    }

    public int createRoute_len(
        sbyte[] ma,int y,int x,int w,int v
    ){
        int i = 0;
        // Counts how many cells can be passed in direction (w,v) while each next cell is lower.
        while(createRoute_min(ma,y,x,w,v)!=0){
            i++;
            y+=w;
            x+=v;
        }
        return i;
    }

    public byte createRoute_min(
        sbyte[] ma,int y,int x,int w,int v
    ){
        int ny=y+w;
        int nx=x+v;
        // Returns 0 off the map, on an unvisited cell, or when the next cell is not strictly lower
        // than the current one.
        if(ny<0 || ny>=m_swa[0] || nx<0 || nx>=m_swa[1])
            return 0;
        sbyte next = ma[ny * m_swa[1] + nx];
        if(next==0)
            return 0;
        return (byte)(next >= ma[y * m_swa[1] + x] ? 0 : 1);
    }

    public void setMapTypAll( int t ){
        for(int i =0;i<m_swa[0];i++)
            for(int j=0;j<m_swa[1];j++)
                setMapTyp(i,j,t);
    }
    public void createMap(int by,int bx){
        // When m_sba[6] is nonzero, the map is made again until createScenarioMap returns nonzero.
        if( m_sba[6] != 0 ){
            do
                createMapMain(by,bx);
            while( createScenarioMap() == 0 );
        }else{
            createMapMain(by,bx);
        }
    }
    public void createMapMain(int by,int bx){
        int[] points = null;
        int[] roadEnds;

        System.GC.Collect();
        Map.init(m_swa[0],m_swa[1],
			m_swa[6],
			m_swa[7]
		);
        Block.init(by*bx);
        RoadCross.init();
        Crossing.init(0);

        Building.init();

        // Every new map starts with a fund of 10,000,000.
        setFund(10000000L);

        for(int ii=0;ii<Sub.m_iBY;ii++){
            for(int jj=0;jj<Sub.m_iBX;jj++){
                setMapVal_byx(ii,jj,0);
            }
        }

        setMapTypAll(5);
		// When this title-window position is 2, the map stays as all type 5 cells at the levels
		// Map.init leaves.
		if(TUWnd2.m_ia2Pos[this.m_iWndTitleHajime]==2)
		{
        } else {

#region main
            int startY,startX;
            // startY*3/Map.m_my equal to 1 means the middle third, so the start is kept out of the
            // middle third on both axes. For example, with m_my = 300, rows 100 to 199 are
            // rejected.
            do{
                startY = RND_get( Map.m_my );
                startX = RND_get( Map.m_mx );
            } while( startY*3/Map.m_my ==1 || startX*3/Map.m_mx==1 );
            int minY = startY;
            int minX = startX;
            int maxY = startY;
            int maxX = startX;
            int peakY = startY;
            int peakX = startX;
            for(int j = 0;j<3;j++){
                // Three peaks are set at 1500, 1300 and 1100. Each later peak lies within 64 cells
                // of the start, on the map, and outside the middle third.
                Map.setSLv(peakY,peakX,(short)(1500 - j*200));
                minY = (minY < peakY-1 ? minY : peakY-1);
                minX = (minX < peakX-1 ? minX : peakX-1);
                maxY = (maxY > peakY+1 ? maxY : peakY+1);
                maxX = (maxX > peakX+1 ? maxX : peakX+1);
                do{
                    peakY = startY-64 + RND_get(128);
                    peakX = startX-64 + RND_get(128);
                }while( Map.isSYX( peakY,peakX )==0
                  || peakY*3/Map.m_my==1 || peakX*3/Map.m_mx==1);
            }

            m_iIdx = 0;
            bool changed = true;
            // Relaxation repeats until a full pass changes nothing. A cell lower than its highest
            // neighbour by more than min(high/4, Map.m_ms) is raised toward that height, but never
            // below 80. The raised cell becomes type 6, and the box widens to cover its
            // neighbours.
            while( changed ){
                changed = false;
                int maxSlope = Map.m_ms;
                for(int y=minY;y<=maxY;y++)
                {
                    for(int x=minX;x<=maxX;x++)
                    {
                        int high = Map.getNeighborHigh(y,x);
                        int slope = (high / 4 < maxSlope ? high / 4 : maxSlope);
                        if(Map.getZ(y,x)+slope >= high)
                            continue;
                        changed = true;
                        int z = Math.Max(80, high-RND_get(slope/2));
                        Map.setSLv(y,x,(short)z);
                        setMapTyp(y,x,6,1);
                        minY = (minY < y-1 ? minY : y-1);
                        minY = (minY > 0 ? minY : 0);
                        minX = (minX < x-1 ? minX : x-1);
                        minX = (minX > 0 ? minX : 0);
                        maxY = (maxY > y+1 ? maxY : y+1);
                        maxY = (maxY < Map.m_my ? maxY : Map.m_my);
                        maxX = (maxX > x+1 ? maxX : x+1);
                        maxX = (maxX < Map.m_mx ? maxX : Map.m_mx);
                    }
                }
                // Each pass repaints, and m_iIdx counts the passes.
                callPaint();
                m_iIdx++;
            }
            // Edge grid points run from 0 to m_my and 0 to m_mx inclusive and get level -20. The
            // edge cells, 0 to m_my-1, become type 4.
            for(int my = Map.m_my ; my>= 0;  my--){
                Map.setSLv(my, 0      , -20);
                Map.setSLv(my, Map.m_mx, -20);
            }
            for(int mx = Map.m_mx ; mx>= 0;  mx--){
                Map.setSLv( 0, mx,       -20);
                Map.setSLv(Map.m_my, mx, -20);
            }
            for(int my = Map.m_my-1; my>=0; my--){
                setMapTyp(my, 0,    4);
                setMapTyp(my, Map.m_mx-1, 4);
            }
            for(int mx = Map.m_mx-1; mx>=0; mx--){
                setMapTyp(0,      mx, 4);
                setMapTyp(Map.m_my-1, mx, 4);
            }

            // The loop runs while the count is at least 0, so m_my*m_mx/64 + 1 type 5 cells become
            // type 6. The random walk jumps to a random cell whenever it leaves the map.
            int forestCount = Map.m_my*Map.m_mx/64;
            int forestY = startY;
            int forestX = startX;
            while( forestCount >= 0 ){
                int nextY = forestY - RND_get(9) + 4;
                int nextX = forestX - RND_get(9) + 4;
                if( Map.isMYX(nextY,nextX) == 0){
                    forestY = RND_get( Map.m_my );
                    forestX = RND_get( Map.m_mx );
                } else {
                    forestY = nextY;
                    forestX = nextX;
                    if( getMapTyp(forestY,forestX)==5 ){
                        setMapTyp(forestY,forestX,6,1);
                        forestCount--;
                    }
                }
            }

            int centerY, centerX;
            do{
                // The centre is drawn from the middle third on both axes until it lands on a type
                // 5 cell. m_sdwa[13] and m_sdwa[14] get the middle of that cell.
                m_swa[4] = (short)(RND_get( m_swa[0]/3 ) + m_swa[0]/3);
                centerY = m_swa[4];
                m_swa[5] = (short)(RND_get( m_swa[1]/3 ) + m_swa[1]/3);
                centerX = m_swa[5];
            } while( Map.getTyp( centerY,centerX ) != 5 );
            m_sdwa[13] = m_swa[4] * m_swa[6]+ m_swa[6]/2;
            m_sdwa[14] = m_swa[5] * m_swa[6]+ m_swa[6]/2;

            int i3 = centerY * m_swa[6] + m_swa[6]/2;
            int j4 = centerX * m_swa[6] + m_swa[6]/2;
            createRoad(centerY,centerX);
            // Roads leave the centre cell from the midpoints of its four sides. The ends they
            // return seed the later road extensions.
            roadEnds = createMap_extendRoadN(i3,j4+m_swa[6]/2,0,1);
            roadEnds = TUJLib.arrayadd(roadEnds, createMap_extendRoadN(i3+m_swa[6]/2,j4,1,0));
            roadEnds = TUJLib.arrayadd(roadEnds, createMap_extendRoadN(i3,j4-m_swa[6]/2,0,-1));
            roadEnds = TUJLib.arrayadd(roadEnds, createMap_extendRoadN(i3-m_swa[6]/2,j4,-1,0));
            points = createMap_extendRoadP(roadEnds,0);
            points = TUJLib.arrayadd(points, createMap_extendRoadP(roadEnds,4));
            points = TUJLib.arrayadd(points, createMap_extendRoadP(roadEnds,8));
            points = TUJLib.arrayadd(points, createMap_extendRoadP(roadEnds,12));
            // One more road net is added in each quarter of the map, at offsets of 1/8 and 5/8 of
            // each side.
            points = TUJLib.arrayadd(points, createMap_extendRoadC(
                m_swa[0]/4, m_swa[0]/8, m_swa[1]/4, m_swa[1]/8));
            points = TUJLib.arrayadd(points, createMap_extendRoadC(
                m_swa[0]/4, m_swa[0]*5/8, m_swa[1]/4, m_swa[1]/8));
            points = TUJLib.arrayadd(points, createMap_extendRoadC(
                m_swa[0]/4, m_swa[0]/8, m_swa[1]/4, m_swa[1]*5/8));
            points = TUJLib.arrayadd(points, createMap_extendRoadC(
                m_swa[0]/4, m_swa[0]*5/8, m_swa[1]/4, m_swa[1]*5/8));

            Crossing.setRoadCrossingAll();

            m_iIdx = 0;
			Building.resize( 288 );
            createMap_building(centerY,centerX);
            createMap_building(centerY,centerX);


            // The first 16 entries of points give eight more building sites.
            for(int i=0;i<8;i++)
                createMap_building(points[i*2],points[i*2+1]);

            // Fills up to 288 buildings on random cells within one cell of a random road crossing.
            // A site must be type 5, 4 or 6 and touch a road, and about one in three sites gets
            // type 40 instead of 28.
            while(m_iIdx < 288){
                RoadCross roadcross;
                roadcross = RoadCross.rnd();
                int buildY = roadcross.m_my + RND_get(3) - 1;
                int buildX = roadcross.m_mx + RND_get(3) - 1;
                int typ = getMapTyp(buildY,buildX);
                switch( typ ){
                    case 5:
                    case 4:
                    case 6:
                        if( searchNeiRoad4(buildY,buildX,0) >= 0 ){
                            typ = 28;
                            if(RND_get(3) == 0)
                                typ = 40;
							int idx = m_iIdx;
							++m_iIdx;
                            constructBuilding_main(buildY,buildX,typ,-1,idx);
                        }
                        break;
                }
            }

#endregion

        }
    }
	/// <summary>
	/// Lays one rail of type typ (0 ground, 1 elevated, 2 cutting, 3 tunnel) and speed class spd
	/// from (fz,fy,fx) to (tz,ty,tx). Rails it starts or ends in the middle of are split there so
	/// that it connects. The land it uses is bought (a cutting turns it into type 10, a tunnel
	/// takes none). Returns the rail number.
	/// </summary>
	public int addRail(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		// Existing rails are split at both ends before the new index is made, so each end meets a
		// rail end.
		Rail.division(fz, fy, fx);
		Rail.division(tz, ty, tx);
		int i = Rail.newIndex();
		Rail.m_typ[i] = (sbyte)typ;
		Rail.m_spd[i] = (sbyte)spd;
		Rail.m_iFZ[i] = (short)fz;
		Rail.m_iFY[i] = fy;
		Rail.m_iFX[i] = fx;
		Rail.m_iTZ[i] = (short)tz;
		Rail.m_iTY[i] = ty;
		Rail.m_iTX[i] = tx;
		Rail.m_iSS[i] = -1;
		Rail.m_iSE[i] = -1;
		Rail.m_iRL[i] = 0;
		if (typ != 3)
			buyTochi(Sub.getUseMeshRail(fy, fx, ty, tx, Rail.WIDTH), (byte)((typ == 2) ? 1 : 0));
		// Runs after all fields of the new rail are set.
		Heisoku.renew();
		return i;
	}
	// 両端の高さは地面
	public int addRail(int typ, int spd, int fy, int fx, int ty, int tx)
	{
		return addRail(typ, spd, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx);
	}
	/// <summary>
	/// Track from the start (m_iFZ, m_iFY, m_iFX) to the cursor (m_sdwa[12..14]) in speed class
	/// m_iRailSpd; ft 0 on the ground, 1 elevated (Rail.ELEV above the ground; a start with no rail
	/// is raised too), 2 on an embankment (constructMorido has shaped the ground). The end goes
	/// to m_iNZ, m_iNY, m_iNX. d 0 draws the preview and sets m_sqwCost to track plus land, -1
	/// when it cannot be laid (no length, a turn over 45 degrees from the one rail at the start,
	/// or a station building in the way). d 1 lays it (addRail buys the land) and moves the start
	/// to the end. Returns the track cost, or 0 when d 1 could not lay it.
	/// </summary>
	public int extendRail(int d, int ft)
	{
		int fz = m_iFZ;
		m_iNZ = m_sdwa[12];
		m_iNY = m_sdwa[13];
		m_iNX = m_sdwa[14];
		if (ft == 1)
		{
			m_iNZ += Rail.ELEV;
			if (Rail.getAll_RZYX(fz, m_iFY, m_iFX).Length == 0)
				fz = (int)Map.getZ_RYX(m_iFY, m_iFX) + Rail.ELEV;
		}
		int len = TUJLib.getLength(fz, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);
		// The angle is taken mod 180, so going straight back counts as straight. For example, 90
		// is refused but 150 is allowed.
		int a = getDiffAngle(fz, m_iFY, m_iFX, m_iNY - m_iFY, m_iNX - m_iFX) % 180;
		// 種類ごとの倍率: 地上 1、高架 3、盛土 2
		long c = getRailCost(len * 100L, m_iRailSpd) * ((ft == 1) ? 3 : (ft == 2) ? 2 : 1);
		if (len == 0 || (a > 45 && a < 135))
			c = -1;
		long land = 0;
		int[] um = Sub.getUseMeshRail(m_iFY, m_iFX, m_iNY, m_iNX, Rail.WIDTH);
		for (int i = 0; i < um.Length; i += 2)
		{
			int t = getMapTyp(um[i], um[i + 1]);
			// A station cell (type 27) blocks the track. Road cells add no land price.
			if (t == 27)
				c = -1;
			else if (Map.isRoad(t) == 0)
				land += getPrice(um[i], um[i + 1]);
		}
		if (d == 0)
		{
			m_sqwCost = (c < 0) ? -1 : c + land;
			putRail(fz, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX, (c < 0) ? 0xFF0000 : 0xFFFF00, (byte)((ft == 1) ? 1 : 0));
			return (int)c;
		}
		// A refused track lays nothing and charges nothing.
		if (c < 0)
			return 0;
		// An embankment track (ft 2) is laid as a ground rail of type 0.
		addRail((ft == 1) ? 1 : 0, m_iRailSpd, fz, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);
		// The end becomes the next start, so repeated calls chain the track.
		m_iFZ = m_iNZ;
		m_iFY = m_iNY;
		m_iFX = m_iNX;
		return (int)c;
	}
	// 長さ len [cm] の線路を速度区分 spd で敷く費用: 100m (1マス) で spd×1000
	public long getRailCost(long len, int spd)
	{
		// The length is multiplied before the division, so short lengths keep their value. For
		// example, len 15 and spd 3 give 45/10 = 4.
		return len * spd / 10;
	}
	/// <summary>
	/// Sends p people on destination n as one group: by car when the plan goes by road (its first
	/// leg walks to the road, type 2), otherwise on foot (walks and train legs). Returns how many
	/// set out: p, or 0 when the traveler or car table is full.
	/// </summary>
	public int createTraveler(int n, int p)
	{
		int i;
		if (Destination.getTransferTyp(n, 0) == 2)
			i = Car.add(n, 0, p);
		else
			i = Traveler.add(n, 0, p);
		// The chosen table returns a negative index when it is full.
		return (i < 0) ? 0 : p;
	}
	/// <summary>
	/// The windows of one traveler (putTravelerPrm: start, stations, end), one car (putCarPrm:
	/// start and the end of each leg) and a train's passengers; with them the limits of the
	/// traveler and car tables (a traveler index lives in 15 bits, see Traveler.integrateWaitingRide)
	/// and the movement time scale, for which no title option is built (m_iWndTitleChoTimeScale is
	/// never made): 500, so people and cars move 500 * 40 um = 20 mm a count (1.2 m/s). At 32, the
	/// scale Traveler.trainGetOff counts from, cars made 77 mm/s and did not reach their ends in two
	/// game days.
	/// </summary>
	public void createPeopleWnd()
	{
		int fs = getFontSize();
		m_iWndTravelerPrm = TUWnd2.add(fs * 9 / 2, 0, 0, 0, 0xffffff);
		m_iWndCarPrm = TUWnd2.add(fs * 9 / 2, 0, 0, 0, 0xffffff);
		m_iWndTrainPassenger = TUWnd2.add(fs * 9, fs * 13, 0, 0, 0xffffff);
		Traveler.m_max = 32767;
		Car.m_max = 32767;
		Traveler.m_timesc = 500;
		Car.m_timesc = 500;
	}
}
