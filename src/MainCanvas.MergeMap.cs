/*
 * Appends a second saved map, read from the file fn, to the loaded map along one of its two axes,
 * chosen by d. The terrain types and levels are copied in first, and the shared edge of levels is
 * then smoothed. After that, each object block is read in a fixed stream order and appended after
 * the existing entries. Coordinates are shifted by the cell offset or the position offset, and
 * every index into another block is rebased by that block's size before the merge. The reads must
 * keep this sequence, because they all consume one DataInputStream in turn.
 */
using j2me;

partial class MainCanvas:CanvasEx
{
	/// <summary>
	/// Appends the map in fn along the second axis when d is 0 and along the first axis otherwise,
	/// reading every block from the one stream.
	/// </summary>
	public unsafe void mergeMap(int d,sbyte *fn)
	{
		DataInputStream	di=new DataInputStream(new FileInputStream(fn));
		// The file is closed whether the merge completes or a read fails.
		try{
			// swa holds the incoming map's header; swa[0] and swa[1] are its cell counts on the
			// two axes.
			short[]	swa=TUJLib.TUFile_readSWORD(di,"m_swa.bin");
			int	iOffsetX;
			int	iOffsetZ;
			// The offset is the current map's extent on the joining axis, read from m_swa before
			// extendMap is called. For example, with d==0 and m_swa[1]==64, incoming cell (3,5)
			// lands at (3,69).
			if(d==0){
				iOffsetX=0;
				iOffsetZ=m_swa[1];
				extendMap(0,swa[1]);
			}else{
				iOffsetX=m_swa[0];
				iOffsetZ=0;
				extendMap(swa[0],0);
			}
			// Types are stored row-major, swa[0] by swa[1]. With swa={3,4}, cell (2,1) is read
			// from index 2*4+1=9.
			sbyte[]	aTyC=TUJLib.decompressSB(TUJLib.TUFile_readSBYTE(di,"Map-m_aTyC.bin"));
			int	x;
			int	y;
			for(x=0;x<swa[0];x++){
				for(y=0;y<swa[1];y++){
					Map.setTyp(iOffsetX+x,iOffsetZ+y,aTyC[x*swa[1]+y]);
				}
			}
			// Levels sit on the corners, so the grid is one wider each way and the loops run
			// inclusive. With swa={3,4}, the stride is 5 and corner (2,1) is read from index 11.
			short[]	aSLv=TUJLib.decompressSW(TUJLib.TUFile_readSWORD(di,"Map-m_aSLC.bin"));
			for(x=0;x<=swa[0];x++){
				for(y=0;y<=swa[1];y++){
					Map.setSLv(iOffsetX+x,iOffsetZ+y,aSLv[x*(swa[1]+1)+y]);
				}
			}
			// The corner row at the seam was just overwritten from the incoming file. It is
			// replaced by the integer mean of its two neighbours, so 10 and 15 give 12. The
			// division truncates toward zero, so -3 and 0 give -1.
			if(d==0){
				for(x=0;x<=m_swa[0];x++){
					Map.setSLv(x,iOffsetZ,(short)((Map.getSLv(x,iOffsetZ-1)+Map.getSLv(x,iOffsetZ+1))/2));
				}
			}else{
				for(y=0;y<=m_swa[1];y++){
					Map.setSLv(iOffsetX,y,(short)((Map.getSLv(iOffsetX-1,y)+Map.getSLv(iOffsetX+1,y))/2));
				}
			}
			// The position offset is the cell offset scaled by m_swa[6]. If m_swa[6] were 16, a
			// cell offset of 64 would give 1024. Throughout the merge, the x offsets go into the
			// y-named fields and the z offsets into the x-named fields, and new fields must keep
			// this pairing.
			int iOffsetPX=iOffsetX*m_swa[6];
			int iOffsetPZ=iOffsetZ*m_swa[6];
			sbyte[]	sbaDia=TUJLib.TUFile_readSBYTE(di,"Bunki-m_sbaDia.bin");
			short[]	z=TUJLib.TUFile_readSWORD(di,"Bunki-m_z.bin");
			int[]	y2=TUJLib.TUFile_readSDWORD(di,"Bunki-m_y.bin");
			int[]	x3=TUJLib.TUFile_readSDWORD(di,"Bunki-m_x.bin");
			short[]	my1=TUJLib.TUFile_readSWORD(di,"Bunki-m_my.bin");
			short[]	mx1=TUJLib.TUFile_readSWORD(di,"Bunki-m_mx.bin");
			// Every block follows the same pattern. St is the count before the merge and Le is the
			// incoming count, and the block is resized to St+Le. Incoming entry i is then written
			// to slot St+i, leaving the existing entries untouched.
			int	iBunkiSt=Bunki.size();
			int	iBunkiLe=z.Length;
			Bunki.resize(iBunkiSt+iBunkiLe);
			int	iDiaCount=Sub.getDiaCount();
			int	i;
			for(i=0;i<iBunkiLe;i++){
				int	iNo=iBunkiSt+i;
				// m_sbaDia is a flat array with one row of iDiaCount entries per Bunki. An
				// incoming row i is therefore copied whole into row iNo.
				for(x=0;x<iDiaCount;x++){
					Bunki.m_sbaDia[iNo*iDiaCount+x]=sbaDia[i*iDiaCount+x];
				}
				// Heights (the z-named fields) are copied unshifted here and in every later block;
				// only the two horizontal axes move.
				Bunki.m_z[iNo]=z[i];
				Bunki.m_y[iNo]=y2[i]+iOffsetPX;
				Bunki.m_x[iNo]=x3[i]+iOffsetPZ;
				Bunki.m_my[iNo]=(short)(my1[i]+iOffsetX);
				Bunki.m_mx[iNo]=(short)(mx1[i]+iOffsetZ);
			}
			short[]	iMy=TUJLib.TUFile_readSWORD(di,"Station-m_my.bin");
			short[]	mx=TUJLib.TUFile_readSWORD(di,"Station-m_mx.bin");
			int[]	PDH=TUJLib.TUFile_readSDWORD(di,"Station-m_PDH.bin");
			int[]	PDO=TUJLib.TUFile_readSDWORD(di,"Station-m_PDO.bin");
			int[]	PLM=TUJLib.TUFile_readSDWORD(di,"Station-m_PLM.bin");
			int[]	PTM=TUJLib.TUFile_readSDWORD(di,"Station-m_PTM.bin");
			sbyte[]	sName=TUJLib.TUFile_readSBYTE(di,"Station-m_sName.bin");
			int	iStationSt=Station.size();
			int	iStationLe=iMy.Length;
			Station.resize(iStationSt+iStationLe);
			for(i=0;i<iStationLe;i++){
				int	iNo=iStationSt+i;
				Station.m_y[iNo]=(short)(iMy[i]+iOffsetX);
				Station.m_x[iNo]=(short)(mx[i]+iOffsetZ);
				Station.m_PDH[iNo]=PDH[i];
				Station.m_PDO[iNo]=PDO[i];
				Station.m_PLM[iNo]=PLM[i];
				Station.m_PTM[iNo]=PTM[i];
				// Names are fixed-width rows of Station.NAME_LEN bytes, copied byte for byte.
				for(y=0;y<Station.NAME_LEN;y++){
					Station.m_sName[iNo*Station.NAME_LEN+y]=sName[i*Station.NAME_LEN+y];
				}
			}
			short[]	n=TUJLib.TUFile_readSWORD(di,"Train-m_n.bin");
			sbyte[]	rc=TUJLib.TUFile_readSBYTE(di,"Train-m_rc.bin");
			short[]	rs=TUJLib.TUFile_readSWORD(di,"Train-m_rs.bin");
			short[]	re=TUJLib.TUFile_readSWORD(di,"Train-m_re.bin");
			short[]	nf=TUJLib.TUFile_readSWORD(di,"Train-m_NF.bin");
			int[]	np=TUJLib.TUFile_readSDWORD(di,"Train-m_NP.bin");
			short[]	di2=TUJLib.TUFile_readSWORD(di,"Train-m_di.bin");
			int[]	sp=TUJLib.TUFile_readSDWORD(di,"Train-m_SP.bin");
			sbyte[]	ac=TUJLib.TUFile_readSBYTE(di,"Train-m_ac.bin");
			long[]	lLastMS=TUJLib.TUFile_readSQWORD(di,"Train-m_lLastMS.bin");
			sbyte[]	typ=TUJLib.TUFile_readSBYTE(di,"Train-m_Typ.bin");
			int[]	clr=TUJLib.TUFile_readSDWORD(di,"Train-m_Clr.bin");
			sbyte[]	signal=TUJLib.TUFile_readSBYTE(di,"Train-m_Signal.bin");
			long[]	inD=TUJLib.TUFile_readSQWORD(di,"Train-m_IncomeD.bin");
			long[]	inM=TUJLib.TUFile_readSQWORD(di,"Train-m_IncomeM.bin");
			long[]	inY=TUJLib.TUFile_readSQWORD(di,"Train-m_IncomeY.bin");
			short[]	diaIdx=TUJLib.TUFile_readSWORD(di,"Train-m_DiaIdx.bin");
			short[]	aDiaFo=TUJLib.TUFile_readSWORD(di,"Train-m_aDiaFo.bin");
			int[]	aDiaAr=TUJLib.TUFile_readSDWORD(di,"Train-m_aDiaAr.bin");
			int[]	aDiaLe=TUJLib.TUFile_readSDWORD(di,"Train-m_aDiaLe.bin");
			sbyte[]	sName2=TUJLib.TUFile_readSBYTE(di,"Train-m_sName.bin");
			int	iTrainSt=Train.size();
			int	iTrainLe=n.Length;
			Train.resize(iTrainSt+iTrainLe);
			// Incoming train numbers continue past the largest existing one. With getMaxNo() at 7,
			// incoming numbers 0 and 1 become 8 and 9.
			int	iTrainNo=Train.getMaxNo()+1;
			for(i=0;i<iTrainLe;i++){
				int	iNoD=iTrainSt+i;
				Train.obj[iNoD]=new Train();
				Train.obj[iNoD].m_rc=rc[i];
				// m_rs and m_re are rebased with Train_rs.size(), which is read before the
				// Train_rs block below is resized, so it equals iTrainRSSt.
				Train.obj[iNoD].m_rs=(short)(rs[i]+Train_rs.size());
				Train.m_n[iNoD]=(short)(n[i]+iTrainNo);
				Train.m_re[iNoD]=(short)(re[i]+Train_rs.size());
				// The platform it stands at is rebased with Form.size() (before the Form block grows);
				// -1 and -2 (not yet stopped, not placed) stay.
				Train.m_NF[iNoD]=(short)(nf[i]<0?nf[i]:nf[i]+Form.size());
				Train.m_NP[iNoD]=np[i];
				Train.m_di[iNoD]=di2[i];
				Train.m_SP[iNoD]=sp[i];
				Train.m_ac[iNoD]=ac[i];
				Train.m_lLastMS[iNoD]=lLastMS[i];
				Train.m_Typ[iNoD]=typ[i];
				Train.m_Clr[iNoD]=clr[i];
				Train.m_Signal[iNoD]=signal[i];
				Train.m_IncomeD[iNoD]=inD[i];
				Train.m_IncomeM[iNoD]=inM[i];
				Train.m_IncomeY[iNoD]=inY[i];
				Train.m_DiaIdx[iNoD]=diaIdx[i];
				// Each train owns Train.m_diamax consecutive schedule slots in the three m_aDia
				// arrays. The platform slot is shifted by Form.size() as it stands before the Form
				// block grows.
				for(x=0;x<Train.m_diamax;x++){
					Train.m_aDiaFo[iNoD*Train.m_diamax+x]=(short)(aDiaFo[i*Train.m_diamax+x]+Form.size());
					Train.m_aDiaAr[iNoD*Train.m_diamax+x]=aDiaAr[i*Train.m_diamax+x];
					Train.m_aDiaLe[iNoD*Train.m_diamax+x]=aDiaLe[i*Train.m_diamax+x];
				}
				// Train names are rows of 18 bytes each.
				for(x=0;x<18;x++){
					Train.m_sName[iNoD*18+x]=sName2[i*18+x];
				}
			}
			short[]	ac3=TUJLib.TUFile_readSWORD(di,"Train_rs-m_ac.bin");
			int[]	ari=TUJLib.TUFile_readSDWORD(di,"Train_rs-m_ari.bin");
			int[]	arp=TUJLib.TUFile_readSDWORD(di,"Train_rs-m_arp.bin");
			short[]	gym3=TUJLib.TUFile_readSWORD(di,"Train_rs-m_gym.bin");
			// The position arrays are read in the file order az, ay, ax.
			int[]	az=TUJLib.TUFile_readSDWORD(di,"Train_rs-m_az.bin");
			int[]	ay=TUJLib.TUFile_readSDWORD(di,"Train_rs-m_ay.bin");
			int[]	ax=TUJLib.TUFile_readSDWORD(di,"Train_rs-m_ax.bin");
			int	iTrainRSSt=Train_rs.size();
			int	iTrainRSLe=gym3.Length;
			Train_rs.resize(iTrainRSSt+iTrainRSLe);
			// Each Train_rs entry has two ends, stored at iNoD*2 and iNoD*2+1 in every per-end
			// array.
			for(i=0;i<iTrainRSLe;i++){
				int	iNoD=iTrainRSSt+i;
				Train_rs.m_gym[iNoD]=gym3[i];
				for(x=0;x<2;x++){
					Train_rs.m_ac[iNoD*2+x]=ac3[i*2+x];
					// Rail.size() is read here before the Rail block grows, so it equals iRailSt. The
					// direction bit (Rail.DIR) rides along; -1 (not placed) stays.
					Train_rs.m_ari[iNoD*2+x]=ari[i*2+x]<0?ari[i*2+x]:ari[i*2+x]+Rail.size();
					Train_rs.m_arp[iNoD*2+x]=arp[i*2+x];
					Train_rs.m_az[iNoD*2+x]=az[i*2+x];
					Train_rs.m_ay[iNoD*2+x]=ay[i*2+x]+iOffsetPX;
					Train_rs.m_ax[iNoD*2+x]=ax[i*2+x]+iOffsetPZ;
					// m_ac points into Train_rs itself, so a non-negative value is shifted onto
					// the appended entries. The test runs on the copied value, and a negative
					// value stays.
					if(Train_rs.m_ac[iNoD*2+x]>=0){
						Train_rs.m_ac[iNoD*2+x]+=(short)iTrainRSSt;
					}
				}
			}
			sbyte[]	typ2=TUJLib.TUFile_readSBYTE(di,"Rail-m_typ.bin");
			sbyte[]	spd=TUJLib.TUFile_readSBYTE(di,"Rail-m_spd.bin");
			short[]	iFZ=TUJLib.TUFile_readSWORD(di,"Rail-m_iFZ.bin");
			int[]	iFY=TUJLib.TUFile_readSDWORD(di,"Rail-m_iFY.bin");
			int[]	iFX=TUJLib.TUFile_readSDWORD(di,"Rail-m_iFX.bin");
			short[]	iTZ=TUJLib.TUFile_readSWORD(di,"Rail-m_iTZ.bin");
			int[]	iTY=TUJLib.TUFile_readSDWORD(di,"Rail-m_iTY.bin");
			int[]	iTX=TUJLib.TUFile_readSDWORD(di,"Rail-m_iTX.bin");
			short[]	iHS=TUJLib.TUFile_readSWORD(di,"Rail-m_iHS.bin");
			short[]	iSS=TUJLib.TUFile_readSWORD(di,"Rail-m_iSS.bin");
			short[]	iSE=TUJLib.TUFile_readSWORD(di,"Rail-m_iSE.bin");
			sbyte[]	iRL=TUJLib.TUFile_readSBYTE(di,"Rail-m_iRL.bin");
			// From here on, iRailSt equals the Rail.size() used for the Train_rs rail links above,
			// so FoBuild's m_ri below lands on the same appended rails.
			int	iRailSt=Rail.size();
			int	iRailLe=typ2.Length;
			Rail.resize(iRailSt+iRailLe);
			for(i=0;i<iRailLe;i++){
				int	iNoD=iRailSt+i;
				Rail.m_typ[iNoD]=typ2[i];
				Rail.m_spd[iNoD]=spd[i];
				Rail.m_iFZ[iNoD]=iFZ[i];
				Rail.m_iFY[iNoD]=iFY[i]+iOffsetPX;
				Rail.m_iFX[iNoD]=iFX[i]+iOffsetPZ;
				Rail.m_iTZ[iNoD]=iTZ[i];
				Rail.m_iTY[iNoD]=iTY[i]+iOffsetPX;
				Rail.m_iTX[iNoD]=iTX[i]+iOffsetPZ;
				// Heisoku.size() is read before that block is appended, so it equals iHeisokuSt. The
				// same holds for Signal.size() for the signals at both ends (-1, none, stays), for
				// Destination.size() below for Traveler, and for Transfer.size() and Route.size() used
				// ahead of their own blocks.
				Rail.m_iHS[iNoD]=(short)(iHS[i]+Heisoku.size());
				Rail.m_iSS[iNoD]=(short)(iSS[i]<0?iSS[i]:iSS[i]+Signal.size());
				Rail.m_iSE[iNoD]=(short)(iSE[i]<0?iSE[i]:iSE[i]+Signal.size());
				Rail.m_iRL[iNoD]=iRL[i];
			}
			short[]	st=TUJLib.TUFile_readSWORD(di,"Form-m_st.bin");
			sbyte[]	no=TUJLib.TUFile_readSBYTE(di,"Form-m_no.bin");
			sbyte[]	m_DD=TUJLib.TUFile_readSBYTE(di,"Form-m_DD.bin");
			int	iFormSt=Form.size();
			int	iFormLe=st.Length;
			Form.resize(iFormSt+iFormLe);
			for(i=0;i<iFormLe;i++){
				int	iNoD=iFormSt+i;
				// A platform belongs to its merged station; a free slot (negative) stays free.
				Form.m_st[iNoD]=(short)(st[i]<0?st[i]:st[i]+iStationSt);
				Form.m_no[iNoD]=no[i];
				// The m_DD rows use the same stride, Sub.getDiaCount(), as the Bunki diagram rows
				// above.
				for(x=0;x<Sub.getDiaCount();x++){
					Form.m_DD[iNoD*Sub.getDiaCount()+x]=m_DD[i*Sub.getDiaCount()+x];
				}
			}
			sbyte[]	typ3=TUJLib.TUFile_readSBYTE(di,"FoBuild-m_typ.bin");
			short[]	fo=TUJLib.TUFile_readSWORD(di,"FoBuild-m_fo.bin");
			int[]	ri=TUJLib.TUFile_readSDWORD(di,"FoBuild-m_ri.bin");
			short[]	fz=TUJLib.TUFile_readSWORD(di,"FoBuild-m_fz.bin");
			int[]	fy2=TUJLib.TUFile_readSDWORD(di,"FoBuild-m_fy.bin");
			int[]	fx=TUJLib.TUFile_readSDWORD(di,"FoBuild-m_fx.bin");
			short[]	tz=TUJLib.TUFile_readSWORD(di,"FoBuild-m_tz.bin");
			int[]	ty=TUJLib.TUFile_readSDWORD(di,"FoBuild-m_ty.bin");
			int[]	tx=TUJLib.TUFile_readSDWORD(di,"FoBuild-m_tx.bin");
			short[]	gym=TUJLib.TUFile_readSWORD(di,"FoBuild-m_gym.bin");
			int	iFoBuildSt=FoBuild.size();
			int	iFoBuildLe=typ3.Length;
			FoBuild.resize(iFoBuildSt+iFoBuildLe);
			for(i=0;i<iFoBuildLe;i++){
				int	iNoD=iFoBuildSt+i;
				FoBuild.m_typ[iNoD]=typ3[i];
				// Platforms and rails are rebased with the saved start indices, because both
				// blocks have already grown by this point.
				FoBuild.m_fo[iNoD]=(short)(fo[i]+iFormSt);
				FoBuild.m_ri[iNoD]=ri[i]+iRailSt;
				FoBuild.m_fz[iNoD]=fz[i];
				FoBuild.m_fy[iNoD]=fy2[i]+iOffsetPX;
				FoBuild.m_fx[iNoD]=fx[i]+iOffsetPZ;
				FoBuild.m_tz[iNoD]=tz[i];
				FoBuild.m_ty[iNoD]=ty[i]+iOffsetPX;
				FoBuild.m_tx[iNoD]=tx[i]+iOffsetPZ;
				// m_gym is copied unchanged in the FoBuild block.
				FoBuild.m_gym[iNoD]=gym[i];
			}
			short[]	st2=TUJLib.TUFile_readSWORD(di,"StBuild-m_st.bin");
			short[]	my=TUJLib.TUFile_readSWORD(di,"StBuild-m_my.bin");
			short[]	mx2=TUJLib.TUFile_readSWORD(di,"StBuild-m_mx.bin");
			short[]	gym2=TUJLib.TUFile_readSWORD(di,"StBuild-m_gym.bin");
			int	iStBuildSt=StBuild.size();
			int	iStBuildLe=st2.Length;
			StBuild.resize(iStBuildSt+iStBuildLe);
			for(i=0;i<iStBuildLe;i++){
				int	iNoD=iStBuildSt+i;
				// StBuild is built from cell coordinates, so it uses the cell offset rather than the
				// position offset. Its station is rebased like the platforms'; a free slot stays free.
				StBuild.obj[iNoD]=new StBuild(my[i]+iOffsetX,mx2[i]+iOffsetZ,st2[i]<0?st2[i]:st2[i]+iStationSt,gym2[i]);
			}
			short[]	bi=TUJLib.TUFile_readSWORD(di,"Property-m_bi.bin");
			int	iPropertySt=Property.size();
			int	iPropertyLe=bi.Length;
			Property.resize(iPropertySt+iPropertyLe);
			for(i=0;i<iPropertyLe;i++){
				int	iNoD=iPropertySt+i;
				// Its building is rebased with Building.size() (before the Building block grows); a
				// free slot (-1) stays free.
				Property.m_bi[iNoD]=(short)(bi[i]<0?bi[i]:bi[i]+Building.size());
			}
			sbyte[]	type=TUJLib.TUFile_readSBYTE(di,"Building-m_type.bin");
			short[]	iMy2=TUJLib.TUFile_readSWORD(di,"Building-m_my.bin");
			short[]	mx3=TUJLib.TUFile_readSWORD(di,"Building-m_mx.bin");
			sbyte[]	an3=TUJLib.TUFile_readSBYTE(di,"Building-m_an3.bin");
			int[]	id=TUJLib.TUFile_readSDWORD(di,"Building-m_id.bin");
			// Property.m_bi above used Building.size() before this resize, so it equals
			// iBuildingSt.
			int	iBuildingSt=Building.size();
			int	iBuildingLe=type.Length;
			Building.resize(iBuildingSt+iBuildingLe);
			for(i=0;i<iBuildingLe;i++){
				int	iNoD=iBuildingSt+i;
				// Each building gets a new object. The cell position goes on the object, while
				// m_id goes into the static array at the same slot.
				Building.obj[iNoD]=new Building();
				Building.obj[iNoD].m_type=type[i];
				Building.obj[iNoD].m_my=(short)(iMy2[i]+iOffsetX);
				Building.obj[iNoD].m_mx=(short)(mx3[i]+iOffsetZ);
				Building.obj[iNoD].m_an3=an3[i];
				Building.m_id[iNoD]=id[i];
			}
			short[]	ti=TUJLib.TUFile_readSWORD(di,"Heisoku-m_ti.bin");
			int	iHeisokuSt=Heisoku.size();
			int	iHeisokuLe=ti.Length;
			Heisoku.resize(iHeisokuSt+iHeisokuLe);
			for(i=0;i<iHeisokuLe;i++){
				int	iNoD=iHeisokuSt+i;
				Heisoku.m_ti[iNoD]=ti[i];
				// m_ti is a train slot, so a non-negative value is shifted by iTrainSt onto the
				// appended trains, and a negative value stays.
				if(Heisoku.m_ti[iNoD]>=0){
					Heisoku.m_ti[iNoD]+=(short)iTrainSt;
				}
			}
			sbyte[]	t=TUJLib.TUFile_readSBYTE(di,"Antenna-m_t.bin");
			short[]	z2=TUJLib.TUFile_readSWORD(di,"Antenna-m_z.bin");
			int[]	y3=TUJLib.TUFile_readSDWORD(di,"Antenna-m_y.bin");
			int[]	x4=TUJLib.TUFile_readSDWORD(di,"Antenna-m_x.bin");
			int	iAntennaSt=Antenna.size();
			int	iAntennaLe=t.Length;
			Antenna.resize(iAntennaSt+iAntennaLe);
			for(i=0;i<iAntennaLe;i++){
				int	iNoD=iAntennaSt+i;
				Antenna.m_t[iNoD]=t[i];
				Antenna.m_z[iNoD]=z2[i];
				Antenna.m_y[iNoD]=y3[i]+iOffsetPX;
				Antenna.m_x[iNoD]=x4[i]+iOffsetPZ;
			}
			sbyte[]	st3=TUJLib.TUFile_readSBYTE(di,"Signal-m_st.bin");
			int	iSignalSt=Signal.size();
			int	iSignalLe=st3.Length;
			Signal.resize(iSignalSt+iSignalLe);
			for(i=0;i<iSignalLe;i++){
				int	iNoD=iSignalSt+i;
				// Signal only stores a state per entry, so nothing is shifted. The rails above
				// already rebased their signal ends with the Signal.size() read before this
				// resize.
				Signal.m_st[iNoD]=st3[i];
			}
			short[]	sb=TUJLib.TUFile_readSWORD(di,"Road-m_sb.bin");
			short[]	my2=TUJLib.TUFile_readSWORD(di,"Road-m_my.bin");
			short[]	mx4=TUJLib.TUFile_readSWORD(di,"Road-m_mx.bin");
			sbyte[]	vy=TUJLib.TUFile_readSBYTE(di,"Road-m_vy.bin");
			sbyte[]	vx=TUJLib.TUFile_readSBYTE(di,"Road-m_vx.bin");
			int	iRoadExtendSt=RoadExtend.size();
			int	iRoadExtendLe=sb.Length;
			RoadExtend.resize(iRoadExtendSt+iRoadExtendLe);
			for(i=0;i<iRoadExtendLe;i++){
				int	iNoD=iRoadExtendSt+i;
				// The station building it grows from is a merged one; a free slot (-1) stays free.
				RoadExtend.m_sb[iNoD]=(short)(sb[i]<0?sb[i]:sb[i]+iStBuildSt);
				RoadExtend.m_my[iNoD]=(short)(my2[i]+iOffsetX);
				RoadExtend.m_mx[iNoD]=(short)(mx4[i]+iOffsetZ);
				// m_vy and m_vx are copied as they are, since only the cell position is shifted.
				RoadExtend.m_vy[iNoD]=vy[i];
				RoadExtend.m_vx[iNoD]=vx[i];
			}
			short[]	di3=TUJLib.TUFile_readSWORD(di,"Traveler-m_swDI.bin");
			sbyte[]	dti=TUJLib.TUFile_readSBYTE(di,"Traveler-m_sbDTI.bin");
			sbyte[]	tri=TUJLib.TUFile_readSBYTE(di,"Traveler-m_sbTRI.bin");
			int[]	ft=TUJLib.TUFile_readSDWORD(di,"Traveler-m_sdwFT.bin");
			short[]	np2=TUJLib.TUFile_readSWORD(di,"Traveler-m_swNP.bin");
			int	iTravelerSt=Traveler.size();
			int	iTravelerLe=di3.Length;
			Traveler.resize(iTravelerSt+iTravelerLe);
			for(i=0;i<iTravelerLe;i++){
				int	iNoD=iTravelerSt+i;
				// Travellers are rebuilt as new objects. m_swDI is rebased after the fields are
				// set, and only when it is non-negative.
				Traveler.obj[iNoD]=new Traveler();
				Traveler.obj[iNoD].m_swDI=di3[i];
				Traveler.obj[iNoD].m_sbDTI=dti[i];
				Traveler.obj[iNoD].m_sbTRI=tri[i];
				Traveler.obj[iNoD].m_sdwC=ft[i];
				Traveler.obj[iNoD].m_swNP=np2[i];
				if(Traveler.obj[iNoD].m_swDI>=0){
					Traveler.obj[iNoD].m_swDI=(short)(Traveler.obj[iNoD].m_swDI+Destination.size());
				}
			}
			short[]	p=TUJLib.TUFile_readSWORD(di,"Destination-m_swaP.bin");
			short[]	c=TUJLib.TUFile_readSWORD(di,"Destination-m_swaC.bin");
			// The transfer lists are stored compressed and are unpacked to eight shorts per
			// destination before use.
			short[]	C=TUJLib.decompressSW(c);
			int	iDestinationSt=Destination.size();
			// Each destination takes four shorts, two pairs of cell coordinates, so 12 shorts make
			// 3 entries. Each pair is shifted by iOffsetX then iOffsetZ.
			int	iLe=p.Length/4;
			Destination.resize(iDestinationSt+iLe);
			for(i=0;i<iLe;i++){
				int	iNoD=iDestinationSt+i;
				Destination.m_swaP[iNoD*4]=(short)(p[i*4]+iOffsetX);
				Destination.m_swaP[iNoD*4+1]=(short)(p[i*4+1]+iOffsetZ);
				Destination.m_swaP[iNoD*4+2]=(short)(p[i*4+2]+iOffsetX);
				Destination.m_swaP[iNoD*4+3]=(short)(p[i*4+3]+iOffsetZ);
				for(x=0;x<8;x++){
					// The eight transfer slots are rebased onto the appended transfers; a negative one
					// (the end of the list) stays, as the other links in this method.
					Destination.m_swaT[iNoD*8+x]=(short)(C[i*8+x]<0?C[i*8+x]:C[i*8+x]+Transfer.size());
				}
			}
			sbyte[]	typ4=TUJLib.TUFile_readSBYTE(di,"Transfer-m_typ.bin");
			short[]	swaP=TUJLib.TUFile_readSWORD(di,"Transfer-m_swaP.bin");
			short[]	swaC=TUJLib.TUFile_readSWORD(di,"Transfer-m_swaC.bin");
			// The route slots are unpacked to eight shorts per transfer, matching the m_swaR
			// stride.
			short[]	swaR=TUJLib.decompressSW(swaC);
			int	iTransferSt=Transfer.size();
			int	iTransferLe=typ4.Length;
			Transfer.resize(iTransferSt+iTransferLe);
			for(i=0;i<iTransferLe;i++){
				int	iNoD=iTransferSt+i;
				Transfer.m_typ[iNoD]=typ4[i];
				Transfer.m_swaP[iNoD*4]=(short)(swaP[i*4]+iOffsetX);
				Transfer.m_swaP[iNoD*4+1]=(short)(swaP[i*4+1]+iOffsetZ);
				Transfer.m_swaP[iNoD*4+2]=(short)(swaP[i*4+2]+iOffsetX);
				Transfer.m_swaP[iNoD*4+3]=(short)(swaP[i*4+3]+iOffsetZ);
				for(x=0;x<8;x++){
					int	iNoD2=iNoD*8+x;
					Transfer.m_swaR[iNoD2]=swaR[i*8+x];
					if(Transfer.m_swaR[iNoD2]>=0){
						// A non-negative slot below 16384 is a route index and is shifted by
						// Route.size(). A slot at or above 16384 is shifted by iStationSt and
						// keeps its high range. With iStationSt at 10, 16386 becomes 16396.
						if(Transfer.m_swaR[iNoD2]<16384){
							Transfer.m_swaR[iNoD2]+=(short)Route.size();
						}else{
							Transfer.m_swaR[iNoD2]+=(short)iStationSt;
						}
					}
				}
			}
			short[]	sw=TUJLib.TUFile_readSWORD(di,"Route-m_sw.bin");
			int	iRouteSt=Route.size();
			// Each route takes five shorts. The first four are two cell coordinate pairs and are
			// shifted; the fifth is copied unchanged.
			iLe=sw.Length/5;
			Route.resize(iRouteSt+iLe);
			for(i=0;i<iLe;i++){
				int	iNoD=iRouteSt+i;
				Route.m_sw[iNoD*5]=(short)(sw[i*5]+iOffsetX);
				Route.m_sw[iNoD*5+1]=(short)(sw[i*5+1]+iOffsetZ);
				Route.m_sw[iNoD*5+2]=(short)(sw[i*5+2]+iOffsetX);
				Route.m_sw[iNoD*5+3]=(short)(sw[i*5+3]+iOffsetZ);
				Route.m_sw[iNoD*5+4]=sw[i*5+4];
			}
			short[]	my3=TUJLib.TUFile_readSWORD(di,"Crossing-m_my.bin");
			short[]	mx5=TUJLib.TUFile_readSWORD(di,"Crossing-m_mx.bin");
			short[]	aNI=TUJLib.TUFile_readSWORD(di,"Crossing-m_aNI.bin");
			short[]	aNT=TUJLib.TUFile_readSWORD(di,"Crossing-m_aNT.bin");
			int	iCrossingSt=Crossing.size();
			int	iCrossingLe=my3.Length;
			Crossing.resize(iCrossingSt+iCrossingLe);
			for(i=0;i<iCrossingLe;i++){
				int	iNoD=iCrossingSt+i;
				Crossing.m_my[iNoD]=(short)(my3[i]+iOffsetX);
				Crossing.m_mx[iNoD]=(short)(mx5[i]+iOffsetZ);
				for(x=0;x<4;x++){
					// The four neighbour slots are rebased onto the appended crossings; -1 (no
					// neighbour that way) stays.
					Crossing.m_aNI[iNoD*4+x]=(short)(aNI[i*4+x]<0?aNI[i*4+x]:aNI[i*4+x]+iCrossingSt);
					// m_aNT is copied unchanged alongside each rebased neighbour slot.
					Crossing.m_aNT[iNoD*4+x]=aNT[i*4+x];
				}
			}
			short[]	di4=TUJLib.TUFile_readSWORD(di,"Car-m_swDI.bin");
			sbyte[]	dti2=TUJLib.TUFile_readSBYTE(di,"Car-m_sbDTI.bin");
			sbyte[]	tri2=TUJLib.TUFile_readSBYTE(di,"Car-m_sbTRI.bin");
			short[]	np3=TUJLib.TUFile_readSWORD(di,"Car-m_swNP.bin");
			int[]	fy3=TUJLib.TUFile_readSDWORD(di,"Car-m_fy.bin");
			int[]	fx2=TUJLib.TUFile_readSDWORD(di,"Car-m_fx.bin");
			int[]	ty2=TUJLib.TUFile_readSDWORD(di,"Car-m_ty.bin");
			int[]	tx2=TUJLib.TUFile_readSDWORD(di,"Car-m_tx.bin");
			int[]	SP=TUJLib.TUFile_readSDWORD(di,"Car-m_SP.bin");
			// m_RP is a long, saved as one
			long[]	RP=TUJLib.TUFile_readSQWORD(di,"Car-m_RP.bin");
			int	iCarSt=Car.size();
			int	iCarLe=di4.Length;
			Car.resize(iCarSt+iCarLe);
			for(i=0;i<iCarLe;i++){
				int	iNoD=iCarSt+i;
				Car.obj[iNoD]=new Car();
				Car.obj[iNoD].m_swDI=di4[i];
				Car.obj[iNoD].m_sbDTI=dti2[i];
				Car.obj[iNoD].m_sbTRI=tri2[i];
				Car.obj[iNoD].m_swNP=np3[i];
				Car.obj[iNoD].m_fy=fy3[i]+iOffsetPX;
				Car.obj[iNoD].m_fx=fx2[i]+iOffsetPZ;
				Car.obj[iNoD].m_ty=ty2[i]+iOffsetPX;
				Car.obj[iNoD].m_tx=tx2[i]+iOffsetPZ;
				Car.obj[iNoD].m_SP=SP[i];
				Car.obj[iNoD].m_RP=RP[i];
				// Car destinations are rebased with iDestinationSt rather than Destination.size(),
				// because the Destination block has already grown at this point.
				if(Car.obj[iNoD].m_swDI>=0){
					Car.obj[iNoD].m_swDI=(short)(Car.obj[iNoD].m_swDI+iDestinationSt);
				}
			}
		}finally{
			// Closing the stream also runs when a read or a bounds check throws midway. In that
			// case, the blocks already resized keep their partly filled slots.
			di.close();
		}
	}
};
